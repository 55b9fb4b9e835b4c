/*
 * Holds the program's shared state as static members: product names and captions, settings read
 * once from the application config file, install and repair paths, CAD product lists and UI
 * objects. Several names are aliases that read and write one backing value. The file name itself
 * lives in brandui.GblVal, so a change made through any alias is seen by all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Principal;

namespace DraleVel
{
    /// <summary>
    /// Product names, versions, paths and flags shared by the windows of this program.
    /// </summary>
    public static class Vars
    {
        public static string brandfilename
        {
            get { return brandui.GblVal.brandfilename; }
            set { brandui.GblVal.brandfilename = value; }
        }
        public static string vvsfilename { get { return brandfilename; } set { brandfilename = value; } }
        public static string eldirektfilename { get { return brandfilename; } set { brandfilename = value; } }
        public static string bravimexfilename { get { return brandfilename; } set { brandfilename = value; } }
        public static string sysfilename;

        public static string brandcaption = "IxdeRo BRAND LT";
        public static string vvscaption { get { return brandcaption; } set { brandcaption = value; } }
        public static string brandcaptionVersion = "IxdeRo BRAND LT 5.0";
        /// <summary>
        /// Older captions, newest first.
        /// </summary>
        public static string[] brandcaptionVersionPrevious = { "IxdeRo BRAND LT 4.0", "IxdeRo BRAND LT 3.0", "IxdeRo BRAND LT 2.0", "IxdeRo BRAND LT 1.0" };

        public static string vvsdirektVersion = "IxdeRo BRAND LT 5.0";
        public static string[] vvsdirektVersionPrevious = { "IxdeRo BRAND LT 4.0", "IxdeRo BRAND LT 3.0", "IxdeRo BRAND LT 2.0", "IxdeRo BRAND LT 1.0" };
        public static string vvsdirektWithoutVersion = "IxdeRo BRAND LT";
        public static string syvetiaVersion { get { return vvsdirektVersion; } set { vvsdirektVersion = value; } }
        public static string[] syvetiaVersionPrevious { get { return vvsdirektVersionPrevious; } set { vvsdirektVersionPrevious = value; } }
        public static string syvetiaWithoutVersion { get { return vvsdirektWithoutVersion; } set { vvsdirektWithoutVersion = value; } }

        public static string setupname = "IxdeRoBRANDLTSetup";
        /// <summary>
        /// These are read when Vars is first used; a key missing from the config file leaves its
        /// field null.
        /// </summary>
        public static string ConfigCompileDate = ConfigurationManager.AppSettings["CompileDate"];
        public static string SetupVersion = ConfigurationManager.AppSettings["Version"];
        public static string SetupVersionFoundinWebserver;
        public static string new_setup_download_link = ConfigurationManager.AppSettings["NewSetupDownloadLink"];
        public static string UpdateManifestAddress = ConfigurationManager.AppSettings["UpdateManifestAddress"];

        /// <summary>
        /// Built once from brandfilename when Vars is first used; a later change of the file name
        /// does not update this path.
        /// </summary>
        public static string HKEY_CURRENT_USER_SETTINGS = "Software\\" + brandfilename + "\\Settings";
        /// <summary>
        /// A const is copied into this assembly at build time, so a changed brandui value takes
        /// effect here only after a rebuild.
        /// </summary>
        public const string EncryptPassword = brandui.GblVal.EncryptPassword;

        public static InstallMode InstallMode;
        public static string RepairPath;
        public static string RepairRegKey;
        public static string ProductToRepair;

        public static string AlreadyRegistered;
        public static string RegisteredProductName;
        public static string InstalledProductName;
        public static string InstalledCurrentCADProductPath;
        /// <summary>
        /// Empty until the install folder is known. MainWindow and IsWriteDummyKeysToCADAppRegistry
        /// both treat empty as no folder.
        /// </summary>
        public static string IxdeRopath = string.Empty;
        public static string UnInstalledIxdeRoPath;
        public static bool UnInstallResult;
        public static bool IsInstalledVersionis1xy;
        public static bool IsInstalledVersionis2xy;
        public static bool IsInstalledVersionis3xy;
        public static bool IsManualExport;
        public static string CurrentStatus;

        // Without the add-on folder the script files cannot be read, so only the fixed keys are written.
        public static bool IsWriteDummyKeysToCADAppRegistry { get { return string.IsNullOrEmpty(IxdeRopath); } }

        /// <summary>
        /// Entries are string[] holding the product name, destination folder and registry key, as
        /// RepairCopyfile reads them.
        /// </summary>
        public static ArrayList acadList = new ArrayList();
        public static ArrayList thirdPartyList = new ArrayList();
        public static ArrayList thirdPartyCheck = new ArrayList();
        /// <summary>
        /// Null until filled; RepairCopyfile treats null as an empty list of print-style file
        /// paths.
        /// </summary>
        public static List<string> PrintStyleFolder;

        // Held as object so that Vars loads where WPF is absent.
        private static object cleanup;
        private static object progress;
        public static IxdeRoCleanup.CleanupWPF cleanupwpf
        {
            get { return (IxdeRoCleanup.CleanupWPF)cleanup; }
            set { cleanup = value; }
        }
        public static System.Windows.Controls.ProgressBar progressbar
        {
            get { return (System.Windows.Controls.ProgressBar)progress; }
            set { progress = value; }
        }

        /// <summary>
        /// The system drive with a trailing backslash, such as C:\.
        /// </summary>
        public static string Windows = Environment.GetEnvironmentVariable("SystemDrive") + "\\";
        public static string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// The current Windows user's SID string, which is the key name under HKEY_USERS that
        /// RFunct.ReadValueHKUser takes as its user.
        /// </summary>
        public static string getSID()
        {
            return WindowsIdentity.GetCurrent().User.Value;
        }
    }
}
