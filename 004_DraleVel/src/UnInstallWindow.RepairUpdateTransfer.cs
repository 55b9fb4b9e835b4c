/*
 * Runs the repair, license-transfer and update-check actions of the uninstall window, along with
 * the UI resets they share. Repair finds the install log through the Uninstall registry key of the
 * current or an earlier version, rebuilds the CAD product lists and copies files on a worker
 * thread. The worker reports back through callback and UpdateMainWindow, which post to the
 * dispatcher. Transfer offers three radio choices: uninstall on this computer and then reopen
 * MainWindow, or check the registration flags in HKCU before loading an online or a no-internet
 * transfer form. The update check needs a registered product, asks UpdaterBL for a status and maps
 * each status to a message or to the download panel. Each action sets RowIndex before calling
 * DisableButtons, and that value decides which grid row stays at full opacity.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Diagnostics;
using System.Security.Principal;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Management;
using System.Windows.Threading;
using System.Runtime.Remoting.Messaging;
using DraleVel.Class;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace DraleVel
{
    public partial class UnInstallWindow : Window
    {
        /// <summary>
        /// Cancels a pending action: it re-enables the four main action buttons, shows their labels
        /// again, and hides the radio-button label and the confirmation and progress grids.
        /// </summary>
        private void btn_no_Click(object sender, RoutedEventArgs e)
        {
           
            btn_uninstall.IsEnabled = true;
            btn_transfer.IsEnabled = true;
            btn_repair.IsEnabled = true;
            btn_check_updates.IsEnabled = true;

            lbl_repair.Visibility = System.Windows.Visibility.Visible;
            lbl_lictransfer.Visibility = System.Windows.Visibility.Visible;
            lblRadioButtons.Visibility = System.Windows.Visibility.Hidden;
            lbl_uninstall.Visibility = System.Windows.Visibility.Visible;

            griduninstall.Visibility = System.Windows.Visibility.Hidden;
            griduninstallprogress.Visibility = Visibility.Hidden;
            
        }

        private void btn_Exit_Click(object sender, RoutedEventArgs e)
        {
            // Close is followed by Environment.Exit(0), so the process ends even if other windows
            // or foreground threads are still running.
            Close();
            Environment.Exit(0);
        }
        private void btn_repair_Click(object sender, RoutedEventArgs e)
        {

            // Blocks until the CAD process tested in showRetry is gone, or ends the application if
            // the user cancels, so no files are replaced while that program is running.
            showRetry();

            // RowIndex 2 keeps the repair row at full opacity when DisableButtons dims the other
            // rows.
            RowIndex = 2;
            DisableButtons();
            lbl_repair.Visibility = System.Windows.Visibility.Hidden;
            // The shared progress grid is moved into row 2 so it appears beside the repair row;
            // radiothisComputer_Checked moves the same grid to row 1.
            griduninstallprogress.SetValue(Grid.RowProperty, 2);
            lblUninstall.Visibility = System.Windows.Visibility.Hidden;
            griduninstallprogress.Visibility = Visibility.Visible;
            // RemoveAt(1) drops the second child of stackpanelyesno and throws
            // ArgumentOutOfRangeException if the panel holds fewer than two children.
            stackpanelyesno.Children.RemoveAt(1);

            string uninstallKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            // The install log path is looked up first under the Uninstall subkey named after the
            // current version.
            string unstLogPath = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersion, "UnstLogPath");
            if (unstLogPath == null)
            {
                // If that value is missing, the earlier version names are tried in array order and
                // the first non-null value wins. An exception on one key shows a message box and
                // the loop goes on to the next name.
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        unstLogPath = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersionPrevious[i],
                                                "UnstLogPath");
                        if (unstLogPath != null)
                        {
                            break;
                        }
                    }
                    catch (Exception exKey)
                    {
                        System.Windows.Forms.MessageBox.Show("Error UnstLogPath " + exKey.Message + " " + exKey.StackTrace);
                    }
                }
            }

            // When no key has a log path, repair stops here and UpdateMainWindow shows the failure
            // text in the repair row.
            if (unstLogPath == null)
            {
                System.Windows.Forms.MessageBox.Show("Error: Saknar installations LOG fil. Reparation misslyckades.", Vars.vvsdirektVersion);
                UpdateMainWindow("Repair failed");
                return;
            }

            Vars.RepairPath = new System.IO.FileInfo(unstLogPath).Directory.FullName;
            Vars.InstallMode = InstallMode.Repair;
            FileInfo fi = new FileInfo(unstLogPath);
            Vars.IxdeRopath = fi.Directory.FullName;
            // The config file must sit in that folder, named vvsfilename plus "LT.config". If it
            // is missing, the user is told to restore or reinstall and repair ends.
            FileInfo checkconfigfile = new FileInfo(Vars.IxdeRopath + @"\" + Vars.vvsfilename + "LT.config");
            if (!checkconfigfile.Exists)
            {
                System.Windows.Forms.MessageBox.Show(checkconfigfile.FullName + " file deleted. Restore the file from recycle bin or reinstall " + Vars.brandcaption + ".", Vars.vvsdirektVersion);
                UpdateMainWindow("Repair failed");
                return;
            }

            // The lists are emptied before DoReg fills them. LoadProgess reads the entry of the
            // repair key, or acadList[0] when none matches, so DoReg has to leave at least one entry.
            Vars.acadList = new System.Collections.ArrayList();
            Vars.thirdPartyList = new System.Collections.ArrayList();
            Vars.thirdPartyCheck = new System.Collections.ArrayList();
            // DoReg is called only after the three lists have been replaced with empty ones, so
            // entries from an earlier run cannot be picked up.
            Regfun regFun = new Regfun();
            regFun.DoReg();

            // InstallMode is read again after DoReg, so the entry is loaded only if the mode is
            // still Repair at that point.
            if (Vars.InstallMode == InstallMode.Repair)
            {
                string[] str;
                int i;

                // A linear search for the entry whose third field equals RepairRegKey. Without a
                // match the loop ends with i equal to Count.
                for (i = 0; i < Vars.acadList.Count; i++)
                {
                    str = (string[])Vars.acadList[i];

                    if (str[2] == Vars.RepairRegKey)
                    {
                        break;
                    }
                }

                // With Count 3 and no match, i is 3, which is not below Count, so LoadProgess(0)
                // runs. A match at position 1 gives LoadProgess(1).
                LoadProgess(i < Vars.acadList.Count ? i : 0);

            }
           
        }

        private void LoadProgess(int index)
        {
            // Only the CAD entry at index is used. Its fields, as used here, are [0] product
            // name, [1] product path and [2] the Uninstall registry key.
            string[] str = (string[])Vars.acadList[index];
            // For an entry whose lower-cased name contains the tested product text and "2013", the
            // "Version number" value under the entry's own Uninstall key must have a major part of
            // at least 13.
            if (Convert.ToString(str[0]).ToLower().Contains("progecad") == true && Convert.ToString(str[0]).Contains("2013"))
            {
                string progecaduninstID = str[2];
                string prgecadVersion = RFunct.ReadValue(Registry.LocalMachine,progecaduninstID, "Version number");
                // The major part is the text before the first dot: "12.0.4" gives 12, which is
                // below 13 and stops repair; "13.1" gives 13, which passes.
                string[] array = prgecadVersion.Split('.');
                // Convert.ToInt32 throws FormatException when the major part is not numeric. The
                // catch then shows the error and ends repair, the same way as a version that is
                // too old.
                try
                {
                    if (Convert.ToInt32(array[0]) < 13)
                    {
                        System.Windows.Forms.MessageBox.Show("Dett är en äldre version av progeCAD. vänligen uppdatera till senaste version via menyn, Help -> Check for progeCAD update. Version för att installera " + Vars.vvscaption + " är progeCAD 2013", "Version för att installera " + Vars.vvscaption + " är progeCAD 2013");
                        UpdateMainWindow("Repair failed");
                        return;
                    }
                }
                catch (Exception exmsg)
                {
                    System.Windows.Forms.MessageBox.Show(exmsg.Message + " "+ exmsg.StackTrace);
                    UpdateMainWindow("Repair failed");
                    return;
                }
            }


            // A failure to deserialize the .sys file is only shown in a message box. The copy
            // below still starts.
            try
            {
                Class.Serialization TypRec = new Class.Serialization();
                TypRec.DeSerialise(Vars.IxdeRopath + "\\" + Vars.eldirektfilename + ".sys");
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Class.TranferLicBL.DeSerialise " + ex.Message + " " + ex.StackTrace);
            }

            // The registered product name and flag come from the HKCU settings key and are kept in
            // Vars. btn_check_updates_Click later reads AlreadyRegistered from there.
            Vars.RegisteredProductName = RFunct.ReadValue(Microsoft.Win32.Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "CADProgram");
            Vars.AlreadyRegistered = RFunct.ReadValue(Microsoft.Win32.Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "Registered");


            // Stores the chosen entry's product name and path in window members so other handlers
            // can use them.
            CurrentProductName = Convert.ToString(str[0]);
            CurrentCADProductPath = Convert.ToString(str[1]);
            if (Convert.ToString(str[0]) != Vars.RegisteredProductName && Vars.AlreadyRegistered == "true")
            {
            }

            // The wait cursor stays until UpdateMainWindow sets it back to Arrow on the UI thread.
            this.Cursor = Cursors.Wait;
            this.UpdateLayout();
            

            // The choice is a substring test on the lower-cased name: any name containing "lt"
            // anywhere uses RepairCopyfileLT, and every other name uses RepairCopyfile.
            if (Convert.ToString(str[0]).ToLower().Contains("lt"))
            {
                RepairCopyfileLT rc = new RepairCopyfileLT();
                AsyncCopyfile ac = new AsyncCopyfile(rc.copy);
                // BeginInvoke runs the copy delegate on a thread-pool thread. The progress bar,
                // label and dispatcher are passed so the copier can report progress, and callback
                // runs when the copy finishes.
                ac.BeginInvoke(progressBar1,lbl_Progress, this.Dispatcher, new AsyncCallback(callback), null);
            }
            else
            {
                RepairCopyfile rc = new RepairCopyfile();
                AsyncCopyfile ac = new AsyncCopyfile(rc.copy);
                ac.BeginInvoke(progressBar1, lbl_Progress, this.Dispatcher, new AsyncCallback(callback), null);
            }
        }

        /// <summary>
        /// Runs on the worker thread after the copy. The cast to AsyncResult recovers the original
        /// delegate so EndInvoke can return the copy's bool and rethrow any exception the copy
        /// raised.
        /// </summary>
        private void callback(IAsyncResult ar)
        {

            AsyncResult result = (AsyncResult)ar;
            AsyncCopyfile ac = (AsyncCopyfile)result.AsyncDelegate;
            bool copied = ac.EndInvoke(ar);
            // Both outcomes end in UpdateMainWindow, which posts to the dispatcher, so no control
            // is touched from this worker thread.
            if (copied)
            {
                System.Threading.Thread thr = new System.Threading.Thread(
                   () =>
                   {
                       UpdateMainWindow("Ominstallation genomförd.");
                   }
                   );
                thr.Start();
                
            }
            else
            {
                UpdateMainWindow("Repair failed");
            }
        }

        
        /// <summary>
        /// Can be called from any thread. BeginInvoke queues the UI changes at Background priority
        /// and returns at once, so callers do not wait for the window to update.
        /// </summary>
        private void UpdateMainWindow(string msg)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
            new SendOrPostCallback(delegate(object state)
            {
                    // The message goes into lbl_repair. The progress and uninstall grids are
                    // hidden, and the label, the finish button and the open button end up visible.
                    lbl_repair.Content = msg;
                    lbl_repair.Visibility = System.Windows.Visibility.Hidden;
                    lblUninstall.Visibility = System.Windows.Visibility.Hidden;

                    griduninstall.Visibility = System.Windows.Visibility.Hidden;
                    griduninstallprogress.Visibility = Visibility.Hidden;

                    lbl_repair.Visibility = System.Windows.Visibility.Visible;
                    FinishTransferRepair.Visibility = System.Windows.Visibility.Visible;
                    OpenIxdeRoELLTRepair.Visibility = System.Windows.Visibility.Visible;
                    this.Cursor = Cursors.Arrow;
            }), null);
        }


        /// <summary>
        /// Callers must set RowIndex first, because UpdateEffects uses it to choose which row to
        /// leave undimmed. Topmost is cleared and all six action and register buttons are disabled.
        /// </summary>
        private void DisableButtons()
        {
            Topmost = false;
            btn_uninstall.IsEnabled = false;
            btn_transfer.IsEnabled = false;
            btn_repair.IsEnabled = false;
            btn_check_updates.IsEnabled = false;
            btn_register.IsEnabled = false;
            btn_registered.IsEnabled = false;
            UpdateEffects();
        }

        private void UpdateEffects()
        {

            //Get the elements in the grid, which aren't the current selected Index
            UIElement[] collapsedElements = gridUnInstall.Children.Cast<UIElement>().Where(e => Grid.GetRow(e) != RowIndex).ToArray();
            foreach (UIElement element in collapsedElements)
            {
                element.Opacity = .5;
            }
        }

        /// <summary>
        /// Passed to UpdaterBL.CheckForUpdate as the handler for a found update. It shows the
        /// update grid, binds the form's two labels and fills its template strings with the
        /// caption, the new version and the manifest date.
        /// </summary>
        private void ShowUpdateDialog(Version appVersion, Version newVersion, XDocument doc)
        {
            string[] strRegKey = UpdaterBL.GetRegisterKey(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath));//if nothing is returned then no registered product has found.
                        
            gridcheckforupdate.Visibility = Visibility.Visible;
            CheckForUpdate.UpdateForm uf = new CheckForUpdate.UpdateForm();
            uf.label2 = lbllabel1;
            uf.lblInfo = lbllblInfo;

            uf.UpdateAvailable = string.Format(uf.UpdateAvailable,Vars.vvscaption);
            uf.MoreInfoLink = "http://www.IxdeRo.example";
            // The explicit XElement-to-DateTime conversion throws if the date element is missing
            // or is not a valid XML date; otherwise the date is shown as yyyy-MM-dd.
            uf.Info = string.Format(uf.Info, newVersion, ((DateTime)doc.Root.Element("date")).ToString("yyyy-MM-dd"));
            uf.doc = doc;
            // The manifest is also kept in m_manifest for use after this handler returns.
            m_manifest = doc;
        }


        /// <summary>
        /// Starts the updatering.
        /// </summary>
        public void LaunchUpdater(XDocument manifest)
        {
            // The log-path lookup matches the one in btn_repair_Click: the current version key
            // first, then the earlier versions in order.
            gridcheckforupdate.Visibility = Visibility.Hidden;
            gridUpdating.Visibility = Visibility.Visible;
            string uninstallKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            string unstLogPath = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersion, "UnstLogPath");
            if (unstLogPath == null)
            {
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        unstLogPath = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersionPrevious[i],
                                                "UnstLogPath");
                        if (unstLogPath != null)
                        {
                            break;
                        }
                    }
                    catch (Exception exKey)
                    {
                        System.Windows.Forms.MessageBox.Show("Error UnstLogPath " + exKey.Message + " " + exKey.StackTrace);
                    }
                }
            }

            if (unstLogPath == null)
            {
                // Without a log path from any key, EnvironmentExit is called with an error message
                // instead of starting the update.
                EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");
                return;
            }

            // The manifest is saved into the folder of the install log as vvsfilename plus
            // ".manifest", and XDocument.Save replaces any file already there. This happens only
            // while the log file still exists.
            FileInfo fn = new FileInfo(unstLogPath);
            if (fn.Exists)
            {
                //to save manifest file to local folder
                FileInfo fiManifest = new FileInfo(fn.Directory.FullName + @"\" + Vars.vvsfilename + ".manifest");
                string strManifest = fiManifest.FullName;
                manifest.Save(strManifest);

                // The updater form gets this window's dispatcher, labels and second progress bar.
                // OnFormLoadCall is called only after all of its properties are set.
                JarrettVance.Updater.UIUpdateForm uiupdateform = new JarrettVance.Updater.UIUpdateForm(this.Dispatcher);
                // The date element is read as a string and parsed with DateTime.Parse under the
                // current culture, then passed on reformatted as yyyy-MM-dd.
                DateTime dtmanifest = DateTime.Parse((string)manifest.Root.Element("date"));
                uiupdateform.lblTitle = lblTitle;
                uiupdateform.lblInfo = lblStatus;
                uiupdateform.lblStatus = lblLog;
                uiupdateform.progressBar1 = progressBar2;
                uiupdateform.Manifest = strManifest;
                uiupdateform.NewCompileDate = dtmanifest.ToString("yyyy-MM-dd");

                uiupdateform.OnFormLoadCall();
            }
            else
            {
                // A log path recorded in the registry whose file is gone from disk also leads to
                // EnvironmentExit.
                EnvironmentExit("Saknar installations LOG fil. Några filer kunde inte avinstalleras.");
                return;
            }
        }


        private void btn_check_updates_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;


            // RowIndex 3 keeps the update row at full opacity while the other rows are dimmed.
            RowIndex = 3;
            DisableButtons();
            lblCheckForUpdates.Visibility = Visibility.Hidden;
            parentUpdater.Visibility = Visibility.Visible;
            // strRegKey is read only in the CloseCADApp branch below, where its first element
            // names the CAD program that must be closed.
            string[] strRegKey = UpdaterBL.GetRegisterKey(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath));//if nothing is returned then no registered product has found.

            // Only a flag equal to "true", in any case, lets the check go on. A null flag or any
            // other value shows the not-registered text, restores the cursor and returns.
            if (Vars.AlreadyRegistered != null && Vars.AlreadyRegistered.ToLower() == "true")
            {
            }
            else
            {
                parentUpdater.Visibility = Visibility.Hidden;
                lblCheckForUpdates.Visibility = Visibility.Visible;
                lblCheckForUpdates.Content = "Programmet är inte registrerat.\nSökning efter uppdateringar kan endast ske med registrerad licens.\n\nKontakta er återförsäljare eller support@IxdeRo.example för hjälp.";
                this.Cursor = Cursors.Arrow;
                return;
            }

            // For NewVersionAvailable nothing more happens here: parentUpdater stays visible and
            // ShowUpdateDialog has already filled the update grid.
            UpdateStatus res = UpdaterBL.CheckForUpdate(ShowUpdateDialog);
            if (res != UpdateStatus.NewVersionAvailable)
            {
                parentUpdater.Visibility = Visibility.Hidden;
                lblCheckForUpdates.Visibility = Visibility.Visible;
                // Each remaining status sets its own text. A status not listed here leaves
                // lblCheckForUpdates with its previous content.
                if (res == UpdateStatus.UpdateFailed)
                    lblCheckForUpdates.Content = "Problem vid sökning av uppdaterat program, försök senare.";
                else if (res == UpdateStatus.ConnectionError)
                {
                    lblCheckForUpdates.Content = "Datorn saknar internet anslutning.\nAnslut dator till internet och försök igen.";
                }
                else if (res == UpdateStatus.NoUpdate)
                {
                    lblCheckForUpdates.Content = "Er installerade version är " + Vars.SetupVersion + "\nDet finns ingen senare uppdateringar av programmet.\n\nÄr det något problem med programmet? Kontakta support@IxdeRo.example för hjälp.";
                }
                else if (res == UpdateStatus.ChangeVersion)
                {
                    lblCheckForUpdates.Content = "En nyare version av installlerad programvara finns tillgänglig.\nGå till www.IxdeRo.example\nunder program välj programvara.\nFyll i uppgifter för registrering.\nDärefter klicka på knappen Skick.\n\nKlicka på exe filen så startar nedladdning.\nVälj om ni vill spara filen eller påbörja installation direkt.\n\nSe till att CAD programmet är avstängt.\nInstallationen kommer att avinstallera er nuvarnade version och påbörja uppdatering.";
                }
                else if (res == UpdateStatus.CloseCADApp)
                {
                    lblCheckForUpdates.Content = "CAD programmet " + strRegKey[0] + " måste stängas före önskad prosess kan starta.";
                }
                else if (res == UpdateStatus.SetupUpdated)
                {
                    lblCheckForUpdates.Content = "En nyare version av installlerad programvara finns tillgänglig.\nGå till www.IxdeRo.example\nunder program välj programvara.\nFyll i uppgifter för registrering.\nDärefter klicka på knappen Skick.\n\nKlicka på exe filen så startar nedladdning.\nVälj om ni vill spara filen eller påbörja installation direkt.\n\nSe till att CAD programmet är avstängt.\nInstallationen kommer att avinstallera er nuvarnade version och påbörja uppdatering.";
                }
                else if (res == UpdateStatus.ProductExpired)
                {
                    lblCheckForUpdates.Content = "Uppdatering av programmet kan endas utföras under giltig licenstid.\nKontakta återförsäljare för att förlänga licenstiden.";
                }
                else if (res == UpdateStatus.SubscribeVersion)
                {
                    lblCheckForUpdates.Content = "Please subscribe to download updates";
                }
                else if (res == UpdateStatus.PerpetualWithoutSubscription)
                {
                    lblCheckForUpdates.Content = "There is no update found for your " + Vars.vvscaption + " " + Vars.SetupVersion + ".\nNew version " + Vars.SetupVersionFoundinWebserver + " released and its available in below link to test for 30 days.\nPlease contact reseller or support@dalletra.example to purchase.";
                }
                else if (res == UpdateStatus.NewSetupWithinSubscription)
                {
                    lblCheckForUpdates.Content = "There is no update found for your " + Vars.vvscaption + " " + Vars.SetupVersion + ".\nNew version " + Vars.SetupVersionFoundinWebserver + " released and its available in below link.\nPlease contact reseller or support@dalletra.example to get your new serial number to register.";
                }
                

                // These four statuses also hide the main buttons and show the download panel. The
                // two "new setup" statuses get trial-version wording, and the other two get update
                // wording.
                if (res == UpdateStatus.ChangeVersion 
                    || res == UpdateStatus.SetupUpdated 
                    || res == UpdateStatus.NewSetupWithinSubscription 
                    || res == UpdateStatus.PerpetualWithoutSubscription)
                {
                    alluninstallbuttons.Visibility = Visibility.Hidden;
                    parentgridUpdateFailed.Visibility = Visibility.Visible;
                    if(res == UpdateStatus.NewSetupWithinSubscription 
                        || res == UpdateStatus.PerpetualWithoutSubscription)
                    {
                        UpdatedSetupDownloadLink.Content = "Hämta ny version";
                        lblUpdateFailed.Text = "Det finns ingen uppdatering av " + Vars.vvscaption + " " + Vars.SetupVersion + "\n En ny version av " + Vars.vvscaption + " finns nu tillgänglig.";
                        lblUpdateFailed1.Text = 
                            "Klicka på exe filen så startar nedladdning.\n"+
                            "Välj om ni vill spara filen eller påbörja installation direkt.\n\n"+
                            "Innan installation påbörjas se till att CAD programmet är avstängt.\n\n"+
                            "Nya versionen är en 30 dagars test.\n\n"+
                            "Kontakta er återförsäljare eller support@IxdeRo.example för ny licens.";
                    }
                    else
                    {
                        UpdatedSetupDownloadLink.Content = "Hämta uppdatering";
                        lblUpdateFailed.Text = "En nyare version av installerad programvara finns tillgänglig.";
                        lblUpdateFailed1.Text =
                            "Klicka på exe filen så startar nedladdning.\n" +
                            "Välj om ni vill spara filen eller påbörja installation direkt.\n\n" +
                            "Innan installation påbörjas se till att CAD programmet är avstängt.\n\n" +
                            "Installationen kommer att avinstallera er nuvarande version och påbörja uppdatering.";
                    }
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        private void btn_transfer_Click(object sender, RoutedEventArgs e)
        {
          
            // RowIndex 1 keeps the transfer row at full opacity. Nothing is transferred until one
            // of the three radio buttons is checked.
            RowIndex = 1;
            DisableButtons();
            lbl_lictransfer.Visibility = System.Windows.Visibility.Hidden;
            lblRadioButtons.Visibility = System.Windows.Visibility.Visible;
            

        }

        private void hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the site with the browser executable named in the call, not the system default
            // browser.
            Process.Start("iexplore.exe", "http://www.IxdeRo.example");
        }

        private void radiothisComputer_Checked(object sender, RoutedEventArgs e)
        {
            // Sets IsManualExport before the uninstall starts, then moves the shared progress grid
            // into row 1 of the transfer row.
            Vars.IsManualExport = true;
            
            lblRadioButtons.Visibility = System.Windows.Visibility.Hidden;
            griduninstallprogress.SetValue(Grid.RowProperty, 1);
            griduninstallprogress.Visibility = Visibility.Visible;

            // btn_UnInstall_Click is wrapped in an AsyncUnInstall delegate. Its BeginInvoke runs
            // the uninstall on a thread-pool thread, and callbackuninstall runs when it finishes.
            UnInstallWindow.AsyncUnInstall rc = new AsyncUnInstall(btn_UnInstall_Click);
            // showRetry is called before BeginInvoke so the CAD program is closed before the
            // uninstall begins. Cancelling there ends the application.
            showRetry();
            rc.BeginInvoke(this.Dispatcher, new AsyncCallback(callbackuninstall), null);
        }

        public void showRetry()
        {
            //check whether progrmram closed before executing repair
            Process[] cadProcesses = Process.GetProcesses().Where(pr => pr.ProcessName.ToLower() == "acadlt").ToArray();//acadlt
            if (cadProcesses.Length != 0)
            {
                // Each round shows the retry dialog modally. Cancel calls Environment.Exit(0), and
                // any other result scans the process list again, so the loop ends only once no
                // such process remains.
                do
                {
                    frmRetry retryForm = new frmRetry();
                    retryForm.MESSAGE = "Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + Vars.InstalledProductName + " stängas.";
                    System.Windows.Forms.DialogResult result = retryForm.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        Environment.Exit(0);
                    }
                    cadProcesses = Process.GetProcesses().Where(pr => pr.ProcessName.ToLower() == "acadlt").ToArray();//acadlt
                } while (cadProcesses.Length != 0);
            }
        }

        private void callbackuninstall(IAsyncResult ar)
        {

            AsyncResult result = (AsyncResult)ar;
            AsyncUnInstall ac = (AsyncUnInstall)result.AsyncDelegate;
            // EndInvoke completes the asynchronous call and rethrows any exception from the
            // uninstall. The window is then replaced whatever bool it returned.
            bool rCopyfile = ac.EndInvoke(ar);

            System.Threading.Thread thr = new System.Threading.Thread(
               () =>
               {
                   UpdateMainWindowAfterTransfer();
               }
               );
            thr.Start();
        }

        private void UpdateMainWindowAfterTransfer()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
            new SendOrPostCallback(delegate(object state)
            {
                // If getisnewversion accepts the uninstalled path, IxdeRopath takes that path with
                // a trailing backslash, and the new MainWindow then reads it.
                if(getisnewversion(Vars.UnInstalledIxdeRoPath))
                {
                    Vars.IxdeRopath = Vars.UnInstalledIxdeRoPath + "\\";
                }           

                // The new MainWindow is shown before the current instance closes, so at least one
                // window stays open throughout.
                MainWindow window = new MainWindow();
                window.Show();
                getInstance().Close();
            }), null);
        }

        private void radioOtherComputer_Checked(object sender, RoutedEventArgs e)
        {
            // The online transfer sets IsManualExport to false, while the no-internet path sets it
            // to true. Both then hide the main buttons and show the transfer panel with its finish
            // panel hidden.
            Vars.IsManualExport = false; 
            lblRadioButtons.Visibility = System.Windows.Visibility.Hidden;
            
            alluninstallbuttons.Visibility = Visibility.Hidden;
            parentgridTransferLic.Visibility = Visibility.Visible;
            StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Hidden;

            TransferLicOtherComputer();
        }
        
        private void radioOtherComputerNoInternet_Checked(object sender, RoutedEventArgs e)
        {
            Vars.IsManualExport = true; 
            lblRadioButtons.Visibility = System.Windows.Visibility.Hidden;
            
            alluninstallbuttons.Visibility = Visibility.Hidden;
            parentgridTransferLic.Visibility = Visibility.Visible;
            StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Hidden;

            TransferLicOtherComputerNoInternet();
        }

        private void TransferLicOtherComputer()
        {
            RegistryKey rk = Registry.CurrentUser;
            // CreateSubKey opens regPath under HKCU with write access, or creates it if missing,
            // so rk is not null below.
            rk = rk.CreateSubKey(regPath);

            string B = (string)rk.GetValue("Registered");
            string Exported = (string)rk.GetValue("Exported");

            // B ends up "true" only when Registered is "true" and Exported is not "true".
            // Registered "True" with Exported "false" loads the transfer form; Registered "true"
            // with Exported "TRUE" shows the evaluation text and disables the transfer button.
            if (rk.GetValue("Registered") == null)//never been registered
            {
                B = "";
            }

            if (rk.GetValue("Exported") != null)
            {
                if (Exported.ToLower() == "true")
                    B = "";//if transferet then default license be set to demo. since last time when it was uninstalled serialkey removed.
            }
            rk.Close();

            // Convert.ToString turns a null B into an empty string, so this comparison cannot
            // throw.
            if (Convert.ToString(B).ToLower() != "true")
            {
                RichTextLog.AppendText(Vars.vvscaption + " körs nu i utvärderingsläge.");
                RichTextLog.AppendText("Flytt av licens mellan olika arbetsstationer kan endast genomföras med registrerad licens.");
                RichTextLog.AppendText("Tips! Vill ni testa programmet på en annan dator är det bara att installera programmet och köra i 30 dagar i utvärderingsläge. Mvh IxdeRo.example");
                btn_transfer_lic.IsEnabled = false;
            }
            else
            {
                frmLicTransfer_Load();
            }
        }

        private void TransferLicOtherComputerNoInternet()
        {
            // Uses the same Registered and Exported rule as TransferLicOtherComputer. Here the key
            // stays open to the end, because the unregistered branch still reads SerialKey.
            RegistryKey rk = Registry.CurrentUser;
            rk = rk.CreateSubKey(regPath);

            string B = (string)rk.GetValue("Registered");
            string Exported = (string)rk.GetValue("Exported");

            if (rk.GetValue("Registered") == null)//never been registered
            {
                B = "";
            }

            if (rk.GetValue("Exported") != null)
            {
                if (Exported.ToLower() == "true")
                    B = "";//if transferet then default license be set to demo. since last time when it was uninstalled serialkey removed.
            }

            if (Convert.ToString(B).ToLower() != "true")
            {
                // A stored serial key while B is not "true", for example with Exported "true", is
                // treated as a deregistration already done. The completion text and the finish
                // panel are shown instead of the evaluation text.
                string serialkey = (string)rk.GetValue("SerialKey");
                if (string.IsNullOrEmpty(serialkey))
                {
                    RichTextLog.AppendText(Vars.vvscaption + " körs nu i utvärderingsläge.");
                    RichTextLog.AppendText("Flytt av licens mellan olika arbetsstationer kan endast genomföras med registrerad licens.");
                    RichTextLog.AppendText("Tips! Vill ni testa programmet på en annan dator är det bara att installera programmet och köra i 30 dagar i utvärderingsläge. Mvh IxdeRo.example");
                    btn_transfer_lic.IsEnabled = false;
                }
                else
                {//transfer licence
                    btn_transfer_lic.IsEnabled = false;
                    this.Cursor = Cursors.Arrow;
                    // The log is cleared first so only the completion lines, including the serial
                    // key, are shown.
                    RichTextLog.Document.Blocks.Clear();
                    AppendToRichTextBoxNoNewLine(RichTextLog, "Avregistrering av " + Vars.vvscaption + " har genomförts.");
                    AppendToRichTextBox(RichTextLog, "Denna fil skall skickas till IxdeRo support för licensåterlämning.");
                    AppendToRichTextBox(RichTextLog, "Ni måste skicka denna via e-post till registrering@IxdeRo.example");
                    AppendToRichTextBox(RichTextLog, "Med inskickad fil kan IxdeRo Support låsa upp en licens för att användas i annan dator.");
                    AppendToRichTextBox(RichTextLog, "IxdeRo licensen på denna dator är borttagen. Nu kan ni installera och registrera denna licens av " + Vars.vvscaption + " Serial no: " + serialkey + " på annan dator. ");
                    lblExportTransfer.Visibility = System.Windows.Visibility.Collapsed;
                    StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Visible;
                    OpenIxdeRoELLT.Visibility = System.Windows.Visibility.Visible;
                    btnSaveFinishTransfer.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {//OtherComputerNoInternet
                // A registered product that has not been exported gets the return-file
                // instructions and the transfer button disabled, and then goes to
                // frmLicTransfer_Load_NoInternet.
                RichTextLog.AppendText("För att avregistrera " + Vars.vvscaption + " och skapa en returfil för er licens klicka på knappen \"Skapa returfil för licens\". Annars klicka på avsluta.");
                btn_transfer_lic.IsEnabled = false;
                frmLicTransfer_Load_NoInternet();
            }
            rk.Close();
        }

        private void frmLicTransfer_Load_NoInternet()
        {
            // The branch depends on the visible text of OpenIxdeRoELLT starting with
            // "avinstallera", in any case. Changing that button text changes which path runs.
            if (OpenIxdeRoELLT.Content.ToString().ToLower().StartsWith("avinstallera"))
            {
                // On a true result, Window_Loaded is called with null sender and arguments to
                // reset the main view, and the transfer panels give way to the main buttons.
                if (btnTransfer_Click_NoInternet())
                {
                    Window_Loaded(null, null);
                    parentgridTransferLic.Visibility = Visibility.Hidden;
                    gridTransferLic.Visibility = Visibility.Hidden;
                    alluninstallbuttons.Visibility = Visibility.Visible;

                    RegistryKey rk = Registry.CurrentUser;
                    rk = rk.CreateSubKey(regPath);

                    string serialkey = string.Empty;
                    // The serial key is read only for the summary message. It stays an empty
                    // string when the value is missing.
                    if (rk.GetValue("SerialKey") != null)
                    {
                        serialkey = (string)rk.GetValue("SerialKey");
                    }
                    rk.Close();

                    System.Text.StringBuilder sbcheck = new System.Text.StringBuilder();
                    sbcheck.AppendLine("Avregistrering av " + Vars.vvscaption + " har genomförts");
                    sbcheck.AppendLine("IxdeRo licensen på denna dator är borttagen.");
                    sbcheck.AppendLine("Nu kan ni installera och registrera denna licens av " + Vars.vvscaption + " Serial no: " + serialkey + " på annan dator");
                    System.Windows.Forms.MessageBox.Show(sbcheck.ToString(), Vars.vvscaption);
                    // Once the message box is closed, the uninstall starts at once through its
                    // click handler, with null sender and arguments.
                    btn_uninstall_Click(null, null);
                }
                else
                {
                    Window_Loaded(null, null);
                    parentgridTransferLic.Visibility = Visibility.Hidden;
                    gridTransferLic.Visibility = Visibility.Hidden;
                    alluninstallbuttons.Visibility = Visibility.Visible;
                    // On a false result the main view is reset, RowIndex 4 dims every row but the
                    // uninstall row, and the uninstall label gets the text saying the export was
                    // cancelled.
                    RowIndex = 4;
                    DisableButtons();
                    lbl_uninstall.Visibility = System.Windows.Visibility.Hidden;
                    lbl_uninstall.Content = "Exportera " + Vars.vvscaption + " licens har avbrutits";
                }

            }
            else
            {
                // When the button text does not start with "avinstallera", the export button is
                // shown, the export label gets its caption and the log box becomes read-only.
                btn_transfer_lic.Visibility = System.Windows.Visibility.Visible;
                lblExportTransfer.Content = "Exportera " + Vars.vvscaption + " licens";
                RichTextLog.IsReadOnly = true;
            }

            // These lines run after either branch, including after the uninstall has started. They
            // always show the finish panel and collapse OpenIxdeRoELLT.
            StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Visible;
            OpenIxdeRoELLT.Visibility = System.Windows.Visibility.Collapsed;
            btnSaveFinishTransfer.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
