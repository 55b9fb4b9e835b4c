/*
 * Asks whether the license should move to another CAD platform on this computer or to another
 * computer. The first choice locates a setup program and its brandui.dll, prompting with a file
 * dialog until both exist, then starts the setup with elevation and exits. The second choice hides
 * this form and shows frmLicTransfer modally, unless that form's constructor has refused, in which
 * case the application exits. Each handler runs only when its button becomes checked.
 */
using System;
using System.Windows.Forms;

namespace PelteTix
{
    public partial class frmLicTransferOption : Form
    {
        public frmLicTransferOption()
        {
            InitializeComponent();
            // Unchecking in the constructor, in Load and again in Program makes sure no option
            // starts selected, so neither handler acts before the user chooses.
            this.radioOtherComputer.Checked = false;
            this.radiothisComputer.Checked = false;
        }

        private void frmLicTransferOption_Load(object sender, EventArgs e)
        {
            this.radioOtherComputer.Checked = false;
            this.radiothisComputer.Checked = false;
        }
        /// <summary>
        /// CheckedChanged also fires when the button is unchecked, so the guard lets only a real
        /// selection start the setup flow.
        /// </summary>
        private void radiothisComputer_CheckedChanged(object sender, EventArgs e)
        {
            if (!this.radiothisComputer.Checked) return;

            this.Hide();
            // Fixed default location; brandui.dll is expected in the same folder as the setup
            // executable.
            string setupPath = @"C:\Programdata\IxdeRo_Installation\IxdeRo_BRAND_Setup.exe";
            System.IO.FileInfo setupFile = new System.IO.FileInfo(setupPath);
            System.IO.FileInfo branduiFile = new System.IO.FileInfo(setupFile.Directory.FullName + @"\" + "brandui.dll");
            // Loops until both files exist. Each pass with a missing file shows a message and a
            // file dialog for the setup executable, and brandui.dll is then looked for beside the
            // chosen file. Cancelling a dialog exits the application.
            do
            {
                if (!setupFile.Exists)
                {
                    System.Windows.Forms.MessageBox.Show("filen kan ej hittas : " + setupFile.FullName + ", visa plats för \"program\"", "IxdeRo BRAND Licens flytt");
                    System.Windows.Forms.OpenFileDialog open_diag = new System.Windows.Forms.OpenFileDialog();
                    open_diag.Filter = "IxdeRo BRAND Setup file (*.exe)|*.exe|All files (*.*)|*.*";
                    open_diag.Title = "Open IxdeRo BRAND Setup";
                    open_diag.InitialDirectory = @"C:\ProgramData\";
                    if (System.IO.Directory.Exists(@"C:\Programdata\IxdeRo_Installation\"))
                    {
                        open_diag.InitialDirectory = @"C:\ProgramData\IxdeRo_Installation";
                    }

                    // Only the executable is chosen; a missing DLL on the next pass prompts again
                    // for a different setup location.
                    if (open_diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        setupPath = open_diag.FileName;
                        setupFile = new System.IO.FileInfo(setupPath);
                        branduiFile = new System.IO.FileInfo(setupFile.Directory.FullName + @"\" + "brandui.dll");
                    }
                    else
                    {
                        // Return is needed because Application.Exit only ends the message loop
                        // after this handler finishes.
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                }
                else
                {

                    // Reached only when the setup file exists, so this branch handles a setup
                    // found without its DLL.
                    if (!branduiFile.Exists)
                    {
                        System.Windows.Forms.MessageBox.Show("filen kan ej hittas : " + branduiFile.FullName + ", visa plats för \"program\"", "IxdeRo BRAND Licens flytt");
                        System.Windows.Forms.OpenFileDialog open_diag = new System.Windows.Forms.OpenFileDialog();
                        open_diag.Filter = "IxdeRo BRAND Setup file (*.exe)|*.exe|All files (*.*)|*.*";
                        open_diag.Title = "Open IxdeRo BRAND Setup";
                        open_diag.InitialDirectory = @"C:\ProgramData\";
                        if (System.IO.Directory.Exists(@"C:\Programdata\IxdeRo_Installation\"))
                        {
                            open_diag.InitialDirectory = @"C:\ProgramData\IxdeRo_Installation";
                        }

                        if (open_diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            setupPath = open_diag.FileName;
                            setupFile = new System.IO.FileInfo(setupPath);
                            branduiFile = new System.IO.FileInfo(setupFile.Directory.FullName + @"\" + "brandui.dll");
                        }
                        else
                        {
                            System.Windows.Forms.Application.Exit();
                            return;
                        }

                    }
                }
            } while (!(setupFile.Exists && branduiFile.Exists));

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            System.Windows.Forms.Application.UseWaitCursor = true;
            // DoEvents lets the wait cursor be painted before the setup process starts.
            System.Windows.Forms.Application.DoEvents();

            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.FileName = setupPath;
                // The "runas" verb goes through the shell and asks Windows for elevation; any
                // exception, for example from a declined prompt, is ignored and the application
                // still exits.
                startInfo.Verb = "runas";
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception)
            { }
            System.Windows.Forms.Application.Exit();
        }
        private void radioOtherComputer_CheckedChanged(object sender, EventArgs e)
        {
            // Same guard as above, so unchecking this button does nothing.
            if (!this.radioOtherComputer.Checked) return;

            this.Hide();
            frmLicTransfer lic = new frmLicTransfer();
            // When the license is unregistered, frmLicTransfer's constructor has already shown its
            // message, and the application exits here instead of showing a form.
            if (!lic.Exit) lic.ShowDialog();
            else System.Windows.Forms.Application.Exit();
        }
    }//public partial class frmLicTransferOption : Form
}//namespace PelteTix
