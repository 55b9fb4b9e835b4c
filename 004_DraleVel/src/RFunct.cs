/*
 * Wraps Microsoft.Win32 registry access by hive and key path, opening and disposing a key for each
 * call. The HKEY_USERS helpers address one user, or every loaded user, by putting the user's key
 * name in front of the path.
 */
using System;
using Microsoft.Win32;

namespace DraleVel
{
    /// <summary>
    /// Registry reads and writes by hive and key path. Reads give null where the key or value is absent.
    /// </summary>
    public static class RFunct
    {
        public static string ReadValue(RegistryKey hive, string subKey, string valueName)
        {
            using (RegistryKey key = hive.OpenSubKey(subKey))
            {
                if (key == null) return null;
                object value = key.GetValue(valueName);
                // The value becomes text through ToString, so a DWORD 1 gives "1" and a
                // multi-string gives the type name "System.String[]" rather than its items.
                return value == null ? null : value.ToString();
            }
        }

        public static string[] ReadSubKeys(RegistryKey hive, string subKey)
        {
            using (RegistryKey key = hive.OpenSubKey(subKey))
            {
                return key == null ? null : key.GetSubKeyNames();
            }
        }

        public static void WriteValue(RegistryKey hive, string subKey, string name, string value)
        {
            using (RegistryKey key = hive.CreateSubKey(subKey))
            {
                // CreateSubKey builds any missing part of the path and opens it writable, so an
                // absent key is created rather than reported. A string argument is stored as
                // REG_SZ.
                key.SetValue(name, value);
            }
        }

        public static string ReadValueHKUser(string user, string subKey, string valueName)
        {
            return ReadValue(Registry.Users, user + "\\" + subKey, valueName);
        }

        /// <summary>
        /// Writes the value for every user under HKEY_USERS that already has the key.
        /// </summary>
        public static void WriteValueUsers(string subKey, string name, string value)
        {
            foreach (string user in Registry.Users.GetSubKeyNames())
            {
                using (RegistryKey key = Registry.Users.OpenSubKey(user + "\\" + subKey, true))
                {
                    if (key != null) key.SetValue(name, value);
                }
            }
        }

        public static void DeleteSubKeyTree(RegistryKey hive, string parentKey, string subKeyName)
        {
            using (RegistryKey key = hive.OpenSubKey(parentKey, true))
            {
                // The name is checked first because RegistryKey.DeleteSubKeyTree throws when the
                // subkey is absent, so a missing parent or subkey does nothing.
                if (key != null && Array.IndexOf(key.GetSubKeyNames(), subKeyName) >= 0)
                    key.DeleteSubKeyTree(subKeyName);
            }
        }
    }
}
