/*
 * Shows the last window after the add-on has been removed. It looks for the setup executable in
 * the install folder and offers one button: if the file is there, the button starts that setup
 * with elevation and then exits; if not, it only exits.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DraleVel
{
    /// <summary>
    /// After the move within this computer: the add-on has been removed from the CAD program, and
    /// the setup kept in the install folder installs it onto the CAD program the user picks.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = Vars.brandcaption + " - flytt till annan CAD plattform";
            Width = 480;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The path is joined by plain concatenation, so IxdeRopath has to end with a path
            // separator for the file to be found.
            string setup = Vars.IxdeRopath + Vars.setupname + ".exe";
            bool found = !string.IsNullOrEmpty(Vars.IxdeRopath) && File.Exists(setup);
            Button btnSetup = new Button { Content = found ? "Starta installationen" : "Avsluta", Width = 160, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right };
            btnSetup.Click += (s, e) =>
            {
                if (found)
                {
                    try
                    {
                        // The runas verb asks for administrator rights. If the user declines,
                        // Process.Start throws, the exception is dropped and the program still
                        // shuts down.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(setup) { Verb = "runas" });
                    }
                    catch (Exception)
                    { }
                }
                Application.Current.Shutdown();
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock
            {
                Text = found
                    ? Vars.brandcaption + " är nu borttaget från CAD programmet. Installationen installerar det i det CAD program ni väljer."
                    : Vars.brandcaption + " är nu borttaget från CAD programmet, men filen kan ej hittas : " + setup,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(12)
            });
            panel.Children.Add(btnSetup);
            Content = panel;
        }
    }
}
