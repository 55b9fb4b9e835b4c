/*
 * Provides the entry points a host calls into: opening a PDF manual, checking and registering a
 * license, applying default settings, and opening the main window. Most entry points first reload
 * the executing assembly's own configuration file into shared GblVal fields, so they can be called
 * independently. License state lives in three places that ValidateLicense cross-checks: a
 * serialized .sys file under AppPath, a per-user key under HKEY_CURRENT_USER, and a machine key
 * under HKEY_LOCAL_MACHINE. A missing value or a mismatch among them blacklists the license.
 * Results go back as 0 for success and 1 for failure.
 */
using iutility;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace brandui
{
    public static class BrandUIClass
    {

        /// <summary>
        /// Always returns 0, whatever ShowPDFfile does; problems there show up as a message box or
        /// an exception instead.
        /// </summary>
        public static int Command1()
        {
            ShowPDFfile();
            return 0;
        }

        public static void ShowPDFfile()
        {
           
            // The manual is opened only when a matching reader appears in the uninstall registry;
            // otherwise the user sees a message and no configuration is loaded.
            if (!IsAdobeInstalled())
                System.Windows.Forms.MessageBox.Show("Acrobat Reader för att läsa manualen till IxdeRo BRAND");
            else
            {

                // OpenExeConfiguration is given the path of the executing assembly, so when this
                // code is loaded as a library inside a host, the .config beside this assembly is
                // read rather than the host's.
                FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

                GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);


                // For a missing appSettings key the indexer returns null and .Value throws, so all
                // three keys must be present.
                GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
                GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
                GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;

                // Starting the PDF by its path relies on the shell's file association to pick the
                // viewer, which is why a reader is looked for first.
                string file = GblVal.AppPath + @"\CADdirekt_BRAND_Manual.pdf";
                    Process proc = new Process();
                    proc.StartInfo.FileName = file;
                    proc.Start();
            }
        }

        /// <summary>
        /// Scans the uninstall keys under HKEY_LOCAL_MACHINE for a DisplayName containing any of
        /// the three reader phrases, lowercasing first so case does not matter; on a 64-bit system
        /// it also scans the Wow6432Node view if the first pass found nothing.
        /// </summary>
        public static bool IsAdobeInstalled()
        {
            String rootKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            bool is_adobe_installed = false;
            using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(rootKeyName))
            {
                foreach (string subKeyName in rootKey.GetSubKeyNames())
                {
                    using (RegistryKey subKey = rootKey.OpenSubKey(subKeyName))
                    {
                        try
                        {
                            // A subkey without DisplayName gives null from GetValue, and ToString
                            // on it throws; the empty catch skips that entry and scanning
                            // continues.
                            if (subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe reader") || subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe acrobat reader") || subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe acrobat"))
                            {
                               
                                is_adobe_installed = true;
                                // The break leaves only the subkey loop; the flag then stops the
                                // second scan below from running.
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }
            if (!is_adobe_installed)
            {
                // On 64-bit Windows, 32-bit programs register under Wow6432Node, so a reader
                // installed that way is visible only in this second view.
                if(GblVal.Is64BitOperatingSystem)
                {
                    rootKeyName = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                    using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(rootKeyName))
                    {
                        foreach (string subKeyName in rootKey.GetSubKeyNames())
                        {
                            using (RegistryKey subKey = rootKey.OpenSubKey(subKeyName))
                            {
                                try
                                {
                                    if (subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe reader") || subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe acrobat reader") || subKey.GetValue("DisplayName").ToString().ToLower().Contains("adobe acrobat"))
                                    {
                                       
                                        is_adobe_installed = true;
                                        break;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                        }
                    }
                }
            }
            return is_adobe_installed;

        }
        /// <summary>
        /// Opens the registration dialog modally, centered on the primary screen and kept on top,
        /// but only when the .sys file deserializes to a non-null object.
        /// </summary>
        public static void RegisterProductStartMenu()
        {
            FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);


            GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
            GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
            GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;
            
                                                                                   
            Secure sec = new Secure();
            string sysfilename = GblVal.AppPath + "\\" + GblVal.brandfilename + ".sys";
            GblVal.IxdeRoReg = GblVal.DeserialiseObject<IxdeRoRegistry>(sysfilename);
            if (GblVal.IxdeRoReg != null)
            {
                // The dialog receives the password read from the per-user settings key together
                // with that key path, the same path ValidateLicense reads.
                SecureApp.Form1 form1 = new SecureApp.Form1(sec.GetPassword("Software\\" + GblVal.brandfilename + "\\Settings"), "Software\\" + GblVal.brandfilename + "\\Settings");
                form1.StartPosition = FormStartPosition.Manual;
                // With a 1920x1080 screen and a 400x300 form the location is (960-200, 540-150) =
                // (760, 390).
                form1.Location = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Width / 2 - form1.Width / 2, Screen.PrimaryScreen.Bounds.Height / 2 - form1.Height / 2);
                form1.TopMost = true;
                form1.ShowDialog();
            }
        }
        /// <summary>
        /// Same as RegisterProductStartMenu, except the dialog is shown modelessly with default
        /// placement, so this call returns while the form stays open.
        /// </summary>
        public static void RegisterProduct()
        {
            FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);


            GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
            GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
            GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;
           
            Secure sec = new Secure();

            string globalpath = "Software\\" + GblVal.brandfilename + "\\Settings";
            string sysfilename = GblVal.AppPath + "\\" + GblVal.brandfilename + ".sys";
            GblVal.IxdeRoReg = GblVal.DeserialiseObject<IxdeRoRegistry>(sysfilename);
            if (GblVal.IxdeRoReg != null)
            {
                SecureApp.Form1 form1 = new SecureApp.Form1(sec.GetPassword(globalpath), "Software\\" + GblVal.brandfilename + "\\Settings");
                form1.Show();
            }
            
        }
        /// <summary>
        /// Returns 0 when all checks pass and the trial algorithm accepts, or when a blacklisted
        /// user goes through the registration dialog and it returns OK; returns 1 in every other
        /// case.
        /// </summary>
        public static int ValidateLicense()
        {
            try
            {
                // FileMode.Create truncates the log on every validation run; AppPath here still
                // holds whatever an earlier call left in it, and any failure is swallowed so
                // validation goes on.
                using (System.IO.FileStream fs = new System.IO.FileStream(GblVal.AppPath + "\\\\Log.txt", System.IO.FileMode.Create))
                {
                    using (StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.UTF8))
                    {
                        writer.WriteLine(DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") + " Validation Starts here");
                    }

                }
            }
            catch (Exception ex)
            {
                Exception e = ex;
            }
            FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);


            GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
            GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
            GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;
           
            // Path of the per-user settings key, relative to HKEY_CURRENT_USER, used for all reads
            // and writes below.
            string globalpath = "Software\\" + GblVal.brandfilename + "\\Settings";
 
            Secure sec = new Secure();
            GblVal.AppendLog("after Secure " + globalpath);
            sec.globalPath = globalpath;
            GblVal.AppendLog("after globalPath " + globalpath);
            string sysfilename = GblVal.AppPath + "\\" + GblVal.brandfilename + ".sys";
            GblVal.AppendLog("after sysfilename " + sysfilename);
            bool blackList = false;
            // A null result from deserialization is enough on its own to blacklist.
            IxdeRoRegistry cadreg = GblVal.DeserialiseObject<IxdeRoRegistry>(sysfilename);
            GblVal.IxdeRoReg = cadreg;
            GblVal.AppendLog("DeserialiseObject completed");
            if (cadreg == null)
            {
                blackList = true;
                GblVal.AppendLog("IxdeRoReg is null ");
            }
            var keyname = globalpath;
            if (GblVal.IxdeRoReg != null)
            {
                if(GblVal.IxdeRoReg.WindowsUserName != Environment.UserDomainName + "\\" + Environment.UserName )
                {
                    try
                    {
                        CopySysFileToReg(keyname);
                        GblVal.AppendLog("CopySysFileToReg done, OpenSubKey ");
                    }
                    catch (Exception ex)
                    {
                        Exception e = ex;
                        GblVal.AppendLog("Error CopySysFileToReg " + e.Message);
                    }

                }
               
            }
            // regKeyName is used only in log lines and falls back to the relative path when the
            // key does not exist.
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyname);
            string regKeyName = regKey != null ? regKey.Name : keyname;
            var RegWindowsUninstallPath = "Software\\microsoft\\windows\\currentversion\\uninstall\\{57406ABE-89B7-4DC9-A508-A57DE68F245D}";
            // The Wow6432Node path is the one actually queried below.
            RegWindowsUninstallPath = "Software\\wow6432node\\microsoft\\windows\\currentversion\\uninstall\\{57406ABE-89B7-4DC9-A508-A57DE68F245D}";
           
            // This branch only logs; it does not change which path is used.
            if (GblVal.ParentModuleName.ToLower() == "icad" && GblVal.Is64BitOperatingSystem)
            {
                GblVal.AppendLog("icad & x64");
            }
            RegistryKey regKeywinunintall = Registry.LocalMachine.OpenSubKey(RegWindowsUninstallPath);
            if (regKey == null || regKeywinunintall == null)
            {
                blackList = true;
                GblVal.AppendLog("regKey == null || regKeywinunintall == null " + regKeyName);
            }
            // Registry.GetValue returns the default "Not Exist" for a missing value and null for a
            // missing key; Convert.ToString turns null into an empty string, so the tests below
            // catch both cases.
            string installvalue = Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\" + keyname, "Install", "Not Exist"));
            if (installvalue == null || installvalue == string.Empty || installvalue == "Not Exist")
            {
                blackList = true;
                GblVal.AppendLog("installvalue == null || installvalue == string.Empty || installvalue == \"Not Exist\" " + regKeyName);
            }
            string usevalue = Convert.ToString(Registry.GetValue(@"HKEY_CURRENT_USER\" + keyname, "Use", "Not Exist"));

            if (usevalue == null || usevalue == string.Empty || usevalue == "Not Exist")
            {
                blackList = true;
                GblVal.AppendLog("usevalue == null || usevalue == string.Empty || usevalue == \"Not Exist\" " + regKeyName);
            }
            // Any difference between the registry and the .sys file blacklists, e.g. Install "A"
            // in the registry against "B" in the file.
            if (cadreg != null)
            {
                if (installvalue != cadreg.Install)
                {
                    blackList = true;
                    GblVal.AppendLog("(installvalue != cadreg.Install) " + regKeyName);
                    GblVal.AppendLog("(installvalue != cadreg.Install) " + installvalue + " " + cadreg.Install);
                }

                if (usevalue != cadreg.Use)
                {
                    blackList = true;
                    GblVal.AppendLog("(usevalue != cadreg.Use) " + regKeyName);
                    GblVal.AppendLog("(usevalue != cadreg.Use) " + usevalue + " " + cadreg.Use);
                }
                GblVal.AppendLog("cadreg != null " + regKeyName);
            }
            // An absent machine key already set the flag above, so these comparisons run only when
            // it exists.
            if (regKeywinunintall != null)
            {
                var installwinvalue = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + RegWindowsUninstallPath, "Install", "Not Exist"));
                var usewinvalue = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + RegWindowsUninstallPath, "Use", "Not Exist"));		
                if (installwinvalue == null || usewinvalue == null || installwinvalue == string.Empty || usewinvalue == string.Empty || installwinvalue == "Not Exist" || usewinvalue == "Not Exist")
                {
                    blackList = true;
                    GblVal.AppendLog("installwinvalue == \"Not Exist\" || usewinvalue == \"Not Exist\" " + regKeyName);
                    
                }
                
                // Only Install is compared between the user and machine keys; Use is checked there
                // for presence only.
                if (installvalue != installwinvalue)
                {
                    blackList = true;
                    GblVal.AppendLog("installvalue != installwinvalue " + regKeyName);
                    GblVal.AppendLog("installvalue != installwinvalue " + installvalue + " " + installwinvalue);
                }
            }
            // Checks accumulate into one flag instead of returning early, so every failing
            // condition is logged in a single run.
            if (blackList)
            {
                GblVal.AppendLog("UIClass.cs Black");
                // These in-memory flags are not written back to the .sys file on this path.
                if (GblVal.IxdeRoReg != null)
                {
                    GblVal.IxdeRoReg.Registered = "false";
                    GblVal.IxdeRoReg.Black = "true";
                }
                sec.blackList();

                DialogResult dialogResult = System.Windows.Forms.DialogResult.No;
                // Only a Yes here followed by OK from the registration dialog turns the result
                // into 0.
                using (FrmDateInterrupt frm = new FrmDateInterrupt())
                {
                    dialogResult = frm.ShowDialog();
                }
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    // An empty string is passed as the password here, not the stored one.
                    var form1 = new SecureApp.Form1(string.Empty, keyname);
                    DialogResult form1Result = form1.ShowDialog();
                    if (form1Result == System.Windows.Forms.DialogResult.OK)
                        return 0;
                    else
                        return 1;
                }
                else
                    return 1;
            }
            else
            {
                // cadreg is non-null here because a null result set the flag earlier, so the
                // writes below cannot dereference null.
                GblVal.IxdeRoReg = cadreg;

                bool flag_trial = sec.Algorithm(sec.GetPassword(keyname),keyname);
                GblVal.AppendLog("Validation completed");
                GblVal.IxdeRoReg.WindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
                GblVal.SerialiseObject<IxdeRoRegistry>(GblVal.IxdeRoReg, sysfilename);
                GblVal.AppendLog("SerialiseObject completed");
                if (flag_trial)
                {
                    try
                    {
                        // The result of AddSupportPath, and any exception from it, is only logged;
                        // validation still returns 0.
                        bool flageSupportPath = DLLWrapper.AddSupportPath();
                        if (flageSupportPath)
                        {
                            GblVal.AppendLog("Validateion success! and DLLWraper.AddSupportPath() success");
                        }
                        else
                        {
                            GblVal.AppendLog("Validateion success! and DLLWraper.AddSupportPath() failed");
                        }

                    }
                    catch (Exception ex)
                    {
                        Exception e = ex;
                        GblVal.AppendLog("Validateion success! and DLLWraper.AddSupportPath() failed " + e.Message + " " + e.StackTrace);
                    }
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
        }
        /// <summary>
        /// Opens or creates the per-user key and writes the fields of the shared GblVal.IxdeRoReg
        /// into it, so that object must already be set.
        /// </summary>
        static void CopySysFileToReg(string abc)
        {
            RegistryKey myKey = Registry.CurrentUser.CreateSubKey(abc);
            myKey.SetValue("Address", GblVal.IxdeRoReg.Address);
            // Black is written only when it is "true", so an existing Black value in the key is
            // left untouched otherwise.
            if (GblVal.IxdeRoReg.Black == "true")
                myKey.SetValue("Black", GblVal.IxdeRoReg.Black);
            myKey.SetValue("CADProgram", GblVal.IxdeRoReg.CADProgram);
            myKey.SetValue("CompanyName", GblVal.IxdeRoReg.CompanyName);
            myKey.SetValue("DaysLeft", GblVal.IxdeRoReg.DaysLeft);
            myKey.SetValue("Email", GblVal.IxdeRoReg.Email);
            myKey.SetValue("Install", GblVal.IxdeRoReg.Install);
            myKey.SetValue("Password", GblVal.IxdeRoReg.Password);
            myKey.SetValue("Phone", GblVal.IxdeRoReg.Phone);
            myKey.SetValue("Registered", GblVal.IxdeRoReg.Registered);
            myKey.SetValue("SerialKey", GblVal.IxdeRoReg.SerialKey);
            myKey.SetValue("Use", GblVal.IxdeRoReg.Use);
            myKey.SetValue("UserName", GblVal.IxdeRoReg.UserName);
           
    
    }
        /// <summary>
        /// Loads configuration into the shared GblVal fields, then fetches the text style list and
        /// sets environments, in that order.
        /// </summary>
        public static void SetDefaultSettings()
        {
            FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);


            GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
            GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
            GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;
            iutility.DLLWrapper.GetTextStyleList();
            SetDefaultSettingsBL.SetEnvironments();
        }
        /// <summary>
        /// Stores the tab index and the two strings in GblVal, where the parameterless overload
        /// reads them.
        /// </summary>
        public static void RunUI(int mainTabIndex, string brand, string klass)
        {
            GblVal.MainTabIndex = mainTabIndex;
            GblVal.brand = brand;
            GblVal.klass = klass;
            RunUI();
        }
        public static void RunUI()
        {
            // Nulls, such as from a native caller passing no string, become empty strings before
            // the main form opens.
            if (GblVal.brand == null)
                GblVal.brand = string.Empty;
            if (GblVal.klass == null)
                GblVal.klass = string.Empty;
            try
            {
                FileInfo f1 = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

                 // These Application calls throw once a window exists in the process, as when a
                 // host already has forms open; the empty catch lets the UI open anyway.
                 try
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                }
                catch
                {
                }
                // Handlers stay attached only while the dialog runs and are removed in finally, so
                // repeated RunUI calls do not stack duplicates.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(DomainExceptionHandler);

                 GblVal.LocalConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(f1.FullName);

               
                GblVal.ParentModuleName = GblVal.LocalConfiguration.AppSettings.Settings["ParentModuleName"].Value;
                GblVal.AppPath = GblVal.LocalConfiguration.AppSettings.Settings["configPath"].Value;
                GblVal.SlowSpeedCutOff = GblVal.LocalConfiguration.AppSettings.Settings["SlowSpeedCutOff"].Value;
                using (frmMain frmMain = new frmMain())
                {
                    
                    frmMain.ShowDialog();
                }
            }
            catch (FormatException formatException)
            {
                // Errors from loading configuration or running the form, including a missing
                // appSettings key, end in a message box with time, message and stack trace instead
                // of reaching the caller.
                string message = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + " >> " + formatException.Message + Environment.NewLine + formatException.StackTrace + Environment.NewLine;
                MessageBox.Show(message);
            }
            catch (Exception exception)
            {
                string message = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + " >> " + exception.Message + Environment.NewLine + exception.StackTrace + Environment.NewLine;
                MessageBox.Show(message);
            }
            finally
            {
                // A new delegate to the same static method compares equal to the one added above,
                // so this removes it.
                Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(ThreadExceptionHandler);
                AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(DomainExceptionHandler);
            }
           
        }
        /// <summary>
        /// With CatchException mode set, UI-thread exceptions arrive here and are reported without
        /// ending the application.
        /// </summary>
        public static void ThreadExceptionHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            string message = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + " >> " + e.Exception.Message + Environment.NewLine + e.Exception.StackTrace + Environment.NewLine;
            MessageBox.Show(message);

        }
        /// <summary>
        /// Only reports; an exception reaching this handler still ends the process after the
        /// message box closes.
        /// </summary>
        public static void DomainExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = (Exception)e.ExceptionObject;
            string message = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss") + " >> " + exception.Message + Environment.NewLine + exception.StackTrace + Environment.NewLine;
            MessageBox.Show(message);
        }
    }
}
