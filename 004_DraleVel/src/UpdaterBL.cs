/*
 * Reads the CAD product recorded beside the program and checks a web manifest for a newer setup.
 * The expired flag is checked first, then the manifest version is compared with the configured
 * one, and the callback runs only when the manifest version is newer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.Win32;

namespace DraleVel
{
    /// <summary>
    /// Update check against the manifest at Vars.UpdateManifestAddress: &lt;manifest&gt;&lt;version/&gt;&lt;date/&gt;&lt;files&gt;&lt;file name="" url=""/&gt;...
    /// </summary>
    public static class UpdaterBL
    {
        /// <summary>
        /// The CAD product recorded in the .in file of the folder: name, path and registry key; empty when none is.
        /// </summary>
        public static string[] GetRegisterKey(string exeDir)
        {
            FileInfo fi = new FileInfo(Path.Combine(exeDir, Vars.brandfilename + ".in"));
            if (!fi.Exists) return new string[0];
            string line = File.ReadAllLines(fi.FullName).LastOrDefault(l => l.Trim() != string.Empty);
            if (line == null) return new string[0];
            // A line such as path$name$key is split on $ and reordered to name, path, key. A line
            // with fewer than three parts throws IndexOutOfRangeException.
            string[] parts = line.Trim().Split('$');
            return new string[] { parts[1], parts[0], parts[2] };
        }

        public static UpdateStatus CheckForUpdate(Action<Version, Version, XDocument> showUpdate)
        {
            string expired = RFunct.ReadValue(Registry.CurrentUser, Vars.HKEY_CURRENT_USER_SETTINGS, "Expired");
            if (expired != null && expired.ToLower() == "true")
                return UpdateStatus.ProductExpired;
            XDocument doc;
            try
            {
                // The manifest is fetched from its address. WebException means no connection,
                // while a missing address or bad XML gives UpdateFailed.
                doc = XDocument.Load(Vars.UpdateManifestAddress);
            }
            catch (WebException)
            {
                return UpdateStatus.ConnectionError;
            }
            catch (Exception)
            {
                return UpdateStatus.UpdateFailed;
            }
            // A missing or malformed version on either side, or an exception from showUpdate,
            // gives UpdateFailed.
            try
            {
                Version appVersion = new Version(Vars.SetupVersion);
                Version newVersion = new Version((string)doc.Root.Element("version"));
                Vars.SetupVersionFoundinWebserver = newVersion.ToString();
                // Version compares part by part as numbers, so 5.0.10 is newer than 5.0.9. An
                // equal or older server version means no update.
                if (newVersion <= appVersion)
                    return UpdateStatus.NoUpdate;
                showUpdate(appVersion, newVersion, doc);
                return UpdateStatus.NewVersionAvailable;
            }
            catch (Exception)
            {
                return UpdateStatus.UpdateFailed;
            }
        }
    }
}
