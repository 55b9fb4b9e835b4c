using System.Drawing;
using System.Windows.Forms;

namespace brandui
{
    /// <summary>
    /// Tells the user that the licence server cannot be reached.
    /// </summary>
    public class frmIsAddress : Form
    {
        public bool IsMore { get; set; }

        public frmIsAddress()
        {
            Text = "IxdeRo Licens server";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 200);
            TopMost = true;
            Label lblMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(12) };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(lblMessage);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            Load += (s, e) =>
            {
                lblMessage.Text = "IxdeRo Licens server är tillfälligt nere.\n"
                    + "Detta påverkar registrering av licens samt flytt av registrerad licens mellan datorer.\n"
                    + "Prova igen efter 24 timmar eller kontakta er återförsäljare eller IxdeRo support på support@licensing.example";
                if (IsMore)
                    lblMessage.Text += "\n\nKvarstår problem med registrering kontakta support@vendor.example.";
            };
        }
    }
}
