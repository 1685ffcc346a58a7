using System.Reflection;
using System.Windows;

namespace CartoonArt
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: hosts MainControl, its status area and the registration popup.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.CheckForRegistration(null, true);
        }

        /// <summary>
        /// Shows or hides the status area with its spinner and message; with showRegWindow, an unregistered
        /// copy also sees the registration popup with that message.
        /// </summary>
        public void SetProgressBarVisibility(Visibility visibility, string message, bool showRegWindow)
        {
            this.statusArea.Visibility = visibility;
            this.loadingAnimation.Visibility = visibility;
            this.statusText.Text = message;
            if (showRegWindow)
            {
                this.CheckForRegistration(message);
            }
        }

        /// <summary>
        /// Shows the registration popup to a copy that is not registered. When it closes, an expired trial
        /// closes the program, else the open dialog follows where the popup asks for it.
        /// </summary>
        public void CheckForRegistration(string message = null, bool showOpenDialogOnExit = false)
        {
            var state = Secure.Instance.IsRegistered;
            if (state == ApplicationStat.Registered)
                return;

            var popup = new RegistrationWindow(state, message) { Owner = this, ShowOpenDialogOnExit = showOpenDialogOnExit };
            popup.ShowDialog();
            if (popup.CloseApp)
            {
                Application.Current.Shutdown();
            }
            else if (popup.ShowOpenDialogOnExit)
            {
                this.mainControl.ShowOpenDialog();
            }
        }

        public void ShowAbout()
        {
            MessageBox.Show(this, "CartoonArt " + Assembly.GetExecutingAssembly().GetName().Version, "About CartoonArt");
        }
    }
}
