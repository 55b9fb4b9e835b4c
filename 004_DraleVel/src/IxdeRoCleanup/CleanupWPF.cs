/*
 * Builds a cleanup dialog entirely in code, with a message, a hidden progress bar and three
 * buttons. The host sets the text through Cleanup and supplies the work as callcleanup; clicking
 * Rensa locks the buttons, shows the bar and runs that work. When the work ends, showFinish, which
 * may be called from another thread, reads the flags in IxdeRoCleanup.GblVal to pick the final
 * message and reveals OK. Result records whether the dialog closed through OK or otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using brandui;

namespace IxdeRoCleanup
{
    /// <summary>
    /// Cleanup after damage: shows the message, runs the cleanup on request and reports its outcome.
    /// </summary>
    public class CleanupWPF : Window
    {
        public delegate void delCleanup();
        /// <summary>
        /// Must be assigned before the user clicks Rensa, since the click handler invokes it
        /// without a null check.
        /// </summary>
        public delCleanup callcleanup;
        public ProgressBar progressBar1 = new ProgressBar { Height = 18, Margin = new Thickness(12), Visibility = Visibility.Hidden };
        /// <summary>
        /// Starts as Cancel, so closing by the title bar also reports Cancel.
        /// </summary>
        public BDialogResult Result = BDialogResult.Cancel;
        private TextBlock txtMessage = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private Button btnCleanup = new Button { Content = "Rensa", Width = 100, Margin = new Thickness(6) };
        private Button btnCancel = new Button { Content = "Avbryt", Width = 100, Margin = new Thickness(6) };
        private Button btnOK = new Button { Content = "OK", Width = 100, Margin = new Thickness(6), Visibility = Visibility.Collapsed };

        public CleanupWPF()
        {
            Title = DraleVel.Vars.brandcaption;
            Width = 560;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            btnCleanup.Click += (s, e) =>
            {
                // Both buttons are disabled so the work cannot start twice or be cancelled midway;
                // showFinish re-enables only Avbryt.
                btnCleanup.IsEnabled = false;
                btnCancel.IsEnabled = false;
                progressBar1.Visibility = Visibility.Visible;
                callcleanup();
            };
            btnCancel.Click += (s, e) => { Result = BDialogResult.Cancel; Close(); };
            btnOK.Click += (s, e) => { Result = BDialogResult.OK; Close(); };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnCleanup);
            buttons.Children.Add(btnOK);
            buttons.Children.Add(btnCancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(txtMessage);
            panel.Children.Add(progressBar1);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public void hideButtons()
        {
            btnCleanup.Visibility = Visibility.Collapsed;
        }

        public void Cleanup(string msg)
        {
            txtMessage.Text = msg;
        }

        public void showFinish()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                progressBar1.Value = 100;
                // A running CAD program outranks locked files: both flags false gives the CAD
                // message, while CAD closed but a file locked gives the file message.
                txtMessage.Text = !GblVal.IsCADClosed ? "CAD programmet måste stängas innan rensningen kan slutföras."
                    : !GblVal.IsFilesClosed ? "Några filer är öppna och kunde inte tas bort. Stäng dem och försök igen."
                    : "Rensningen är klar. Klicka OK för att starta om " + DraleVel.Vars.brandcaption + " med administratörsrättigheter.";
                btnOK.Visibility = Visibility.Visible;
                btnCancel.IsEnabled = true;
            }));
        }
    }
}
