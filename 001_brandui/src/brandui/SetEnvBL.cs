/*
 * Pushes settings from a DataMap into the hosting CAD application and into a working copy of the
 * properties XML. SetEnv loads cproperties.config and hands it to SetPropertyList, which matches
 * each key by reflection to a public static field of Properties whose value is that key. Each key
 * becomes a host environment variable, is mirrored into the matching VALUE field of Properties and
 * is written into the XML. Four keys also go through helpers that set host system variables such
 * as LTSCALE, TEXTSIZE and the text style. GblVal.ParentModuleName picks the native calls: "acad"
 * uses accore.dll and the .arx module, "icad" uses icad.exe and the .dll module, and any other
 * name skips the native calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;
using System.Windows.Forms;
using System.Management;
using iutility;

namespace brandui
{
    public class SetEnvBL
    {
        /// <summary>
        /// Environment-variable setters and getters for the "acad" host; the sds_ pair below does
        /// the same for "icad". Both take Unicode strings.
        /// </summary>
        [DllImport("accore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedSetEnv")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedSetEnv(string var, string val);

        [DllImport("icad.exe", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sds_setenv")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int sds_setenv(string var, string val);

        [DllImport("accore.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "acedGetEnv")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedGetEnv(string sym, StringBuilder var);

        [DllImport("icad.exe", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "sds_getenv")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int sds_getenv(string sym, StringBuilder var);

        /// <summary>
        /// GetVar, SetVar and SetTextStyle come from a companion module: the .arx for "acad" and
        /// the .dll for "icad". Unlike the environment calls, these use ANSI strings.
        /// </summary>
        [DllImport("IxdeRoBRAND64.arx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVar")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedGetVar(string sym, StringBuilder var);

        /// <summary>
        /// SetVar takes the value as a double, so only numeric system variables such as LTSCALE and
        /// TEXTSIZE are set through it.
        /// </summary>
        [DllImport("IxdeRoBRAND64.arx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetVar")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int acedSetVar(string var, double val);

        [DllImport("IxdeRoBRAND32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVar")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int sds_GetVar(string sym, StringBuilder var);

        [DllImport("IxdeRoBRAND32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetVar")]
        [SuppressUnmanagedCodeSecurity]
        private static extern int sds_SetVar(string var, double val);

        [DllImport("IxdeRoBRAND32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetTextStyle")]
        [SuppressUnmanagedCodeSecurity]
        private static extern void sds_SetTextStyle(string sym, StringBuilder var);

        [DllImport("IxdeRoBRAND64.arx", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SetTextStyle")]
        [SuppressUnmanagedCodeSecurity]
        private static extern void ads_SetTextStyle(string sym, StringBuilder var);


        public void SetEnv(DataMap data)
        {
            XmlDocument xml = new XmlDocument();
            FileInfo propertiesFile = new FileInfo(GblVal.AppPath + "\\properties.config");
            FileInfo cpropertiesFile = new FileInfo(GblVal.AppPath + "\\cproperties.config");
            
            // The working copy is created from properties.config only when it is missing, so
            // values saved earlier are kept; CopyTo throws if the template is absent.
            if (!(cpropertiesFile.Exists))
            {
                propertiesFile.CopyTo(cpropertiesFile.FullName);
            }
            xml.Load(cpropertiesFile.FullName);

            // A fresh instance is passed only so reflection has an object to inspect; the fields
            // are static, so values written through it stay on the class.
            SetPropertyList(new Properties(), data, xml);
            // The file is saved only for "icad"; under "acad" the XML changes made by
            // SetPropertyList are lost when this method returns.
            if (GblVal.ParentModuleName.ToLower().Equals("icad"))
            {
                xml.Save(cpropertiesFile.FullName);
            }
        }
            
        
        private void SetPropertyList(Object to,DataMap data, XmlDocument xml)
        {
            
            Type t = to.GetType();
            FieldInfo[] fields = t.GetFields(BindingFlags.Static |
                                     BindingFlags.Public);
            // Fields are split by name suffix: names ending in "env" hold an environment-variable
            // key, and names ending in "value" hold its current value, such as BSCALEFACTORENV and
            // BSCALEFACTORVALUE.
            var envVariables = fields.Where(field => field.Name.ToLower().EndsWith("env")).ToArray();
            var envValues = fields.Where(field => field.Name.ToLower().EndsWith("value")).ToArray();

            
            // Keys are handled in order. The four special keys run their helper first and then
            // still go through the generic path below, so they are also written to the
            // environment, to Properties and to the XML.
            for (int i = 0; i < data.Keys.Length; i++)
            {
                if(data.Keys[i].ToLower()=="btexthojd")
                {
                    SetTEXTHOJD(to,data, envVariables, envValues, xml);
                }
                else if (data.Keys[i].ToLower() == "btextstyle")
                {
                    SetTextStyle(to, data, envVariables, envValues, xml);
                }
                else if (data.Keys[i].ToLower() == "bscalefactor")
                {
                    SetBScaleFactor(to, data, envVariables, envValues, xml);
                }
                else if (data.Keys[i].ToLower() == "bltscalefactor")
                {
                    SetBLTScaleFactor(to, data, envVariables, envValues, xml);
                }
                
                // Precondition: the key must equal the value of exactly one public static field.
                // SingleOrDefault throws when several match, and when none matches it returns
                // null, so field.Name throws. For static fields, GetValue ignores its argument.
                var field = fields.Where(ifield => Convert.ToString(ifield.GetValue(to)) == data.Keys[i]).SingleOrDefault();

                string variablename = field.Name;

                string value = data.GetStrParam(Convert.ToString(field.GetValue(to)));
                // Native failures are swallowed here, so Properties and the XML are still updated
                // even if the host never received the value.
                try
                {
                    if (GblVal.ParentModuleName.ToLower().Equals("acad"))
                    {
                        acedSetEnv(Convert.ToString(field.GetValue(to)), value);
                    }
                    else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
                    {
                        sds_setenv(Convert.ToString(field.GetValue(to)), value);
                    }
                }
                catch(Exception ex)
                {
                    
                }

                // The companion field is found by removing "ENV" from the field name, appending
                // "value" and comparing without case: BSCALEFACTORENV becomes "bscalefactorvalue",
                // which matches BSCALEFACTORVALUE. Replace is case-sensitive, so a lower-case
                // "env" in a name would not be removed.
                var fieldvalue = envValues.Where(ifield => ifield.Name.ToLower().Equals(variablename.Replace("ENV", "").ToLower() + "value")).SingleOrDefault();
                fieldvalue.SetValue(to, value);
                // The key is written into the loaded document only; SetEnv decides whether to save
                // the file.
                SaveBL.SetValuesInXMLDoc(xml, data, data.Keys[i]);
            }
            // After all keys, the host name is published in lower case as ParentModuleName; errors
            // here are shown to the user instead of being swallowed.
            try
            {
                if (GblVal.ParentModuleName.ToLower().Equals("acad"))
                {
                    acedSetEnv("ParentModuleName", GblVal.ParentModuleName.ToLower());
                }
                else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
                {
                    sds_setenv("ParentModuleName", GblVal.ParentModuleName.ToLower());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the host's LTSCALE to the converted factor and stores the raw string as
        /// BLTSCALEFACTOR. Nothing here catches exceptions, so a failing native call or conversion
        /// leaves SetEnv before the XML is saved.
        /// </summary>
        private void SetBLTScaleFactor(Object to, DataMap data, FieldInfo[] fields, FieldInfo[] values, XmlDocument xml)
        {
            string strValue = data.GetStrParam("BLTSCALEFACTOR");
            if (GblVal.ParentModuleName.ToLower().Equals("acad"))
            {
                acedSetVar("LTSCALE", iutility.GblVal.ConvertToDoubleQ(strValue));
                acedSetEnv("BLTSCALEFACTOR", strValue);
            }
            else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
            {
                sds_SetVar("LTSCALE", iutility.GblVal.ConvertToDoubleQ(strValue));
                sds_setenv("BLTSCALEFACTOR", strValue);
            }
            Properties.BLTSCALEFACTORVALUE = strValue;
        }

        /// <summary>
        /// Unlike the line-type scale, this factor goes only to the environment and to Properties;
        /// no host system variable changes.
        /// </summary>
        private void SetBScaleFactor(Object to, DataMap data, FieldInfo[] fields, FieldInfo[] values, XmlDocument xml)
        {
            string strValue = data.GetStrParam("BSCALEFACTOR");
            if (GblVal.ParentModuleName.ToLower().Equals("acad"))
            {
                acedSetEnv("BSCALEFACTOR", strValue);
            }
            else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
            {
                sds_setenv("BSCALEFACTOR", strValue);
            }
            Properties.BSCALEFACTORVALUE = strValue;
        }

        private void SetTextStyle(Object to, DataMap data, FieldInfo[] fields, FieldInfo[] values, XmlDocument xml)
        {

            
            string strValue = data.GetStrParam("BTEXTSTYLE");
            // The style name is passed to the native SetTextStyle in a StringBuilder, with
            // "TEXTSTYLE" as the first argument.
            StringBuilder str = new StringBuilder();
            str.Append(strValue);
            try
            {
                if (GblVal.ParentModuleName.ToLower().Equals("acad"))
                {
                    ads_SetTextStyle("TEXTSTYLE", str);
                }
                else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
                {
                    sds_SetTextStyle("TEXTSTYLE", str);
                }
            }
            catch(Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("error setting TEXTSTYLE " + ex.Message);
            }
            // The value is recorded even when the native call failed and only a message was shown.
            Properties.BTEXTSTYLEVALUE = strValue;
        }

        private void SetTEXTHOJD(Object to, DataMap data, FieldInfo[] fields, FieldInfo[] values, XmlDocument xml)
        {

            string heightLabel = data.GetStrParam("BTEXTHOJD");
            // Labels use a decimal comma and the stored height uses a point. A label not listed
            // here leaves BHDTEXTVALUE at its previous value, but the label itself is still stored
            // below.
            switch (heightLabel)
            {
                case "Texthöjd 1,8 mm":
                    Properties.BHDTEXTVALUE = "1.8";
                    break;
                case "Texthöjd 2,5 mm":
                    Properties.BHDTEXTVALUE = "2.5";
                    break;
                case "Texthöjd 3,0 mm":
                    Properties.BHDTEXTVALUE = "3";
                    break;
                case "Texthöjd 3,5 mm":
                    Properties.BHDTEXTVALUE = "3.5";
                    break;
                case "Texthöjd 5,0 mm":
                    Properties.BHDTEXTVALUE = "5";
                    break;
                case "Texthöjd 7,0 mm":
                    Properties.BHDTEXTVALUE = "7";
                    break;
                case "Texthöjd 10,0 mm":
                    Properties.BHDTEXTVALUE = "10";
                    break;
            }
            
            // TEXTSIZE is the height scaled by the current line-type scale: if LTSCALE reads as 10
            // and the height as 2.5, textSize is 25. Because LTSCALE is read now, a BLTSCALEFACTOR
            // key later in data.Keys does not affect this size.
            double textSize = 0;
            // In this branch no call is guarded, so a conversion or native failure propagates; the
            // "icad" branch catches conversion errors instead.
            if (GblVal.ParentModuleName.ToLower().Equals("acad"))
            {
                // A 1000-character buffer receives the variable's text from the native GetVar.
                StringBuilder ltscale = new StringBuilder(1000);
                acedGetVar("LTScale", ltscale);
                double dltscale = iutility.GblVal.ConvertToDoubleQ(ltscale.ToString());
                textSize = dltscale * iutility.GblVal.ConvertToDoubleQ(Properties.BHDTEXTVALUE);
                // A product of zero or less, for example from a zero LTSCALE, leaves TEXTSIZE
                // unchanged.
                if (textSize > 0)
                    acedSetVar("TEXTSIZE", textSize);
                // Text colour, height and label are published as environment variables.
                // BCOLTXTVALUE is whatever Properties already holds, because this method never
                // changes it.
                acedSetEnv(Properties.BCOLTXTENV, Properties.BCOLTXTVALUE);
                acedSetEnv(Properties.BHDTEXTENV, Properties.BHDTEXTVALUE);
                acedSetEnv(Properties.BTEXTHOJDENV, heightLabel);
            }
            else if (GblVal.ParentModuleName.ToLower().Equals("icad"))
            {
                StringBuilder ltscale = new StringBuilder(1000);
                sds_GetVar("LTScale", ltscale);
                // If LTSCALE or the height fails to parse, textSize is 0 and TEXTSIZE is left as it was.
                double dltscale = 0;
                try
                {
                    dltscale = iutility.GblVal.ConvertToDoubleQ(ltscale.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Set LTS " + ex.Message);
                }
                try
                {
                    textSize = dltscale * iutility.GblVal.ConvertToDoubleQ(Properties.BHDTEXTVALUE);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Set textsize " + ex.Message);
                }
                if (textSize > 0)
                    sds_SetVar("TEXTSIZE", textSize);
                sds_setenv(Properties.BCOLTXTENV, Properties.BCOLTXTVALUE);
                sds_setenv(Properties.BHDTEXTENV, Properties.BHDTEXTVALUE);
                sds_setenv(Properties.BTEXTHOJDENV, heightLabel);
                
            }
            Properties.BTEXTHOJDVALUE = heightLabel;
            // data is updated so that SaveBL writes these values into the XML, not the ones the
            // caller passed.
            data[Properties.BCOLTXTENV] = Properties.BCOLTXTVALUE;
            data[Properties.BHDTEXTENV] = Properties.BHDTEXTVALUE;
            data[Properties.BTEXTHOJDENV] = Properties.BTEXTHOJDVALUE;
            SaveBL.SetValuesInXMLDoc(xml, data, Properties.BCOLTXTENV);

            SaveBL.SetValuesInXMLDoc(xml, data, Properties.BHDTEXTENV);

            SaveBL.SetValuesInXMLDoc(xml, data, Properties.BTEXTHOJDENV);
            
            // Both scale factors are written from data as it stands now, whether or not their own
            // keys have been processed yet.
            SaveBL.SetValuesInXMLDoc(xml, data, Properties.BSCALEFACTORENV);

            SaveBL.SetValuesInXMLDoc(xml, data, Properties.BLTSCALEFACTORENV);
        }
    }
}
