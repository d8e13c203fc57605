using System.Windows;
using Galmezo.Common;

namespace Galmezo
{
    /// <summary>
    /// The program's start: loads the settings, opens the main window, and cleans up on exit.
    /// </summary>
    public partial class App : Application
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            StaticMethods.Init();
            new MainWindow().Show();
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            StaticMethods.Stop();
        }
    }
}
