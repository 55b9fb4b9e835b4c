/*
 * A topmost modal form that shows the message set through MESSAGE and returns Retry or Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DraleVel
{
    /// <summary>
    /// Asks the user to close the CAD program: Försök igen gives Retry, Avbryt gives Cancel.
    /// </summary>
    public class frmRetry : Form
    {
        private Label lblMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };

        public string MESSAGE
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public frmRetry()
        {
            Text = Vars.brandcaption;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 150);
            TopMost = true;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button btnCancel = new Button { Text = "Avbryt", DialogResult = DialogResult.Cancel };
            Button btnRetry = new Button { Text = "Försök igen", DialogResult = DialogResult.Retry };
            // The panel flows right to left, so Avbryt sits rightmost with Försök igen to its
            // left.
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnRetry);
            Controls.Add(lblMessage);
            Controls.Add(buttons);
            // Enter chooses Försök igen and Esc chooses Avbryt; closing the window from its title
            // bar also gives Cancel.
            AcceptButton = btnRetry;
            CancelButton = btnCancel;
        }
    }
}
