using System;
using System.Windows;

namespace DraleVel
{
    /// <summary>
    /// Starts the maintenance window. Window_Loaded reads the command line itself: "1" opens the transfer choices.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Run(UnInstallWindow.getInstance());
        }
    }
}
