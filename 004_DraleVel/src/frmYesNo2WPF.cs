/*
 * A reusable WPF message box: frmYesNo2 sets the text and replaces the buttons, and each button
 * records its BDialogResult in Result before hiding the window.
 */
using System.Windows;
using System.Windows.Controls;
using brandui;

namespace DraleVel
{
    /// <summary>
    /// Message window with Ja/Nej buttons, or only OK. A button hides it, which ends ShowDialog; the caller closes it.
    /// </summary>
    public class frmYesNo2WPF : Window
    {
        /// <summary>
        /// Stays Cancel when the window is closed from its title bar without a button.
        /// </summary>
        public BDialogResult Result = BDialogResult.Cancel;
        private TextBlock txtMessage = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

        public frmYesNo2WPF()
        {
            Title = Vars.brandcaption;
            Width = 480;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            StackPanel panel = new StackPanel();
            panel.Children.Add(txtMessage);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public void frmYesNo2(string message, bool yesNo)
        {
            txtMessage.Text = message;
            // Old buttons are removed, so a second call on the same window does not add another
            // set.
            buttons.Children.Clear();
            if (yesNo)
            {
                AddButton("Ja", BDialogResult.Yes);
                AddButton("Nej", BDialogResult.No);
            }
            else
                AddButton("OK", BDialogResult.OK);
        }

        private void AddButton(string text, BDialogResult result)
        {
            Button button = new Button { Content = text, Width = 80, Margin = new Thickness(6) };
            // Result is set before Hide, so it is ready when ShowDialog returns.
            button.Click += (s, e) => { Result = result; Hide(); };
            buttons.Children.Add(button);
        }
    }
}
