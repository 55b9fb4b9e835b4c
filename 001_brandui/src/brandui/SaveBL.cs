/*
 * Writes DataMap values into the VALUE attributes of an XML configuration file, matching each key
 * to a child of the first configuration element by its ENV attribute. SaveProperties starts from
 * the properties.config template in the application path and writes to the given file, while
 * AppendProperties edits an existing file in place.
 */
using System;
using System.Linq;
using System.Security;
using System.Xml;
using System.Runtime.InteropServices;
using iutility;

namespace brandui
{
    public class SaveBL
    {
        #region External_Variable

        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedPrompt", CharSet = CharSet.Unicode), SuppressUnmanagedCodeSecurity]
        static extern Int32 acedPrompt([MarshalAs(UnmanagedType.LPWStr)]String msg);

        #endregion

        #region Properties

        #endregion

        #region Methods

        /// <summary>
        /// Keys absent from the template are skipped, and template entries with no key keep their
        /// template values.
        /// </summary>
        public static void SaveProperties(string filename, iutility.DataMap data)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(GblVal.AppPath + @"\properties.config");
            SetValuesInXMLDoc(xmldoc, data);
            xmldoc.Save(filename);
        }

        public static void AppendProperties(string filename, iutility.DataMap data)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(filename);
            SetValuesInXMLDoc(xmldoc, data);
            xmldoc.Save(filename);
        }

        private static void SetValuesInXMLDoc(XmlDocument xml, iutility.DataMap data)
        {
            foreach (string key in data.Keys)
            {
                SetValuesInXMLDoc(xml, data, key);
            }
        }

        public static void SetValuesInXMLDoc(XmlDocument xml, iutility.DataMap data,string key)
        {
            XmlNode confignode;
            XmlNode node;
            confignode = xml.GetElementsByTagName("configuration")[0];

            // Only direct children are searched; two children with the same ENV make
            // SingleOrDefault throw outside the try.
            node = (from n in confignode.ChildNodes.Cast<XmlNode>().Where(n => n.Attributes != null) where (n.Attributes["ENV"] != null && n.Attributes["ENV"].Value == key) select n).SingleOrDefault();
            object o = data[key];
            string value = string.Empty;

            if (o != null)
                value = Convert.ToString(o);
            if (value == string.Empty)
                value = Convert.ToString(o);
            try
            {
                // A missing element or VALUE attribute throws here and is swallowed, so that key
                // is left unchanged.
                node.Attributes["VALUE"].Value = value;

            }
            catch (Exception)
            {

                
            }
        }

        #endregion
    }
}
