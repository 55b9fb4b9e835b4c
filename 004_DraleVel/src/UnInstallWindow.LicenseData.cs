/*
 * Applies and refreshes a time-limited license by writing a granted day count into an XML config,
 * registry values under the current user, a serialized .sys record and a compiled helper assembly
 * whose static fields hold the days and subscription ids. Later reads get those values back by
 * loading an LTCls.dll assembly from the installation folder through reflection. Days left are
 * worked out from an encrypted registration date and an encrypted last-use date kept in the
 * registry, and "Error" comes back when a stored date lies after today. SyncWithDatabase asks the
 * license server for the total when the network allows, at most once a day, and otherwise keeps
 * the local value. The remaining handlers switch the panels of the uninstall and transfer window,
 * start the application through its desktop shortcut and save a return file.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Security.Principal;
using Microsoft.Win32;
using System.Xml;
using System.Globalization;
using System.Net.NetworkInformation;
using DraleVel.Class;
using System.Management;
using brandui;

namespace DraleVel
{
    public partial class UnInstallWindow : Window
    {
        /// <summary>
        /// Stores TotalDays in the LT config, in both registry locations, in the generated assembly
        /// and, when the days-left status is numeric, in the .sys record, moving the progress bar
        /// to 50 and then 100 along the way. Result is true only if every step finishes. A registry
        /// write failure returns false with Exception set, while any other failure returns false
        /// with no exception attached.
        /// </summary>
        private ExtendLicenseResult applyLic(string sd_ids_version, string sd_ids, string TotalDays, string regdate, ProgressBar progressbar, Label progresslbl ,System.Windows.Threading.Dispatcher dispatcher)
        {
            ExtendLicenseResult result = new ExtendLicenseResult();
            try
            {
                LogBL.WriteLog("opening LT config");
                //open LT config file to save total days
                string path = this.IxdeRoInstallationpath + @"\" + Vars.vvsfilename + "LT.config";
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(path);
                XmlNodeList listsd_ids = doc.GetElementsByTagName("add");
                // FirstOrDefault yields null when no "add" element has key "totaldays", and the
                // next line then throws; the outer catch turns that into a false result. An "add"
                // element without a key attribute also throws inside the predicate.
                XmlNode tn_listsd_ids = listsd_ids.Cast<XmlNode>().Where(n => n.Attributes["key"].Value.ToLower() == "totaldays").FirstOrDefault();
                tn_listsd_ids.Attributes["value"].Value = TotalDays.ToString();
                LogBL.WriteLog("saved total days");
                // Besides returning the days left, or "Error", this call overwrites the encrypted
                // "Use" date in the registry with today's date.
                string res = dayDifPutPresent(regPath, Convert.ToInt32(TotalDays), regdate);
                LogBL.WriteLog("status got from dayDifputPresent ");
                Vars.CurrentStatus = res;

                if ((res.ToLower() != "expired") && (res.ToLower() != "error"))
                {
                    // The expired flag is cleared while the status is no lower than -30. For
                    // example, "-10" gives 20 and clears it, but "-31" gives -1 and leaves it
                    // unchanged. If the node is missing, tn_expired is null and the failure is
                    // caught below.
                    if (Convert.ToInt32(res) + 30 >= 0)
                    {
                        XmlNode tn_expired = listsd_ids.Cast<XmlNode>().Where(n => n.Attributes["key"].Value.ToLower() == "expired").FirstOrDefault();
                        tn_expired.Attributes["value"].Value = "false";
                    }
                }
                doc.Save(path);
                LogBL.WriteLog("saved LT config");
                //Set progresstext and progressbar Show progress and text

                Thread thSetTextsaving = new Thread(() =>
                {
                    SetProgressBarValue(progressBarExtendLic, (double)50);
                });
                thSetTextsaving.Start();
                thSetTextsaving = new Thread(() => { UpdateProgress(lbl_ExtendLicProgress, "Sparar licensinformation…"); });
                thSetTextsaving.Start();

                //write in reg
                try
                {
                    LogBL.WriteLog("write registry values total days");
                    // The same total goes to the current user's key and, through
                    // RFunct.WriteValueUsers, to the per-user location the helper covers.
                    RFunct.WriteValue(Microsoft.Win32.Registry.CurrentUser, regPath, "TotalDays", TotalDays.ToString());
                    RFunct.WriteValueUsers(regPath, "TotalDays", TotalDays.ToString());

                    if (Vars.CurrentStatus.ToLower() != "expired" && Vars.CurrentStatus.ToLower() != "error")
                    {
                        // DaysLeft is the status plus 30, so a status of "12" is stored as "42"
                        // and "-5" as "25". Convert.ToInt32 is safe here only because the status
                        // was already checked not to be "expired" or "error".
                        RFunct.WriteValue(Microsoft.Win32.Registry.CurrentUser, regPath, "DaysLeft", (Convert.ToInt32(Vars.CurrentStatus) + 30).ToString());
                        RFunct.WriteValueUsers(regPath, "DaysLeft", (Convert.ToInt32(Vars.CurrentStatus) + 30).ToString());
                    }
                    LogBL.WriteLog("end write registry values total days");
                }
                catch (Exception exp)
                {
                    // This is the only path that passes the exception back to the caller.
                    result.Exception = exp;
                    result.Result = false;
                    return result;
                }

                //generate csharp file
                GenerateTotalDays(TotalDays.ToString(), sd_ids, sd_ids_version);


                //write reg value Registered,Expired and master .sys file
                if ((res.ToLower() != "expired") && (res.ToLower() != "error"))
                {
                    // These flags are set only when the days-left calculation produced a number,
                    // so a clock error leaves Registered and Expired as they were.
                    RFunct.WriteValue(Microsoft.Win32.Registry.CurrentUser, regPath, "Registered", "true");
                    RFunct.WriteValue(Microsoft.Win32.Registry.CurrentUser, regPath, "Expired", "false");
                    LogBL.WriteLog("write registry values registered days");

                    RegisterBL m_RegisterBL = new RegisterBL();
                    // The .sys file is read into GblVal.IxdeRoReg, edited and written back, so
                    // fields not set here keep their stored values.
                    m_RegisterBL.DeSerialise1(IxdeRoInstallationpath + @"\" + Vars.eldirektfilename + ".sys");
                    LogBL.WriteLog("deserialise sys file");
                    brandui.GblVal.IxdeRoReg.Expired = "false";
                    brandui.GblVal.IxdeRoReg.Registered = "true";
                    brandui.GblVal.IxdeRoReg.TotalDays = TotalDays;
                    // Uses the same status-plus-30 rule as the registry DaysLeft, so both stores
                    // hold the same figure.
                    brandui.GblVal.IxdeRoReg.DaysLeft = (Convert.ToInt32(Vars.CurrentStatus) + 30).ToString();
                    m_RegisterBL.Serialise(IxdeRoInstallationpath + @"\" + Vars.eldirektfilename + ".sys", brandui.GblVal.IxdeRoReg);
                    LogBL.WriteLog("serialise sys file");

                }

                //Show progress and text about progress
                thSetTextsaving = new Thread(() =>
                {
                    SetProgressBarValue(progressBarExtendLic, (double)100);
                });
                thSetTextsaving.Start();
                thSetTextsaving = new Thread(() => { UpdateProgress(lbl_ExtendLicProgress, "Sparar licensinformation…"); });
                thSetTextsaving.Start();
            }
            catch (Exception exp)
            {
                // Any failure outside the registry block, such as a missing config file, a missing
                // node or a compile error from GenerateTotalDays, ends here. Files written before
                // the failure stay written.
                result.Result = false;
                return result;
            }
            result.Result = true;
            return result;
        }

        /// <summary>
        /// Can be called from any thread. The label update is queued at Background priority and
        /// runs later on the window's dispatcher thread, so the caller does not wait for it.
        /// </summary>
        private void UpdateProgress(Label progressLabel, string msg)
        {

            this.Dispatcher.BeginInvoke(
           System.Windows.Threading.DispatcherPriority.Background,
           new System.Threading.SendOrPostCallback(
           delegate
           {
               progressLabel.SetValue(Label.ContentProperty, msg);
           }
               ), null);


        }
        /// <summary>
        /// Counts the whole days since the decrypted registration date and since the decrypted
        /// last-use date, then stores today as the new last-use date. The result is total minus
        /// elapsed. For example, registered 01-03, today 11-03 and a total of 30 give "20", while
        /// today 15-04 gives "-15", because both branches below return the same difference.
        /// </summary>
        private static string dayDifPutPresent(string regPath, int totaldaysfromsys, string regdate)
        {
            DateTime myDateTime = DateTime.Now;
            // Formatting today and parsing it back drops the time of day, so the subtractions
            // below give whole-day counts.
            string today = myDateTime.ToString("dd-MM-yyyy");
            DateTime date1Start = DateTime.ParseExact(today, "dd-MM-yyyy", CultureInfo.InvariantCulture);

            RegistryKey rkCurrentUser = Registry.CurrentUser;
            // CreateSubKey opens the key for writing, creating it if it is absent, so the SetValue
            // below works on a first run.
            rkCurrentUser = rkCurrentUser.CreateSubKey(regPath);


            string Install = regdate;
            DateTime date2End = DateTime.ParseExact(EncDec.Decrypt(Install, Vars.EncryptPassword), "dd-MM-yyyy", CultureInfo.InvariantCulture);
            TimeSpan dateDifference = date1Start.Subtract(date2End);
            Int32 result = (Int32)dateDifference.TotalDays;


            // "Use" is expected to hold an encrypted dd-MM-yyyy date from an earlier run.
            string Use = (string)rkCurrentUser.GetValue("Use");
            DateTime date3End = DateTime.ParseExact(EncDec.Decrypt(Use, Vars.EncryptPassword), "dd-MM-yyyy", CultureInfo.InvariantCulture);
            TimeSpan dateDifference1 = date1Start.Subtract(date3End);
            Int32 result1 = (Int32)dateDifference1.TotalDays;
            // This write happens before the checks, so even a call that returns "Error" moves the
            // stored last-use date to today.
            rkCurrentUser.SetValue("Use", EncDec.Encrypt(today, Vars.EncryptPassword));

            Use = (string)rkCurrentUser.GetValue("Use");


            // A negative gap means the last recorded use lies after today, as happens when the
            // system clock has been set back. The registration date gets the same test.
            if (result1 < 0)
                return "Error";
            else
            {
                if (result < 0)
                {
                    return "Error";
                }
                else if (result >= 0)
                {

                    if (result <= totaldaysfromsys)
                        return Convert.ToString(totaldaysfromsys - result);
                    else
                        return Convert.ToString(totaldaysfromsys - result);
                }
            }
            return "error";
        }

        /// <summary>
        /// Compiles a static class IxdeRo.IxdeRoCls to a DLL in the installation folder, with
        /// public static fields TotalDays, Sd_Ids and Sd_Ids_Version declared in that order. The
        /// Get*FromDll readers take fields by index 0, 1 and 2, so they depend on this order.
        /// Compile errors are gathered into one InvalidOperationException.
        /// </summary>
        public void GenerateTotalDays(string totaldays, string sd_ids, string sd_ids_version)
        {
            // sd_ids_version is split on ';' and each part becomes an escaped string literal, so
            // "1.0;2.1" becomes "1.0","2.1" inside the array initializer. A null argument throws
            // here.
            string[] ids_version = sd_ids_version.Split(';');
            string ids_version_jo = string.Empty;
            ids_version_jo = string.Join(",", (from ss in ids_version select ToCSharpStringLiteral(ss)).ToArray());
            string sourceCode = "using System;namespace IxdeRo{public static class IxdeRoCls{     public static string TotalDays = " + ToCSharpStringLiteral(totaldays) + ";     public static int[] Sd_Ids = new int[] {" + ToCSharpIntList(sd_ids) + "};     public static string[] Sd_Ids_Version = new string[] {" + ids_version_jo + "};}}";
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            System.CodeDom.Compiler.CompilerParameters compilerParams = new System.CodeDom.Compiler.CompilerParameters();
            // Because the assembly is not generated in memory, it is written to OutputAssembly and
            // replaces any earlier file of that name.
            compilerParams.GenerateInMemory = false;
            compilerParams.GenerateExecutable = false;
            compilerParams.OutputAssembly = this.IxdeRoInstallationpath + @"\" + Vars.brandfilename + "LTCls.dll";
            //  Write the Assembly DLL File       

            System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(compilerParams, sourceCode);

            if (results.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder();
                foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
                {
                    sb.AppendLine(String.Format("Error ({0}): {1}", error.ErrorNumber, error.ErrorText));
                }
                throw new InvalidOperationException(sb.ToString());
            }




        }

        /// <summary>
        /// Lets the CodeDom C# generator write the literal, so quotes and backslashes are escaped
        /// and cannot break the generated source. For example, a"b becomes "a\"b", and null becomes
        /// "".
        /// </summary>
        private static string ToCSharpStringLiteral(string value)
        {
            using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                provider.GenerateCodeFromExpression(new System.CodeDom.CodePrimitiveExpression(value ?? string.Empty), writer, new System.CodeDom.Compiler.CodeGeneratorOptions());
                return writer.ToString();
            }
        }

        /// <summary>
        /// Turns a comma-separated id string into a clean int list. For example, " 3, +7,,12"
        /// becomes "3,7,12": blank entries are dropped and each id is parsed and rewritten in
        /// invariant form. A null input gives an empty initializer, while any non-integer entry
        /// throws FormatException.
        /// </summary>
        private static string ToCSharpIntList(string ids)
        {
            if (ids == null)
            {
                return string.Empty;
            }
            return string.Join(",", ids.Split(',')
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture))
                .ToArray());
        }

        /// <summary>
        /// This static variant builds the same class with an empty Sd_Ids and no Sd_Ids_Version
        /// field, and writes it under GblVal.AppPath. SyncWithDatabase sets that path before
        /// calling here. An assembly made here has only two fields, so reading index 2 from it
        /// fails.
        /// </summary>
        public static void GenerateTotalDays(string totaldays)
        {
            string sourceCode = "using System;namespace IxdeRo{public static class IxdeRoCls{     public static string TotalDays = " + ToCSharpStringLiteral(totaldays) + ";     public static int[] Sd_Ids = new int[] { };}}";
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            System.CodeDom.Compiler.CompilerParameters compilerParams = new System.CodeDom.Compiler.CompilerParameters();
            compilerParams.GenerateInMemory = false;
            compilerParams.GenerateExecutable = false;
            compilerParams.OutputAssembly = GblVal.AppPath + @"\" + GblVal.brandfilename + "LTCls.dll";
            //  Write the Assembly DLL File       

            System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(compilerParams, sourceCode);

            if (results.Errors.HasErrors)
            {
                StringBuilder sb = new StringBuilder();
                foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
                {
                    sb.AppendLine(String.Format("Error ({0}): {1}", error.ErrorNumber, error.ErrorText));
                }
                throw new InvalidOperationException(sb.ToString());
            }
        }

        /// <summary>
        /// Works like the private overload, but takes the registration date and total from
        /// GblVal.IxdeRoReg and falls back to the registry only when those are null or empty. It
        /// decrypts with GblVal.Dycrypt and mirrors the new last-use date into the in-memory record
        /// as well as the registry.
        /// </summary>
        public static string dayDifPutPresent(string abc)
        {

            DateTime myDateTime = DateTime.Now;
            string today = myDateTime.ToString("dd-MM-yyyy");
            GblVal.AppendLog("string today = " + today);
            DateTime date1Start = DateTime.ParseExact(today, "dd-MM-yyyy", CultureInfo.InvariantCulture);

            RegistryKey rkCurrentUser = Registry.CurrentUser;
            rkCurrentUser = rkCurrentUser.CreateSubKey(abc);

            if (brandui.GblVal.IxdeRoReg.RegisteredDate == null || brandui.GblVal.IxdeRoReg.RegisteredDate == string.Empty)
            {
                brandui.GblVal.IxdeRoReg.RegisteredDate = (string)rkCurrentUser.GetValue("RegisteredDate");
            }
            string Install = brandui.GblVal.IxdeRoReg.RegisteredDate;
            GblVal.AppendLog("string Install = " + Install);
            DateTime date2End = DateTime.ParseExact(brandui.GblVal.Dycrypt(Install), "dd-MM-yyyy", CultureInfo.InvariantCulture);
            TimeSpan dateDifference = date1Start.Subtract(date2End);
            Int32 result = (Int32)dateDifference.TotalDays;



            string Use = (string)rkCurrentUser.GetValue("Use");
            GblVal.AppendLog("string Use = " + Use);
            DateTime date3End = DateTime.ParseExact(brandui.GblVal.Dycrypt(Use), "dd-MM-yyyy", CultureInfo.InvariantCulture);
            TimeSpan dateDifference1 = date1Start.Subtract(date3End);
            Int32 result1 = (Int32)dateDifference1.TotalDays;
            // Both the registry and the in-memory record get today's encrypted date. The record
            // reaches disk only if a caller serializes it later.
            rkCurrentUser.SetValue("Use", brandui.GblVal.Encrypt(today));
            brandui.GblVal.IxdeRoReg.Use = brandui.GblVal.Encrypt(today);
            Use = (string)rkCurrentUser.GetValue("Use");

            GblVal.AppendLog("after save use value in registry = " + Use + ", value in sysfile = " + GblVal.IxdeRoReg.Use);


            if (brandui.GblVal.IxdeRoReg.TotalDays == null || brandui.GblVal.IxdeRoReg.TotalDays == string.Empty)
            {
                brandui.GblVal.IxdeRoReg.TotalDays = (string)rkCurrentUser.GetValue("TotalDays");
            }
            // Convert.ToInt32 returns 0 for a null string, so with no total in either store the
            // result is minus the elapsed days. For example, 10 days after registration it returns
            // "-10".
            Int32 totaldaysfromsys = Convert.ToInt32(brandui.GblVal.IxdeRoReg.TotalDays);
            if (result1 < 0)
                return "Error";
            else
            {
                if (result < 0)
                {
                    return "Error";
                }
                else if (result >= 0)
                {
                    if (result <= totaldaysfromsys)
                        return Convert.ToString(totaldaysfromsys - result);
                    else
                        return Convert.ToString(totaldaysfromsys - result);
                }
            }
            return "error";
        }

        /// <summary>
        /// Checks whether the license should be verified again (at most once a day) and records the check date
        /// </summary>
        public static bool CheckLicense10Days(string abc)
        {
            RegistryKey rkCurrentUser = Registry.CurrentUser;
            rkCurrentUser = rkCurrentUser.CreateSubKey(abc);
            var itemLicenseCheckedDate = rkCurrentUser.GetValue("LicenseCheckedDate");
            if (itemLicenseCheckedDate != null)
            {
                string RegisteredDate = (string)rkCurrentUser.GetValue("LicenseCheckedDate");
                // The stamp is written with the current culture's month abbreviation and read back
                // with CurrentCulture. A culture change between runs can therefore make this parse
                // throw.
                DateTime date2End = DateTime.ParseExact(RegisteredDate, "dd-MMM-yyyy", CultureInfo.CurrentCulture);
                DateTime myDateTime = DateTime.ParseExact(DateTime.Now.ToString("dd-MM-yyyy"), "dd-MM-yyyy", CultureInfo.CurrentCulture);
                TimeSpan dateDifference = myDateTime.Subtract(date2End);
                Int32 resultLicCheck = (Int32)dateDifference.TotalDays;
                // This runs on every call that finds a stamp, including calls that end up
                // returning false, so each one also refreshes the stored last-use date.
                string resultDaysLeft = dayDifPutPresent(abc);
                if (resultDaysLeft.ToLower() == "error")
                {
                    rkCurrentUser.SetValue("LicenseCheckedDate", DateTime.Now.ToString("dd-MMM-yyyy").ToLower());
                    return true;
                }
                Int32 CheckAfter = 1;
                if (resultLicCheck >= CheckAfter)
                {
                    rkCurrentUser.SetValue("LicenseCheckedDate", DateTime.Now.ToString("dd-MMM-yyyy").ToLower());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                rkCurrentUser.SetValue("LicenseCheckedDate", DateTime.Now.ToString("dd-MMM-yyyy").ToLower());
                return true;
            }
        }

        /// <summary>
        /// Reports the serial key to the license service with the status "License Used" and passes
        /// back the service's reply unchanged.
        /// </summary>
        public static string updateSubscriptions(string serialkey)
        {
            GetLicenseBL m_GetLicenseBL = new GetLicenseBL();
            string res = m_GetLicenseBL.updateSubscriptions(serialkey, "License Used");
            return res;
        }

        /// <summary>
        /// Brings the local total days in line with the server for a registered install. When
        /// online and the daily check is due, the server value is fetched, compiled into the helper
        /// assembly and reported as used. Otherwise the stored value is kept. The config file and
        /// the .sys record are rewritten only when the value changed, and the registry TotalDays is
        /// written on every call.
        /// </summary>
        private void SyncWithDatabase(string abc, string registered, FileInfo cfg)
        {
            RegistryKey rkCurrentUser = Registry.CurrentUser.CreateSubKey(abc);
            // This value is read before the .sys file is deserialised, so it keeps the earlier
            // in-memory total for the offline fallback below.
            String totaldayslocal = GblVal.IxdeRoReg.TotalDays;
            XmlDocument doc = new XmlDocument();
            // The static GenerateTotalDays writes its DLL under GblVal.AppPath, so this assignment
            // has to come before any call to it.
            GblVal.AppPath = cfg.Directory.FullName;
            doc.Load(cfg.Directory.FullName + @"\" + Vars.vvsfilename + "LT.config");
            RegisterBL m_RegisterBL = new RegisterBL();
            m_RegisterBL.DeSerialise(cfg.Directory.FullName + @"\" + Vars.eldirektfilename + ".sys");
            XmlNodeList listsd_ids = doc.GetElementsByTagName("add");
            XmlNode tn_TotalDays = listsd_ids.Cast<XmlNode>().Where(n => n.Attributes["key"].Value.ToLower() == "totaldays").FirstOrDefault();
            if (registered == "true")
            {
                GetLicenseBL m_GetLicenseBL = new GetLicenseBL();
                string totaldays = "30";
                if (m_GetLicenseBL.IsNetworkAvailable())
                {
                    //check the license from the app server at most once a day, otherwise continue with the local total days
                    if (CheckLicense10Days(abc))
                    {
                        if (!m_GetLicenseBL.IsAddressAvailable())
                        {
                            // When the server address cannot be reached, the dialog is shown and
                            // the locally stored total stays in force.
                            frmIsAddress m = new frmIsAddress();
                            m.ShowDialog();
                            totaldays = GblVal.IxdeRoReg.TotalDays;
                        }
                        else
                        {
                            totaldays = m_GetLicenseBL.gettotaldays(GblVal.IxdeRoReg.SerialKey);
                            string totaldaysCurrent = GblVal.IxdeRoReg.TotalDays;
                            bool isTotaldaysChanged = false;
                            // The sync date is recorded whenever the server was queried, whether
                            // or not the total changed.
                            rkCurrentUser.SetValue("LastDatesyncwithDatabase", DateTime.Now.ToString("yyyy-MM-dd"));
                            if (totaldaysCurrent != totaldays)
                            {
                                isTotaldaysChanged = true;
                            }
                            GenerateTotalDays(totaldays);
                            //updatesubscriptions 
                            updateSubscriptions(GblVal.IxdeRoReg.SerialKey);
                            if (isTotaldaysChanged)
                            {
                                string regdate = GblVal.IxdeRoReg.RegisteredDate;
                                DateTime date2End = DateTime.ParseExact(GblVal.Dycrypt(regdate), "dd-MM-yyyy", CultureInfo.InvariantCulture);
                                DateTime datedaysleft = date2End.AddDays(Convert.ToDouble(totaldays));
                                string daysleft = datedaysleft.ToString("yyyy-MM-dd");
                            }
                        }
                    }
                    else
                    {
                        totaldays = GblVal.IxdeRoReg.TotalDays;
                    }
                }
                else
                {
                    totaldays = GblVal.IxdeRoReg.TotalDays;
                    // Offline with no total in the loaded record but an earlier in-memory total:
                    // that earlier value is compiled into the assembly and kept.
                    if (totaldays == null && totaldayslocal != null && totaldayslocal != string.Empty)
                    {
                        GenerateTotalDays(totaldayslocal);
                        totaldays = totaldayslocal;
                    }
                }
                // When nothing differs, the config and the .sys record are left alone. When the
                // values differ and no "totaldays" node exists, tn_TotalDays is null and this
                // block throws.
                if (totaldays != GblVal.IxdeRoReg.TotalDays)
                {
                    GblVal.IxdeRoReg.TotalDays = totaldays;
                    tn_TotalDays.Attributes["value"].Value = GblVal.IxdeRoReg.TotalDays;
                    doc.Save(cfg.Directory.FullName + @"\" + Vars.vvsfilename + "LT.config");
                    m_RegisterBL.Serialise(cfg.Directory.FullName + @"\" + Vars.eldirektfilename + ".sys", GblVal.IxdeRoReg);
                }
            }
            rkCurrentUser.SetValue("TotalDays", GblVal.IxdeRoReg.TotalDays);
        }
        /// <summary>
        /// Reads Sd_Ids from the second public field of the loaded class and returns the ids as
        /// strings. It returns null when no assembly file exists, and an empty array on any
        /// failure, such as a missing class, a field count below two or a field that is not an
        /// int[].
        /// </summary>
        private string[] GetSubscriptionsFromDll()
        {
            try
            {
                Assembly myAssembly = GetAssembly();
                if (myAssembly == null)
                {
                    return null;
                }
                //the name of the class we want to check for, and validate
                string ValidateClassName = "IxdeRo.IxdeRoCls";
                // SingleOrDefault throws when more than one class name starts with the prefix, and
                // the catch below turns that into an empty result. When no class matches, myType
                // is null and the next member access fails the same way.
                Type myType = (from t in myAssembly.GetTypes().AsEnumerable()
                               where t.IsClass && t.FullName.ToLower().StartsWith(ValidateClassName.ToLower())
                               select t).SingleOrDefault();
                Type _type = myType;
                FieldInfo[] fields = _type.GetFields();
                var Sd_Ids = fields[1].GetValue(null);
                int[] ids = Sd_Ids as int[];
                string[] stringArray = ids.Select(v => v.ToString()).ToArray();
                return stringArray;
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
        /// <summary>
        /// Same lookup as GetSubscriptionsFromDll, but it returns the third field as string[]. An
        /// assembly produced by the static GenerateTotalDays has no third field, so the result
        /// there is an empty array.
        /// </summary>
        public string[] GetSubscriptionsVersionFromDll()
        {
            try
            {
                Assembly myAssembly = GetAssembly();
                if (myAssembly == null)
                {
                    return null;
                }
                //the name of the class we want to check for, and validate
                string ValidateClassName = "IxdeRo.IxdeRoCls";
                Type myType = (from t in myAssembly.GetTypes().AsEnumerable()
                               where t.IsClass && t.FullName.ToLower().StartsWith(ValidateClassName.ToLower())
                               select t).SingleOrDefault();
                Type _type = myType;
                FieldInfo[] fields = _type.GetFields();
                var Sd_Ids = fields[2].GetValue(null);
                string[] ids = Sd_Ids as string[];
                return ids;
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
        /// <summary>
        /// Returns the first field, TotalDays, as a string. It gives null when no assembly file
        /// exists and an empty string on any failure.
        /// </summary>
        public string GetTotalDaysFromDll()
        {
            try
            {
                Assembly myAssembly = GetAssembly();
                if (myAssembly == null)
                {
                    return null;
                }
                //the name of the class we want to check for, and validate
                string ValidateClassName = "IxdeRo.IxdeRoCls";

                var myType = (from t in myAssembly.GetTypes().AsEnumerable()
                              where t.IsClass && t.FullName.ToLower().StartsWith(ValidateClassName.ToLower())
                              select t).SingleOrDefault();
                var _type = myType;
                var fields = _type.GetFields();
                var Sd_Ids = fields[0].GetValue(null);
                string OtotalDays = Sd_Ids as string;
                return OtotalDays;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Loads the helper assembly from a byte array instead of the file path, so the DLL is not
        /// held open and can be regenerated afterwards. Each call loads another copy into the
        /// current AppDomain.
        /// </summary>
        private Assembly GetAssembly()
        {
            AppDomain.CurrentDomain.SetShadowCopyFiles();
            AppDomain dom = AppDomain.CurrentDomain;
            //Given the file name, load the file bytes
            string filename = this.IxdeRoInstallationpath + @"\" + Vars.eldirektfilename + "LTCls.dll";
            //ensure the file exists
            if (File.Exists(filename))
            {
                byte[] b = loadFile(filename);
                Assembly assem = dom.Load(b);
                return assem;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Opens the file with FileMode.Open, so a missing file throws instead of creating one.
        /// GetAssembly checks that the file exists before calling here.
        /// </summary>
        public byte[] loadFile(string filename)
        {
            System.IO.FileStream fs = new System.IO.FileStream(filename, System.IO.FileMode.Open);
            byte[] buffer = new byte[(int)fs.Length];
            fs.Read(buffer, 0, buffer.Length);
            fs.Close();
            fs = null;
            return buffer;
        }
        /// <summary>
        /// Restores the extend-license panel and reruns Window_Loaded so the window shows the
        /// current license state again.
        /// </summary>
        private void LicenseExtendLabelClose_Click(object sender, RoutedEventArgs e)
        {

            gridextendlicprogress.Visibility = Visibility.Hidden;
            stackPanelextenlic.Visibility = Visibility.Visible;
            LicenseExtendLabel.Visibility = Visibility.Hidden;
            Window_Loaded(sender, e);
        }
        private void FinishTransfer_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }
        /// <summary>
        /// The button's caption decides what it does. radioUninstallOtherComputer_Checked sets it
        /// to start with "Avinstallera", and then a click resets the panels and starts
        /// uninstalling; with any other caption the application is started.
        /// </summary>
        private void OpenIxdeRoELLT_Click(object sender, RoutedEventArgs e)
        {
            if (OpenIxdeRoELLT.Content.ToString().ToLower().StartsWith("avinstallera"))
            {
                Window_Loaded(sender, e);
                parentgridTransferLic.Visibility = Visibility.Hidden;
                gridTransferLic.Visibility = Visibility.Hidden;
                alluninstallbuttons.Visibility = System.Windows.Visibility.Visible;
                btn_uninstall_Click(sender, e);
            }
            else
                OpenIxdeRoApp();
        }

        /// <summary>
        /// Starts the product's shortcut on the public desktop with the argument " test". A launch
        /// failure is logged as "Error 705", and the process ends in both cases.
        /// </summary>
        public void OpenIxdeRoApp()
        {
            //Open IxdeRo app
            String strDocPath = new FileInfo(Vars.Windows + @"Users\Public\Desktop\" + Vars.brandcaptionVersion + ".lnk").FullName;
            ProcessStartInfo psi = new ProcessStartInfo()
            {
                WorkingDirectory = Environment.CurrentDirectory,
                FileName = strDocPath
            };
            psi.Arguments = " test";

            //To run the program without any crashes
            try
            {
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                DraleVel.Class.LogBL.WriteLog("Error 705 " + ex.Message + " " + ex.StackTrace);
            }
            Environment.Exit(0);
        }
        private void UpdatedSetupDownloadLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the new setup download link in Internet Explorer.
            Process.Start("iexplore.exe", Vars.new_setup_download_link);
        }

        /// <summary>
        /// Uninstalling on this computer goes straight into the normal uninstall click handler once
        /// the retry controls are shown.
        /// </summary>
        private void radioUninstallthisComputer_Checked(object sender, RoutedEventArgs e)
        {
            showRetry();
            lblUninstallRadioButtons.Visibility = Visibility.Hidden;
            btn_uninstall_Click(sender, e);
        }

        /// <summary>
        /// Hides the uninstall buttons, shows the transfer grid and changes the open button's
        /// caption so that a later click uninstalls instead of starting the application.
        /// </summary>
        private void radioUninstallOtherComputer_Checked(object sender, RoutedEventArgs e)
        {
            showRetry();
            lblUninstallRadioButtons.Visibility = Visibility.Hidden;
            alluninstallbuttons.Visibility = Visibility.Hidden;
            parentgridTransferLic.Visibility = Visibility.Visible;
            StackPanelFinishTransfer.Visibility = Visibility.Hidden;
            OpenIxdeRoELLT.Content = "Avinstallera " + Vars.vvscaption;
            TransferLicOtherComputer();
        }

        private void btn_Uninstall_transfer_Click(object sender, RoutedEventArgs e)
        {
            // Sets RowIndex and disables the buttons, then shows the radio choice between
            // uninstalling here and moving the license to another computer.
            RowIndex = 4;
            DisableButtons();
            lblUninstall.Visibility = Visibility.Hidden;
            lbl_uninstall.Visibility = Visibility.Hidden;
            lblUninstallRadioButtons.Visibility = Visibility.Visible;
            griduninstallopencadapp.Visibility = Visibility.Hidden;

        }
        private void btn_startapp_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden first. The open handler either starts the application, which
            // exits by itself, or starts uninstalling, after which the Exit below ends the
            // process.
            Hide();
            OpenIxdeRoELLT_Click(sender, e);
            Environment.Exit(0);
        }

        /// <summary>
        /// Saves the return file to send to support
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The offline transfer step runs before the dialog opens, so it also runs when the
            // user cancels the save.
            btnTransfer_Click_NoInternet();
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "*.cde|*.cde";
            RegistryKey rkCurrentUser = Registry.CurrentUser;
            rkCurrentUser = rkCurrentUser.CreateSubKey(Vars.HKEY_CURRENT_USER_SETTINGS);
            string serialKey = string.Empty;
            if (rkCurrentUser.GetValue("SerialKey") != null)
            {
                serialKey = (string)rkCurrentUser.GetValue("SerialKey");
            }
            // The file name takes at most the first nine characters of the serial key; with no key
            // it is just "-SendToIxdeRoSupport.cde".
            sfd.FileName = (serialKey.Length >= 9 ? serialKey.Substring(0, 9) : serialKey) + "-SendToIxdeRoSupport.cde";
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The return file is written only when the user confirms a target path in the
                // dialog.
                BinaryReadWriteClass m_BinaryReadWriteClass = new BinaryReadWriteClass();
                m_BinaryReadWriteClass.WriteBinary(sfd.FileName);
                System.Windows.Forms.MessageBox.Show("Returfilen är nu sparad", Vars.vvsdirektVersion);
            }
        }

        private void BtnMore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address dialog with IsMore set, which SyncWithDatabase's
            // unreachable-address path does not set.
            frmIsAddress m = new frmIsAddress();
            m.IsMore = true;
            m.ShowDialog();
        }
    }
}
