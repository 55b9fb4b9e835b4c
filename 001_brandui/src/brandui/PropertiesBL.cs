/*
 * Builds setting maps by reflecting over the public static fields of iutility.Properties, pairing
 * each field whose name ends in env with the value field of the same stem. Each Load method
 * replaces its map with a fresh one and fills it. The general load also takes BLTSCALEFACTOR from
 * a native GetVar call under icad, and groups selected settings into savedata per fire class and
 * duration. data, BHdata and savedata stay null until the matching Load runs.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Security;
using System.Runtime.InteropServices;
using iutility;

namespace brandui
{
    public class PropertiesBL
    {
        /// <summary>
        /// Keyed by the string held in each env field, valued by its paired value field.
        /// </summary>
        public DataMap data;
        public DataMap BHdata;
        /// <summary>
        /// Filled only by LoadPropertyList: 72 entries, each a DataMap of up to six settings.
        /// </summary>
        public System.Collections.Hashtable savedata;
        #region Methods

        /// <summary>
        /// Native GetVar with an ANSI symbol name, writing its result into the caller's
        /// StringBuilder.
        /// </summary>
        [DllImport("IxdeRoBRAND32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVar", CharSet = CharSet.Ansi), SuppressUnmanagedCodeSecurity]
        static extern Int32 sds_GetVar([MarshalAs(UnmanagedType.LPStr)] String sym, StringBuilder var);


        public void LoadPropertyList()
        {
            data = new DataMap();
            GetPropertyList(new iutility.Properties());
        }

        public void LoadBHPropertyList()
        {
            BHdata = new DataMap();
            GetBHPropertyList(new iutility.Properties());
        }

        /// <summary>
        /// Same pairing as GetPropertyList, without the scale override or savedata.
        /// </summary>
        private void GetBHPropertyList(object to)
        {
            Type configurationType = to.GetType();

            FieldInfo[] all_fields = configurationType.GetFields(BindingFlags.Static | BindingFlags.Public);
            FieldInfo[] env_fields = (from field in all_fields where field.Name.ToLower().EndsWith("env") select field).ToArray();
            FieldInfo[] value_fields = (from field in all_fields where field.Name.ToLower().EndsWith("value") select field).ToArray();

            for (int i = 0; i < env_fields.Length; i++)
            {
                var variablename = env_fields[i].Name;
                // Replace strips only uppercase ENV, so ScaleENV pairs with a field named
                // scalevalue in any case. SingleOrDefault throws on two matches and gives null on
                // none, making the next line throw.
                FieldInfo value_fi = (from field in value_fields where field.Name.ToLower().Equals(variablename.Replace("ENV", "").ToLower() + "value") select field).SingleOrDefault();

                // A later env field holding the same string overwrites the earlier entry.
                BHdata[Convert.ToString(env_fields[i].GetValue(to))] = value_fi.GetValue(to);
            }

        }
        
        private void GetPropertyList(object to)
        {
            Type configurationType = to.GetType();

            FieldInfo[] all_fields = configurationType.GetFields(BindingFlags.Static | BindingFlags.Public);
            FieldInfo[] env_fields = (from field in all_fields where field.Name.ToLower().EndsWith("env") select field).ToArray();
            FieldInfo[] value_fields = (from field in all_fields where field.Name.ToLower().EndsWith("value") select field).ToArray();

            for (int i = 0; i < env_fields.Length; i++)
            {
                var variablename = env_fields[i].Name;
                FieldInfo value_fi = (from field in value_fields where field.Name.ToLower().Equals(variablename.Replace("ENV", "").ToLower() + "value") select field).SingleOrDefault();
                data[Convert.ToString(env_fields[i].GetValue(to))] = value_fi.GetValue(to);
                // Only under icad is the configured value replaced, and the stored value then
                // becomes a string.
                if (Convert.ToString(env_fields[i].GetValue(to)) == "BLTSCALEFACTOR")
                {
                    if (GblVal.ParentModuleName.ToLower().Equals("icad"))
                    {
                        StringBuilder sb = new StringBuilder(1000);
                        sds_GetVar("LTScale", sb);
                        data["BLTSCALEFACTOR"] = sb.ToString();
                    }
                }

            }

            savedata = new System.Collections.Hashtable();
            // Six classes times twelve durations give 72 entries; for Brandklass REI and 60,
            // nametime is REI60, the settings sought are SysNameREI60 to SysLTWREI60, and the key
            // is Brandklass REI60.
            string[] names = new string[] { "Brandklass E", "Brandklass EI", "Brandklass EW", "Brandklass R", "Brandklass RE", "Brandklass REI" };
            string[] durations = new string[] { "15", "30", "45", "60", "90", "120", "180", "240", "360", "15C", "30C", "60C" };
            for (int n = 0; n < names.Length; n++)
            {
                for (int t = 0; t < durations.Length; t++)
                {
                    string name = names[n];
                    string nametime = name.Split(' ')[1] + durations[t];

                        string[] settingNames = new string[]{
                            "SysName" + nametime,
                            "LayCol" + nametime,
                            "SysCol" + nametime,
                            "LayLT" + nametime,
                            "SysLT" + nametime,
                            "SysLTW" + nametime
                        };
                        // Passing the Type as target works because GetValue ignores it for static
                        // fields; a combination with no matching fields still gets an empty
                        // DataMap.
                        FieldInfo[] tabvalue_fields = (from field in env_fields where settingNames.Contains(field.GetValue(configurationType)) select field).ToArray();

                        DataMap datamap = new DataMap();
                        for (int i = 0; i < tabvalue_fields.Length; i++)
                        {
                            var variablename = tabvalue_fields[i].Name;
                            FieldInfo value_fi = (from f in value_fields where f.Name.ToLower().Equals(variablename.Replace("ENV", "").ToLower() + "value") select f).SingleOrDefault();

                            datamap[Convert.ToString(tabvalue_fields[i].GetValue(configurationType))] = value_fi.GetValue(to);
                        }

                        savedata[name + durations[t]] = datamap;

                }

            }

        }

        #endregion
    }
}
