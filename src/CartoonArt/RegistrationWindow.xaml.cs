using System.Windows;

namespace CartoonArt
{
    /// <summary>
    /// Interaction logic for RegistrationWindow.xaml: tells an unregistered copy its licence state and where
    /// to buy the full version. An expired trial asks MainWindow to close the program.
    /// </summary>
    public partial class RegistrationWindow : Window, IPopupControl
    {
        public RegistrationWindow(ApplicationStat state, string message)
        {
            InitializeComponent();
            this.CloseApp = state == ApplicationStat.Expired;
            this.stateText.Text = state == ApplicationStat.TrialFirst ? "Welcome: this is the first start of your CartoonArt trial."
                : state == ApplicationStat.Trial ? "You are using the CartoonArt trial: its photos carry a watermark."
                : "Your CartoonArt trial has expired; the program will close.";
            this.messageText.Text = message;
        }

        public bool CloseApp { get; set; }

        public bool ShowOpenDialogOnExit { get; set; }
    }
}
