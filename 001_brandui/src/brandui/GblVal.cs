using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace brandui
{
    public delegate void ElevateandExit();

    public static class GblVal
    {
        public static System.Configuration.Configuration LocalConfiguration;
        public static string ParentModuleName;
        public static string SlowSpeedCutOff;
        public static string brandfilename = "IxdeRoBRAND";
        public static IxdeRoRegistry IxdeRoReg;
        public static ElevateandExit deleElevateandExit;
        public static int MainTabIndex;
        public static string brand;
        public static string klass;
        public const string EncryptPassword = "IxdeRoBRAND";
        static string ixdeRoLogFile;
        static string sysFileName;

        public static string AppPath
        {
            get { return iutility.GblVal.AppPath; }
            set { iutility.GblVal.AppPath = value; }
        }

        public static string IxdeRoLogFile
        {
            get { return ixdeRoLogFile ?? AppPath + "\\Log.txt"; }
            set { ixdeRoLogFile = value; }
        }

        public static string sysfilename
        {
            get { return sysFileName ?? AppPath + "\\" + brandfilename + ".sys"; }
            set { sysFileName = value; }
        }

        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        public static T DeserialiseObject<T>(string ufilename)
        {
            if (!File.Exists(ufilename))
                return default(T);
            try
            {
                using (FileStream file = new FileStream(ufilename, FileMode.Open, FileAccess.Read))
                {
                    return (T)new BinaryFormatter().Deserialize(file);
                }
            }
            catch (Exception e)
            {
                AppendLog("DeserialiseObject " + ufilename + " " + e.Message);
                return default(T);
            }
        }

        public static void SerialiseObject<T>(T ObjectTo, string ufilename)
        {
            using (FileStream file = new FileStream(ufilename, FileMode.Create))
            {
                new BinaryFormatter().Serialize(file, ObjectTo);
            }
        }

        public static void AppendLog(string msg)
        {
            try
            {
                File.AppendAllText(IxdeRoLogFile, DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") + " " + msg + Environment.NewLine, Encoding.UTF8);
            }
            catch (Exception)
            {
            }
        }

        public static string Encrypt(string text)
        {
            return Encrypt(text, EncryptPassword);
        }

        public static string Dycrypt(string text)
        {
            return Dycrypt(text, EncryptPassword);
        }

        /// <summary>
        /// AES over UTF-8 text with a key and IV derived from the password; the result is Base64.
        /// </summary>
        public static string Encrypt(string text, string password)
        {
            using (ICryptoTransform enc = CreateAes(password).CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Dycrypt(string text, string password)
        {
            using (ICryptoTransform dec = CreateAes(password).CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        static Aes CreateAes(string password)
        {
            Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(password + "IxdeRo"), 1000);
            Aes aes = Aes.Create();
            aes.Key = key.GetBytes(32);
            aes.IV = key.GetBytes(16);
            return aes;
        }
    }
}
