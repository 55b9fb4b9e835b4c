/*
 * Removes an installed CAD add-on: its logged files, a fixed set of add-on files in each CAD
 * product folder, its Uninstall registry keys, its desktop and Start menu shortcuts and a PDF
 * writer folder. The uninstall log is found through an UnstLogPath value under the Uninstall key
 * of the current version, or of the first listed previous version that has one; a ".in" file
 * beside that log lists one CAD product per line as '$'-separated fields. btn_uninstall_Click
 * shows the confirmation grid, and btn_yes_Click then runs btn_UnInstall_Click on a background
 * thread through an asynchronous delegate, passing in the window's Dispatcher. All UI changes from
 * that thread are queued on the Dispatcher by small helper methods. Results are handed on through
 * static Vars fields and the InstalledproductName field, which callbackUninstallFinished and
 * UpdateMainWindowAfterUninstall read once the worker returns.
 */
using System;
using System.Net.NetworkInformation;
using System.Management;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using Forms = System.Windows.Forms;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using brandui;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Runtime.Remoting.Messaging;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Schema;

namespace DraleVel
{
    public partial class UnInstallWindow : Window
    {
        /// <summary>
        /// Holds the first instance constructed, whether it was built by getInstance or directly;
        /// later instances never replace it.
        /// </summary>
        private static UnInstallWindow _view;

        /// <summary>
        /// Set by UpdateUninstallLabel to the folder that holds the uninstall log.
        /// </summary>
        private string IxdeRoInstallationpath = string.Empty;
        /// <summary>
        /// Filled by btn_UnInstall_Click from the second '$' field of the ".in" file. The worker
        /// uses it to filter the delete list, and UpdateMainWindowAfterUninstall uses it to pick
        /// the final message.
        /// </summary>
        private string InstalledproductName = string.Empty;
        private string CurrentProductName = string.Empty;
        private string CurrentCADProductPath = string.Empty;
        public string regPath = Vars.HKEY_CURRENT_USER_SETTINGS;
        public XDocument m_manifest = null;
        private FileInfo mpsluninstFinfo;
        private int RowIndex = 0;
        private bool ControlKey = false;

        private static string lblMessage;
        private static string lblMessage2;
        private static bool lblprogressbool;

        private ExtendLicenseResult resultExtended;

        bool mIsNetworkAvailable = false;

        public UnInstallWindow()
        {
            InitializeComponent();

            // A window that has been made topmost stops staying above other windows once the user
            // switches away from it.
            Deactivated += UnInstallWindow_Deactivated;

            // The window is its own binding source, so XAML bindings resolve against the public
            // members of this class.
            this.DataContext = this;

            // Only the first instance is recorded, so getInstance keeps returning that one even if
            // more windows are created later.
            if (_view == null) _view = this;
        }

        void UnInstallWindow_Deactivated(object sender, EventArgs e)
        {
            Topmost = false;
        }

        /// <summary>
        /// Creates the window lazily on first use and afterwards returns the stored instance.
        /// </summary>
        public static UnInstallWindow getInstance()
        {
            if (_view == null) _view = new UnInstallWindow();
            return _view;
        }

        /// <summary>
        /// Switches from the start view to the confirmation grid and names the version that will be
        /// removed. For example, if the current version's key has no UnstLogPath but the second
        /// previous version's key does, VersionNr becomes that previous version.
        /// </summary>
        private void btn_uninstall_Click(object sender, RoutedEventArgs e)
        {
            showRetry();
            RowIndex = 4;
            DisableButtons();
            lbl_uninstall.Visibility = Visibility.Hidden;
            griduninstall.Visibility = Visibility.Visible;
            griduninstallopencadapp.Visibility = Visibility.Hidden;

            string location = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            // A null result means the current version's Uninstall key gave no UnstLogPath, and the
            // previous versions are tried next.
            string UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersion, "UnstLogPath");
            string VersionNr = Vars.vvsdirektVersion;
            if (UnstLogPath != null)
            {
                VersionNr = Vars.vvsdirektVersion;
            }
            if (UnstLogPath == null)
            {
                // Previous versions are probed in array order, and the first key with a value
                // wins. An exception for one key is shown in a message box and the loop continues
                // with the next key.
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersionPrevious[i], "UnstLogPath");
                        if (UnstLogPath != null)
                        {
                            VersionNr = Vars.vvsdirektVersionPrevious[i];
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Forms.MessageBox.Show("Error UnstLogPath " + ex.Message + " " + ex.StackTrace);
                    }
                }
            }
            // If no key gives a log path, VersionNr keeps the current version name.
            lbl_Status.Content = "Avinstallerar " + VersionNr + " " + Vars.InstalledProductName + ".";
        }

        /// <summary>
        /// Resolves the installed product from the uninstall log and ".in" file, filling
        /// IxdeRoInstallationpath, Vars.InstalledProductName and
        /// Vars.InstalledCurrentCADProductPath. Any missing file or malformed line is passed to
        /// EnvironmentExit, and the method stops.
        /// </summary>
        private void UpdateUninstallLabel()
        {
            string location = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

            string UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersion, "UnstLogPath");
            if (UnstLogPath == null)
            {
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersionPrevious[i], "UnstLogPath");
                        if (UnstLogPath != null)
                            break;
                    }
                    catch (Exception ex)
                    {
                        Forms.MessageBox.Show("Error UnstLogPath " + ex.Message + " " + ex.StackTrace);
                    }
                }
            }

            if (UnstLogPath == null)
            {
                EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");
                return;
            }

            // The registry can still name a log file that has since been removed, so the file's
            // existence is checked separately.
            FileInfo uninstLogInfo = new FileInfo(UnstLogPath);
            if (!uninstLogInfo.Exists)
            {
                EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");
                return;
            }

            IxdeRoInstallationpath = uninstLogInfo.Directory.FullName;

            // The ".in" file must sit in the same folder as the log and be named after
            // Vars.vvsfilename.
            FileInfo infoinstFinfo = new FileInfo(uninstLogInfo.Directory.FullName + "\\" + Vars.vvsfilename + ".in");
            if (!infoinstFinfo.Exists)
            {
                EnvironmentExit("Error: Några filer har blivit modifierade eller raderade.");
                return;
            }

            string readconfig = string.Empty;
            string line = string.Empty;

            using (StreamReader reader = new StreamReader(infoinstFinfo.FullName))
            {
                while ((line = reader.ReadLine()) != null)
                {

                    try
                    {
                        // Each line is path$product$more. For a line "C:\Cad$ZWCAD$X", the product
                        // is "ZWCAD" and the path is "C:\Cad". A line with no '$' throws
                        // IndexOutOfRangeException, which is caught below. Each line overwrites
                        // the previous values, so the last line's values remain.
                        readconfig = line.Trim().Split('$')[1];
                        Vars.InstalledCurrentCADProductPath = line.Trim().Split('$')[0];
                    }
                    catch (Exception ex)
                    {
                        EnvironmentExit("Error: Några filer har blivit modifierade eller raderade.");
                        return;
                    }
                }
            }

            // An empty ".in" file leaves the product name as the empty string and leaves the path
            // unchanged.
            Vars.InstalledProductName = readconfig;
        }

        /// <summary>
        /// Swaps to the progress grid and starts the worker. BeginInvoke on the delegate runs
        /// btn_UnInstall_Click on a thread-pool thread, and callbackUninstallFinished runs when it
        /// returns. The Dispatcher is passed in so the worker can queue UI work.
        /// </summary>
        private void btn_yes_Click(object sender, RoutedEventArgs e)
        {
            lbl_uninstall.Visibility = Visibility.Hidden;
            griduninstall.Visibility = Visibility.Hidden;
            griduninstallprogress.Visibility = Visibility.Visible;
            this.Cursor = Cursors.Wait;
            AsyncUnInstall UninstallDelegate = new AsyncUnInstall(btn_UnInstall_Click);
            AsyncCallback UninstallCallback = new AsyncCallback(callbackUninstallFinished);
            UninstallDelegate.BeginInvoke(this.Dispatcher, UninstallCallback, null);
        }

        /// <summary>
        /// Runs on the worker's thread once btn_UnInstall_Click returns. EndInvoke gives back the
        /// bool and rethrows any exception the worker did not catch.
        /// </summary>
        private void callbackUninstallFinished(IAsyncResult ar)
        {
            AsyncResult res = (AsyncResult)ar;
            AsyncUnInstall del = (AsyncUnInstall)res.AsyncDelegate;

            bool returnresult = del.EndInvoke(ar);
            // Every false path in the worker has already queued either CloseWindow or
            // EnvironmentExit, so no success message is shown.
            if (!returnresult) return;
            ThreadStart showResult = () => UpdateMainWindowAfterUninstall ("Uninstalled Successfully Completed");
            Thread resultThread = new Thread(showResult);
            resultThread.Start();
        }

        /// <summary>
        /// Queued on the UI thread at Background priority. The passed message is shown first and is
        /// then replaced by one of three fixed texts chosen by a case-insensitive match on
        /// InstalledproductName.
        /// </summary>
        private void UpdateMainWindowAfterUninstall(string msg)
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                lbl_uninstall.Content = msg;
                this.griduninstallprogress.Visibility = Visibility.Hidden;
                griduninstall.Visibility = Visibility.Hidden;
                lbl_uninstall.Visibility = Visibility.Visible;

                // progeCAD is tested before ZWCAD, so a name that contains both gets the progeCAD
                // text.
                if (InstalledproductName.ToLower().Contains("progecad"))
                {
                    this.lbl_uninstall.Content = "OBS! Innan flytt av licens till annan möjlig CAD plattform måste progeCAD startas och sen direkt avsluta för att menun skall laddas ur.\r\n Där efter kan ni fortsätta flytten genom att klicka på OK.";
                }
                else if (InstalledproductName.ToLower().Contains("zwcad"))
                {
                    this.lbl_uninstall.Content = "OBS! Innan flytt av licens till annan möjlig CAD plattform måste ZWCAD+ startas och sen direkt avsluta för att menun skall laddas ur.\r\n Där efter kan ni fortsätta flytten genom att klicka på OK.";
                }
                else
                    this.lbl_uninstall.Content = "Applikationen är avinstallerad."; 

                this.Cursor = Cursors.Arrow;
            }), null);
        }

        /// <summary>
        /// Does the whole removal on a background thread and returns the final value of
        /// Vars.UnInstallResult. Its steps are: find the log, read the product name, delete the
        /// logged files, then for each ".in" line undo the registration, delete the fixed file list
        /// and remove the registry keys, then remove shortcuts, the log file, the Start menu folder
        /// and the PDF writer folder, and finally set the version flags in Vars. Failures show a
        /// message, set Vars.UnInstallResult to false, queue CloseWindow and return false.
        /// </summary>
        public bool btn_UnInstall_Click(Dispatcher dispatcher)
        {
            string location = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            updateStatus("Deleting Registry Entries...");

            string UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersion, "UnstLogPath"); 
            if (UnstLogPath == null)
            {
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, location + "\\" + Vars.vvsdirektVersionPrevious[i], "UnstLogPath");
                        if (UnstLogPath != null)
                            break;
                    }
                    catch (Exception ex)
                    {
                        Forms.MessageBox.Show("Error UnstLogPath " + ex.Message + " " + ex.StackTrace);
                    }
                }
            }

            // This uses the same lookup as btn_uninstall_Click, but here a missing log ends the
            // worker with a message box instead of showing a label.
            if (UnstLogPath == null)
            {
                Forms.MessageBox.Show("Error: Saknar installations LOG fil. Avisntallation misslyckades", Vars.vvsdirektVersion, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                Vars.UnInstallResult = false;
                CloseWindow();
                return false;
            }

            FileInfo uninstLogInfo = new FileInfo(UnstLogPath);
            if (!uninstLogInfo.Exists)
            {
                Forms.MessageBox.Show("Saknar installations LOG fil. Några filer kunde inte avinstalleras.", Vars.vvsdirektVersion, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Information);
                Vars.UnInstallResult = false;
                CloseWindow();
                return false;
            }

            FileInfo infoinstFinfo = new FileInfo(uninstLogInfo.Directory.FullName + "\\" + Vars.vvsfilename + ".in");
            if (!infoinstFinfo.Exists)
            {
                // EnvironmentExit touches the window, so it is queued on the UI thread instead of
                // being called from this thread.
                dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { EnvironmentExit("Error: Några filer har blivit modifierade eller raderade."); }), null);
                return false;
            }
            string line = String.Empty;

            using (StreamReader reader = new StreamReader(infoinstFinfo.FullName))
            {
                while ((line = reader.ReadLine()) != null)
                {

                    try
                    {
                        // The last line's product name is kept. The file is read again below for
                        // the folder and the third field.
                        InstalledproductName = line.Trim().Split('$')[1];
                    }
                    catch (Exception ex)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { EnvironmentExit("Error: Några filer har blivit modifierade eller raderade."); }), null);
                        return false;
                    }
                }
            }

                // File names removed from every product folder listed in the ".in" file and also
                // from the log folder.
                string[] deletefilenames = {
                "IxdeRoBRANDLT.dbx",
                "IxdeRoBRANDLTx64.dbx","IxdeRoBRANDLT.exe",
                "brandui.exe.config",
                Vars.vvsfilename + ".chm","help\\" + Vars.vvsfilename + ".chm",
                "RoundButton.dll","iutility.dll", "WPFControlsBRANDLT.dll",
        "ManagedWrapper.dll",
                Vars.vvsfilename + ".mnc",Vars.vvsfilename + ".mns",Vars.vvsfilename + ".mnr",
                Vars.vvsfilename + ".cui",Vars.vvsfilename + ".cuix","PelteTix.exe","startup.scr","startupnomnuload.scr","brandui0.dll", "brandui.exe","IxdeRoRegisterBRAND.exe",
    "IxdeRoBRANDLT.mnu", "IxdeRoBRANDLT.mnr", "IxdeRoBRANDLT.cuix", "IxdeRoBRAND_acad.lsp", "IxdeRo_BRAND_manual.pdf", "IxdeRo_BRAND_LT_manual.pdf", "IxdeRoBRAND32.zrx", "Interop.ZWCAD.dll", "IxdeRoBRANDLT.ico"};

            // Interop.ZWCAD.dll and ManagedWrapper.dll are left out of the list when the product
            // name contains "zwcad", so those files stay in place. For "ZWCAD+ 2020", the 30 names
            // shrink to 28.
            List<string> newdeletefilenames = new List<string>();
            foreach (string name in deletefilenames)
            {
                if (name.ToLower() == "interop.intellicad.dll")
                {
                    if (!InstalledproductName.ToLower().Contains("progecad"))
                    {
                        newdeletefilenames.Add(name);
                    }
                }

                else if (name.ToLower() == "interop.zwcad.dll")
                {
                    if (!InstalledproductName.ToLower().Contains("zwcad"))
                    {
                        newdeletefilenames.Add(name);
                    }
                }

                else if (name.ToLower() == "managedwrapper.dll")
                {
                    if (!InstalledproductName.ToLower().Contains("zwcad"))
                    {
                        newdeletefilenames.Add(name);
                    }
                }

                else
                {
                    newdeletefilenames.Add(name);
                }
            }
            deletefilenames = newdeletefilenames.ToArray();
            // Total used for progress. With 40 log lines and the 30 unfiltered names, filescount
            // is 70, and after the 7th deletion the bar shows 7 * 100.0 / 70 = 10.
            int filescount = (File.ReadAllLines(uninstLogInfo.FullName)).Length + deletefilenames.Length;
            int fileindex = 1;

            string logLine = string.Empty;

            using (StreamReader reader = new StreamReader(uninstLogInfo.FullName))
            {
                while ((logLine = reader.ReadLine()) != null)
                {

                    try
                    {
                        // Each log line is a path relative to the log's own folder.
                        FileInfo deletefileinfo = new FileInfo(uninstLogInfo.DirectoryName + "\\" + logLine.Trim());
                        updateStatus("Deleting File : " + deletefileinfo.Name);
                        if (deletefileinfo.Exists)
                        {
                            deletefileinfo.Delete();
                        }
                        // The lambda runs later on another thread, so it captures a copy of the
                        // counter. Capturing fileindex itself would read whatever value the
                        // counter has when the thread runs.
                        int currentindex = fileindex;
                        // The bar is given a percentage, not a file count.
                        ThreadStart setProgress = () => SetProgressBarValue(progressBar1, currentindex * 100.0 / filescount);
                        Thread progressThread = new Thread(setProgress);
                        progressThread.Start();

                        fileindex++;
                    }
                    catch (IOException ex)
                    {
                        Forms.MessageBox.Show("Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + InstalledproductName + " stängas.");
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }
                    catch (UnauthorizedAccessException uex)
                    {
                        Forms.MessageBox.Show("Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + InstalledproductName + " stängas.");
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Forms.MessageBox.Show("Error : " + ex.Message, Vars.vvsdirektVersion, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }

                }
            }

            Regfun regfun = new Regfun();

            Vars.InstallMode = InstallMode.UnInstall;
            string productLine = string.Empty;
            using (StreamReader productReader = new StreamReader(infoinstFinfo.FullName))
            {
                while ((productLine = productReader.ReadLine()) != null)
                {

                    try
                    {
                        // Field 0 is the CAD product folder and field 2 is passed to
                        // regfun.doAutoCAD. A line with fewer than three fields throws and ends in
                        // the generic catch.
                        string pickedPath = productLine.Trim().Split('$')[0];

                        FileInfo deletefileinfo = null;

                        regfun.doAutoCAD(productLine.Trim().Split('$')[2]);
                        // Only the first entry of Vars.acadList is used, and only when the list is
                        // non-empty. Its elements 1 and 2 go to doUnInstall.
                        if (Vars.acadList.Count != 0)
                        {
                            string[] vals = (string[])Vars.acadList[0];
                            regfun.doUnInstall(vals[1], vals[2]);
                        }

                        // Progress advances once per name, for the product-folder copy only. The
                        // copy of the same name in the log folder is deleted without counting,
                        // except brandui.dll.
                        foreach (string name in deletefilenames)
                        {
                            deletefileinfo = new FileInfo(pickedPath + "\\" + name);
                            updateStatus("Deleting File : " + deletefileinfo.Name);
                            if (deletefileinfo.Exists)
                            {
                                deletefileinfo.Delete();
                            }
                            int currentindex = fileindex;
                            ThreadStart setProgress = () => SetProgressBarValue(progressBar1, currentindex * 100.0 / filescount);
                            Thread progressThread = new Thread(setProgress);
                            progressThread.Start();

                            fileindex++;

                            deletefileinfo = new FileInfo(uninstLogInfo.Directory.FullName + "\\" + name);
                            if (deletefileinfo.Exists && name.ToLower() != "brandui.dll")
                            {
                                deletefileinfo.Delete();
                            }
                        }
                        // Registry keys for every previous version and for the current version are
                        // removed while each ".in" line is processed.
                        for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                        {
                            RFunct.DeleteSubKeyTree(Registry.LocalMachine, location, Vars.vvsdirektVersionPrevious[i]);
                        }

                        RFunct.DeleteSubKeyTree(Registry.LocalMachine, location, Vars.vvsdirektVersion);
                    }
                    catch (IOException ex)
                    {
                        Forms.MessageBox.Show("Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + InstalledproductName + " stängas.");
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }
                    catch (UnauthorizedAccessException uex)
                    {
                        Forms.MessageBox.Show("Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + InstalledproductName + " stängas.");
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Forms.MessageBox.Show("Error : " + ex.Message, Vars.vvsdirektVersion, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                        Vars.UnInstallResult = false;
                        CloseWindow();
                        return false;
                    }
                }
            }

            // Success is assumed from here on. The catch below resets it if the cleanup of
            // shortcuts and the Start menu fails.
            Vars.UnInstallResult = true;
            try
            {
                FileInfo infoDeskFinfo = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Vars.vvsdirektVersion + ".lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                // Vars.Windows is joined to the path without a separator, so it must already end
                // with one.
                infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Public Desktop\\" + Vars.vvsdirektVersion + ".lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Desktop\\" + Vars.vvsdirektVersion + ".lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                // Shortcuts named by the brand caption are removed only from the user's desktop
                // and from Users\Public\Desktop, not from Public Desktop.
                infoDeskFinfo = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Vars.brandcaptionVersion + ".lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                FileInfo infoDeskFinfo1 = new FileInfo(Vars.Windows + "Users\\Public\\Desktop\\" + Vars.brandcaptionVersion + ".lnk");
                if (infoDeskFinfo1.Exists)
                {
                    infoDeskFinfo1.Delete();
                }

                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    infoDeskFinfo = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Vars.vvsdirektVersionPrevious[i] + ".lnk");
                    if (infoDeskFinfo.Exists)
                    {
                        infoDeskFinfo.Delete();
                    }

                    infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Public Desktop\\" + Vars.vvsdirektVersionPrevious[i] + ".lnk");
                    if (infoDeskFinfo.Exists)
                    {
                        infoDeskFinfo.Delete();
                    }

                    infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Desktop\\" + Vars.vvsdirektVersionPrevious[i] + ".lnk");
                    if (infoDeskFinfo.Exists)
                    {
                        infoDeskFinfo.Delete();
                    }
                }
                for (int i = 0; i < Vars.brandcaptionVersionPrevious.Length; i++)
                {
                    infoDeskFinfo = new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\" + Vars.brandcaptionVersionPrevious[i] + ".lnk");
                    if (infoDeskFinfo.Exists)
                    {
                        infoDeskFinfo.Delete();
                    }

                    infoDeskFinfo1 = new FileInfo(Vars.Windows + "Users\\Public\\Desktop\\" + Vars.brandcaptionVersionPrevious[i] + ".lnk");
                    if (infoDeskFinfo1.Exists)
                    {
                        infoDeskFinfo1.Delete();
                    }
                }

                infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Public Desktop\\" + Vars.vvscaption + " Verktyg.lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                infoDeskFinfo = new FileInfo(Vars.Windows + "Users\\Public\\Desktop\\" + Vars.vvscaption + " Verktyg.lnk");
                if (infoDeskFinfo.Exists)
                {
                    infoDeskFinfo.Delete();
                }

                // The log is deleted only after every file and registry step has succeeded, so an
                // earlier failure leaves it in place to be found again.
                uninstLogInfo.Delete();

                // Only *.lnk files are removed first. The folder's Delete call is not recursive,
                // so any other file left inside makes it throw into the catch below.
                DirectoryInfo infoStartFinfo = new DirectoryInfo(Vars.ProgramData + "\\Microsoft\\Windows\\Start Menu\\Programs\\IxdeRo\\" + Vars.vvscaption + "\\");
                if (infoStartFinfo.Exists)
                {
                    FileInfo[] files = infoStartFinfo.GetFiles("*.lnk");
                    foreach (FileInfo f in files)
                    {
                        f.Delete();
                    }
                    infoStartFinfo.Delete();
                }


            }
            catch (Exception ex)
            {
                Forms.MessageBox.Show("Error : " + ex.Message, Vars.vvsdirektVersion, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
                Vars.UnInstallResult = false;
                CloseWindow();
            }
            updateStatus("");

            // This cleanup is outside the try above. An exception here leaves the method and is
            // rethrown by EndInvoke in callbackUninstallFinished.
            DirectoryInfo pdfwriterpath = new DirectoryInfo(infoinstFinfo.Directory.FullName + "\\IxdeRoPDFWriter");
            if (pdfwriterpath.Exists)
            {
                FileInfo[] pdffiles = pdfwriterpath.GetFiles("*.*");
                foreach (FileInfo f in pdffiles)
                {
                    f.Delete();
                }
            }
            DirectoryInfo pdfwriterdriverpath = new DirectoryInfo(infoinstFinfo.Directory.FullName + "\\IxdeRoPDFWriter\\Driver");
            if (pdfwriterdriverpath.Exists)
            {
                FileInfo[] pdffiles = pdfwriterdriverpath.GetFiles("*.*");
                foreach (FileInfo f in pdffiles)
                {
                    f.Delete();
                }
            }
            DirectoryInfo pdfwriterdriverx64path = new DirectoryInfo(infoinstFinfo.Directory.FullName + "\\IxdeRoPDFWriter\\Driver\\X64");
            if (pdfwriterdriverx64path.Exists)
            {
                FileInfo[] pdffiles = pdfwriterdriverx64path.GetFiles("*.*");
                foreach (FileInfo f in pdffiles)
                {
                    f.Delete();
                }
            }

            // Folders are removed deepest first, because the Delete calls are not recursive and
            // each folder must already be empty.
            if (pdfwriterdriverx64path.Exists) pdfwriterdriverx64path.Delete();
            if (pdfwriterdriverpath.Exists) pdfwriterdriverpath.Delete();
            if (pdfwriterpath.Exists) pdfwriterpath.Delete();

            // All three flags are cleared, and then at most IsInstalledVersionis3xy is set,
            // depending on the setup file's version text.
            Vars.IsInstalledVersionis3xy = false;
            Vars.IsInstalledVersionis2xy = false;
            Vars.IsInstalledVersionis1xy = false;
            if (getisnewversion(infoinstFinfo.Directory.FullName))
            {
                // When the version check returns true, the install folder is recorded in
                // Vars.UnInstalledIxdeRoPath.
                Vars.UnInstalledIxdeRoPath = infoinstFinfo.Directory.FullName;
            }
            else
            {
                Vars.IsInstalledVersionis3xy = true;
            }

            return Vars.UnInstallResult;
        }

        /// <summary>
        /// Returns false only when the setup exe exists and its file description, with the
        /// unversioned product name removed, begins with "1.", "2." or "3.". A missing exe counts
        /// as a new version. For example, "Tool 2.4" with the name "Tool" becomes " 2.4", which
        /// trims to "2.4", so the result is false.
        /// </summary>
        private bool getisnewversion(string path)
        {
            bool newversion = true;
            if (File.Exists(path + "\\" + Vars.setupname + ".exe"))
            {
                FileVersionInfo setupInfo = FileVersionInfo.GetVersionInfo(path + "\\" + Vars.setupname + ".exe");
                string versionText = setupInfo.FileDescription.ToLower().Replace(Vars.vvsdirektWithoutVersion.ToLower(), string.Empty);
                if (versionText.Trim().StartsWith("1."))
                {
                    newversion = false;
                }
                else if (versionText.Trim().StartsWith("2."))
                {
                    newversion = false;
                }
                else if (versionText.Trim().StartsWith("3."))
                {
                    newversion = false;
                }
            }
            return newversion;
        }

        /// <summary>
        /// A short-lived thread is started only to queue UpdateProgress, and it ends as soon as the
        /// post is made.
        /// </summary>
        private void updateStatus (string p)
        {
            ThreadStart showStatus = () => UpdateProgress(p);
            Thread statusThread = new Thread(showStatus);
            statusThread.Start();
        }

        /// <summary>
        /// Sets the label content on the UI thread. Callers on any thread reach this method through
        /// updateStatus.
        /// </summary>
        private void UpdateProgress (string msg)
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                lbl_Progress.SetValue(ContentProperty, msg);
            }), null);
        }

        /// <summary>
        /// Queues a change to the bar's Maximum on the UI thread.
        /// </summary>
        private void SetProgressBarMax(ProgressBar progressbar, int length)
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                progressbar.SetValue(ProgressBar.MaximumProperty, length);

            }), null);
        }

        /// <summary>
        /// Queues the value on the UI thread. The worker passes a value between 0 and 100.
        /// </summary>
        private void SetProgressBarValue(ProgressBar progressbar, double value)
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                progressbar.SetValue(ProgressBar.ValueProperty, value);

            }), null);
        }

        /// <summary>
        /// Queued at Background priority, so the worker thread can request the close and then
        /// return its result without waiting.
        /// </summary>
        private void CloseWindow()
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                this.Close();
            }), null);
        }

        /// <summary>
        /// Queues a layout pass for the given progress control on the UI thread.
        /// </summary>
        private void UpdateProgressLayout(UI_UnInstallProgress uiprogress)
        {
            Dispatcher.BeginInvoke(
            DispatcherPriority.Background, new SendOrPostCallback(delegate
            {
                uiprogress.UpdateLayout();
            }), null);
        }
    }
}
