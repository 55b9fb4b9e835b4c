/*
 * Releases the product license registered on this machine, in one of two ways chosen by a DNS
 * probe on load. Online, the serial number from HKCU is marked unused in a SQL table. Offline, the
 * user and machine details are copied to the clipboard and to a text file for manual sending.
 * After either succeeds, btnTransfer_Click clears the registration in the registry and in a
 * binary-serialised .sys file beside the executable, then closes the form, which ends the
 * application. Callers must check Exit after construction, because the constructor refuses
 * unregistered installations without closing itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using DotRas;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Management;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PelteTix
{
    public partial class frmLicTransfer : Form
    {
        /// <summary>
        /// Set by the constructor when the installation is not registered; Program and
        /// frmLicTransferOption read it to decide whether to show this form at all.
        /// </summary>
        public bool Exit = false;
        /// <summary>
        /// Filled once in Load and read by btnTransfer_Click, so the UI text and the action taken
        /// always follow the same network check.
        /// </summary>
        private bool mIsNetworkAvailable = false;
        /// <summary>
        /// Relative to HKEY_CURRENT_USER; every registry read and write in this class opens this
        /// same key.
        /// </summary>
        public string regPath = @"Software\IxdeRoBRAND\Settings";

        public frmLicTransfer()
        {
            InitializeComponent();

            // CreateSubKey opens the key for writing and creates it if it is absent, so the read
            // below finds null rather than failing on a fresh machine.
            RegistryKey regmgr = Registry.CurrentUser;
            regmgr = regmgr.CreateSubKey(regPath);
            string registered = (string)regmgr.GetValue("Registered");
            if (regmgr.GetValue("Registered") == null)
                registered = string.Empty;

            // Registration counts only when the stored string is "true" in any letter case; a
            // missing value has become an empty string and fails the test.
            if (Convert.ToString(registered).ToLower() != "true")
            {
                var messageBoxText = new StringBuilder();
                messageBoxText.AppendLine("IxdeRo BRAND k\u00f6rs nu i utv\u00e4rderingsl\u00e4ge.");
                messageBoxText.AppendLine("Flytt av licens mellan olika arbetsstationer kan endast genomf\u00f6ras med registrerad licens.");
                messageBoxText.AppendLine("Tips! Vill ni testa programmet p\u00e5 en annan dator \u00e4r det bara att installera programmet och k\u00f6ra i 30 dagar i utv\u00e4rderingsl\u00e4ge. Mvh vendor.example");
                MessageBox.Show(messageBoxText.ToString(), "IxdeRo BRAND Licens flytt");
                this.Exit = true;
            }

        }
        private void frmLicTransfer_Load(object sender, EventArgs e)
        {
            try
            {
                // A resolver exception is already caught inside IsNetworkAvailable, so this catch
                // only reports failures that escape it, and the flag stays false.
                mIsNetworkAvailable = IsNetworkAvailable();
            }
            catch (Exception ee)
            {
                MessageBox.Show("Error could not detect internet connection " + ee.Message);
            }
            // The online text describes immediate deregistration, while the offline text explains
            // the clipboard and file export and that the program stops working here afterwards.
            if (mIsNetworkAvailable)
            {
                btnTransfer.Text = "Exportera IxdeRo BRAND licens";
                richTextBox1.SelectedText = "Denna dator har aktiv internet anslutning.Genom att klicka p\u00e5 knappen \u201dExportera IxdeRo BRAND licens\u201d avregistreras licensen p\u00e5 denna dator. Detta g\u00f6ra att er Licenskod kan anv\u00e4ndas f\u00f6r installation av IxdeRo BRAND p\u00e5 annan dator.";
            }
            else
            {
                btnTransfer.Text = "Exportera IxdeRo BRAND licens via e-post.";
                var infoText = new StringBuilder();
                infoText.AppendLine("Denna dator har instabil/ingen internet anslutning.Genom att klicka p\u00e5 knappen \u201dExportera IxdeRo BRAND licens\u201d kommer nuvarande licensinformation skrivas in i en fil. License info.txt och placeras i samma mapp som ni har valt att installeras IxdeRo BRAND. Licens texten ligger \u00e4ven i aktivt \u201durklipp\u201d och kan klistras in i ett mejl direkt.");
                infoText.AppendLine("Skicka licens uppgifter(urklipp eller som fil) till registrera@vendor.example. Hanteringen sker manuellt och kan ta upp till 2 arbetsdagar.");
                infoText.AppendLine(" ");
                infoText.AppendLine("Efter det att ni har klickat p\u00e5 \u201dExportera IxdeRo BRAND\u201d kommer programmet ej att fungera p\u00e5 denna dator. Men serienumret kommer att kunna anv\u00e4ndas f\u00f6r en nyregistering.");
                infoText.AppendLine(" ");
                infoText.AppendLine("F\u00f6r att flytta licens till annan dator direkt utf\u00f6r f\u00f6ljande steg:");
                infoText.AppendLine("     1.\tSt\u00e4ng detta f\u00f6nster.");
                infoText.AppendLine("     2.\tAnslut dator till internet.");
                infoText.AppendLine("     3.\t\u00d6ppna Windows start knapp, starta IxdeRo BRAND Licens flytt");
                infoText.AppendLine("     4.\tKlicka p\u00e5 knappen \u201dExportera IxdeRo BRAND\u201d");
                richTextBox1.SelectedText = infoText.ToString();
            }
        }
        /// <summary>
        /// Treats successful name resolution of a fixed public host as internet access; any
        /// exception, including a DNS failure, yields false.
        /// </summary>
        public bool IsNetworkAvailable()
        {
            try
            {
                Dns.GetHostByName("www.google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true when at least one active dial-up or VPN connection reports the Connected
        /// state; the collected entry names serve only to count them.
        /// </summary>
        internal bool IsNetworkAvailableUsingDotRas()
        {
            List<string> activeConnectionList = new List<string>();

            foreach (RasConnection connection in RasConnection.GetActiveConnections())
            {
                // If a connection is found with the ConnectionState = RasConnectionState.Connected, then it is
                // connected to the Internet.
                if (connection.GetConnectionStatus().ConnectionState == RasConnectionState.Connected)
                {
                    activeConnectionList.Add(connection.EntryName);
                }
            }

            if (activeConnectionList.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }

        }//internal bool IsNetworkAvailableUsingDotRas()


        /// <summary>
        /// The outcome is tracked in done; only when a path fully succeeds are the registry and the
        /// .sys file cleared and the form closed, so a failure leaves the registration in place.
        /// </summary>
        private void btnTransfer_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            bool done = false;
            bool regfalse = false;
            if (mIsNetworkAvailable)
            {
                // The button stays disabled even if the update fails or affects no rows, so each
                // run of the form makes at most one online attempt.
                this.btnTransfer.Enabled = false;
                String str;
                // The connection string comes from the application-scoped LicenseDatabase setting.
                str = Properties.Settings.Default.LicenseDatabase;
                SqlConnection myConnection = new SqlConnection(str);
                try
                {
                    RegistryKey regmgr = Registry.CurrentUser;
                    regmgr = regmgr.CreateSubKey(regPath);
                    string serialNumber = string.Empty;
                    // A missing SerialKey leaves an empty string, which is then sent as the
                    // parameter value.
                    if (regmgr.GetValue("SerialKey") != null)
                    {
                        serialNumber = (string)regmgr.GetValue("SerialKey");
                    }
                    // Only the row for application code '9000' and this serial is flipped to
                    // unused; the parameter keeps the serial out of the SQL text.
                    SqlCommand myCommand = new SqlCommand("update SerialKeyMaster set SM_ISUSED='False' where SM_APPLICATION='9000' and SM_SERIALNO=@serialNo", myConnection);
                    myCommand.Parameters.AddWithValue("@serialNo", serialNumber);
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    int reader = myCommand.ExecuteNonQuery();
                    // ExecuteNonQuery returns the affected row count; with 0, no error is shown
                    // and done stays false, so the form stays open and nothing local is changed.
                    if (reader != 0)
                    {
                        this.Cursor = Cursors.Arrow;
                        MessageBox.Show("Avregistrering av IxdeRo BRAND har genomf\u00f6rts.\n\rIxdeRo licensen p\u00e5 denna dator \u00e4r borttagen. Nu kan ni installera och registrera denna licens av IxdeRo BRAND Serial no: " + serialNumber + " p\u00e5 annan dator. ");
                        regfalse = true;
                        done = true;
                    }
                }
                catch (Exception eee)
                {
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show("Error data not sent to server " + eee.Message);
                }
                finally
                {
                    // Runs on success, on exception and on a zero-row result alike, releasing the
                    // connection opened above.
                    myConnection.Close();
                }

            }
            else
            {
                try
                {
                    // If setclipboard throws (clipboard, registry, WMI or file), done stays false
                    // and the local license stays intact; text already placed on the clipboard is
                    // not removed.
                    setclipboard();
                    MessageBox.Show("IxdeRo BRAND licens \u00e4r bortagen fr\u00e5n denna dator.\n\nSkicka licens uppgifter(urklipp eller som fil) till registrera@vendor.example. Hanteringen sker manuellt och kan ta upp till 2 arbetsdagar.");
                    done = true;
                    this.Cursor = Cursors.Arrow;
                }
                catch (Exception eee)
                {
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show("Error copy to clipboard " + eee.Message);
                }

            }
            if (done)
            {
                RegistryKey regmgr = Registry.CurrentUser;
                regmgr = regmgr.CreateSubKey(regPath);
                // These three registry values mark the installation as unregistered; the same
                // three fields are then written to the .sys file so both stores agree.
                regmgr.SetValue("Registered", "false");
                regmgr.SetValue("Password", string.Empty);
                regmgr.SetValue("Black", "True");

                string productName;
                productName = "IxdeRoBRAND";
                // The .sys file lives in the folder this executable was started from, e.g.
                // C:\App\IxdeRoBRAND.sys when started from C:\App.
                string app_path = Application.StartupPath + "\\" + productName + ".sys";

                // A null result means the file is missing or could not be read; then only the
                // registry is changed.
                var cADReg = DeserialiseObject<brandui.IxdeRoRegistry>(app_path);
                if (cADReg != null)
                {
                    cADReg.Registered = "false";
                    cADReg.Password = string.Empty;
                    cADReg.Black = "true";
                    cADReg.WindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
                    SerialiseObject<brandui.IxdeRoRegistry>(cADReg, Application.StartupPath + "\\" + productName + ".sys");
                }

                // Closing raises FormClosed, which calls Application.Exit and so also ends a
                // hidden option form waiting on ShowDialog.
                this.Close();
            }
        }//private void btnTransfer_Click(object sender, EventArgs e)

        /// <summary>
        /// Writes ObjectTo with BinaryFormatter to ufilename, replacing any existing file; errors
        /// are reported in message boxes instead of being thrown, except when the FileStream itself
        /// cannot be created.
        /// </summary>
        public static void SerialiseObject<T>(T ObjectTo, String ufilename)
        {
            try
            {
                // A failed delete is only reported; FileMode.Create below truncates an existing
                // file anyway.
                if (File.Exists(ufilename)) File.Delete(ufilename);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Serialise Error : " + ufilename + " " + e.Message);
            }
            FileStream file = new FileStream(ufilename, FileMode.Create);
            try
            {
                BinaryFormatter FormatterBin = new BinaryFormatter();
                FormatterBin.Serialize(file, ObjectTo);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error: " + e.Message);
            }
            finally
            {
                // Flush and Close run even after a serialisation error, so whatever bytes were
                // written before the error remain on disk.
                file.Flush();
                file.Close();
            }
        }//public static void SerialiseObject<T>(T ObjectTo, String ufilename)
        private brandui.IxdeRoRegistry cadRegistry;

        public brandui.IxdeRoRegistry IxdeRoReg
        {
            get { return cadRegistry; }
            set { cadRegistry = value; }
        }

        /// <summary>
        /// Returns default(T), null for a class type, when the file does not exist or cannot be
        /// deserialised; btnTransfer_Click relies on that null to skip the .sys update.
        /// </summary>
        public T DeserialiseObject<T>(String ufilename)
        {
            {
                if (!File.Exists(ufilename))
                {
                    return default(T);
                }

                FileStream file = new FileStream(ufilename, FileMode.Open);
                T objectTo = default(T);
                try
                {
                    BinaryFormatter FormatterBin = new BinaryFormatter();
                    file.Position = 0;
                    // The cast to T throws InvalidCastException if the file holds another type;
                    // that is caught below and default(T) is returned.
                    objectTo = (T)FormatterBin.Deserialize(file);
                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show("Error: " + e.Message);
                }
                finally
                {
                    file.Close();
                }
                return objectTo;
            }
        }//public T DeserialiseObject<T>(String ufilename)




        /// <summary>
        /// Reads the registration details from the registry, adds this machine's first disk serial
        /// and MAC address, and publishes the text twice: on the clipboard for pasting into a mail
        /// and in "License info.txt" in the startup folder.
        /// </summary>
        private void setclipboard()
        {
            RegistryKey regmgr = Registry.CurrentUser;
            regmgr = regmgr.CreateSubKey(regPath);

            // Missing registry values come back as null and appear as empty text after the labels.
            string UserName = (string)regmgr.GetValue("UserName");
            string CompanyName = (string)regmgr.GetValue("CompanyName");
            string SerialNo = (string)regmgr.GetValue("SerialKey");
            string Email = (string)regmgr.GetValue("Email");
            string PhoneNo = (string)regmgr.GetValue("Phone");
            string Address = (string)regmgr.GetValue("Address");
            string Registered = (string)regmgr.GetValue("Registered");
            string CADProgramName = (string)regmgr.GetValue("CADProgram");
            string Pwd = (string)regmgr.GetValue("Password");


            var messageBoxText = new StringBuilder();
            messageBoxText.AppendLine("Skicka registeringstexten till registrera@vendor.example");
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("User Name : " + UserName);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Company Name : " + CompanyName);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Email : " + Email);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Phone No. : " + PhoneNo);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Address : " + Address);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Serial Key : " + SerialNo);
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("CAD Product Name : " + CADProgramName);
            messageBoxText.AppendLine(" ");
            // The hardware values are trimmed because WMI disk serial numbers can carry padding
            // spaces.
            messageBoxText.AppendLine("Hardware Serial : " + GetHardDiskSerial().Trim());
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Mac Address : " + GetMACAddress().Trim());
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("Application : IxdeRoBRAND");
            messageBoxText.AppendLine(" ");
            messageBoxText.AppendLine("ProductKey : " + Pwd);
            messageBoxText.AppendLine(" ");

            // Clipboard.SetText requires an STA thread, which the STAThread attribute on Main
            // provides.
            Clipboard.SetText(messageBoxText.ToString());

            // FileMode.Create overwrites an earlier export; disposing the StreamWriter at the end
            // of the using block also closes this FileStream.
            FileStream fs = new FileStream(Application.StartupPath + "\\" + "License info.txt", FileMode.Create);

            // Write the text to the file.
            using (System.IO.StreamWriter w = new StreamWriter(fs))
            {
                w.Write(messageBoxText.ToString());
            }


        }//private void setclipboard()

        /// <summary>
        /// Queries WMI network adapter configurations and returns the MAC address of the first
        /// IP-enabled one without colons, e.g. 00:1A:2B:3C:4D:5E becomes 001A2B3C4D5E; with no
        /// IP-enabled adapter it returns an empty string.
        /// </summary>
        public string GetMACAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string macAddress = String.Empty;
            foreach (ManagementObject mo in moc)
            {
                // Once an address is found, later adapters are skipped, so adapter enumeration
                // order decides which MAC is reported.
                if (macAddress.Equals(string.Empty))
                {
                    if (Convert.ToBoolean(mo["IPEnabled"]) == true)
                    {
                        macAddress = mo["MacAddress"].ToString();
                    }
                    mo.Dispose();
                }
                macAddress = macAddress.Replace(":", "");
            }
            return macAddress;
        }
        /// <summary>
        /// Returns the SerialNumber of the first WMI disk drive that has one, or an empty string if
        /// none do.
        /// </summary>
        public string GetHardDiskSerial()
        {
            string drive = "Win32_DiskDrive";
            string prop = "SerialNumber";
            string result = "";

            ManagementClass mc = new ManagementClass(drive);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        // A drive without a serial yields null here, and the
                        // NullReferenceException from ToString is swallowed so the loop tries the
                        // next drive.
                        result = mo[prop].ToString();
                        break;
                    }
                    catch
                    {

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Ends the whole application, not just this form, whichever form opened it.
        /// </summary>
        private void frmLicTransfer_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();

        }

    }//public partial class frmLicTransfer : Form
}//namespace PelteTix
