/*
 * Lets the user pick a CAD program and strips the add-on from it. FillProductList has Regfun.DoReg
 * collect the installed programs into Vars.acadList and lists them; RemoveFromProduct looks names
 * up in that same list, so it needs FillProductList first. Removal unregisters the add-on, deletes
 * both repair file sets from the program folder, and leaves its outcome in GblVal for
 * CleanupWPF.showFinish. Progress goes through dispatcher, which the caller must set.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using DraleVel;

namespace IxdeRoCleanup
{
    /// <summary>
    /// Lists the installed CAD programs and removes the add-on from the one chosen.
    /// </summary>
    public class frmMain : Form
    {
        public Dispatcher dispatcher;
        public CheckedListBox uninstallprograms = new CheckedListBox { Dock = DockStyle.Fill };
        private ArrayList products = new ArrayList();

        public frmMain()
        {
            Text = Vars.brandcaption;
            Controls.Add(uninstallprograms);
            Load += frmMain_Load;
        }

        public void frmMain_Load(object sender, EventArgs e)
        {
            GblVal.IsCADClosed = false;
            GblVal.IsFilesClosed = false;
        }

        /// <summary>
        /// Every CAD program found is listed; those whose folder holds the add-on are checked.
        /// </summary>
        public void FillProductList()
        {
            Vars.InstallMode = InstallMode.Install;
            Vars.acadList = new ArrayList();
            new Regfun().DoReg();
            products = Vars.acadList;
            uninstallprograms.Items.Clear();
            // Entries are string arrays with the name at 0 and the folder at 1; an entry is
            // checked when brandui.exe sits in its folder.
            foreach (string[] product in products)
                uninstallprograms.Items.Add(product[0], File.Exists(Path.Combine(product[1], "brandui.exe")));
        }

        /// <summary>
        /// Takes the add-on out of the program's profiles and deletes its files there; gives the program's folder.
        /// </summary>
        public string RemoveFromProduct(System.Windows.Controls.ProgressBar uiprogress, string productName)
        {
            string[] product = products.Cast<string[]>().FirstOrDefault(p => p[0] == productName);
            // Null when the name is unknown or no list has been filled yet.
            if (product == null) return null;
            // Checked before removal: the program counts as closed when no process named acadlt,
            // in any letter case, is running.
            GblVal.IsCADClosed = !Process.GetProcesses().Any(p => p.ProcessName.ToLower() == "acadlt");
            Vars.InstallMode = InstallMode.UnInstall;
            Vars.IxdeRopath = string.Empty;
            new Regfun().doUnInstall(product[1], product[2]);
            string[] files = new RepairCopyfile().Files.Union(new RepairCopyfileLT().Files).ToArray();
            GblVal.IsFilesClosed = true;
            for (int i = 0; i < files.Length; i++)
            {
                try
                {
                    FileInfo fi = new FileInfo(Path.Combine(product[1], files[i]));
                    if (fi.Exists) fi.Delete();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Locked or denied files clear the flag but the loop goes on; other exceptions
                    // end the method.
                    GblVal.IsFilesClosed = false;
                }
                // Computed per pass so each posted action keeps its own value; four files post 25,
                // 50, 75 and 100.
                double value = (i + 1) * 100.0 / files.Length;
                dispatcher.BeginInvoke(new Action(() => uiprogress.Value = value));
            }
            return product[1];
        }
    }
}
