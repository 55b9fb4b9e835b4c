/*
 * Detects installed CAD products in HKEY_LOCAL_MACHINE and edits their per-user profile settings
 * during install, repair and uninstall. DoReg fills Vars.acadList through doAutoCAD, either from a
 * fixed list of release keys or from the keys recorded in a repair file. doInstall and doUnInstall
 * take one product's folder and key and run doAllprofiles. doAllprofiles patches the running
 * user's hive through doAllprofilesAdmin, enables the backup and restore privileges, then walks
 * ProfileList, mounting hives when needed and passing each to doAllprofilesLocalUsers. Both
 * profile passes rewrite ';'-separated path values so that Vars.IxdeRopath comes first and entries
 * containing Vars.brandcaption are dropped; outside Install mode they also copy templates and
 * handle print style files. Static fields of Vars carry all shared state, above all
 * Vars.InstallMode, which each step reads to choose its branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using DraleVel.Class;
using System.Management;
using System.Windows;
using System.Diagnostics;
namespace DraleVel
{
    /// <summary>
    /// Registry helper for the add-on. It finds CAD installs under HKEY_LOCAL_MACHINE, then
    /// rewrites each profile's support, template and trusted paths for the current user and for
    /// every user profile of the machine.
    /// </summary>
    public class Regfun
    {
        /// <summary>
        /// Access rights for the process token: the right to change its privileges and the right to
        /// query it. doAllprofiles ORs them together when it opens the token.
        /// </summary>
        public const int TOKEN_ADJUST_PRIVILEGES = 0X00000020;
        public const int TOKEN_QUERY = 0X00000008;
        /// <summary>
        /// Attribute that marks a privilege as enabled in a TOKEN_PRIVILEGES entry. doAllprofiles
        /// sets it on each entry it builds.
        /// </summary>
        public const int SE_PRIVILEGE_ENABLED = 0x00000002;
        /// <summary>
        /// Privilege names that LookupPrivilegeValue turns into LUIDs, one lookup per name, before
        /// each is enabled on the token.
        /// </summary>
        public const string SE_RESTORE_NAME = "SeRestorePrivilege";
        public const string SE_BACKUP_NAME = "SeBackupPrivilege";
        /// <summary>
        /// Predefined root handle for HKEY_USERS. It is passed as a raw number because the hive
        /// P/Invokes below take a handle value, not a managed RegistryKey. A hive loaded with it
        /// appears under HKEY_USERS with the subkey name given.
        /// </summary>
        public const uint HKEY_USERS = 0x80000003;

        /// <summary>
        /// Mirrors the native locally unique identifier: a 64-bit value split into two 32-bit
        /// halves, kept in declaration order so it can be passed by reference to native code.
        /// </summary>
        public struct LUID
        {
            public int LowPart;
            public int HighPart;
        }
        /// <summary>
        /// Mirrors the native privilege list with room for exactly one entry inline: the count,
        /// then that entry's LUID and attributes. It matches the native layout only while
        /// PrivilegeCount is 1, which is how doAllprofiles fills it.
        /// </summary>
        public struct TOKEN_PRIVILEGES
        {
            public int PrivilegeCount;
            public LUID Luid;
            public int Attributes;
        }
        /// <summary>
        /// Opens the access token of a process. It returns non-zero on success and writes the token
        /// handle into tokenhandle.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, ref IntPtr tokenhandle);
        /// <summary>
        /// Returns a pseudo-handle that refers to the calling process.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetCurrentProcess();
        /// <summary>
        /// Looks up the LUID of a named privilege and writes it into the ref argument. A null
        /// system name means the local machine, and a non-zero result means success.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int LookupPrivilegeValue(string lpsystemname, string lpname, [MarshalAs(UnmanagedType.Struct)]ref LUID lpLuid);
        /// <summary>
        /// Applies Newstate to the token when disableprivs is 0. A buffer length of 0 and the two
        /// null pointers ask Windows not to return the previous state.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto)]
        public static extern int AdjustTokenPrivileges(IntPtr tokenhandle, int disableprivs, [MarshalAs(UnmanagedType.Struct)]ref TOKEN_PRIVILEGES Newstate, int bufferlength, IntPtr PreivousState, IntPtr Returnlength);
        /// <summary>
        /// Mounts a registry hive file under a subkey of hKey. The result is a Win32 error code, 0
        /// on success, and doAllprofiles compares it with 0 to decide whether the user's hive can
        /// be patched.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RegLoadKey(uint hKey, string lpSubKey, string lpFile);
        /// <summary>
        /// Dismounts a hive mounted by RegLoadKey. It is called with the same root handle and
        /// subkey name that were used to load it.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RegUnLoadKey(uint hKey, string lpSubKey);

        /// <summary>
        /// Fills Vars.acadList with detected products and writes no registry values itself. In
        /// repair mode each line of the repair file is split on '$': field 1 becomes
        /// Vars.ProductToRepair, field 2 becomes Vars.RepairRegKey and the key to scan, and field 0
        /// is ignored. Example: the line "tag$Prod$SOFTWARE\Vendor\Rel\Prod" leads doAutoCAD to
        /// scan "SOFTWARE\Vendor\Rel". In other modes every release key of the list below is
        /// scanned.
        /// </summary>
        public void DoReg()
        {
            // Release folders scanned outside repair mode, one per release, in the order listed. A
            // folder missing from HKEY_LOCAL_MACHINE adds nothing, because doAutoCAD returns when
            // ReadSubKeys gives null for it. Only these plain keys are scanned, none under
            // Wow6432Node.
            string[] autodesk = {
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R20",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R21",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R22",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R23",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R24",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R25",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R26",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R27",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R28",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R29",
                                    @"SOFTWARE\Autodesk\AutoCAD LT\R30"
                                };
            if (Vars.InstallMode == InstallMode.Repair)
            {
                // The repair file sits in Vars.RepairPath and is named after Vars.brandfilename
                // with the extension ".in". Example: RepairPath "C:\R" and brandfilename "b" give
                // "C:\R\b.in".
                FileInfo fi = new FileInfo(Vars.RepairPath + @"\" + Vars.brandfilename + ".in");
                if (fi.Exists)
                {
                    using (StreamReader sr = new StreamReader(fi.FullName))
                    {
                        String line;
                        // Each line is handled in turn, so a file with several lines adds entries
                        // for each recorded key. Vars.ProductToRepair and Vars.RepairRegKey end up
                        // holding the fields of the last line handled.
                        while ((line = sr.ReadLine()) != null)
                        {
                            // A line with fewer than three '$'-separated fields makes the [1] or
                            // [2] index throw, and so does any failure inside doAutoCAD. Either
                            // way the message is shown and the process stops, so no later line is
                            // read.
                            try
                            {
                                // Trim runs before Split, so spaces around a line do not end up in
                                // the product name or the key. An empty line splits into a single
                                // field and throws at [1].
                                Vars.ProductToRepair = line.Trim().Split('$')[1];
                                Vars.RepairRegKey = line.Trim().Split('$')[2];

                                // The recorded key is passed on as is, and doAutoCAD trims its
                                // last segment in repair mode. The file must therefore hold a key
                                // one level below the release folder whose subkeys are the products.
                                doAutoCAD(line.Trim().Split('$')[2]);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, Vars.brandcaption, MessageBoxButton.OK, MessageBoxImage.Error);
                                // A non-zero exit code tells a caller that the repair failed.
                                Environment.Exit(1);
                            }

                        }
                    }
                }
                else
                {
                    // Without the repair file no key is scanned. The message is shown and the
                    // process ends here.
                    MessageBox.Show("Some files has been modified or deleted.", Vars.brandcaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    Environment.Exit(0);
                }
            }
            else
            {
                // Each listed release key goes through doAutoCAD, so Vars.acadList receives
                // products grouped by release in the order of the list.
                foreach (string curKey in autodesk)
                {
                    doAutoCAD(curKey);
                }
            }
            string[] _3rdParty = {
                                     @"SOFTWARE\drcauto\!SlingShot Max\Release 2008\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\drcauto\!SlingShot Max\Release 2009\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\drcauto\!SlingShot Max\Release 2010\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\Wow6432Node\drcauto\!SlingShot Max\Release 2008\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\Wow6432Node\drcauto\!SlingShot Max\Release 2009\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\Wow6432Node\drcauto\!SlingShot Max\Release 2010\APPLICATIONS\Toolkit Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2008\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2009\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2010\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2011\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2012\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\CADSTA\CADSTA Elements\Release 2013\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2008\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2009\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2010\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2011\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2012\APPLICATIONS\CADSTA Max",
                                     @"SOFTWARE\Wow6432Node\CADSTA\CADSTA Elements\Release 2013\APPLICATIONS\CADSTA Max"
                                 };
        }
        /// <summary>
        /// Installs into one detected product. It copies the product's menu file from its install
        /// folder into the user's roaming support folder, then patches every profile through
        /// doAllprofiles. location is the install folder and keyName the product key below
        /// HKEY_LOCAL_MACHINE; the same key path is read under HKEY_CURRENT_USER to get
        /// RoamableRootFolder.
        /// </summary>
        public void doInstall(String location, String keyName)
        {

            string roamablepath = RFunct.ReadValue(Registry.CurrentUser, keyName, "RoamableRootFolder");
            string cuifile;
            // Menu file choice rests only on substrings of the key name. Example: "...AutoCAD
            // LT\R18..." and "...AutoCAD LT\R20..." give acadlt.cuix.
            if (keyName.Contains("LT"))
            {

                // The list has no R19 entry, so an LT key of that release fails every test and
                // gets the .cui file name.
                if (keyName.Contains("R15") == true || keyName.Contains("R16") == true || keyName.Contains("R17") == true || keyName.Contains("R18") == true || keyName.Contains("R20") || keyName.Contains("R21") || keyName.Contains("R22") || keyName.Contains("R23") || keyName.Contains("R24") || keyName.Contains("R25") || keyName.Contains("R26") || keyName.Contains("R27") || keyName.Contains("R28") || keyName.Contains("R29") || keyName.Contains("R30"))
                    cuifile = "acadlt.cuix";
                else
                    cuifile = "acadlt.cui";

            }
            else
            {
                // Outside LT, only keys with R18.0, R18.1, R18.2 or R19.0 get the .cuix name. A
                // key such as "...\R19.1\..." or "...\R24.0\..." falls to the .cui name.
                if (keyName.Contains("R18.0") == true || keyName.Contains("R18.1") || keyName.Contains("R18.2") || keyName.Contains("R19.0"))
                    cuifile = "acad.cuix";
                else
                    cuifile = "acad.cui";

            }
            // Source and destination share the file name. fileCopy falls back to language
            // subfolders of the install folder and does nothing when no candidate exists, so the
            // profile pass below runs whether or not a menu file was copied.
            fileCopy(location + @"\UserDataCache\Support\" + cuifile, roamablepath + @"Support\" + cuifile);
            LogBL.WriteLog("Installing ..." + location + " " + keyName);
            doAllprofiles(keyName);


        }

        /// <summary>
        /// Uninstall runs the same profile pass as install. What differs is decided inside by
        /// Vars.InstallMode, for example restoring Pop6 and handling the print styles.
        /// </summary>
        public void doUnInstall(String location, String keyName)
        {
            string roamablepath = RFunct.ReadValue(Registry.CurrentUser, keyName, "RoamableRootFolder");
            LogBL.WriteLog("UnInstalling ...");

            doAllprofiles(keyName);


        }
        /// <summary>
        /// Records each product found under curKey in Vars.acadList as a four-slot array: [0]
        /// product name, [1] trimmed install folder, [2] full product key, and [3] left null. Keys
        /// carrying the first lowercase marker tested below are product keys and give at most one
        /// entry. Any other key is a release folder whose subkeys each give at most one entry. A
        /// product is recorded only when both its name and its folder can be read.
        /// </summary>
        public void doAutoCAD(String curKey)
        {
            LogBL.WriteLog("doAutoCAD " + curKey);
            // ZWCAD keys already point at the product key. Other keys name a release folder whose
            // subkeys are the products; in repair mode the recorded product key is cut to its
            // release folder first.
            if (!curKey.ToLower().Contains("zwcad"))
            {
                // Example: "SOFTWARE\Autodesk\AutoCAD LT\R20\ACADLT-E001:409" becomes
                // "SOFTWARE\Autodesk\AutoCAD LT\R20". String.Replace removes every occurrence of
                // the last segment, not just the trailing one.
                if (Vars.InstallMode == InstallMode.Repair)
                    curKey = curKey.Replace(@"\" + curKey.Split('\\').LastOrDefault(), string.Empty);
            }
            // A null result means the key could not be listed, and nothing is recorded. For
            // product-level keys the subkey names are not used further; the call only proves that
            // the key is present.
            string[] list = RFunct.ReadSubKeys(Registry.LocalMachine, curKey);
            if (list == null) return;
            if (curKey.ToLower().Contains("zwcad"))
            {
                string productName;
                string loc;
                string[] str = new string[4];
                // Name and folder both come from the same Location value, the name being the
                // folder's last segment. Example: "C:\Program Files\Prod 2021" gives the name
                // "Prod 2021" and the folder "C:\Program Files\Prod 2021".
                productName = RFunct.ReadValue(Registry.LocalMachine, curKey, "Location");
                if (productName != null) productName = new DirectoryInfo(productName).Name;
                loc = RFunct.ReadValue(Registry.LocalMachine, curKey, "Location");
                if (curKey != null && productName != null && loc != null)
                {
                    str[0] = productName;
                    // Both branches store the same trimmed folder, so keys under Wow6432Node and
                    // plain keys are recorded alike.
                    if (curKey.Contains("Wow6432Node"))
                    {
                        str[1] = loc.Trim();
                    }
                    else
                    {
                        str[1] = loc.Trim();
                    }
                    str[2] = curKey;
                    Vars.acadList.Add(str);
                }
            }
            else
                foreach (string str in list)
                {
                    string productName;
                    string loc;
                    string[] arr = new string[4];
                    // productName first holds the full subkey path, which the second lowercase
                    // marker test inspects. It is then overwritten with the value read from that
                    // subkey.
                    productName = curKey + @"\" + str;
                    LogBL.WriteLog("foreach (string str in list) " + productName);
                    // Subkeys without the marker read ProductName and Location. Subkeys with it
                    // derive both name and folder from CurDir instead, the name being that path's
                    // last folder segment, as in the product-level case above.
                    if (!productName.ToLower().Contains("progecad"))
                    {
                        productName = RFunct.ReadValue(Registry.LocalMachine, productName, "ProductName");
                        loc = RFunct.ReadValue(Registry.LocalMachine, curKey + @"\" + str, "Location");
                    }
                    else
                    {
                        productName = RFunct.ReadValue(Registry.LocalMachine, curKey + @"\" + str, "CurDir");
                        if (productName != null) productName = new DirectoryInfo(productName).Name;
                        loc = RFunct.ReadValue(Registry.LocalMachine, curKey + @"\" + str, "CurDir");
                    }
                    // A subkey missing either value adds no entry, and the loop moves on to the
                    // next subkey.
                    if (curKey != null && productName != null && loc != null)
                    {
                        LogBL.WriteLog("key= " + curKey + @"\" + str + ", productName = " + productName + ",location = " + loc);
                        arr[0] = productName;
                        if (curKey.Contains("Wow6432Node"))
                        {
                            arr[1] = loc.Trim();
                        }
                        else
                        {
                            arr[1] = loc.Trim();
                        }
                        arr[2] = curKey + @"\" + str;
                        Vars.acadList.Add(arr);
                    }
                }

        }
        /// <summary>
        /// Records a product from a key that holds a Module file path and a Name. The entry is [0]
        /// Name plus release text, [1] the folder of Module and [2] the key, and the release text
        /// also goes into Vars.thirdPartyCheck. Example: for "...\Release 2009\APPLICATIONS\X",
        /// IndexOf("Release") + 7 lands on the space after the word. The five characters taken are
        /// therefore " 2009", and Name "X" becomes "X  2009" with two spaces.
        /// </summary>
        private void doThirdParty(string subKey)
        {
            string pName = RFunct.ReadValue(Registry.LocalMachine, subKey, "Module");
            string productName = RFunct.ReadValue(Registry.LocalMachine, subKey, "Name");
            if (pName != null && productName != null)
            {
                string name, location;
                string[] arr = new string[3];
                // If "Release" is absent, IndexOf gives -1 and the five characters are taken from
                // position 6 of the key instead. Substring throws when fewer than five characters
                // follow that position.
                name = productName + " " + subKey.Substring(subKey.IndexOf("Release") + 7, 5);
                // Cuts Module at its last backslash and keeps the folder, so "C:\Tools\mod.dll"
                // gives "C:\Tools". A Module value with no backslash makes LastIndexOf return -1,
                // and Remove throws.
                location = pName.Remove(pName.LastIndexOf('\\'));
                if (subKey != null && name != null && location != null)
                {
                    arr[0] = name;
                    arr[1] = location;
                    arr[2] = subKey;
                    Vars.thirdPartyList.Add(arr);
                    Vars.thirdPartyCheck.Add(subKey.Substring(subKey.IndexOf("Release") + 7, 5));
                }
            }
        }
        /// <summary>
        /// Copies sourceFilename to destFilename, overwriting any existing file. It tries the path
        /// as given, then the same path with "Support" replaced by "en-us\Support",
        /// "en-uk\Support", "en-au\Support" and "en-nz\Support", in that order, and copies the
        /// first candidate that exists. Example: "C:\P\UserDataCache\Support\a.cuix" is next tried
        /// as "C:\P\UserDataCache\en-us\Support\a.cuix". Replace changes every "Support" in the
        /// path. A missing destination folder or any other error is swallowed, so the caller gets
        /// no signal.
        /// </summary>
        private void fileCopy(string sourceFilename, string destFilename)
        {
            try
            {
                if (File.Exists(sourceFilename))
                {
                    File.Copy(sourceFilename, destFilename, true);
                }
                else if (File.Exists(sourceFilename.Replace("Support", @"en-us\Support")))
                {
                    File.Copy(sourceFilename.Replace("Support", @"en-us\Support"), destFilename, true);
                }
                else if (File.Exists(sourceFilename.Replace("Support", @"en-uk\Support")))
                {
                    File.Copy(sourceFilename.Replace("Support", @"en-uk\Support"), destFilename, true);
                }
                else if (File.Exists(sourceFilename.Replace("Support", @"en-au\Support")))
                {
                    File.Copy(sourceFilename.Replace("Support", @"en-au\Support"), destFilename, true);
                }
                else if (File.Exists(sourceFilename.Replace("Support", @"en-nz\Support")))
                {
                    File.Copy(sourceFilename.Replace("Support", @"en-nz\Support"), destFilename, true);
                }

            }
            catch
            {
            }
        }
        private void makelog()
        {
        }


        /// <summary>
        /// Patches profiles first in the running user's own hive, then in each user's hive under
        /// HKEY_USERS, loading those of users who are not logged on. The patch runs on a key
        /// without Wow6432Node, because per-user CAD settings are stored only under the plain key.
        /// </summary>
        private static void doAllprofiles(String keyName)
        {
            // Example: "SOFTWARE\Wow6432Node\Vendor\Prod" is patched in HKEY_CURRENT_USER as
            // "SOFTWARE\Vendor\Prod".
            if (keyName.Contains("Wow6432Node"))
            {
                doAllprofilesAdmin(keyName.Replace((@"Wow6432Node\"), ""));
            }
            else
            {
                doAllprofilesAdmin(keyName);
            }
            // RegLoadKey and RegUnLoadKey need the restore and backup privileges enabled.
            IntPtr token = IntPtr.Zero;
            // One token handle is opened and used for both privileges. If enabling them fails, the
            // effect shows up later as a non-zero RegLoadKey result, and the user whose hive was
            // not mounted is skipped.
            OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref token);
            foreach (string privilege in new string[] { SE_RESTORE_NAME, SE_BACKUP_NAME })
            {
                // There is one entry per call, to match the single-entry struct: PrivilegeCount is
                // 1 and the entry's attributes enable it. Passing tp.Luid by ref lets
                // LookupPrivilegeValue fill the LUID inside the struct before
                // AdjustTokenPrivileges applies it.
                TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
                LookupPrivilegeValue(null, privilege, ref tp.Luid);
                AdjustTokenPrivileges(token, 0, ref tp, 0, IntPtr.Zero, IntPtr.Zero);
            }
            // Every user profile of the machine is listed by SID, with its folder, under
            // ProfileList.
            string profileList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
            // Each subkey name is a SID, and the same name is used as the mount point under
            // HKEY_USERS, where Windows keeps the hive of a logged-on user. An empty or unreadable
            // list ends the method after the current-user pass.
            string[] users = RFunct.ReadSubKeys(Registry.LocalMachine, profileList);
            if (users == null || users.Length == 0) return;
            // The running user's SID is in the list as well, so that hive, already patched through
            // HKEY_CURRENT_USER, is found loaded and patched again under HKEY_USERS.
            foreach (string user in users)
            {
                // A logged-on user's hive is already mounted under the SID and is patched there.
                bool loaded = RFunct.ReadSubKeys(Registry.Users, user) != null;
                try
                {
                    // Otherwise the ntuser.dat of the profile folder is mounted under the SID, and a
                    // user whose hive does not load is skipped.
                    if (!loaded && RegLoadKey(HKEY_USERS, user, RFunct.ReadValue(Registry.LocalMachine, profileList + @"\" + user, "ProfileImagePath") + @"\ntuser.dat") != 0)
                        continue;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Vars.brandcaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    // Only a managed exception lands here, and the code continues to read whatever
                    // is mounted under that name.
                    RegUnLoadKey(HKEY_USERS, user);
                }
                // Profiles is read under the unchanged keyName. For a Wow6432Node key only the
                // plain-path read below is used.
                string[] profiles = RFunct.ReadSubKeys(Registry.Users, user + @"\" + keyName + @"\Profiles");
                // The two tests below exclude each other, so each user is patched once per call.
                // Plain keys use the profiles read above, and Wow6432Node keys are read and
                // patched under the plain path.
                if (!keyName.Contains("Wow6432Node"))
                {

                    if (profiles != null)
                        doAllprofilesLocalUsers(profiles, user, keyName);
                }
                if (keyName.Contains("Wow6432Node"))
                {
                    string[] profilesWithoutWow = RFunct.ReadSubKeys(Registry.Users, user + @"\" + keyName.Replace((@"Wow6432Node\"), "") + @"\Profiles");
                    if (profilesWithoutWow != null)
                    {
                        doAllprofilesLocalUsers(profilesWithoutWow, user, keyName.Replace((@"Wow6432Node\"), ""));
                    }
                }

                // A hive loaded here is unloaded before the next user, so at most one extra hive is
                // mounted at a time.
                if (!loaded) RegUnLoadKey(HKEY_USERS, user);
            }
        }
        /// <summary>
        /// Per-user counterpart of doAllprofilesAdmin: the same edits, made under HKEY_USERS with
        /// every key prefixed by strUser, the hive's mount name. list holds profile names already
        /// read from that hive, and keyName contains no Wow6432Node part. Unlike the current-user
        /// pass, failed path rewrites show their message and stack trace, and the template folder
        /// is used whole rather than cut at its first ';'.
        /// </summary>
        private static void doAllprofilesLocalUsers(string[] list, string strUser, String keyName)
        {
            string str;
            string curKey;
            string folderPath = string.Empty;
            string print = string.Empty;
            if (keyName.Contains("LT"))
            {
                // Fixed-profile values sit outside the named profiles. They are written once per
                // call, before the profile loop.
                string fixedProfileKey = strUser + @"\" + keyName + @"\FixedProfile\General";
                // Modes other than Install read four script files from Vars.IxdeRopath unless
                // Vars.IsWriteDummyKeysToCADAppRegistry is set. With the flag set, the arrays stay
                // empty and only the two fixed values below are written. A missing script file
                // throws out of this method, because these reads sit outside any try.
                if (Vars.InstallMode != InstallMode.Install)
                {
                    String[] brandSystemScript = new String[0] { };
                    String[] systemB646Script = new String[0] { };
                    String[] defaultScript = new String[0] { };
                    String[] instScript = new String[0] { };
                    if (!Vars.IsWriteDummyKeysToCADAppRegistry)
                    {
                        brandSystemScript = File.ReadAllLines(Vars.IxdeRopath + @"\BrandD-system.scr");
                        systemB646Script = File.ReadAllLines(Vars.IxdeRopath + @"\SystemB646.scr");
                        defaultScript = File.ReadAllLines(Vars.IxdeRopath + @"\default.scr");
                        instScript = File.ReadAllLines(Vars.IxdeRopath + @"\INST.scr");
                    }
                    // The four scripts are joined in this order. When several of them set the same
                    // name, the later file's value is written last and is the one kept.
                    List<String> scriptLines = new List<String>();

                    scriptLines.AddRange(brandSystemScript);
                    scriptLines.AddRange(systemB646Script);
                    scriptLines.AddRange(defaultScript);
                    scriptLines.AddRange(instScript);

                    // Each line equal to "setenv", in any case, must be followed by two lines: a
                    // value name and its data. Example: "SETENV", "FOO", "1" writes FOO = "1" to
                    // FixedProfile\General. The two lines after a match are scanned again as
                    // ordinary lines.
                    for (int i = 0; i < scriptLines.Count; i++)
                    {
                        if (scriptLines[i].ToLower() == "setenv")
                        {
                            RFunct.WriteValue(Registry.Users, fixedProfileKey, scriptLines[i + 1], scriptLines[i + 2]);
                        }
                    }

                    // Both values are written as "1" in every mode other than Install, whether or
                    // not the scripts were read.
                    RFunct.WriteValue(Registry.Users, fixedProfileKey, "BDATTDIA", "1");
                    RFunct.WriteValue(Registry.Users, fixedProfileKey, "BDATTREQ", "1");
                }

            }
            // For each profile, a path value is read from General, or from Config for keys with
            // either lowercase marker. That value is filtered and rewritten, trusted paths follow
            // for the listed releases, and then templates and print style files are handled
            // according to the mode.
            foreach (string profile in list)
            {
                curKey = strUser + @"\" + keyName + @"\Profiles\" + profile + @"\General";
                if (keyName.ToLower().Contains("progecad"))
                {
                    curKey = strUser + @"\" + keyName + @"\Profiles\" + profile + @"\Config";
                    folderPath = RFunct.ReadValue(Registry.Users, curKey, "TEMPLATESPATH");
                    print = RFunct.ReadValue(Registry.Users, curKey, "PRINTSTYLEPATH");
                    // Five path values are rewritten the same way. Entries containing
                    // Vars.brandcaption, in any case, are dropped and Vars.IxdeRopath is put
                    // first. When that folder's path holds the caption, a second run therefore
                    // replaces the folder instead of adding it again. Example: caption "Brand",
                    // IxdeRopath "C:\Add" and value "C:\a;C:\Brand\x;;C:\b" give
                    // "C:\Add;C:\a;C:\b".
                    foreach (string key1 in new string[5] { "Blocks", "Menu", "SRCHPATH", "BLOCKSPATH", "MENUPATH" })
                    {
                        str = key1;
                        // A value that is absent and reads as null fails at Split. The empty catch
                        // then leaves it unchanged, and the loop goes on to the next name.
                        try
                        {
                            string pathList = RFunct.ReadValue(Registry.Users, curKey, str);
                            string[] paths = pathList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            string finalStr = "";
                            foreach (string path in paths)
                            {
                                if (!path.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                                {
                                    finalStr += ";" + path;
                                }
                            }
                            finalStr = Vars.IxdeRopath + finalStr;
                            if (finalStr.StartsWith(";"))
                                finalStr = finalStr.Substring(1);
                            RFunct.WriteValue(Registry.Users, curKey, str, finalStr);
                            LogBL.WriteLog("doAllprofilesLocalUsers writing registry " + Registry.Users + " " + curKey + " " + str + " " + finalStr);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    folderPath = RFunct.ReadValue(Registry.Users, curKey, "TemplatePath");


                    // The value name in str depends on the product family. LT keys use "Support"
                    // under General. Keys with the first lowercase marker switch to Config, where
                    // the template and print folders have their own value names. All other keys
                    // stay on General.
                    if (keyName.Contains("LT"))
                    {
                        str = "Support";
                        string menusKey = strUser + @"\" + keyName + @"\Profiles\" + profile + @"\Menus";
                        // Only uninstall writes Pop6, setting that menu slot to the value given
                        // here. Install and repair leave Menus untouched.
                        if (Vars.InstallMode == InstallMode.UnInstall)
                            RFunct.WriteValue(Registry.Users, menusKey, "Pop6", "ACADLT pop6");

                        print = RFunct.ReadValue(Registry.Users, curKey, "PrinterStyleSheetDir");
                    }
                    else
                    {
                        if (keyName.ToLower().Contains("zwcad"))
                            str = "ZWCAD";
                        else
                            str = "ACAD";
                        if (keyName.ToLower().Contains("zwcad"))
                        {
                            curKey = strUser + @"\" + keyName + @"\Profiles\" + profile + @"\Config";
                            str = "ZWCAD";
                            folderPath = RFunct.ReadValue(Registry.Users, curKey, "Template");
                            print = RFunct.ReadValue(Registry.Users, curKey, "PLSTYDIR");
                        }
                        else
                        {
                            str = "ACAD";
                            folderPath = RFunct.ReadValue(Registry.Users, curKey, "TemplatePath");
                            print = RFunct.ReadValue(Registry.Users, curKey, "PrinterStyleSheetDir");
                        }

                    }

                    try
                    {
                        string pathList = RFunct.ReadValue(Registry.Users, curKey, str);
                        string[] paths = pathList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        string finalStr = "";
                        string path1 = "";
                        foreach (string path in paths)
                        {
                            path1 = path;
                            if (path1.Contains("appdata"))
                            {
                                path1 = @"%USERPROFILE%" + path1.Substring(path1.IndexOf(@"\appdata\"));
                            }
                            // The caption test runs after the rewrite, so it checks the entry in
                            // its new form.
                            if (!path1.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                            {
                                finalStr += ";" + path1;
                            }
                        }
                        finalStr = Vars.IxdeRopath + finalStr;
                        if (finalStr.StartsWith(";"))
                            finalStr = finalStr.Substring(1);
                        RFunct.WriteValue(Registry.Users, curKey, str, finalStr);
                        LogBL.WriteLog("doAllprofilesLocalUsers writing registry " + Registry.Users + " " + curKey + " " + str + " " + finalStr);
                    }
                    catch (Exception ex)
                    {
                        // After the message, the profile goes on to the trusted paths and
                        // templates as usual.
                        MessageBox.Show(ex.Message + " " + ex.StackTrace, Vars.brandcaption);
                    }

                    // Trusted paths are handled only for keys naming release r19.1 or r20 to r30,
                    // compared in lower case; other releases skip this block. The value sits in
                    // the profile's Variables subkey.
                    if (keyName.ToLower().Contains("r19.1") || keyName.ToLower().Contains("r20") || keyName.ToLower().Contains("r21") || keyName.ToLower().Contains("r22") || keyName.ToLower().Contains("r23") || keyName.ToLower().Contains("r24") || keyName.ToLower().Contains("r25") || keyName.ToLower().Contains("r26") || keyName.ToLower().Contains("r27") || keyName.ToLower().Contains("r28") || keyName.ToLower().Contains("r29") || keyName.ToLower().Contains("r30"))
                    {
                        curKey = strUser + @"\" + keyName + @"\Profiles\" + profile + @"\Variables";
                        try
                        {
                            string trustedPaths = RFunct.ReadValue(Registry.Users, curKey, "TRUSTEDPATHS");
                            // An absent value is created holding only Vars.IxdeRopath. An existing
                            // value is filtered and prefixed exactly like the path value above.
                            if (trustedPaths == null)
                            {
                                RFunct.WriteValue(Registry.Users, curKey, "TRUSTEDPATHS", Vars.IxdeRopath);

                            }
                            else
                            {
                                string[] paths = trustedPaths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                string finalStr = "";
                                string path1 = "";
                                foreach (string path in paths)
                                {
                                    path1 = path;
                                    if (path1.Contains("appdata"))
                                    {
                                        path1 = @"%USERPROFILE%" + path1.Substring(path1.IndexOf(@"\appdata\"));
                                    }
                                    if (!path1.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                                    {
                                        finalStr += ";" + path1;
                                    }
                                }
                                finalStr = Vars.IxdeRopath + finalStr;

                                if (finalStr.StartsWith(";"))
                                    finalStr = finalStr.Substring(1);
                                RFunct.WriteValue(Registry.Users, curKey, "TRUSTEDPATHS", finalStr);
                                LogBL.WriteLog("doAllprofilesLocalUsers writing registry TRUSTEDPATHS" + Registry.Users + " " + curKey + " " + str + " " + finalStr);
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message + " " + ex.StackTrace, Vars.brandcaption);
                        }
                    }
                }

                // Templates are copied in every mode other than Install. A null folder passes this
                // test but fails inside the try, so nothing is copied for that profile.
                if (folderPath != string.Empty && Vars.InstallMode != InstallMode.Install)
                {

                    try
                    {
                        ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                        ManagementObjectCollection queryCollection = query.Get();
                        String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];
                        string newUser = folderPath.Split(':')[0] + @":\users\" + user1.Split('\\')[1];
                        folderPath = folderPath.ToLower().Replace(folderPath.Split(':')[0].ToLower() + @":\users\" + Environment.UserName.ToLower(), newUser.ToLower());


                        // Each template is copied from Vars.IxdeRopath only if it is present
                        // there. The target folder is created when missing and any existing copy
                        // is overwritten. One failing copy throws to the outer catch and skips the
                        // files after it.
                        FileInfo sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirekt.dwt");
                        FileInfo destinationfile = new FileInfo(folderPath + @"\CADdirekt.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A2.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A2.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A3.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A3.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10211-A3.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10211-A3.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-INS.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-INS.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-1996.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-1996.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-2019.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-2019.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10213-A3.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10213-A3.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A3-FUNKTIONSBESKRIVNING.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A3-FUNKTIONSBESKRIVNING.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10213-A3_GAS.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10213-A3_GAS.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-Insatsplan 2019.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-Insatsplan 2019.dwt");
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                        sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-2019 för snappram.dwt");
                        destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-2019 för snappram.dwt");
                        // Two files with other names are deleted before the last copy. Each delete
                        // has its own try, so a failed delete does not stop the copy.
                        FileInfo del = new FileInfo(folderPath + @"\CADdirektBRAND 2875-2019 för snappram.dwt");
                        try
                        {
                            if (del.Exists) del.Delete();
                        }
                        catch (Exception)
                        {

                        }
                        del = new FileInfo(folderPath + @"\CADdirektBRAND_GAS_10213-A3.dwt");
                        try
                        {
                            if (del.Exists) del.Delete();
                        }
                        catch (Exception)
                        {

                        }
                        if (sourcefile.Exists)
                        {
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            sourcefile.CopyTo(destinationfile.FullName, true);
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                // The first ';' entry of the print style folder is retargeted the same way. Repair
                // creates that folder and appends three full .ctb paths to Vars.PrintStyleFolder,
                // creating the list on first use. Each profile visited adds its three paths again,
                // even for a folder already listed.
                if (print != null && print != string.Empty && Vars.InstallMode == InstallMode.Repair)
                {
                    try
                    {
                        LogBL.WriteLog(print);
                        string[] array = print.Split(';');
                        if (array.Length != 0)
                        {
                            string folderPath1 = array[0];

                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                            ManagementObjectCollection queryCollection = query.Get();
                            String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];
                            string newUser = folderPath1.Split(':')[0] + @":\users\" + user1.Split('\\')[1];
                            folderPath1 = folderPath1.ToLower().Replace(folderPath1.Split(':')[0].ToLower() + @":\users\" + Environment.UserName.ToLower(), newUser.ToLower());

                            FileInfo destinationfile = new FileInfo(folderPath1 + @"\BRAND.ctb");
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            try
                            {
                                if (Vars.PrintStyleFolder == null) Vars.PrintStyleFolder = new List<string>();
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);

                                destinationfile = new FileInfo(folderPath1 + @"\BRAND10212.ctb");
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);

                                destinationfile = new FileInfo(folderPath1 + @"\BRAND-2875.ctb");
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);
                            }
                            catch (Exception)
                            {
                            }


                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                else if (print != null && print != string.Empty && Vars.InstallMode == InstallMode.UnInstall)
                {
                    try
                    {
                        // Uninstall deletes the same three .ctb files from the retargeted folder
                        // when they exist. Any error silently ends the deletes for this profile.
                        LogBL.WriteLog(print);
                        string[] array = print.Split(';');
                        if (array.Length != 0)
                        {
                            string folderPath1 = array[0];
                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                            ManagementObjectCollection queryCollection = query.Get();
                            String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];
                            string newUser = folderPath1.Split(':')[0] + @":\users\" + user1.Split('\\')[1];
                            folderPath1 = folderPath1.ToLower().Replace(folderPath1.Split(':')[0].ToLower() + @":\users\" + Environment.UserName.ToLower(), newUser.ToLower());

                            FileInfo destinationfile = new FileInfo(folderPath1 + @"\BRAND.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
                            destinationfile = new FileInfo(folderPath1 + @"\BRAND10212.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
                            destinationfile = new FileInfo(folderPath1 + @"\BRAND-2875.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }


            }

        }
        /// <summary>
        /// Patches every profile of keyName in HKEY_CURRENT_USER, with the same steps as the
        /// per-user pass. It returns at once when the key has no Profiles subkey, which also skips
        /// the fixed-profile writes. Unlike that pass, failed path and trusted-path rewrites are
        /// swallowed without a message, and the template folder is cut at its first ';' before use.
        /// </summary>
        private static void doAllprofilesAdmin(String keyName)
        {
            LogBL.WriteLog("doAllprofilesAdmin " + keyName);
            string[] list = RFunct.ReadSubKeys(Registry.CurrentUser, keyName + @"\Profiles");
            if (list == null) return;
            string str;
            string curKey;
            string folderPath = string.Empty;
            string print = string.Empty;
            if (keyName.Contains("LT"))
            {
                // The key is relative to HKEY_CURRENT_USER, for example
                // "SOFTWARE\Vendor\Rel\Prod\FixedProfile\General".
                string fixedProfileKey = keyName + @"\FixedProfile\General";
                LogBL.WriteLog("LTcurKey " + fixedProfileKey);
                if (Vars.InstallMode != InstallMode.Install)
                {
                    String[] brandSystemScript = new String[0] { };
                    String[] systemB646Script = new String[0] { };
                    String[] defaultScript = new String[0] { };
                    String[] instScript = new String[0] { };

                    if (!Vars.IsWriteDummyKeysToCADAppRegistry)
                    {

                        brandSystemScript = File.ReadAllLines(Vars.IxdeRopath + @"\BrandD-system.scr");
                        systemB646Script = File.ReadAllLines(Vars.IxdeRopath + @"\SystemB646.scr");
                        defaultScript = File.ReadAllLines(Vars.IxdeRopath + @"\default.scr");
                        instScript = File.ReadAllLines(Vars.IxdeRopath + @"\INST.scr");
                    }
                    List<String> scriptLines = new List<String>();

                    scriptLines.AddRange(brandSystemScript);
                    scriptLines.AddRange(systemB646Script);
                    scriptLines.AddRange(defaultScript);
                    scriptLines.AddRange(instScript);

                    // Worked pass: the lines "a", "setenv", "N", "V" write N = "V". The scan then
                    // also checks "N" and "V" as possible commands, which matters only if one of
                    // them is itself "setenv".
                    for (int i = 0; i < scriptLines.Count; i++)
                    {
                        if (scriptLines[i].ToLower() == "setenv")
                        {
                            RFunct.WriteValue(Registry.CurrentUser, fixedProfileKey, scriptLines[i + 1], scriptLines[i + 2]);
                        }
                    }

                    RFunct.WriteValue(Registry.CurrentUser, fixedProfileKey, "BDATTDIA", "1");
                    RFunct.WriteValue(Registry.CurrentUser, fixedProfileKey, "BDATTREQ", "1");
                }

            }
            foreach (string profile in list)
            {
                curKey = keyName + @"\Profiles\" + profile + @"\General";
                LogBL.WriteLog("curKey= " + curKey);
                // Keys with the second lowercase marker keep their paths in Config and get five
                // values rewritten. Each value is read and written on its own, so one failure does
                // not affect the others.
                if (keyName.ToLower().Contains("progecad"))
                {
                    curKey = keyName + @"\Profiles\" + profile + @"\Config";
                    folderPath = RFunct.ReadValue(Registry.CurrentUser, curKey, "TEMPLATESPATH");
                    print = RFunct.ReadValue(Registry.CurrentUser, curKey, "PRINTSTYLEPATH");
                    foreach (string key1 in new string[5] { "Blocks", "Menu", "SRCHPATH", "BLOCKSPATH", "MENUPATH" })
                    {
                        str = key1;
                        try
                        {
                            string pathList = RFunct.ReadValue(Registry.CurrentUser, curKey, str);
                            string[] paths = pathList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            string finalStr = "";
                            foreach (string path in paths)
                            {
                                if (!path.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                                {
                                    finalStr += ";" + path;
                                }
                            }
                            finalStr = Vars.IxdeRopath + finalStr;
                            if (finalStr.StartsWith(";"))
                                finalStr = finalStr.Substring(1);
                            RFunct.WriteValue(Registry.CurrentUser, curKey, str, finalStr);
                            LogBL.WriteLog("doAllprofilesAdmin writing registry " + Registry.CurrentUser.ToString() + " " + curKey + " " + str + " " + finalStr);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // The template and print folders read here are read again in the branches
                    // below, and the second-marker-free families replace them with their own
                    // values.
                    folderPath = RFunct.ReadValue(Registry.CurrentUser, curKey, "TemplatePath");
                    print = RFunct.ReadValue(Registry.CurrentUser, curKey, "PrinterStyleSheetDir");
                    if (keyName.Contains("LT"))
                    {
                        str = "Support";
                        string menusKey = keyName + @"\Profiles\" + profile + @"\Menus";
                        if (Vars.InstallMode == InstallMode.UnInstall)
                            RFunct.WriteValue(Registry.CurrentUser, menusKey, "Pop6", "ACADLT pop6");

                        print = RFunct.ReadValue(Registry.CurrentUser, curKey, "PrinterStyleSheetDir");
                    }
                    else
                    {
                        if (keyName.ToLower().Contains("zwcad"))
                            str = "ZWCAD";
                        else
                            str = "ACAD";
                        if (keyName.ToLower().Contains("zwcad"))
                        {
                            curKey = keyName + @"\Profiles\" + profile + @"\Config";
                            str = "ZWCAD";
                            folderPath = RFunct.ReadValue(Registry.CurrentUser, curKey, "Template");
                            print = RFunct.ReadValue(Registry.CurrentUser, curKey, "PLSTYDIR");
                        }
                        else
                        {
                            str = "ACAD";
                            folderPath = RFunct.ReadValue(Registry.CurrentUser, curKey, "TemplatePath");
                            print = RFunct.ReadValue(Registry.CurrentUser, curKey, "PrinterStyleSheetDir");
                        }

                    }
                    try
                    {
                        string pathList = RFunct.ReadValue(Registry.CurrentUser, curKey, str);
                        string[] paths = pathList.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        string finalStr = "";
                        string path1 = "";
                        foreach (string path in paths)
                        {
                            path1 = path;
                            if (path1.Contains("appdata"))
                            {
                                path1 = @"%USERPROFILE%" + path1.Substring(path1.IndexOf(@"\appdata\"));
                            }
                            if (!path1.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                            {
                                finalStr += ";" + path1;
                            }
                        }
                        finalStr = Vars.IxdeRopath + finalStr;
                        if (finalStr.StartsWith(";"))
                            finalStr = finalStr.Substring(1);
                        RFunct.WriteValue(Registry.CurrentUser, curKey, str, finalStr);
                        LogBL.WriteLog("doAllprofilesAdmin writing registry " + Registry.CurrentUser.ToString() + " " + curKey + " " + str + " " + finalStr);
                    }
                    catch
                    {
                    }

                    // The release test matches the per-user pass, but failures here are swallowed
                    // instead of shown.
                    if (keyName.ToLower().Contains("r19.1") || keyName.ToLower().Contains("r20") || keyName.ToLower().Contains("r21") || keyName.ToLower().Contains("r22") || keyName.ToLower().Contains("r23") || keyName.ToLower().Contains("r24") || keyName.ToLower().Contains("r25") || keyName.ToLower().Contains("r26") || keyName.ToLower().Contains("r27") || keyName.ToLower().Contains("r28") || keyName.ToLower().Contains("r29") || keyName.ToLower().Contains("r30"))
                    {
                        curKey = keyName + @"\Profiles\" + profile + @"\Variables";
                        try
                        {
                            string trustedPaths = RFunct.ReadValue(Registry.CurrentUser, curKey, "TRUSTEDPATHS");
                            if (trustedPaths == null)
                            {
                                RFunct.WriteValue(Registry.CurrentUser, curKey, "TRUSTEDPATHS", Vars.IxdeRopath);

                            }
                            else
                            {
                                string[] paths = trustedPaths.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                string finalStr = "";
                                string path1 = "";
                                foreach (string path in paths)
                                {
                                    path1 = path;
                                    if (path1.Contains("appdata"))
                                    {
                                        path1 = @"%USERPROFILE%" + path1.Substring(path1.IndexOf(@"\appdata\"));
                                    }
                                    if (!path1.ToUpper().Contains(Vars.brandcaption.ToUpper()))
                                    {
                                        finalStr += ";" + path1;
                                    }
                                }
                                finalStr = Vars.IxdeRopath + finalStr;

                                if (finalStr.StartsWith(";"))
                                    finalStr = finalStr.Substring(1);
                                RFunct.WriteValue(Registry.CurrentUser, curKey, "TRUSTEDPATHS", finalStr);
                                LogBL.WriteLog("doAllprofilesAdmin writing registry TRUSTEDPATHS" + Registry.CurrentUser.ToString() + " " + curKey + " " + str + " " + finalStr);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // Only the first ';' entry of the template folder is used. Example: "C:\T1;C:\T2"
                // sends the copies into "C:\T1", after the user retargeting below.
                if (folderPath != string.Empty && Vars.InstallMode != InstallMode.Install)
                {
                    try
                    {
                        string[] array = folderPath.Split(';');
                        if (array.Length != 0)
                        {
                            folderPath = array[0];

                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                            ManagementObjectCollection queryCollection = query.Get();
                            String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];


                            string newUser = folderPath.Split(':')[0] + @":" + @"\users\" + user1.Split('\\')[1];
                            folderPath = folderPath.ToLower().Replace(folderPath.Split(':')[0].ToLower() + @":" + @"\users\" + Environment.UserName.ToLower(), newUser.ToLower());


                            // The copies follow the per-user pass file for file. A failing copy
                            // throws to the outer catch, and the remaining files are skipped.
                            FileInfo sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirekt.dwt");
                            FileInfo destinationfile = new FileInfo(folderPath + @"\CADdirekt.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A2.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A2.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A3.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A3.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10211-A3.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10211-A3.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-INS.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-INS.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-1996.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-1996.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-2019.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-2019.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10213-A3.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10213-A3.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10212-A3-FUNKTIONSBESKRIVNING.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10212-A3-FUNKTIONSBESKRIVNING.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND10213-A3_GAS.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND10213-A3_GAS.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-Insatsplan 2019.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-Insatsplan 2019.dwt");
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                            sourcefile = new FileInfo(Vars.IxdeRopath + @"\CADdirektBRAND-SS2875-2019 för snappram.dwt");
                            destinationfile = new FileInfo(folderPath + @"\CADdirektBRAND-SS2875-2019 för snappram.dwt");
                            // These older names are removed before the final copy, and a failed
                            // delete is ignored.
                            FileInfo del = new FileInfo(folderPath + @"\CADdirektBRAND 2875-2019 för snappram.dwt");
                            try
                            {
                                if (del.Exists) del.Delete();
                            }
                            catch (Exception)
                            {

                            }
                            del = new FileInfo(folderPath + @"\CADdirektBRAND_GAS_10213-A3.dwt");
                            try
                            {
                                if (del.Exists) del.Delete();
                            }
                            catch (Exception)
                            {

                            }
                            if (sourcefile.Exists)
                            {
                                if (!destinationfile.Directory.Exists)
                                {
                                    destinationfile.Directory.Create();
                                }
                                sourcefile.CopyTo(destinationfile.FullName, true);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                // Repair records the .ctb paths in Vars.PrintStyleFolder as the per-user pass
                // does. doAllprofiles runs this pass first, so the current user's paths come first
                // in the list.
                if (print != null && print != string.Empty && Vars.InstallMode == InstallMode.Repair)
                {
                    try
                    {
                        LogBL.WriteLog(print);
                        string[] array = print.Split(';');
                        if (array.Length != 0)
                        {
                            string folderPath1 = array[0];
                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                            ManagementObjectCollection queryCollection = query.Get();
                            String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];



                            string newUser = folderPath1.Split(':')[0] + @":" + @"\users\" + user1.Split('\\')[1];
                            folderPath1 = folderPath1.ToLower().Replace(folderPath1.Split(':')[0].ToLower() + @":" + @"\users\" + Environment.UserName.ToLower(), newUser.ToLower());

                            FileInfo destinationfile = new FileInfo(folderPath1 + @"\BRAND.ctb");
                            if (!destinationfile.Directory.Exists)
                            {
                                destinationfile.Directory.Create();
                            }
                            try
                            {
                                if (Vars.PrintStyleFolder == null) Vars.PrintStyleFolder = new List<string>();
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);

                                destinationfile = new FileInfo(folderPath1 + @"\BRAND10212.ctb");
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);

                                destinationfile = new FileInfo(folderPath1 + @"\BRAND-2875.ctb");
                                Vars.PrintStyleFolder.Add(destinationfile.FullName);
                            }
                            catch (Exception)
                            {
                            }


                        }
                    }
                    catch (Exception)
                    {
                    }

                }
                else if (print != null && print != string.Empty && Vars.InstallMode == InstallMode.UnInstall)
                {
                    // Uninstall removes the three .ctb files from the retargeted print folder. The
                    // Exists checks skip missing files, and any other error silently ends the
                    // deletes.
                    try
                    {
                        LogBL.WriteLog(print);
                        string[] array = print.Split(';');
                        if (array.Length != 0)
                        {
                            string folderPath1 = array[0];
                            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem");
                            ManagementObjectCollection queryCollection = query.Get();
                            String user1 = (String)queryCollection.Cast<ManagementBaseObject>().First()["UserName"];

                            string newUser = folderPath1.Split(':')[0] + @":" + @"\users\" + user1.Split('\\')[1];
                            folderPath1 = folderPath1.ToLower().Replace(folderPath1.Split(':')[0].ToLower() + @":" + @"\users\" + Environment.UserName.ToLower(), newUser.ToLower());


                            FileInfo destinationfile = new FileInfo(folderPath1 + @"\BRAND.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
                            destinationfile = new FileInfo(folderPath1 + @"\BRAND10212.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
                            destinationfile = new FileInfo(folderPath1 + @"\BRAND-2875.ctb");
                            if (destinationfile.Exists)
                            {
                                File.Delete(destinationfile.FullName);
                            }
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
