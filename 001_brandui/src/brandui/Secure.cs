using System;
using System.Globalization;
using Microsoft.Win32;

namespace brandui
{
    /// <summary>
    /// Licence and trial rules on the per-user settings key: the dates in it are kept encrypted as
    /// dd-MM-yyyy.
    /// </summary>
    public class Secure
    {
        public const int TrialDays = 30;
        public string globalPath { get; set; }

        public string GetPassword(string regPath)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath);
            return key == null ? string.Empty : Convert.ToString(key.GetValue("Password"));
        }

        public void blackList()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(globalPath);
            key.SetValue("Black", "true");
            key.SetValue("Registered", "false");
            key.Close();
        }

        /// <summary>
        /// True while the registered licence holds or the trial runs; it then stores the days left
        /// and today as the last use. False when the licence or trial has ended, the key is
        /// black-listed, or the clock reads earlier than the last use.
        /// </summary>
        public bool Algorithm(string password, string regPath)
        {
            globalPath = regPath;
            RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);
            if (Convert.ToString(key.GetValue("Black")).ToLower() == "true")
            {
                GblVal.AppendLog("Algorithm: black-listed");
                return false;
            }
            DateTime today = DateTime.Today;
            DateTime install, lastUse;
            try
            {
                install = ReadDate(key, "Install");
                lastUse = ReadDate(key, "Use");
            }
            catch (Exception e)
            {
                GblVal.AppendLog("Algorithm: " + e.Message);
                return false;
            }
            if (today < lastUse)
            {
                GblVal.AppendLog("Algorithm: the clock reads earlier than the last use");
                return false;
            }
            string daysLeft;
            if (Convert.ToString(key.GetValue("Registered")).ToLower() == "true" && !string.IsNullOrEmpty(password))
            {
                daysLeft = dayDifPutPresent_3year();
                if (daysLeft == "expired")
                {
                    GblVal.AppendLog("Algorithm: the licence has expired");
                    return false;
                }
            }
            else
            {
                int left = TrialDays - (int)(today - install).TotalDays;
                if (left < 0)
                {
                    GblVal.AppendLog("Algorithm: the trial has ended");
                    return false;
                }
                daysLeft = left.ToString();
            }
            string use = GblVal.Encrypt(today.ToString("dd-MM-yyyy"));
            key.SetValue("DaysLeft", daysLeft);
            key.SetValue("Use", use);
            if (GblVal.IxdeRoReg != null)
            {
                GblVal.IxdeRoReg.DaysLeft = daysLeft;
                GblVal.IxdeRoReg.Use = use;
            }
            return true;
        }

        /// <summary>
        /// Days left of the registered licence (RegisteredDate plus TotalDays), "expired" when
        /// they have run out, "error" when the key does not hold them.
        /// </summary>
        public string dayDifPutPresent_3year()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(globalPath);
            try
            {
                int left = Convert.ToInt32(key.GetValue("TotalDays")) - (int)(DateTime.Today - ReadDate(key, "RegisteredDate")).TotalDays;
                return left < 0 ? "expired" : left.ToString();
            }
            catch (Exception)
            {
                return "error";
            }
        }

        static DateTime ReadDate(RegistryKey key, string name)
        {
            return DateTime.ParseExact(GblVal.Dycrypt(Convert.ToString(key.GetValue(name))), "dd-MM-yyyy", CultureInfo.InvariantCulture);
        }
    }
}
