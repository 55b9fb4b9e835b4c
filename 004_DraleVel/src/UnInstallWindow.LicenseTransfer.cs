/*
 * Deregisters the program's license on this computer so that the serial can be used on another
 * one. frmLicTransfer_Load checks for a network connection and for the license server, then either
 * runs btnTransfer_Click at once (export followed by uninstall) or sets up the transfer panel for
 * the user. btnTransfer_Click asks the server to export the serial when online; offline, it copies
 * the registration details to the clipboard and to a text file. Each successful path then marks
 * the license unregistered in three stores: the registry under regPath, a binary IxdeRoRegistry
 * file beside the install log, and the LT.config XML file. The mIsNetworkAvailable field, set
 * during loading, decides which branch btnTransfer_Click takes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using brandui;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Linq;
using System.Diagnostics;
using System.Xml;

namespace DraleVel
{
    public partial class UnInstallWindow : Window
    {
        /// <summary>
        /// Manual-export variant that never contacts a server. It writes the instructions to
        /// RichTextLog, shows the finish panel and returns true unless reading the registry or
        /// updating the UI throws. It then runs the same unregister steps as btnTransfer_Click and
        /// also writes ManualExported for the current user.
        /// </summary>
        private bool  btnTransfer_Click_NoInternet()
        {
            Cursor = System.Windows.Input.Cursors.Wait;

            bool bres = false;
            bool complete = false;

            // The button stays disabled after this method returns, whether or not it succeeds.
            this.btn_transfer_lic.IsEnabled = false;
            try
            {
                RegistryKey reg = Registry.CurrentUser;
                // CreateSubKey opens the key or creates it if missing, so it returns a usable key
                // and an absent SerialKey just leaves serialKey empty.
                reg = reg.CreateSubKey(this.regPath);
                string serialKey = string.Empty;
                if (reg.GetValue("SerialKey") != null)
                {
                    serialKey = (string)reg.GetValue("SerialKey");
                }
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                // Blocks.Clear runs now, but the appends below are queued on the dispatcher at
                // Background priority. They therefore land in the already cleared document, in the
                // order they are called.
                this.RichTextLog.Document.Blocks.Clear();
                // The first line uses the no-newline variant so the log does not begin with a
                // blank line; each later AppendToRichTextBox call prefixes a newline.
                AppendToRichTextBoxNoNewLine(this.RichTextLog, "Avregistrering av " + Vars.vvscaption + " har genomförts.");
                AppendToRichTextBox(this.RichTextLog, "Denna fil skall skickas till IxdeRo support för licensåterlämning.");
                AppendToRichTextBox(this.RichTextLog, "Ni måste skicka denna via e-post till registrering@vendor.example");
                AppendToRichTextBox(this.RichTextLog, "Med inskickad fil kan IxdeRo Support låsa upp en licens för att användas i annan dator.");
                AppendToRichTextBox(this.RichTextLog, "IxdeRo licensen på denna dator är borttagen. Nu kan ni installera och registrera denna licens av " + Vars.vvscaption + " Serial no: " + serialKey + " på annan dator. ");
                bres = true;
                complete = true;

                // Swaps the export label for the finish panel and hides btnSaveFinishTransfer,
                // leaving OpenIxdeRoELLT as the next action.
                lblExportTransfer.Visibility = System.Windows.Visibility.Collapsed;
                StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Visible;
                OpenIxdeRoELLT.Visibility = System.Windows.Visibility.Visible;
                btnSaveFinishTransfer.Visibility = System.Windows.Visibility.Collapsed;


            }
            catch (Exception exception)
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                this.RichTextLog.Document.Blocks.Clear();
                AppendToRichTextBox(this.RichTextLog, "Error data not sent to server " + exception.Message);
            }
            finally
            {
            }
            // The unregister steps below sit outside any try, so an exception from the registry,
            // the .sys file or the XML file reaches the caller instead of being logged.
            if (bres)
            {
                RegistryKey registry = Registry.CurrentUser;
                registry = registry.CreateSubKey(this.regPath);
                registry.SetValue("Registered", "false");
                registry.SetValue("Password", string.Empty);
                registry.SetValue("Black", "True");
                registry.SetValue("Exported", "True");
                // ManualExported is written only for the current user; the other user hives below
                // get only the four common values.
                registry.SetValue("ManualExported", "True");

                // HKEY_USERS lists the loaded user hives. OpenSubKey returns null where regPath
                // does not exist, and any exception from opening or writing a hive is swallowed,
                // so that hive is just skipped.
                RegistryKey keyUsers = Registry.Users;
                string[] strArrUsers = keyUsers.GetSubKeyNames();
                foreach (string user in strArrUsers)
                {
                    RegistryKey regUserKey = null;
                    try
                    {
                        regUserKey = keyUsers.OpenSubKey(user + "\\" + this.regPath, true);
                    }
                    catch (Exception)
                    {

                    }
                    if (regUserKey != null)
                    {
                        try
                        {
                            regUserKey.SetValue("Registered", "false");
                            regUserKey.SetValue("Password", string.Empty);
                            regUserKey.SetValue("Black", "True");
                            regUserKey.SetValue("Exported", "True");

                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                // GetStartAppPath is called again for the save below, so the file is read from and
                // written back to the same folder.
                string filePath = GetStartAppPath() + "\\" + Vars.eldirektfilename + ".sys";

                // DeserialiseObject yields null when the file is missing or cannot be
                // deserialized, and in that case the .sys file is left untouched.
                IxdeRoRegistry directReg = this.DeserialiseObject<IxdeRoRegistry>(filePath);
                if (directReg != null)
                {
                    directReg.Registered = "false";
                    directReg.Password = string.Empty;
                    directReg.Black = "true";
                    // Stored as domain and user name joined by a backslash, for example
                    // "WORKGROUP\anna".
                    directReg.WindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
                    UnInstallWindow.SerialiseObject<IxdeRoRegistry>(directReg, GetStartAppPath() + @"\" + Vars.eldirektfilename + ".sys");
                }

                XmlDocument doc = new XmlDocument();
                // LT.config holds "add" elements with key and value attributes. Keys are compared
                // in lower case, so "Registered" and "registered" both match, and only the first
                // matching element is changed.
                doc.Load(IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config");

                XmlNodeList nodes = doc.GetElementsByTagName("add");
                XmlNode node = nodes
                              .Cast<XmlNode>()
                              .Where(n => n.Attributes["key"].Value.ToLower() == "registered")
                              .FirstOrDefault();
                node.Attributes["value"].Value = "false";

                XmlNode node1 = nodes
                              .Cast<XmlNode>()
                              .Where(n => n.Attributes["key"].Value.ToLower() == "exported")
                              .FirstOrDefault();
                node1.Attributes["value"].Value = "true";
                doc.Save(IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config");


            }

            return bres;


        }

        /// <summary>
        /// Entry point of the transfer view. It decides between an immediate export-and-uninstall,
        /// the interactive online transfer and the offline instructions. Every branch that gives up
        /// returns the window to the uninstall view by calling Window_Loaded and hiding the
        /// transfer grids.
        /// </summary>
        private void frmLicTransfer_Load()
        {

            try
            {
                // IsNetworkAvailable already turns its own failures into false, so this catch only
                // adds a message box if something else throws.
                mIsNetworkAvailable = IsNetworkAvailable();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Datorn saknar internet anslutning.", Vars.vvscaption + " Licens flytt");

            }
            if (mIsNetworkAvailable)
            {
                GetLicenseBL bl = new GetLicenseBL();
                // Only a false result from the server check stops the flow here; the user sees the
                // frmIsAddress dialog and is sent back to the uninstall view.
                Boolean chk = bl.IsAddressAvailable();
                if (!chk)
                {
                    StringBuilder msgBuilder = new StringBuilder();
                    msgBuilder.AppendLine("IxdeRo Licens server är för tillfället inte kontaktbar.");
                    msgBuilder.AppendLine("Detta påverkar registrering av licens samt att flytta/av registrerad licens mellan datorer.");
                    msgBuilder.AppendLine("Prova igen efter 24 timmar eller kontakta er återförsäljare eller IxdeRo support på support@vendor.example");
                    msgBuilder.AppendLine("");
                    msgBuilder.AppendLine("Kvarstår problem med registrering kontaktat support@vendor.example.");

                    frmIsAddress frmdia = new frmIsAddress();
                    frmdia.ShowDialog();

                    Window_Loaded(null, null);
                    this.parentgridTransferLic.Visibility = System.Windows.Visibility.Hidden;
                    this.gridTransferLic.Visibility =System.Windows.Visibility.Hidden;
                    this.alluninstallbuttons.Visibility = Visibility.Visible;
                    lbl_lictransfer.Visibility= Visibility.Visible;
                    this.lbl_uninstall.Visibility = Visibility.Visible;
                    this.lbl_uninstall.Content = "Avinstallera IxdeRo BRAND LT";
                    return;
                }



                // The caption is lower-cased before the prefix test, so any "Avinstallera…" text
                // selects the automatic path, which exports without waiting for btn_transfer_lic.
                if (OpenIxdeRoELLT.Content.ToString().ToLower().StartsWith("avinstallera"))
                {
                    if ( this.btnTransfer_Click() == true)
                    {
                        

                        // Success path: the window is reset, the serial is reported in a message
                        // box and btn_uninstall_Click continues straight into the uninstall.
                        Window_Loaded(null, null);
                        this.parentgridTransferLic.Visibility = System.Windows.Visibility.Hidden;
                        this.gridTransferLic.Visibility = System.Windows.Visibility.Hidden;
                        this.alluninstallbuttons.Visibility = Visibility.Visible;

                        // SerialKey is not among the values cleared by btnTransfer_Click, so it
                        // can still be read here for the message.
                        RegistryKey reg = Registry.CurrentUser;
                        reg = reg.CreateSubKey(this.regPath);
                        string serialKey = string.Empty;
                        if (reg.GetValue("SerialKey") != null)
                        {
                            serialKey = (string)reg.GetValue("SerialKey");
                        }
                        StringBuilder msgBuilder = new StringBuilder();
                        msgBuilder.AppendLine("Avregistrering av " + Vars.vvscaption + " har genomförts");
                        msgBuilder.AppendLine("IxdeRo licensen på denna dator är borttagen.");
                        msgBuilder.AppendLine("Nu kan ni installera och registrera denna licens av " + Vars.vvscaption + " Serial no: " + serialKey + " på annan dator");
                        System.Windows.Forms.MessageBox.Show(msgBuilder.ToString(), Vars.vvscaption);
                        this.btn_uninstall_Click(null,null);

                        return;

                    }
                    else
                    {
                        // Failure path: back to the uninstall view with RowIndex set to 4 and the
                        // buttons disabled. The label text is changed while the label stays
                        // hidden.
                        Window_Loaded(null, null);
                        this.parentgridTransferLic.Visibility = System.Windows.Visibility.Hidden;
                        this.gridTransferLic.Visibility = System.Windows.Visibility.Hidden;
                         this.alluninstallbuttons.Visibility = Visibility.Visible;

                        this.RowIndex = 4;
                        DisableButtons();
                        lbl_uninstall.Visibility = Visibility.Hidden;
                        lbl_uninstall.Content = "Exportera " + Vars.vvscaption + " licens har avbrutits";
                        
                    }


                }
                else
                {



                    // Online and not automatic: the user starts the export with btn_transfer_lic,
                    // which leads to btn_transfer_lic_Click.
                    btn_transfer_lic.Visibility = Visibility.Visible;

                    lblExportTransfer.Content = "Exportera " + Vars.vvscaption + " licens";
                    RichTextLog.AppendText("Denna dator har aktiv internet anslutning." +
                   "Genom att klicka på knappen ”Exportera " + Vars.vvscaption + " licens” avregistreras licensen på denna dator. Detta göra att er Licenskod kan användas för installation av " + Vars.vvscaption + " på annan dator.");
                    RichTextLog.IsReadOnly = true;
                }


            }
            else
            {
                // Offline: the transfer button is hidden and the log is centred with 150-unit side
                // margins, showing steps to reconnect and try again.
                btn_transfer_lic.Visibility = Visibility.Hidden;
                lblExportTransfer.Content = "Exportera " + Vars.vvscaption + " licens via e-post.";
                StringBuilder strbuilder = new StringBuilder();
                RichTextLog.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                RichTextLog.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                RichTextLog.Margin = new Thickness(150, 20, 150, 20);

                RichTextLog.IsReadOnly = true;

                strbuilder.AppendLine("Denna dator har instabil/ingen internet anslutning.");
                strbuilder.AppendLine("För att flytta licens till annan dator direkt utför följande steg:");
                strbuilder.AppendLine("     1.\tStäng detta fönster.");
                strbuilder.AppendLine("     2.\tAnslut dator till internet.");
                strbuilder.AppendLine("     3.\tStarta IxdeRo Verktyg. Och försök igen.");
                RichTextLog.AppendText(strbuilder.ToString());
            }

        }

        /// <summary>
        /// Treats a successful DNS lookup of a public host name as "network available", and any
        /// exception as unavailable. The license server itself is checked separately by
        /// IsAddressAvailable.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            try
            {

                System.Net.IPHostEntry entry = System.Net.Dns.GetHostByName("www.google.com");
                return true;

            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Queues the change on the window's dispatcher at Background priority and returns at once,
        /// so text appears only after the current UI work finishes. An empty msg clears the whole
        /// box instead of appending; any other msg is appended on a new line and scrolled into
        /// view.
        /// </summary>
        private void AppendToRichTextBox(System.Windows.Controls.RichTextBox richtxt, string msg)
        {

            if (msg == string.Empty)
            {
                base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object state)
                {
                    richtxt.SelectAll();
                    richtxt.Selection.Text = string.Empty;

                }), null);


            }
            else
            {
                base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object state)
                {
                    richtxt.AppendText(System.Environment.NewLine + msg);
                    richtxt.ScrollToEnd();
                    richtxt.UpdateLayout();

                }), null);
            }
        }

        /// <summary>
        /// Same queueing and empty-string clearing as AppendToRichTextBox, but the text is appended
        /// directly after the current content with no newline before it.
        /// </summary>
        private void AppendToRichTextBoxNoNewLine(System.Windows.Controls.RichTextBox richtxt, string msg)
        {

            if (msg == string.Empty)
            {
                base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object state)
                {
                    richtxt.SelectAll();
                    richtxt.Selection.Text = string.Empty;

                }), null);


            }
            else
            {
                base.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object state)
                {
                    richtxt.AppendText(msg);
                    richtxt.ScrollToEnd();
                    richtxt.UpdateLayout();

                }), null);
            }
        }

        private string GetStartAppPath()
        {
            string uninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            string regLoc = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersion, "UnstLogPath");
            if (regLoc == null)
            {
                for (int i = 0; i < Vars.vvsdirektVersionPrevious.Length; i++)
                {
                    try
                    {
                        regLoc = RFunct.ReadValue(Registry.LocalMachine, uninstallKeyPath + @"\" + Vars.vvsdirektVersionPrevious[i], "UnstLogPath");
                        if (regLoc != null)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing lookup shows its error and the loop goes on to the next
                        // earlier version name.
                        System.Windows.Forms.MessageBox.Show("Error UnstLogPath " + ex.Message + " " + ex.StackTrace);

                    }


                }

            }
            // Both failure checks call EnvironmentExit and then return an empty string. Callers
            // append a file name to the result, so they would build their path from that empty
            // string.
            if (regLoc == null)
            {
                EnvironmentExit("Error: Saknar installations LOG fil. Avisntallation misslyckades.");

                return string.Empty;
            }
            FileInfo finf = new FileInfo(regLoc);

            if (!finf.Exists)
            {
                EnvironmentExit("Error: Saknar installations LOG fil. Några filer kunde inte avinstalleras.");

                return string.Empty;
            }

            return finf.Directory.FullName;

        }

        /// <summary>
        /// Performs the export and returns true on success. When mIsNetworkAvailable is set, it
        /// sends the serial to the license server; otherwise it writes the registration details to
        /// the clipboard and a file for manual handling. On success, both routes then clear the
        /// license in the registry, the .sys file and LT.config.
        /// </summary>
        private bool btnTransfer_Click()
        {
            Cursor = System.Windows.Input.Cursors.Wait;

            bool bres = false;
            bool complete = false;

            this.btn_transfer_lic.IsEnabled = false;

            if (mIsNetworkAvailable)
            {
                try
                {
                    RegistryKey reg = Registry.CurrentUser;
                    reg = reg.CreateSubKey(this.regPath);
                    string serialKey = string.Empty;
                    if (reg.GetValue("SerialKey") != null)
                    {
                        serialKey = (string)reg.GetValue("SerialKey");
                    }

                    GetLicenseBL bl = new GetLicenseBL();
                    // The reply is parsed as an integer: "0" means refused and any other number
                    // means exported. A non-numeric reply throws a FormatException, which the
                    // catch logs, leaving bres false.
                    string outParam = bl.export(serialKey);

                    int indres = Convert.ToInt32(outParam);
                    if (indres != 0)
                    {
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        this.RichTextLog.Document.Blocks.Clear();
                        AppendToRichTextBox(this.RichTextLog, "Avregistrering av " + Vars.vvscaption + " har genomförts.\n" +
                                                                    "IxdeRo licensen på denna dator är borttagen. " +
                                                                    "Nu kan ni installera och registrera denna licens av " + Vars.vvscaption + " Serial no: " + serialKey + " på annan dator. ");
                        bres = true;
                        complete = true;
                        // Unlike the manual variant, only the finish panel is shown here; the
                        // label and other buttons keep their state.
                        StackPanelFinishTransfer.Visibility = System.Windows.Visibility.Visible;

                    }
                    else
                    {
                        this.RichTextLog.Document.Blocks.Clear();
                        // An empty message makes AppendToRichTextBox queue a full clear, so a
                        // refused export leaves the log blank.
                        AppendToRichTextBox(this.RichTextLog, "");
                    }
                }
                catch (Exception exception)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    this.RichTextLog.Document.Blocks.Clear();
                    AppendToRichTextBox(this.RichTextLog, "Error data not sent to server " + exception.Message);
                }
                finally
                {
                }
            }
            else
            {
                try
                {
                    // setclipboard runs before the unregister block below, so the Password it
                    // copies is still the stored value and not the emptied one.
                    setclipboard();
                    this.RichTextLog.Document.Blocks.Clear();
                    AppendToRichTextBox(this.RichTextLog, Vars.vvscaption + " licens är bortagen från denna dator."
                        + "\nSkicka licens uppgifter(urklipp eller som fil) till registrera@vendor.example. Hanteringen sker manuellt och kan ta upp till 2 arbetsdagar.");
                    bres = true;
                    // In this branch, complete stays false and StackPanelFinishTransfer is not
                    // shown.
                    this.Cursor = System.Windows.Input.Cursors.Arrow;

                }
                catch (Exception exception)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    this.RichTextLog.Document.Blocks.Clear();
                    AppendToRichTextBox(this.RichTextLog, "Error copy to clipboard " + exception.Message);

                }
            }

            // Same unregister steps as btnTransfer_Click_NoInternet, minus ManualExported, for
            // both the server and the clipboard routes.
            if (bres)
            {
                RegistryKey registry = Registry.CurrentUser;
                registry = registry.CreateSubKey(this.regPath);
                registry.SetValue("Registered", "false");
                registry.SetValue("Password", string.Empty);
                registry.SetValue("Black", "True");
                registry.SetValue("Exported", "True");

                RegistryKey keyUsers = Registry.Users;
                string[] strArrUsers = keyUsers.GetSubKeyNames();
                foreach (string user in strArrUsers)
                {
                    RegistryKey regUserKey = null;
                    try
                    {
                        regUserKey = keyUsers.OpenSubKey(user + "\\" + this.regPath, true);
                    }
                    catch (Exception)
                    {

                    }
                    if (regUserKey != null)
                    {
                        try
                        {
                            regUserKey.SetValue("Registered", "false");
                            regUserKey.SetValue("Password", string.Empty);
                            regUserKey.SetValue("Black", "True");
                            regUserKey.SetValue("Exported", "True");
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                string filePath = GetStartAppPath() + "\\" + Vars.eldirektfilename + ".sys";
                IxdeRoRegistry directReg = this.DeserialiseObject<IxdeRoRegistry>(filePath);
                if (directReg != null)
                {
                    directReg.Registered = "false";
                    directReg.Password = string.Empty;
                    directReg.Black = "true";
                    directReg.WindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
                    UnInstallWindow.SerialiseObject<IxdeRoRegistry>(directReg, GetStartAppPath() + @"\" + Vars.eldirektfilename + ".sys");
                }



                XmlDocument doc = new XmlDocument();
                doc.Load(IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config");

                XmlNodeList nodes = doc.GetElementsByTagName("add");
                XmlNode node = nodes
                              .Cast<XmlNode>()
                              .Where(n => n.Attributes["key"].Value.ToLower() == "registered")
                              .FirstOrDefault();
                node.Attributes["value"].Value = "false";

                XmlNode node1 = nodes
                              .Cast<XmlNode>()
                              .Where(n => n.Attributes["key"].Value.ToLower() == "exported")
                              .FirstOrDefault();
                node1.Attributes["value"].Value = "true";
                doc.Save(IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config");

            }

            return bres;
        }

        public IxdeRoRegistry IxdeRoReg { get; set; }

        /// <summary>
        /// Reads a BinaryFormatter file and casts it to T. A missing file, a deserialization error
        /// or a wrong type all yield default(T). The FileStream is opened before the try, so an
        /// error while opening an existing file reaches the caller, while the finally closes the
        /// stream on every other path.
        /// </summary>
        public T DeserialiseObject<T>(string ufilename)
        {
            if (!File.Exists(ufilename))
                return default(T);



            FileStream stream = new FileStream(ufilename, FileMode.Open);
            T deserialiseObj = default(T);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                stream.Position = 0;

                deserialiseObj = (T)formatter.Deserialize(stream);



            }
            catch (Exception)
            {
            }
            finally
            {
                stream.Close();
            }
            return deserialiseObj;





        }



        /// <summary>
        /// Replaces ufilename with the binary form of ObjectTo. A failed delete is reported and
        /// ignored, because FileMode.Create truncates the file anyway. A serialization error is
        /// also only shown, so the file may then be left empty or partial. Flush and Close in
        /// finally release the file in every case.
        /// </summary>
        public static void SerialiseObject<T>(T ObjectTo, string ufilename)
        {


            try
            {
                if (File.Exists(ufilename)) File.Delete(ufilename);

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Serialise Error : " + ufilename + " " + ex.Message, Vars.vvscaption + " Licens flytt");
            }
            FileStream stream = new FileStream(ufilename, FileMode.Create);

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, ObjectTo);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + ex.Message, Vars.vvscaption + " Licens flytt");
            }
            finally
            {
                stream.Flush();
                stream.Close();
            }

        }



        /// <summary>
        /// Builds a plain-text block from the registration values in the registry plus this
        /// machine's disk serial and MAC address, with blank separator lines. It puts the block on
        /// the clipboard and writes it to "License info.txt" in the install folder, replacing any
        /// earlier copy. Missing registry values are null and concatenate as empty text.
        /// </summary>
        private void setclipboard()
        {
            RegistryKey registry = Registry.CurrentUser;
            registry = registry.CreateSubKey(this.regPath);
            string userName = (string)registry.GetValue("UserName");
            string companyName = (string)registry.GetValue("CompanyName");
            string serialKey = (string)registry.GetValue("SerialKey");
            string email = (string)registry.GetValue("Email");
            string phone = (string)registry.GetValue("Phone");
            string address = (string)registry.GetValue("Address");
            string registered = (string)registry.GetValue("Registered");
            string prgram = (string)registry.GetValue("CADProgram");
            string passWord = (string)registry.GetValue("Password");
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Skicka registeringstexten till registrera@vendor.example");
            builder.AppendLine(" ");
            builder.AppendLine("User Name : " + userName);
            builder.AppendLine(" ");
            builder.AppendLine("Company Name : " + companyName);
            builder.AppendLine(" ");
            builder.AppendLine("Email : " + email);
            builder.AppendLine(" ");
            builder.AppendLine("Phone No. : " + phone);
            builder.AppendLine(" ");
            builder.AppendLine("Address : " + address);
            builder.AppendLine(" ");
            builder.AppendLine("Serial Key : " + serialKey);
            builder.AppendLine(" ");
            builder.AppendLine("CAD Product Name : " + prgram);
            builder.AppendLine(" ");
            // Both hardware helpers return an empty string when nothing is found, so Trim never
            // receives null from them.
            builder.AppendLine("Hardware Serial : " + GetHardDiskSerial().Trim());
            builder.AppendLine(" ");
            builder.AppendLine("Mac Address : " + GetMACAddress().Trim());
            builder.AppendLine(" ");
            builder.AppendLine("Application : " + Vars.eldirektfilename);
            builder.AppendLine(" ");
            builder.AppendLine("ProductKey : " + passWord);
            builder.AppendLine(" ");
            System.Windows.Forms.Clipboard.SetText(builder.ToString());

            using (System.IO.FileStream fs = new FileStream(GetStartAppPath() + @"\License info.txt", FileMode.Create))
            {
                using (System.IO.StreamWriter wr = new System.IO.StreamWriter(fs))
                {
                    wr.Write(builder.ToString());
                }
            }
        }

        /// <summary>
        /// Walks the WMI Win32_NetworkAdapterConfiguration instances and keeps the MacAddress of
        /// the first adapter whose IPEnabled is true. Colons are stripped, so "AA:BB:CC" becomes
        /// "AABBCC". If no adapter is IP-enabled, the result is an empty string.
        /// </summary>
        public string GetMACAddress()
        {
            System.Management.ManagementClass mc = new System.Management.ManagementClass(
        "Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection moc = mc.GetInstances();
            string MACAddress = string.Empty;
            foreach (System.Management.ManagementObject mo in moc)
            {
                // Once an address is found, later instances are skipped; Dispose is called only on
                // the instances inspected before that point.
                if (MACAddress.Equals(string.Empty))
                {
                    if (Convert.ToBoolean(mo["IPEnabled"]))
                    {
                        MACAddress = mo["MacAddress"].ToString();
                    }
                    mo.Dispose();
                }

                MACAddress = MACAddress.Replace(":", string.Empty);
            }

            return MACAddress;
        }

        /// <summary>
        /// Returns the SerialNumber of the first Win32_DiskDrive instance that has one. A null
        /// property makes ToString throw, the catch swallows it and the next drive is tried. If no
        /// drive yields a serial, the result is an empty string.
        /// </summary>
        public string GetHardDiskSerial()
        {
            string drive = "Win32_DiskDrive";
            string drive_prop = "SerialNumber"; ;
            string HDSerial = "";
            System.Management.ManagementClass mc = new System.Management.ManagementClass(drive);
            System.Management.ManagementObjectCollection moc = mc.GetInstances();


            foreach (System.Management.ManagementObject mo in moc)
            {

                if (HDSerial == "")
                {
                    try
                    {
                        //Get the serial number
                        HDSerial = mo[drive_prop].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }

            return HDSerial;
        }

        /// <summary>
        /// Does nothing when Vars.IsManualExport is set. The result of btnTransfer_Click is ignored
        /// here, and because that method disables btn_transfer_lic, a second click cannot start
        /// another export.
        /// </summary>
        private void btn_transfer_lic_Click(object sender, RoutedEventArgs e)
        {
            if (!Vars.IsManualExport)
            {
                btnSaveFinishTransfer.Visibility = System.Windows.Visibility.Collapsed;
                btnTransfer_Click();
            }
        }


    }
}
