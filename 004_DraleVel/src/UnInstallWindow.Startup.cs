/*
 * Runs the uninstaller's startup checks and fills its window with version and licence state read
 * from the registry. Window_Loaded finds the install log path under the machine's uninstall
 * entries, checks the files beside it, reads the installed config's CompileDate and Version, and
 * then sets the register, registered and extension controls from current-user values. Any failed
 * requirement goes to EnvironmentExit, which shows a cleanup dialog and ends the process. On OK in
 * that dialog, with both closed flags set, the program relaunches itself elevated. Cleanup runs
 * CleanUp asynchronously through a delegate, and its callback hands the result to Vars.cleanupwpf.
 * The helpers near the end compare the Exported and Expired values across the profiles loaded
 * under HKEY_USERS.
 */
namespace DraleVel
{
  using IxdeRoCleanup;

  using Microsoft.Win32;

  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Management;
  using System.Reflection;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Threading;

  public partial class UnInstallWindow
    : Window
  {
    /// <summary>
    /// Every missing requirement ends in EnvironmentExit. Every branch of EnvironmentExit ends in
    /// Environment.Exit, so the return statements after those calls are not reached in normal flow.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Any exception not caught by an inner handler lands in the outer catch, which exits with a
      // generic error message. That includes a bad date, a non-numeric argument, or a null
      // FileDescription.
      try
      {
        OpenIxdeRoELLT.Content = "Starta IxdeRo BRAND LT";
        Topmost = true;

        string regUnInstKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        // A null result is treated as "no entry for this version". The previous version names are
        // then tried in array order, and the first non-null path wins.
        string UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, regUnInstKeyPath + @"\" + Vars.syvetiaVersion, "UnstLogPath");
        if (UnstLogPath == null)
        {
          // In case this new version was installed on top of previous again.
          for (int i = 0; i < Vars.syvetiaVersionPrevious.Length; i++)
          {
            try
            {
              UnstLogPath = RFunct.ReadValue(Registry.LocalMachine, regUnInstKeyPath + @"\" + Vars.syvetiaVersionPrevious[i], "UnstLogPath");
              if (UnstLogPath != null)
              {
                break;
              }
            }
            catch (System.Exception ex)
            {
              // A failed read only shows the error. The loop then moves on to the next previous
              // version.
              System.Windows.Forms.MessageBox.Show("Error UnstLogPath " + ex.Message + " " + ex.StackTrace);
            }

          }
        }

        if (UnstLogPath == null)
        {
          EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");

          return;
        }

        // The uninstall log's folder is treated as the install folder, and every later path is
        // built from it.
        FileInfo psluninstFinfo = new FileInfo(UnstLogPath);

        // Stored for CheckFilesIsInOpen, which does nothing while this is null or its folder is gone.
        this.mpsluninstFinfo = psluninstFinfo;

        if (!psluninstFinfo.Exists)
        {
          EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");

          return;
        }

        // This brandui.exe may not exist; the config step below creates a temporary empty file in
        // its place.
        FileInfo psluninstexeFinfo = new FileInfo(psluninstFinfo.Directory.FullName + "\\brandui.exe");
        FileInfo thisUninstaller = new FileInfo(Assembly.GetExecutingAssembly().Location);

        // The folders are compared case-insensitively. When the uninstaller runs from a different
        // folder, Copyfile.readResDest is given the resource name brandui.dll and a destination in
        // the install folder.
        if (thisUninstaller.Directory.FullName.ToLower() != psluninstFinfo.Directory.FullName.ToLower())
        {
          Copyfile copy = new Copyfile();
          copy.readResDest("brandui.dll", psluninstFinfo.Directory.FullName + "\\brandui.dll", Assembly.GetExecutingAssembly());
        }

        // A file named after Vars.brandfilename with an .in extension must exist next to
        // brandui.exe. Its absence is reported as modified or deleted files.
        FileInfo psluninstexeFinfoin = new FileInfo(psluninstexeFinfo.Directory.FullName + "\\" + Vars.brandfilename + ".in");
        if (!psluninstexeFinfoin.Exists)
        {
          EnvironmentExit("Error: Några filer har blivit modifierade eller raderade.");
          return;
        }

        UpdateUninstallLabel();
        // This can end the process if the CAD process is running.
        CheckCADIsInOpen();

        // These Vars defaults are shown when the installed exe has no config file.
        string ConfigCompileDate = Vars.ConfigCompileDate;
        string Version = Vars.SetupVersion;

        bool IsTempChanged = false;

        // OpenExeConfiguration(path) needs an existing executable at that path. An empty
        // placeholder is therefore written, and IsTempChanged makes the finally block delete it.
        if (!File.Exists(psluninstexeFinfo.FullName))
        {
          TextWriter tx = new StreamWriter(psluninstexeFinfo.FullName);
          tx.Close();

          IsTempChanged = true;
        }

        bool isConfigUpdated = false;

        try
        {
          if (File.Exists(psluninstexeFinfo.FullName.Replace(".exe", ".exe.config")))
          {
            System.Configuration.Configuration appConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(psluninstexeFinfo.FullName);

            // The installed config must hold both CompileDate and Version keys. A missing key
            // throws, and the outer catch then starts cleanup, after the placeholder is deleted.
            ConfigCompileDate = appConfig.AppSettings.Settings["CompileDate"].Value;
            Version = appConfig.AppSettings.Settings["Version"].Value;

            // DateTime.Parse uses the current culture. The flag is set only when the date built
            // into this uninstaller is later than the installed CompileDate, and it triggers the
            // transfer at the end of this method.
            if (DateTime.Parse(Vars.ConfigCompileDate) > DateTime.Parse(ConfigCompileDate))
            {
              isConfigUpdated = true;
            }
          }
        }
        finally
        {
          if (IsTempChanged)
            File.Delete(psluninstexeFinfo.FullName);
        }

        lblcompiledate.Content = ConfigCompileDate;
        lblVersion.Content = Version;

        // The first element is the executable path, so a length of 2 means exactly one argument.
        // That argument must parse as an integer, and only the value 1 starts the transfer at
        // once.
        string[] args = System.Environment.GetCommandLineArgs();
        if (args.Length == 2)
        {
          if (Convert.ToInt32(args[1]) == 1)
          {
            this.btn_transfer_Click(null, null);
          }
        }

        this.lblStatus.Content = string.Format("{0} to version {1} from {2}", Vars.vvscaption, Version, ConfigCompileDate);

        // The setup exe's FileDescription has the product name removed and is trimmed. For
        // example, "Name 1.4" becomes "1.4", which starts with "1." and so skips copying the
        // registry values.
        bool showCopyReg = true;
        if (File.Exists(psluninstFinfo.Directory.FullName + "\\" + Vars.setupname + ".exe"))
        {
          FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(psluninstFinfo.Directory.FullName + "\\" + Vars.setupname + ".exe");
          string val = fvi.FileDescription.ToLower().Replace(Vars.syvetiaWithoutVersion.ToLower(), string.Empty);
          if (val.Trim().StartsWith("1."))
          {
            showCopyReg = false;
          }
        }

        if (showCopyReg)
        {
          CopyRegFromHKUser(psluninstFinfo);
        }

        string expired = RFunct.ReadValue(Microsoft.Win32.Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "Expired");

        string exported = RFunct.ReadValue(Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "Exported");
        // The installation counts as unregistered when Exported is "true" in this user's hive, in
        // the profile for Vars.getSID, and in every other loaded profile.
        if (exported != null && exported.ToLower() == "true" && this.IsExportedInStandardUser() && this.IsExportedInAllUser())
        {
          Vars.AlreadyRegistered = "false";
        }
        else
        {
          // A missing Registered value becomes "false", so later ToLower calls never see null.
          Vars.AlreadyRegistered = RFunct.ReadValue(Microsoft.Win32.Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "Registered");

          if (Vars.AlreadyRegistered == null)
            Vars.AlreadyRegistered = "false";

          // A registered installation has its Exported value removed. Any failure to remove it is
          // ignored.
          if (Vars.AlreadyRegistered.ToLower() == "true")
          {
            try
            {
              DeleteKey("Exported");
            }
            catch (System.Exception)
            {
            }
          }
        }

        // In the registered layout, the register controls are replaced by the registered ones and
        // the extension grid is shown.
        if (Vars.AlreadyRegistered != null && Vars.AlreadyRegistered.ToLower() == "true")
        {
          btn_registered.Visibility = Visibility.Visible;
          lbl_registered.Visibility = Visibility.Visible;
          lbl_registered_.Visibility = Visibility.Visible;
          lbl_registered_serialno.Visibility = Visibility.Visible;
          btn_registered.IsEnabled = false;

          btn_register.Visibility = Visibility.Hidden;
          lbl_register.Visibility = Visibility.Hidden;
          RegisterColumn.Width = new GridLength(400);

          gridExtendLic1.Visibility = Visibility.Visible;

          // The handler is removed before the other is added, so the button never runs both.
          // Removing a handler that was never attached does nothing.
          this.btn_uninstall.Click -= new RoutedEventHandler(this.btn_uninstall_Click);
          this.btn_uninstall.Click += new RoutedEventHandler(this.btn_Uninstall_transfer_Click);
        }
        else
        {
          RegisterColumn.Width = new GridLength(500);

          btn_register.Visibility = Visibility.Visible;
          lbl_register.Visibility = Visibility.Visible;

          btn_registered.Visibility = Visibility.Hidden;
          lbl_registered.Visibility = Visibility.Hidden;
          lbl_registered_.Visibility = Visibility.Hidden;
          lbl_registered_serialno.Visibility = Visibility.Hidden;
          btn_registered.IsEnabled = false;

          // For an unregistered installation, the extension grid appears only when Expired is
          // "true" here, in the profile for the SID, and in all other profiles.
          if (expired != null && expired.ToLower() == "true"
            && this.IsExpiredInStandardUser()
            && this.IsExpiredInAllUser())
          {
            gridExtendLic1.Visibility = Visibility.Visible;
          }
          else
          {
            gridExtendLic1.Visibility = Visibility.Hidden;
          }

          this.btn_uninstall.Click -= new RoutedEventHandler(this.btn_Uninstall_transfer_Click);
          this.btn_uninstall.Click += new RoutedEventHandler(this.btn_uninstall_Click);
        }

        lbl_register.Content = "Registrera IxdeRo BRAND LT. Installed för " + Vars.InstalledProductName;
        lbl_registered.Content = "IxdeRo BRAND LT är registrerad för " + Vars.InstalledProductName;

        // This runs after the UI is filled and can end the process if any install file is locked.
        CheckFilesIsInOpen();

        if (!File.Exists(psluninstexeFinfo.FullName.Replace(".exe", ".exe.config")))
        {
          EnvironmentExit("Error: Saknar installations config fil. Avisntallation misslyckades.");

          return;
        }

        if (!File.Exists(psluninstexeFinfo.Directory.FullName + "\\" + Vars.vvsfilename + "LT.config"))
        {
          EnvironmentExit("Error: Saknar installations config fil. Avisntallation misslyckades.");

          return;
        }

        // Failures in this block are swallowed. The licence labels then keep whatever content they
        // already had.
        try
        {
          RegistryKey rkey1 = Registry.CurrentUser;
          // CreateSubKey opens the settings key, or creates it when it is missing.
          rkey1 = rkey1.CreateSubKey(Vars.HKEY_CURRENT_USER_SETTINGS);

          // DaysLeft must be stored as a string value. Any other type makes the cast throw, and
          // the rest of the block is skipped.
          string daysLeft = (string)rkey1.GetValue("DaysLeft");

          this.SyncWithDatabase(Vars.HKEY_CURRENT_USER_SETTINGS, Vars.AlreadyRegistered.ToLower(), psluninstexeFinfo);

          if (Vars.AlreadyRegistered.ToLower() == "true")
          {
            brandui.Secure cls = new brandui.Secure();
            cls.globalPath = Vars.HKEY_CURRENT_USER_SETTINGS;
            // A result of "error" or "expired" leaves DaysLeft alone. Any other result replaces
            // DaysLeft, in memory and in the registry, but only when a non-empty DaysLeft already
            // existed.
            string Check = cls.dayDifPutPresent_3year();
            if (Check.ToLower() != "error")
            {
              if (Check.ToLower() != "expired")
              {
                if (daysLeft != null && daysLeft != string.Empty
                  && Vars.AlreadyRegistered.ToLower() == "true")
                {
                  daysLeft = Check;
                  rkey1.SetValue("DaysLeft", Check);
                }
              }
            }
          }
       
          // Zero or negative days disable the repair and update-check buttons. A non-numeric value
          // throws into the swallowing catch.
          if (daysLeft != null && !string.IsNullOrEmpty(daysLeft) && Convert.ToInt32(daysLeft) <= 0)
          {
            this.btn_repair.IsEnabled = false;
            this.btn_check_updates.IsEnabled = false;
          }

          if (Vars.AlreadyRegistered.ToLower() == "true")
          {
            lbl_registered_serialno.Visibility = Visibility.Visible;

            // The sync date is appended only when LastDatesyncwithDatabase exists. SerialKey is
            // shown as-is, with a missing value producing an empty string.
            string synched = (string)rkey1.GetValue("LastDatesyncwithDatabase");
            if (synched != null)
            {
              lbl_registered_serialno.Text = "Licens nummer : " + (string)rkey1.GetValue("SerialKey") + ", Synced On : " + synched;
            }
            else
            {
              lbl_registered_serialno.Text = "Licens nummer : " + (string)rkey1.GetValue("SerialKey");
            }
            
          }
          else
          {
            lbl_registered_serialno.Visibility = Visibility.Hidden;
          }

          // At 30 or more days, the label splits off the 30-day extension: 45 shows as "15 + 30".
          // From 0 to 29 days, the label shows the raw count as extension days. A negative count
          // means the period and the extension have both run out.
          if (daysLeft != null && !string.IsNullOrEmpty(daysLeft))
          {
            if (Convert.ToInt32(daysLeft) >= 30)
            {
              lbl_registered_.Content = "Dagar kvar: " + (Convert.ToInt32(daysLeft) - 30) + " + 30 dagar för licensförlängning";
            }
            else
            {
              if (Convert.ToInt32(daysLeft) < 0)
              {
                lbl_registered_.Content = "Licensperioden och förlängningsläget är nu slut";
              }
              else
              {
                lbl_registered_.Content = "Dagar kvar: " + Convert.ToInt32(daysLeft) + " dagar för licensförlängning";
              }
            }
          }
          else
          {
            lbl_registered_.Content = "Licensperioden och förlängningsläget är nu slut";
          }

          // The key is closed only when nothing above threw.
          rkey1.Close();
        }
        catch (System.Exception)
        {
        }

        // An older installed config triggers the transfer and the this-computer selection handler.
        if (isConfigUpdated)
        {
          this.btn_transfer_Click(null, null);
          this.radiothisComputer_Checked(null, null);
        }
      }
      catch (System.Exception)
      {
        EnvironmentExit("Error: En okontrollerad händelse har uppstått i " + Vars.vvscaption);
      }
    }

    /// <summary>
    /// The process is ended when any process with the fixed name below is running. The CADProgram
    /// registry value is used only as the name in the message.
    /// </summary>
    private void CheckCADIsInOpen()
    {
      string cadProgram = string.Empty;
      try
      {
        RegistryKey rkey1 = Registry.CurrentUser;
        rkey1 = rkey1.CreateSubKey(Vars.HKEY_CURRENT_USER_SETTINGS);

        cadProgram = (string)rkey1.GetValue("CADProgram");
        rkey1.Close();
      }
      catch (System.Exception)
      {
        // If reading the setting throws, a fixed product name is used in the message. If the value
        // is simply absent, cadProgram is null and prints as empty text.
        cadProgram = "AutoCAD LT";
      }

      // Process names are compared in lower case and without an extension, so an exact name match
      // is required.
      var cadProcesses = Process.GetProcesses().Where(p => (p.ProcessName.ToLower() == "acadlt")).ToArray();

      if (cadProcesses.Length != 0)
      {
        System.Windows.Forms.MessageBox.Show("Innan avinstallation av " + Vars.vvscaption + " kan utföras måste " + cadProgram + " stängas.");
        System.Environment.Exit(0);
      }
    }

    /// <summary>
    /// The method ends the process with code 0 at the first existing file that IsFileLocked
    /// reports. It returns without checking anything while mpsluninstFinfo has not been set by
    /// Window_Loaded.
    /// </summary>
    private void CheckFilesIsInOpen()
    {
      if (mpsluninstFinfo == null || !mpsluninstFinfo.Directory.Exists) return;

      List<FileInfo> filesToCheck = new List<FileInfo>();
      // The pattern matches are added before the full listing, so a file matching both is checked
      // twice. brandui.exe is still checked through the *brandui.exe pattern, even though the
      // filter below leaves it out.
      filesToCheck.AddRange(mpsluninstFinfo.Directory.GetFiles("*.arx"));
      filesToCheck.AddRange(mpsluninstFinfo.Directory.GetFiles("*.zrx"));
      filesToCheck.AddRange(mpsluninstFinfo.Directory.GetFiles("*32.dll"));
      filesToCheck.AddRange(mpsluninstFinfo.Directory.GetFiles("*brandui.exe"));

      FileInfo[] files = mpsluninstFinfo.Directory.GetFiles();
      // dralevel.exe and brandui.* are skipped because this program and its own loaded library
      // would always appear locked.
      filesToCheck.AddRange(files.Where(f => ((f.Name.ToLower() != "dralevel.exe") && (f.Name.ToLower() != "brandui.dll") && (f.Name.ToLower() != "brandui.exe"))).ToArray());

      foreach (var file in filesToCheck)
      {
        if (file.Exists)
        {
          if (IsFileLocked(file))
          {
            System.Windows.Forms.MessageBox.Show("Innan avinstallation av stänga filer " + file.FullName);
            System.Environment.Exit(0);
          }
        }
      }

      // Files in the CAD product folder are checked only when that path is known. Missing entries
      // in the fixed list are skipped by the Exists test.
      if (string.IsNullOrEmpty(Vars.InstalledCurrentCADProductPath)) return;

      List<FileInfo> cadFolderFiles = new List<FileInfo>();

      cadFolderFiles.AddRange(
      new FileInfo[]{
        new FileInfo(Vars.InstalledCurrentCADProductPath + "\\brandui.exe")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\iutility.dll")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\ManagedWrapper.dll")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\Interop.IntelliCAD.dll")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\Interop.ZWCAD.dll")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\DotRas.dll")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\brandui.exe.config")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\" + Vars.brandfilename + ".chm")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\IxdeRoRegisterBRAND.exe")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\IxdeRo_BRAND_manual.pdf")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\IxdeRoBRAND.pdf")

        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\IxdeRo_BRAND_LT_manual.pdf")
        , new FileInfo(Vars.InstalledCurrentCADProductPath + "\\IxdeRoBRANDLT.pdf")});

      foreach (var file in cadFolderFiles)
      {
        if (file.Exists)
        {
          if (IsFileLocked(file))
          {
            System.Windows.Forms.MessageBox.Show("Innan avinstallation av stänga filer " + file.FullName);
            System.Environment.Exit(0);
          }
        }
      }
    }

    /// <summary>
    /// This runs on a thread-pool thread when CleanUp finishes. The AsyncResult cast recovers the
    /// delegate so EndInvoke can return CleanUp's path and rethrow any exception that CleanUp
    /// raised.
    /// </summary>
    private void callbackCleanup(IAsyncResult ar)
    {     
      System.Runtime.Remoting.Messaging.AsyncResult result = (System.Runtime.Remoting.Messaging.AsyncResult)ar;
      AsyncCleanup del = (AsyncCleanup)result.AsyncDelegate;

      string path = del.EndInvoke(ar);

      // The path is stored in Vars before showFinish is called, so the finish view sees the new
      // value.
      Thread t = new Thread(() =>
      {

        Vars.IxdeRopath = path;
        Vars.cleanupwpf.showFinish();
      });
      t.Start();
    }


    /// <summary>
    /// Vars.progressbar must already be set by EnvironmentExit, which assigns it before the dialog
    /// that calls this delegate is shown. Delegate BeginInvoke works only on .NET Framework.
    /// </summary>
    public void InvokeCleanup()
    {
      AsyncCleanup cleanup = new AsyncCleanup(CleanUp);
      cleanup.BeginInvoke(Vars.progressbar,  this.Dispatcher, new AsyncCallback(callbackCleanup), null);
    }

    public void EnvironmentExit(string msg)
    {
      // Both checks run again before the dialog and can end the process first.
      CheckCADIsInOpen();
      CheckFilesIsInOpen();

      Microsoft.Win32.RegistryKey rkey1 = Microsoft.Win32.Registry.CurrentUser;
      rkey1 = rkey1.CreateSubKey(regPath);

      string registered = (string)rkey1.GetValue("Registered");

      string exported = (string)rkey1.GetValue("Exported");

      // A missing Registered value becomes an empty string, so the ToLower comparison below cannot
      // fail on null.
      if (rkey1.GetValue("Registered") == null)
        registered = string.Empty;

      rkey1.Close();

      // The two branches differ only in that this unregistered one hides the dialog's buttons.
      // Each branch sets the elevation delegate, hides this window and shows the same message
      // modally.
      if (System.Convert.ToString(registered).ToLower() != "true")
      {
        brandui.GblVal.deleElevateandExit = new brandui.ElevateandExit(this.ElevateandExit);

        this.Hide();

        IxdeRoCleanup.CleanupWPF cleanupwpf = new IxdeRoCleanup.CleanupWPF();
        cleanupwpf.callcleanup = new IxdeRoCleanup.CleanupWPF.delCleanup(this.InvokeCleanup);
        Vars.progressbar = cleanupwpf.progressBar1;
        Vars.cleanupwpf = cleanupwpf;
        cleanupwpf.hideButtons();

        System.Text.StringBuilder brandLT1 = new System.Text.StringBuilder();
        brandLT1.AppendLine(msg);
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("Detta är en oregistrerad IxdeRo BRAND LT. Endast IxdeRo Support kan avhjälpa felet med programmet.");
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("IxdeRo support använder Teamview för att dessa ärenden.");
        brandLT1.AppendLine("Länk för nedladdning samt installation av teamviwer finns på helpdesk.example/support eller");
        brandLT1.AppendLine("www.teamviewer.com");
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("Kontakta supporten på support@helpdesk.example");
        cleanupwpf.Cleanup(brandLT1.ToString());
        cleanupwpf.ShowDialog();

        // Only OK, with both the CAD-closed and files-closed flags set, leads to the elevated
        // relaunch. Every other outcome exits with code 0.
        if (cleanupwpf.Result == brandui.BDialogResult.OK)
        {
          if (IxdeRoCleanup.GblVal.IsCADClosed
            && IxdeRoCleanup.GblVal.IsFilesClosed)
          {
            brandui.GblVal.deleElevateandExit();
          }
          else
          {
            System.Environment.Exit(0);
          }
        }
        else
        {
          System.Environment.Exit(0);
        }
      }
      else
      {
        brandui.GblVal.deleElevateandExit = new brandui.ElevateandExit(this.ElevateandExit);

        this.Hide();

        IxdeRoCleanup.CleanupWPF cleanupwpf2 = new IxdeRoCleanup.CleanupWPF();
        cleanupwpf2.callcleanup = new IxdeRoCleanup.CleanupWPF.delCleanup(this.InvokeCleanup); 
        Vars.progressbar = cleanupwpf2.progressBar1;
        Vars.cleanupwpf = cleanupwpf2;

        System.Text.StringBuilder brandLT1 = new System.Text.StringBuilder();
        brandLT1.AppendLine(msg);
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("Detta är en oregistrerad IxdeRo BRAND LT. Endast IxdeRo Support kan avhjälpa felet med programmet.");
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("IxdeRo support använder Teamview för att dessa ärenden.");
        brandLT1.AppendLine("Länk för nedladdning samt installation av teamviwer finns på helpdesk.example/support eller");
        brandLT1.AppendLine("www.teamviewer.com");
        brandLT1.AppendLine(string.Empty);
        brandLT1.AppendLine("Kontakta supporten på support@helpdesk.example");
        cleanupwpf2.Cleanup(brandLT1.ToString());
        cleanupwpf2.ShowDialog();

        if (cleanupwpf2.Result == brandui.BDialogResult.OK)
        {
          if (IxdeRoCleanup.GblVal.IsCADClosed
            && IxdeRoCleanup.GblVal.IsFilesClosed)
          {
            brandui.GblVal.deleElevateandExit();
          }
          else
          {
            System.Environment.Exit(0);
          }
        }
        else
        {
          System.Environment.Exit(0);
        }
      }
    }

    /// <summary>
    /// The process exits whether or not the elevated copy started.
    /// </summary>
    private void ElevateandExit()
    {
      brandui.GblVal.AppendLog("in elevate and exit");
      Elevate();
      brandui.GblVal.AppendLog("elevate finished");

      System.Environment.Exit(0);
    }


    private bool Elevate()
    {
      brandui.GblVal.AppendLog("in elevate");

      // The executable path is dropped, and the remaining arguments are joined with single spaces
      // so the new process receives the same arguments.
      List<string> args = System.Environment.GetCommandLineArgs().ToList();
      args.RemoveAt(0);

      brandui.GblVal.AppendLog("before start process");

      var start = new System.Diagnostics.ProcessStartInfo
      {
        UseShellExecute = true,
        WorkingDirectory = System.Environment.CurrentDirectory,
        FileName = System.Windows.Forms.Application.ExecutablePath,
        Arguments = string.Join(" ", args.ToArray()),
        Verb = "runas", // indicates to elevate privileges
      };

      brandui.GblVal.AppendLog("after start process init");

      // The runas verb needs UseShellExecute. Process.Start throws when the elevation prompt is
      // refused, and that case returns false.
      try
      {
        System.Diagnostics.Process.Start(start);
        brandui.GblVal.AppendLog("process started");
        return true;
      }
      catch (Exception ex)
      {
        brandui.GblVal.AppendLog("error in elevate " + ex.Message + " " + ex.StackTrace);
        return false;
      }
    }

    /// <summary>
    /// This runs on the async delegate's thread, and the dispatcher is handed to frmMain for its UI
    /// work. The checked products are sorted, and only the first is removed; if none is checked,
    /// null is passed on.
    /// </summary>
    private string CleanUp(ProgressBar uiprogress, Dispatcher _dispatcher)
    {
      var frmCADCleanup = new frmMain();
      frmCADCleanup.dispatcher = _dispatcher;
      frmCADCleanup.frmMain_Load(null, null);
      frmCADCleanup.FillProductList();

      var selectedprograms = frmCADCleanup.uninstallprograms.CheckedItems.Cast<string>().ToList();

      var uninstalllist = selectedprograms.OrderBy(a => a).ToArray<string>();
      var firstuninstall = uninstalllist.FirstOrDefault();

      return frmCADCleanup.RemoveFromProduct(uiprogress, firstuninstall);
    }

    /// <summary>
    /// Despite its name, this deletes a value under regPath in HKEY_CURRENT_USER. It returns true
    /// when the value is deleted or the key is null. It returns false when DeleteValue throws, for
    /// example because the value does not exist.
    /// </summary>
    public bool DeleteKey(string KeyName)
    {
      try
      {
        RegistryKey rkey1 = Registry.CurrentUser;
        RegistryKey rkey = rkey1.CreateSubKey(regPath);//Store keys under rkey

        if (rkey == null)
        {
          return true;
        }

        using (rkey)
        {
          rkey.DeleteValue(KeyName);
        }

        return true;
      }
      catch (Exception)
      {
      }

      return false;
    }


    /// <summary>
    /// The install folder's .sys file is tried first, and the current user's HKEY_USERS profile is
    /// used only as a fallback.
    /// </summary>
    private void CopyRegFromHKUser(FileInfo psluninstFinfo)
    {
      brandui.RegisterBL reg = new brandui.RegisterBL();
      // Deserialising the .sys file fills GblVal.IxdeRoReg. When it stays null, the settings are
      // copied from the user's HKEY_USERS profile instead.
      reg.DeSerialise1(psluninstFinfo.Directory.FullName + "\\" + Vars.bravimexfilename + ".sys");

      if (brandui.GblVal.IxdeRoReg == null)
      {
        this.CopyValueFromRegistry();
      }
      else
      {
        // Each of the 14 fields is written under regPath, with a null field stored as an empty
        // string so every value exists afterwards.
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Address", brandui.GblVal.IxdeRoReg.Address == null ? "" : brandui.GblVal.IxdeRoReg.Address);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "CADProgram", brandui.GblVal.IxdeRoReg.CADProgram == null ? "" : brandui.GblVal.IxdeRoReg.CADProgram);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "CompanyName", brandui.GblVal.IxdeRoReg.CompanyName == null ? "" : brandui.GblVal.IxdeRoReg.CompanyName);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "DaysLeft", brandui.GblVal.IxdeRoReg.DaysLeft == null ? "" : brandui.GblVal.IxdeRoReg.DaysLeft);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Email", brandui.GblVal.IxdeRoReg.Email == null ? "" : brandui.GblVal.IxdeRoReg.Email);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Install", brandui.GblVal.IxdeRoReg.Install == null ? "" : brandui.GblVal.IxdeRoReg.Install);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Password", brandui.GblVal.IxdeRoReg.Password == null ? "" : brandui.GblVal.IxdeRoReg.Password);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Phone", brandui.GblVal.IxdeRoReg.Phone == null ? "" : brandui.GblVal.IxdeRoReg.Phone);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Registered", brandui.GblVal.IxdeRoReg.Registered == null ? "" : brandui.GblVal.IxdeRoReg.Registered);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "RegisteredDate", brandui.GblVal.IxdeRoReg.RegisteredDate == null ? "" : brandui.GblVal.IxdeRoReg.RegisteredDate);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "SerialKey", brandui.GblVal.IxdeRoReg.SerialKey == null ? "" : brandui.GblVal.IxdeRoReg.SerialKey);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "TotalDays", brandui.GblVal.IxdeRoReg.TotalDays == null ? "" : brandui.GblVal.IxdeRoReg.TotalDays);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "Use", brandui.GblVal.IxdeRoReg.Use == null ? "" : brandui.GblVal.IxdeRoReg.Use);
        RFunct.WriteValue(Registry.CurrentUser, regPath, "UserName", brandui.GblVal.IxdeRoReg.UserName == null ? "" : brandui.GblVal.IxdeRoReg.UserName);
      }
    }

    /// <summary>
    /// Get units and settings from HKEY_USERS
    /// </summary>
    /// <returns>Status</returns>
    private bool CopyValueFromRegistry()
    {
      ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
      ManagementObjectCollection collection = searcher.Get();
      string username = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

      String sid = Vars.getSID();

      RegistryKey rk = Registry.Users;
      RegistryKey subkey = null;
      try
      {
        // A missing profile key leaves subkey null. GetValueNames then throws, and the method
        // returns false.
        subkey = rk.OpenSubKey(sid + "\\" + regPath);
        string[] ab1 = subkey.GetValueNames();
        // Every value name found under the profile is copied to the current user. A failure
        // partway returns false, and the values already copied stay written.
        foreach (string setting in ab1)
        {
          string settingvar = setting;
          string value = RFunct.ReadValueHKUser(sid, regPath, settingvar);
          RFunct.WriteValue(Registry.CurrentUser, regPath, settingvar, value);
        }
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns true only when Exported under the profile for Vars.getSID equals "true", ignoring
    /// case. A missing value gives false.
    /// </summary>
    private bool IsExportedInStandardUser()
    {
      ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
      ManagementObjectCollection collection = searcher.Get();
      string username = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

      String sid = Vars.getSID();

      RegistryKey rk = Registry.Users;
      RegistryKey subkey = null;
      try
      {
        subkey = rk.OpenSubKey(sid + "\\" + regPath);        
      }
      catch (Exception)
      {
      }

      string value = RFunct.ReadValueHKUser(sid, regPath, "Exported");
      bool _val = value != null && value.ToLower() == "true";

      return _val;
    }

    private bool IsExpiredInStandardUser()
    {
      ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
      ManagementObjectCollection collection = searcher.Get();
      string username = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

      String sid = Vars.getSID();

      RegistryKey rk = Registry.Users;
      RegistryKey subkey = null;
      try
      {
        subkey = rk.OpenSubKey(sid + "\\" + regPath);
      }
      catch (Exception)
      {
      }

      string value = RFunct.ReadValueHKUser(sid, regPath, "Expired");
      bool _val = value != null && value.ToLower() == "true";

      return _val;
    }

    /// <summary>
    /// Every HKEY_USERS subkey except the SID must hold Exported "true". With .DEFAULT, the SID and
    /// SID_Classes loaded, both .DEFAULT and SID_Classes must hold it. If the SID is the only
    /// subkey, the result is true.
    /// </summary>
    private bool IsExportedInAllUser()
    {
      ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
      ManagementObjectCollection collection = searcher.Get();
      string username = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

      String sid = Vars.getSID();

      RegistryKey rk = Registry.Users;

      string[] subkeynames = rk.GetSubKeyNames();
      bool value = true;

      // The first subkey whose value is missing or not "true" returns false at once.
      foreach (var key in subkeynames)
      {
        if (sid.ToLower() == key.ToLower())
        {
          continue;
        }

        RegistryKey subkey = Registry.Users;
        try
        {
          subkey = rk.OpenSubKey(key + "\\" + regPath);
        }
        catch (Exception)
        {
        }

        string val = RFunct.ReadValueHKUser(key, regPath, "Exported");
        bool _val = val != null && val.ToLower() == "true";

        if (!_val)
          return false;
      }

      return value;
    }

    /// <summary>
    /// Uses the same rule as IsExportedInAllUser, applied to Expired: any other profile without
    /// Expired "true" gives false.
    /// </summary>
    private bool IsExpiredInAllUser()
    {
      ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
      ManagementObjectCollection collection = searcher.Get();
      string username = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

      String sid = Vars.getSID();

      RegistryKey rk = Registry.Users;

      string[] subkeynames = rk.GetSubKeyNames();
      bool value = true;

      foreach (var key in subkeynames)
      {
        if (sid.ToLower() == key.ToLower())
        {
          continue;
        }

        RegistryKey subkey = Registry.Users;
        try
        {
          subkey = rk.OpenSubKey(key + "\\" + regPath);
        }
        catch (Exception)
        {
        }

        string val = RFunct.ReadValueHKUser(key, regPath, "Expired");
        bool _val = val != null && val.ToLower() == "true";

        if (!_val)
          return false;
      }

      return value;
    }
  }
}
