using System.Windows;

namespace CartoonArt
{
    /// <summary>
    /// Interaction logic for App.xaml: the start opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
