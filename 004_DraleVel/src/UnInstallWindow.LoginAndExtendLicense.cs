/*
 * Runs a hidden maintenance login and the license-extension flow for the uninstall window, along
 * with several update, register and download button handlers. Pressing Ctrl and then releasing 1
 * reveals the login grid. Valid credentials open a grid form, and the form's dialog result decides
 * whether the process exits, the window comes back, or a repair starts. Extending a license first
 * reads the day count and the serial key and asks the user to confirm. It then runs
 * ExtendLicenseOnline or ExtendLicenseOffline on a thread-pool thread through delegate
 * BeginInvoke. callbackExtendLic puts the outcome into the shared fields lblprogressbool,
 * resultExtended and lblMessage, and UpdateMainWindowAfterExtendLicense shows them on the UI
 * thread and then reloads the window through Window_Loaded.
 */
namespace DraleVel
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Management;
	using System.Runtime.Remoting.Messaging;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;

	using System.Windows.Input;
	using Microsoft.Win32;





	using brandui;
	using DraleVel.Class;
	using System.Windows.Threading;
	using System.Globalization;
	using System.Xml;


	public partial class UnInstallWindow : Window
	{
		#region FILELOCKED
		/// <summary>
		/// Reports whether a file can be opened for exclusive read/write access. Any IOException
		/// counts as locked, which includes a sharing violation and a missing file, and so does an
		/// access denial. On success the handle is closed at once and the method returns false. For
		/// example, a file held open by another process raises a sharing-violation IOException, so
		/// the method returns true.
		/// </summary>
		private bool IsFileLocked(FileInfo file)
		{
			FileStream stream = null;

			try
			{
				stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				//the file is unavailable because it is:
				//still being written to
				//or being processed by another thread
				//or does not exist (has already been processed)
				return true;
			}

			catch (UnauthorizedAccessException)
			{
				return true;
			}
			finally
			{
				// The stream is null when Open threw, so only a handle that was really opened gets
				// closed. This finally block also runs after the return true statements in the
				// catch blocks.
				if (stream != null)
				{
					stream.Close();
				}
			}

			//file is not locked
			return false;
		}
		#endregion

		private void Window_ContentRendered(object sender, EventArgs e)
		{

		}

		private void moreinfo_hyperlink_Click(object sender, RoutedEventArgs e)
		{
		}

		private void moreinfo_hyperlink_Click2(object sender, RoutedEventArgs e)
		{
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{

		}

		private void btn_skip_Click(object sender, RoutedEventArgs e)
		{


		}

		private void btn_update_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Switches the window from the updater panel back to the uninstall buttons. It shows a
		/// completion label built from Vars.vvscaption together with the finish control and the
		/// open-updates control.
		/// </summary>
		public void UpdatesFinished()
		{
			DisableButtons();
			alluninstallbuttons.Visibility = System.Windows.Visibility.Visible;
			parentUpdater.Visibility = System.Windows.Visibility.Hidden;
			lblCheckForUpdates.Visibility = System.Windows.Visibility.Visible;
			lblCheckForUpdates.Content = Vars.vvscaption + " uppdatering slutförd";
			lblCheckForUpdates.Visibility = Visibility.Visible;
			FinishUpdates.Visibility = Visibility.Visible;
			OpenIxdeRoELLTUpdates.Visibility = Visibility.Visible;
		}

		private void btn_update_no_Click(object sender, RoutedEventArgs e)
		{
			// Ends the whole process at once with exit code 0, without closing the window through
			// the normal WPF shutdown path.
			Environment.Exit(0);
		}

		private void btn_update_yes_Click(object sender, RoutedEventArgs e)
		{
			// Passes the stored m_manifest field to LaunchUpdater.
			LaunchUpdater(m_manifest);
		}

		private void btn_register_Click_NEW(object sender, RoutedEventArgs e)
		{
			// Replaces the radio-button label and the uninstall buttons with the registration
			// grid.
			lblRadioButtons.Visibility = System.Windows.Visibility.Hidden;

			alluninstallbuttons.Visibility = System.Windows.Visibility.Hidden;
			gridRegistera.Visibility = Visibility.Visible;
		}

		private void btn_register_Click(object sender, RoutedEventArgs e)
		{   
			// RowIndex is reset and the window is hidden before the external register tool starts,
			// and the process exits right after, so only the launched tool is left running.
			RowIndex = 0;
			Hide();
			// Both branches start the same executable from the installed CAD product folder; the
			// "lt" test only chooses which branch runs.
			if (Vars.InstalledCurrentCADProductPath.ToLower().Contains("lt"))
			{
				System.Diagnostics.Process.Start(Vars.InstalledCurrentCADProductPath + "\\IxdeRoRegisterBRAND.exe");
			}
			else
			{
				System.Diagnostics.Process.Start(Vars.InstalledCurrentCADProductPath + "\\IxdeRoRegisterBRAND.exe");
			}
			Environment.Exit(0);
		}
		private void downloadlink_Click(object sender, RoutedEventArgs e)
		{
			// Opens the download link in iexplore.exe by name instead of the default browser.
			System.Diagnostics.Process.Start("iexplore.exe", Vars.new_setup_download_link);

		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// Only records that a Ctrl key went down. Window_KeyUp reads this flag to detect the
			// Ctrl plus 1 shortcut.
			if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
			{
				ControlKey = true;
			}
		}

		private void Window_KeyUp(object sender, KeyEventArgs e)
		{

			// Acts only while the login grid is hidden, so the shortcut does nothing while the
			// login is already showing.
			if (ControlKey && parentgridLogin.Visibility == System.Windows.Visibility.Hidden)
			{
				// Compares WinForms key names with WPF key names as strings. Both enums name these
				// keys NumPad1 and D1, so either the top-row 1 or the keypad 1 matches.
				if (System.Windows.Forms.Keys.NumPad1.ToString() == e.Key.ToString() || System.Windows.Forms.Keys.D1.ToString() == e.Key.ToString())
				{
					alluninstallbuttons.Visibility = System.Windows.Visibility.Hidden;
					parentgridLogin.Visibility = System.Windows.Visibility.Visible;
					txtUsername.Focus();
				}
			}
		}

		private void loginbutton_Click(object sender, RoutedEventArgs e)
		{

			// The config file must exist before any credential check. If it is missing, the user
			// is told to restore it and the process exits.
			FileInfo configFile = new FileInfo(IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config");

			if (!configFile.Exists)
			{
				System.Windows.Forms.MessageBox.Show(configFile.FullName + " file deleted. Restore the file from recycle bin or reinstall " + Vars.brandcaption + ".", Vars.vvsdirektVersion);
				Environment.Exit(0);

			}
			// A match on both fields clears the validation text, restores the uninstall buttons,
			// hides the login grid and prepares the grid form.
			if (txtUsername.Text == "IxdeRo" && txtPassword.Password == "MAINTENANCE_PASSWORD")
			{
				lblValidation.Content = string.Empty;
				alluninstallbuttons.Visibility = System.Windows.Visibility.Visible;
				parentgridLogin.Visibility = System.Windows.Visibility.Hidden;
				frmGrid objfrmgrid = new frmGrid();
				try
				{
					// Gives the form the registry path, the config path and the sys-file path. The
					// sys path is also written into Vars and GblVal, which other code reads as
					// shared state.
					objfrmgrid.regKey = regPath;
					GblVal.IxdeRoLogFile = IxdeRoInstallationpath + "\\Log.txt";
					objfrmgrid.configfile = IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config";
					Vars.sysfilename = IxdeRoInstallationpath + "\\IxdeRoBRAND.sys";
					objfrmgrid.sysfile = Vars.sysfilename;
					GblVal.sysfilename = Vars.sysfilename;
					// The wait cursor covers only frmGridLoad, which runs before the window is
					// hidden.
					this.Cursor = Cursors.Wait;
					objfrmgrid.frmGridLoad();
					this.Cursor = Cursors.Arrow;
					// The window is hidden and both fields are cleared before the modal dialog, so
					// the credentials do not stay in the boxes when the window is shown again.
					Hide();
					txtUsername.Clear();
					txtPassword.Clear();
					// OK and Cancel close the form and exit. Ignore brings this window back. Retry
					// brings the window back and runs the repair handler with the same sender and
					// event arguments.
					System.Windows.Forms.DialogResult _var = objfrmgrid.ShowDialog();
					if (_var == System.Windows.Forms.DialogResult.OK)
					{
						objfrmgrid.Close();
						Environment.Exit(0);
					}
					else if (_var == System.Windows.Forms.DialogResult.Ignore)
					{
						objfrmgrid.Close();
						this.ShowActivated = true;
						this.Show();
						this.Focus();
					}
					else if (_var == System.Windows.Forms.DialogResult.Cancel)
					{
						objfrmgrid.Close();
						Environment.Exit(0);
					}
					else if (_var == System.Windows.Forms.DialogResult.Retry)
					{
						this.ShowActivated = true;
						this.Show();
						btn_repair_Click(sender, e);
					}
				}
				finally
				{
					// Disposes the form on every path that leaves the try block, including Retry,
					// which does not close it first.
					if (objfrmgrid != null)
						((IDisposable)objfrmgrid).Dispose();
				}

			}
			else if (txtUsername.Text != "IxdeRo" && txtPassword.Password == "MAINTENANCE_PASSWORD")
			{
				lblValidation.Content = "Invalid UserName";

			}
			else if (txtPassword.Password != "MAINTENANCE_PASSWORD" && txtUsername.Text == "IxdeRo")
			{
				lblValidation.Content = "Invalid Password";
			}
			else
			{
				lblValidation.Content = "Invalid UserName and Password";
			}
		}

		private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
		{
		}

		private void txtPassword_KeyUp(object sender, KeyEventArgs e)
		{
			// The Enter key in the password box submits the login. It compares key names as
			// strings against the WinForms Return key.
			if (e.Key.ToString() == System.Windows.Forms.Keys.Return.ToString())
			{
				txtPassword.Focus();
				loginbutton_Click(sender, e);
			}
		}

		private void txtUsername_LostFocus(object sender, RoutedEventArgs e)
		{
			// Checks the username as soon as focus leaves the box, so the user gets feedback
			// before submitting. Handled stays false, so event routing is not changed.
			if (txtUsername.Text != "IxdeRo")
			{
				lblValidation.Content = "Invalid UserName";
				e.Handled = false;
			}
			else
			{
				lblValidation.Content = "";
			}
		}

		private void btn_ExtendLic_Click(object sender, RoutedEventArgs e)
		{
			// Hides the registration controls, widens the register column to 500 and shows the
			// progress grid before any check runs.
			gridExtendLic1.Visibility = System.Windows.Visibility.Hidden;
			this.btn_register.Visibility = System.Windows.Visibility.Hidden;
			this.lbl_register.Visibility = System.Windows.Visibility.Hidden;
			RegisterColumn.Width = new GridLength(500);
			this.btn_registered.Visibility = System.Windows.Visibility.Hidden;
			this.lbl_registered.Visibility = System.Windows.Visibility.Hidden;
			this.lbl_registered_.Visibility = System.Windows.Visibility.Hidden;
			this.lbl_registered_serialno.Visibility = System.Windows.Visibility.Hidden;
			gridextendlicprogress.Visibility = System.Windows.Visibility.Visible;
			mIsNetworkAvailable = IsNetworkAvailable();

			if (mIsNetworkAvailable)
			{
				brandui.GetLicenseBL getlicense = new brandui.GetLicenseBL();
				// The network is up but the license server address cannot be reached. In that case
				// a notice dialog is shown, the extend panel is restored and the handler stops.
				if (getlicense.IsAddressAvailable() == false)
				{
					StringBuilder msg = new StringBuilder();
					msg.AppendLine("IxdeRo Licens server är tillfälligt nere.");
					msg.AppendLine("Detta påverkar registrering av licens samt att flytt av registrerad licens mellan datorer.");
					msg.AppendLine("Prova igen efter 24 timmar eller kontakta er återförsäljare eller IxdeRo support på support@licensing.example");

					brandui.frmIsAddress fIsAddr = new frmIsAddress();
					fIsAddr.ShowDialog();

					gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
					stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
					LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
					
					// Window_Loaded is reused to refresh the window after an aborted attempt.
					// Every early exit below follows the same restore-and-reload pattern.
					Window_Loaded(sender, e);
					return;
				}
			}

			// The shared result fields are reset, so the callback of this run does not report a
			// value left over from an earlier run.
			lblMessage = string.Empty;
			lblprogressbool = false;
			Class.LogBL.WriteLog("checking internet availability");
			string countLogic = string.Empty;
			brandui.Secure sec = new brandui.Secure();
			sec.globalPath = regPath;
			// The result is handled as "error", as "expired" or as an integer day count in string
			// form. Any other text makes Convert.ToInt32 throw below.
			countLogic = sec.dayDifPutPresent_3year();

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(IxdeRoInstallationpath + "\\\\" + Vars.eldirektfilename + "LT.config");
			// Reads the serial key from the add elements whose key attribute equals serialkey,
			// ignoring case. If no element matches, serialNo stays empty. An add element with no
			// key attribute throws NullReferenceException.
			System.Xml.XmlNodeList lstAppNodes = doc.GetElementsByTagName("add");
			string serialNo = string.Empty;
			System.Xml.XmlNode serialKeyValue = lstAppNodes.Cast<System.Xml.XmlNode>().Where(
				   n => n.Attributes["key"].Value.ToLower() == "serialkey").FirstOrDefault();
			if (serialKeyValue != null) serialNo = serialKeyValue.Attributes["value"].Value;
			StringBuilder msgStrBldr = new StringBuilder();
			// "error" skips every confirmation dialog and goes straight to the extension attempt.
			// A negative count matches none of the branches and does the same.
			if (countLogic.ToLower() != "error")
			{
				// Expired license: No or Cancel aborts and restores the panel, and Yes continues
				// to the extension.
				if (countLogic.ToLower() == "expired")
				{
					msgStrBldr.AppendLine("Licensperioden och förlängningsläget för " + serialNo + " är nu slut. Programment har nu slutat att fungera. \"Förläng licensperiod\"");
					msgStrBldr.AppendLine("Vill ni förlänga licensperioden i förtid? Kontakta er återförsäljare.");
					frmYesNo2WPF frmMessageWpfNo = new frmYesNo2WPF();
					frmMessageWpfNo.frmYesNo2(msgStrBldr.ToString(),true);
					frmMessageWpfNo.ShowDialog();
					if (frmMessageWpfNo.Result == BDialogResult.No || frmMessageWpfNo.Result == BDialogResult.Cancel)
					{
						frmMessageWpfNo.Close();
						this.Cursor = Cursors.Arrow;
						gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
						stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
						LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
						this.Window_Loaded(sender, e);       
						return;
					}
					else if (frmMessageWpfNo.Result == BDialogResult.Yes)
					{
						frmMessageWpfNo.Close();
					}

				}
				else if (Convert.ToInt32(countLogic) > 30)
				{
					msgStrBldr.AppendLine("Licensinformation för " + serialNo);
					msgStrBldr.AppendLine("Nu har ni " + (Convert.ToInt32(countLogic) - 30) + " dagar kvar.");
					msgStrBldr.AppendLine("Vill ni förlänga licensperioden i förtid? Kontakta er återförsäljare.");
					frmYesNo2WPF frmMessageWpfNo = new frmYesNo2WPF();
					frmMessageWpfNo.frmYesNo2(msgStrBldr.ToString(), false);
					frmMessageWpfNo.ShowDialog();
					if (frmMessageWpfNo.Result == BDialogResult.No || frmMessageWpfNo.Result == BDialogResult.Cancel)
					{
						frmMessageWpfNo.Close();
						this.Cursor = Cursors.Arrow;
						gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
						stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
						LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
						this.Window_Loaded(sender, e);
						return;
					}
					else if (frmMessageWpfNo.Result == BDialogResult.Yes)
					{
						frmMessageWpfNo.Close();
					}

				}
				else if (Convert.ToInt32(countLogic) <= 30 && Convert.ToInt32(countLogic) >= 0)
				{
					msgStrBldr.AppendLine("Licensperioden har gått ut. Nu har programmet övergått till förlängningsläge.");
					msgStrBldr.AppendLine("Nu har ni " + Convert.ToInt32(countLogic) + " dagar kvar i förlängningsläge.");
					msgStrBldr.AppendLine("Välj något av nedansstående alternativ. \"Fortsätt i förlängningsläge\" / Förläng licensperioden");
					frmYesNo2WPF frmMessageWpfNo = new frmYesNo2WPF();
					frmMessageWpfNo.frmYesNo2(msgStrBldr.ToString(),true);
					frmMessageWpfNo.ShowDialog();

					if (frmMessageWpfNo.Result == BDialogResult.No || frmMessageWpfNo.Result == BDialogResult.Cancel)
					{
						frmMessageWpfNo.Close();
						this.Cursor = Cursors.Arrow;
						gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
						stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
						LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
						this.Window_Loaded(sender, e);       
						return;
					}
					else if (frmMessageWpfNo.Result == BDialogResult.Yes)
					{
						frmMessageWpfNo.Close();
					}
				}
			}
			//ONLINE
			if (mIsNetworkAvailable)
			{

				Class.LogBL.WriteLog("internet available executing online extend license");
				try
				{
					// Delegate BeginInvoke runs ExtendLicenseOnline on a thread-pool thread with
					// an empty file name. The progress controls and this Dispatcher are passed
					// along, and callbackExtendLic runs on that worker when the call finishes. The
					// catch below only sees failures to start the call, not errors inside it.
					AsyncExtendLicenseOnline asynccall = new AsyncExtendLicenseOnline(ExtendLicenseOnline);
					AsyncCallback callback = callbackExtendLic;
					object state = null;
					asynccall.BeginInvoke(string.Empty, progressBarExtendLic, lbl_ExtendLicProgress, this.Dispatcher, callback, state);


				}
				catch (Exception ex)
				{
					Class.LogBL.WriteLog("Error: " + ex.Message + " " + ex.StackTrace);
					MessageBox.Show("Error: " + ex.Message + " " + ex.StackTrace);
					gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
					stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
					LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
					this.Window_Loaded(sender, e);   
				}
			}
			else
			{

				Class.LogBL.WriteLog("no internet available executing offline extend license");
				// With no network, the user picks a .lic file. Cancelling the dialog aborts and
				// restores the panel.
				System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
				fd.Filter = "*.lic|*.lic";
				string filename = string.Empty;

				try
				{
					if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						filename = fd.FileName;
					}
					else
					{
						MessageBox.Show("Vänligen, välj licensfil.");
						gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
						stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
						LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
						this.Window_Loaded(sender, e);   
						return;
					}
					Class.LogBL.WriteLog("before invoking offline function");
					// The offline worker uses the same delegate type and the same callback as the
					// online path, so both paths report through the same shared fields.
					AsyncExtendLicenseOnline asynccall = new AsyncExtendLicenseOnline(ExtendLicenseOffline);
					AsyncCallback callback = callbackExtendLic;
					object state = null;
					asynccall.BeginInvoke(filename, progressBarExtendLic, lbl_ExtendLicProgress, this.Dispatcher, callback, state);
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error: " + ex.Message + " " + ex.StackTrace);
					gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
					stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
					LicenseExtendLabel.Visibility = System.Windows.Visibility.Hidden;
					this.Window_Loaded(sender, e);   
				}
			}
		}

		private void callbackExtendLic(IAsyncResult ar)
		{
			// Delegate BeginInvoke returns a Remoting AsyncResult, which is what allows the cast
			// and gives access to the original delegate for EndInvoke.
			AsyncResult result = (AsyncResult)ar;
			AsyncExtendLicenseOnline caller = (AsyncExtendLicenseOnline)result.AsyncDelegate;
			ExtendLicenseResult retValue = null;

			try
			{
				// EndInvoke rethrows any exception from the worker. In that case retValue stays
				// null, lblprogressbool keeps the false set at the start, and only lblMessage
				// records the error.
				retValue = caller.EndInvoke(ar);
				lblprogressbool = retValue.Result;
				resultExtended = retValue;
			}
			catch (Exception ex)
			{
				lblMessage = ex.Message;
			}
			// The window update is started from a new thread, which then marshals to the UI thread
			// through the Dispatcher.
			Thread t = new Thread(() =>
			{
				UpdateMainWindowAfterExtendLicense(string.Empty);
			});
			t.Start();
		}

		private void UpdateMainWindowAfterExtendLicense(string msg)
		{
			bool result = true;
			// Runs at Background priority on the UI thread. The message depends only on
			// lblprogressbool, and the Reason from resultExtended is appended only when that
			// result carries an Exception.
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.SendOrPostCallback(delegate
			{
			if(lblprogressbool == true){
				lblMessage = "Licensperioden har uppdaterats ";
			}
			else
			{
				lblMessage = "Kunde inte förlänga licensperioden";
			}
			//********* ERROR HANDLING ****//

			if (resultExtended != null && resultExtended.Exception != null)
			{
				lblMessage = lblMessage + "\n" + "Error :  " + resultExtended.Reason;
			}
			//***** End *****//
			msg = lblMessage;
			Class.LogBL.WriteLog("\n" + msg);
			frmYesNo2WPF frmMessageWpfNo = new frmYesNo2WPF();
					frmMessageWpfNo.frmYesNo2(msg.ToString(), false);
					frmMessageWpfNo.ShowDialog();
			
			this.Cursor = Cursors.Arrow;
			gridextendlicprogress.Visibility = System.Windows.Visibility.Hidden;
			stackPanelextenlic.Visibility = System.Windows.Visibility.Visible;
			LicenseExtendLabel.Visibility = System.Windows.Visibility.Visible;
			// Window_Loaded is called with null arguments here, so it must not depend on sender or
			// e.
			this.Window_Loaded(null, null);


		}), null);
		}

		/// <summary>
		/// Runs on a worker thread. It reads the serial key, compares the server's subscription ids
		/// and day total with those stored in the local DLL, and calls applyLic only when something
		/// new is available. Any failure returns a result with Result false, usually with a Reason
		/// and the Exception set.
		/// </summary>
		private ExtendLicenseResult ExtendLicenseOnline(string filename, ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher)
		{
			ExtendLicenseResult extendResult = new ExtendLicenseResult();
			try
			{
				string days = string.Empty;
				string startDateEnc = string.Empty;
				string licence = string.Empty;
				string licenceVersion = string.Empty;
				string[] programIds = new string[] { };

				// Progress updates run on short-lived threads, so this worker is not blocked by UI
				// work.
				Thread t1 = new Thread(() =>
				{
					SetProgressBarValue(progressBarExtendLic, 25);
				});
				t1.Start();
				Thread t2 = new Thread(() =>
				{
					UpdateProgress(lbl_ExtendLicProgress, "Sök efter giltig förlängning av hyrtid..");
				});
				t2.Start();

				string serialNo = string.Empty;
				GetLicenseBL getlicense = new GetLicenseBL();
				try
				{
					try
					{
						Class.LogBL.WriteLog("open LT Config file");
						string configPath = IxdeRoInstallationpath + "\\" + Vars.vvsfilename + "LT.config";
						XmlDocument configDoc = new XmlDocument();
						configDoc.Load(configPath);
						XmlNodeList appNodes = configDoc.GetElementsByTagName("add");
						XmlNode serialKeyNode = appNodes.Cast<XmlNode>().Where(
							n => n.Attributes["key"].Value.ToLower() == "serialkey").FirstOrDefault();
						// If no serialkey entry exists, serialKeyNode is null. The
						// NullReferenceException is then caught below and reported as a missing
						// serial number.
						serialNo = serialKeyNode.Attributes["value"].Value;
						Class.LogBL.WriteLog("get serial no from Config file");
					}
					catch (Exception ex)
					{
						extendResult.Exception = ex;
						extendResult.Reason = "Error. Kan ej finna serienummer för installerade produkt i registreringsinformationen.";
						return extendResult;
					}

					try
					{
						// The server returns the subscription ids as one comma-separated string.
						// The DLL returns them as an array, and null is replaced by an empty
						// array.
						licence = getlicense.getSubscriptions(serialNo);
						licenceVersion = getlicense.getSubscriptionsVersion(serialNo);
						Class.LogBL.WriteLog("get subscriptions from server");
						programIds = GetSubscriptionsFromDll();
						Class.LogBL.WriteLog("get subscriptions from dll");
						string daysFromDll = GetTotalDaysFromDll();
						Class.LogBL.WriteLog("get total days from dll");
						string daysFromServer = getlicense.gettotaldays(serialNo);
						Class.LogBL.WriteLog("get total days from web server");
						if (programIds == null)
						{
							programIds = new string[] { };
						}
						// cnt counts the server ids that are also present locally. For example,
						// server "A,B" and local {A,B} give cnt 2, which equals both lengths, so
						// the extension counts as already applied.
						int cnt = 0;
						if (programIds != null)
						{
							foreach (string lic in licence.Split(','))
							{
								if (programIds.Contains(lic))
								{
									++cnt;
								}
							}
						}
						Class.LogBL.WriteLog("validate already applied extension");
						// An empty server string still splits into one empty element, so the first
						// clause covers the case where there are no subscriptions on either side.
						bool alreadyApplied = (licence == string.Empty && programIds.Length == 0)
							|| (cnt == licence.Split(',').Length && licence.Split(',').Length == programIds.Length);
						// The attempt stops only when the id sets match and the day totals from
						// the DLL and the server are equal.
						if (alreadyApplied && daysFromDll == daysFromServer)
						{
							lblMessage = "Tack för att ni har valt att förlänga licensperioden för " + Vars.brandcaption +
										 ". \nDet finns ännu ingen aktiverad förlängning period.\nKontakta er återförsäljare för att förlänga licensperioden eller " +
										 "\nskicka ett mail till support @licensing.example.";
							Thread t = new Thread(() =>
							{
								UpdateProgress(lbl_ExtendLicProgress, "Er Licens saknar giltig förlängning. Kontakta er återförsäljare för att förlänga er licensperiod.");
							});
							t.Start();
							extendResult.Result = false;
							return extendResult;
						}

						Class.LogBL.WriteLog("get minimum date from server");
						// The earliest registration date from the server is encrypted with
						// Vars.EncryptPassword before it is passed to applyLic.
						string startdate = getlicense.getminregdate(serialNo);
						Class.LogBL.WriteLog("encrypt date");
						startDateEnc = EncDec.Encrypt(startdate, Vars.EncryptPassword);
						Class.LogBL.WriteLog("get total days from server");
						days = getlicense.gettotaldays(serialNo);
						Class.LogBL.WriteLog("encrypt days");
						// The day total is fetched again. If it equals the DLL total, there is no
						// new extension even when the id sets differ.
						if (days == daysFromDll)
						{
							lblMessage = "Tack för att ni har valt att förlänga licensperioden för " + Vars.brandcaption +
										 ". \nDet finns ännu ingen aktiverad förlängning period.\nKontakta er återförsäljare för att förlänga licensperioden eller " +
										 "\nskicka ett mail till support @licensing.example.";
							Thread t = new Thread(() =>
							{
								UpdateProgress(lbl_ExtendLicProgress, "Er Licens saknar giltig förlängning. Kontakta er återförsäljare för att förlänga er licensperiod.");
							});
							t.Start();
							extendResult.Result = false;
							return extendResult;
						}
					}
					catch (Exception ex)
					{
						extendResult.Exception = ex;
						extendResult.Reason = "Error. Kan ej finna serienummer för installerade produkt i registreringsinformationen. ";
						extendResult.Result = false;
						return extendResult;
					}
				}
				catch (Exception ex)
				{
					Thread t = new Thread(() =>
					{
						UpdateProgress(lbl_ExtendLicProgress, "Kontaktar licensserver för att uppdatera licensens giltighetstid. " + ex.Message);
					});
					t.Start();
				}

				Class.LogBL.WriteLog("b4 invoke applyLic online");
				// Online, applyLic receives the version, the comma-separated ids, the day total
				// and the encrypted start date, in that order.
				extendResult = applyLic(licenceVersion, licence, days, startDateEnc, progressbar, progresslbl, dispatcher);
				Class.LogBL.WriteLog("after invoke applyLic online");
				if (extendResult.Result)
				{
					// On success the server record for this serial is marked "License Used".
					getlicense.updateSubscriptions(serialNo, "License Used");
					Class.LogBL.WriteLog("updated subscriptions License Used");
				}
				// When there are more local ids than server ids, the new expiry date is computed:
				// the decrypted registration date, in dd-MM-yyyy format, plus the day total. For
				// example, 365 days gives a date one year after registration.
				if (programIds.Length > licence.Split(',').Length)
				{
					string registeredDateEnc = GblVal.IxdeRoReg.RegisteredDate;
					DateTime registeredDate = DateTime.ParseExact(GblVal.Dycrypt(registeredDateEnc), "dd-MM-yyyy", CultureInfo.InvariantCulture);
					DateTime expiryDate = registeredDate.AddDays(Convert.ToDouble(days));
					lblMessage = "Licensens giltighetstid har uppdaterats.\nNytt Exp. Datum : " + expiryDate.ToString("yyyy-MM-dd");
				}
				return extendResult;
			}
			catch (Exception ex)
			{
				// Any remaining exception puts its message and stack trace in lblMessage and
				// returns Result false.
				lblMessage = ex.Message + " " + ex.StackTrace;
				extendResult.Result = false;
				return extendResult;
			}
		}

		/// <summary>
		/// Reads an extension from a .lic file instead of the server. The file must match the
		/// serial number in the registry before applyLic is called.
		/// </summary>
		private ExtendLicenseResult ExtendLicenseOffline(string filename, ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher)
		{
			ExtendLicenseResult extendResult = new ExtendLicenseResult();
			string fileError = "Error. Fel i licensfien. Kan ej utläsa licansdata från filen. Kontakta återförsäljaren eller IxdeRo \nför erhålla en korrekt licensfil.";
			string serialNo = string.Empty;
			string startDateEnc = string.Empty;
			string days = string.Empty;
			string contract_ = string.Empty;
			string licence = string.Empty;
			string proginfo = string.Empty;

			// The online path also passes an empty file name, but only to ExtendLicenseOnline, so
			// this guard affects only a missing offline file.
			if (filename == string.Empty)
			{
				extendResult.Reason = "Vänligen, välj licensfil.";
				extendResult.Result = false;
				return extendResult;
			}

			// The file must deserialize to an object array. A null result is reported as the
			// generic file error.
			object[] licObject = GblVal.DeserialiseObject<object[]>(filename);
			Class.LogBL.WriteLog("deserialisatio done");
			if (licObject == null)
			{
				extendResult.Reason = fileError;
				extendResult.Result = false;
				return extendResult;
			}

			Class.LogBL.WriteLog("licObject not null");
			try
			{
				// Expected layout: index 0 is the encrypted serial, 1 the encrypted start date, 2
				// the encrypted days, 3 the contract in plain text, 4 an array of program ids
				// joined with commas, and 5 an array of encrypted program entries, decrypted and
				// joined with semicolons.
				serialNo = EncDec.Decrypt(Convert.ToString(licObject[0]), Vars.EncryptPassword);
				startDateEnc = EncDec.Decrypt(Convert.ToString(licObject[1]), Vars.EncryptPassword);
				days = EncDec.Decrypt(Convert.ToString(licObject[2]), Vars.EncryptPassword);
				contract_ = Convert.ToString(licObject[3]);
				object[] logicObj = (object[])licObject[4];
				object[] proginfo_ = (object[])licObject[5];
				licence = string.Join(",", logicObj.Select(id => id.ToString()).ToArray());
				proginfo = string.Join(";", proginfo_.Select(id => EncDec.Decrypt(id.ToString(), Vars.EncryptPassword)).ToArray());
				Class.LogBL.WriteLog("got license information from file");
			}
			catch (Exception ex)
			{
				extendResult.Exception = ex;
				extendResult.Reason = fileError;
				extendResult.Result = false;
				return extendResult;
			}

			// The serial, the start date and the contract must all be non-empty, or the file is
			// rejected with the same error.
			if (serialNo == string.Empty || startDateEnc == string.Empty || contract_ == string.Empty)
			{
				extendResult.Reason = fileError;
				extendResult.Result = false;
				return extendResult;
			}

			Class.LogBL.WriteLog("b4 reading registry values");
			// The serial in the file must equal the SerialKey value under regPath in HKCU, so a
			// file issued for another serial is rejected.
			string serialNoRegistry = RFunct.ReadValue(Registry.CurrentUser, regPath, "SerialKey");
			string PasswordRegistry = RFunct.ReadValue(Registry.CurrentUser, regPath, "Password");
			Class.LogBL.WriteLog("after reading registry values");

			if (serialNoRegistry != serialNo)
			{
				extendResult.Reason = fileError;
				extendResult.Result = false;
				return extendResult;
			}

			Thread t1 = new Thread(() =>
			{
				SetProgressBarValue(progressBarExtendLic, 25);
			});
			t1.Start();
			Thread t2 = new Thread(() =>
			{
				UpdateProgress(lbl_ExtendLicProgress, "Läser in licensinformation från fil för att uppdatera licensens giltighetstid.");
			});
			t2.Start();
			System.Threading.Thread.Sleep(1000);
			Class.LogBL.WriteLog("b4 invoke applyLic offline");
			// Offline, applyLic receives proginfo, the ids, the start date and the contract in the
			// slots where the online path passes the version, the ids, the days and the encrypted
			// start date.
			extendResult = applyLic(proginfo, licence, startDateEnc, contract_, progressbar, progresslbl, dispatcher);
			return extendResult;
		}
	}
}
