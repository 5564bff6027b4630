using System.Windows;
using MxPanelConfiguration.Views.Windows;

namespace MxPanelConfiguration
{
    /// <summary>
    /// Loads WPF-UI's theme and control resources (App.xaml) and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
