using System;
using System.Globalization;
using System.Windows.Forms;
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
        /// and today as the last use. When the licence or trial has ended, the key is black-listed,
        /// or the clock reads earlier than the last use, registration is offered instead.
        /// </summary>
        public bool Algorithm(string password, string regPath)
        {
            globalPath = regPath;
            RegistryKey key = Registry.CurrentUser.CreateSubKey(regPath);
            if (Convert.ToString(key.GetValue("Black")).ToLower() == "true")
                return Refuse("Algorithm: black-listed", password, regPath);
            DateTime today = DateTime.Today;
            DateTime install, lastUse;
            try
            {
                install = ReadDate(key, "Install");
                lastUse = ReadDate(key, "Use");
            }
            catch (Exception e)
            {
                return Refuse("Algorithm: " + e.Message, password, regPath);
            }
            if (today < lastUse)
                return Refuse("Algorithm: the clock reads earlier than the last use", password, regPath);
            string daysLeft;
            if (Convert.ToString(key.GetValue("Registered")).ToLower() == "true" && !string.IsNullOrEmpty(password))
            {
                daysLeft = dayDifPutPresent_3year();
                if (daysLeft == "expired")
                    return Refuse("Algorithm: the licence has expired", password, regPath);
            }
            else
            {
                int left = TrialDays - (int)(today - install).TotalDays;
                if (left < 0)
                    return Refuse("Algorithm: the trial has ended", password, regPath);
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
        /// Logs the reason, black-lists the key and offers registration: true only when the
        /// registration dialog then closes with OK.
        /// </summary>
        bool Refuse(string reason, string password, string regPath)
        {
            GblVal.AppendLog(reason);
            blackList();
            using (FrmDateInterrupt frm = new FrmDateInterrupt())
            {
                if (frm.ShowDialog() != DialogResult.Yes)
                    return false;
            }
            using (SecureApp.Form1 form1 = new SecureApp.Form1(password, regPath))
            {
                return form1.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>
        /// Days left of the registered licence (RegisteredDate plus TotalDays) plus the 30-day
        /// extension, "expired" when the extension has run out too, "error" when the key does not
        /// hold them.
        /// </summary>
        public string dayDifPutPresent_3year()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(globalPath);
            try
            {
                int left = Convert.ToInt32(key.GetValue("TotalDays")) - (int)(DateTime.Today - ReadDate(key, "RegisteredDate")).TotalDays + 30;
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
