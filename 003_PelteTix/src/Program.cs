/*
 * Starts the license-transfer tool and picks its first window from the command line. With exactly
 * one argument equal to "true" (any case), it opens the transfer form directly, or ends without a
 * window if that form set Exit in its constructor. With one argument of any other value, nothing
 * is run and Main returns. With no arguments or several, it opens the option form, which leads to
 * either the transfer form or a setup program.
 */
using System;
using System.Windows.Forms;

namespace PelteTix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // GetCommandLineArgs includes the executable path as element 0, so Length == 2 means
            // exactly one user argument.
            if (Environment.GetCommandLineArgs().Length == 2)
            {
                if (Environment.GetCommandLineArgs()[1].ToLower() == "true")
                {
                    frmLicTransfer frmm = new frmLicTransfer();
                    frmm.StartPosition = FormStartPosition.Manual;
                    // Manual placement centres the form on the primary screen; for a
                    // 1920-pixel-wide screen and a 600-pixel-wide form, X = 960 - 300 = 660.
                    frmm.Location = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Width / 2 - frmm.Width / 2, Screen.PrimaryScreen.Bounds.Height / 2 - frmm.Height / 2);
                    frmm.TopMost = true;
                    //For Not transfer option Form

                    if (!frmm.Exit) Application.Run(frmm);

                }
            }
            else
            {
                // Both radio buttons are cleared here, in the constructor and in Load, so neither
                // option starts selected and no CheckedChanged handler runs before the user
                // clicks.
                frmLicTransferOption frmm = new frmLicTransferOption();
                frmm.radiothisComputer.Checked = false;
                frmm.radioOtherComputer.Checked = false;
                frmm.StartPosition = FormStartPosition.Manual;
                frmm.Location = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Width / 2 - frmm.Width / 2, Screen.PrimaryScreen.Bounds.Height / 2 - frmm.Height / 2);
                frmm.TopMost = true;
                //For Transfer Option Form
                Application.Run(frmm);
            }

        }
    }//static class Program
}//namespace PelteTix
