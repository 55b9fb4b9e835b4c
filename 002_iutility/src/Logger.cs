/*
 * Writes log text to files. LogMsg.Log is the entry point for exceptions: it creates a Log folder
 * under the startup directory, builds one shared Logger on first use, and sends the exception to
 * the error log as a coded or timestamped message. Logger maps each category to a file, rotates a
 * file once it passes a size limit, and appends one entry per call under a lock shared by all
 * instances.
 */
using System;
using System.IO;
namespace iutility
{
	public class LogMsg
	{
		static Logger log;
		
		public static void Log(Exception ex)
		{
			try
			{
				String logPath = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Log");
				String fileName = System.DateTime.Now.ToString("yyyyMMdd") + ".txt";
				String fullPath = System.IO.Path.Combine(logPath, fileName);
				
				if (!System.IO.Directory.Exists(logPath))
				{
					System.IO.Directory.CreateDirectory(logPath);
				}
				
				// Built once and reused, so its file paths are fixed from the settings and
				// GblVal.AppPath at that moment.
				if (log == null)
				{
					log = new Logger("Application", "Admin");
				}
				
				// A CustomException carries a message code, so its text comes from Messages. Other
				// exceptions get a generic coded line, then their own message and stack trace.
				// Both paths need Messages.Load to have run.
				if (ex is CustomException)
				{
					log.SystemLog((CustomException)ex);
				}
				else
				{
					log.ErrorLog(Messages.Get("FORMCE001"));
					String msg = 
						System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + 
						" >> " + 
						ex.Message + 
						System.Environment.NewLine + 
						ex.StackTrace + 
						System.Environment.NewLine;
					
					log.ErrorLog(msg);
				}
			}
			catch(Exception ex1){System.Windows.Forms.MessageBox.Show(ex1.Message + " " + ex1.GetType().ToString());}
		}
	}

	public class Logger
	{
		#region Log categories
		enum LogCat{
			DEBUG,
			TRACE,
			ERROR,
			SQL
		}
		#endregion
		
		#region Fields
		private	string	sInfoStr;
		private	string	sFileDebug;
		private	string	sFileTrace;
		private	string	sFileError;
		private	string	sFileSql;
		#endregion
		
		#region Constructor
		public	Logger(string sPageId, string sUserId )
		{
			sInfoStr	= sPageId + " " + sUserId;
			InitLoggerSetting();
		}
		#endregion
		
		#region Settings
		/// <summary>
		/// Debug.log under the startup directory is the default: SQL, trace and error logs use it
		/// when their file names are null or empty. A named error log is rooted at GblVal.AppPath
		/// instead of the startup directory.
		/// </summary>
		private void InitLoggerSetting()
		{
			sFileDebug = System.Windows.Forms.Application.StartupPath + Properties.LOG_DIR + @"\Debug.log";
			
			if(Properties.LOG_FILE_SQL != null && Properties.LOG_FILE_SQL.Length > 0 )
			{
				sFileSql = System.Windows.Forms.Application.StartupPath + Properties.LOG_DIR + @"\" + Properties.LOG_FILE_SQL;
			}
			else
			{
				sFileSql = sFileDebug;
			}
			
			if(Properties.LOG_FILE_TRACE != null && Properties.LOG_FILE_TRACE.Length > 0 )
			{
				sFileTrace = System.Windows.Forms.Application.StartupPath + Properties.LOG_DIR + @"\" + Properties.LOG_FILE_TRACE;
			}
			else
			{
				sFileTrace = sFileDebug;
			}
			
			if(Properties.LOG_FILE_ERROR != null && Properties.LOG_FILE_ERROR.Length > 0 )
			{
				sFileError = GblVal.AppPath + Properties.LOG_DIR + @"\" + Properties.LOG_FILE_ERROR;
			}
			else
			{
				sFileError = sFileDebug;
			}
		}
		#endregion
		
		#region public
		public void DebugLog()
		{
			Log( LogCat.DEBUG, "");
		}
		
		public void DebugLog(object ob)
		{
			Log( LogCat.DEBUG, ob);
		}
		
		public void SqlLog()
		{
			Log( LogCat.SQL, "");
		}
		
		public void SqlLog(object ob)
		{
			Log( LogCat.SQL, ob);
		}

		public void TraceLog()
		{
			Log( LogCat.TRACE, "");
		}

		public void TraceLog(object ob)
		{
			Log( LogCat.TRACE, ob);
		}

		public void ErrorLog()
		{
			Log( LogCat.ERROR, "");
		}

		public void ErrorLog(object ob)
		{
			Log( LogCat.ERROR, ob);
		}
		
		/// <summary>
		/// Uses the message text with its %...% placeholder filled when MsgReplace is set. It then
		/// writes the text, a timestamp and the exception's stack trace to the error log.
		/// </summary>
		public void SystemLog(CustomException ex)
		{
			String msg ;
			
			if(ex.MsgReplace == null) msg = GetMessage(ex.MsgCd);
			else msg = GetMessage(ex.MsgCd, ex.MsgReplace);
			
			String sMsg = System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " >> "+msg + System.Environment.NewLine+ex.StackTrace+System.Environment.NewLine;
			ErrorLog(sMsg);
		}
		#endregion
		
		#region private
		private void SystemLog(string sMsg)
		{
			ErrorLog(sMsg);
		}
		
		/// <summary>
		/// The lock is on the Logger type object, which every instance shares, so writes from
		/// separate Logger objects never interleave. Rotation is checked before the file is opened
		/// in append mode, which creates a missing file. Only debug and trace entries get the
		/// header line. IO errors go to a message box and standard error, and the writer is closed
		/// either way.
		/// </summary>
		private void Log( LogCat iLogCat, object obj )
		{
			try
			{
				StreamWriter writer = null;
				lock(this.GetType())
				{
					try
					{									
						string filename = GetFileName(iLogCat);
						ChkFile(filename);
						System.IO.FileStream fs = new FileStream(filename,FileMode.Append);
						writer = new StreamWriter(fs);
						
						if (iLogCat== LogCat.DEBUG || iLogCat == LogCat.TRACE)
						{
							WriteInfo(writer);
						}
						Write(writer, obj);
						writer.Flush();
					}
					catch (IOException e)
					{
						System.Windows.Forms.MessageBox.Show(e.ToString());
						System.Console.Error.WriteLine(e.ToString());
					}
					finally
					{
						if ( null != writer )
						{
							writer.Close();
						}									
					}
				}
			}catch ( Exception ee )
			{
				System.Windows.Forms.MessageBox.Show(ee.ToString());
				System.Console.Error.WriteLine( ee.ToString() );
			}
		}
		
		/// <summary>
		/// Null is written as the word null, and an exception only as its message; anything else
		/// goes through its ToString.
		/// </summary>
		private void Write(System.IO.TextWriter w, object obj)
		{
			if( obj == null )
			{
				w.WriteLine("null");
			}
			else if( obj is System.Exception )
			{
				w.WriteLine( ((System.Exception)obj).Message );
			}
			else
			{
				w.WriteLine(obj);
			}
		}

		private void WriteInfo(System.IO.TextWriter w)
		{
			Write(w, "===== " + sInfoStr + ":" + System.DateTime.Now.ToString() +" =====");
		}
		
		private bool IsOutPutCat(LogCat iLogCat)
		{
			switch(iLogCat)
			{
				case	LogCat.TRACE :	return Properties.LOG_NEED_TRACE;
				case	LogCat.ERROR :	return Properties.LOG_NEED_ERROR;
				case	LogCat.DEBUG :	return Properties.LOG_NEED_DEBUG;
				case	LogCat.SQL :		return Properties.LOG_NEED_SQL;
				default :				return Properties.LOG_NEED_ERROR;
			}
		}
		
		private string GetFileName( LogCat iLogCat)
		{
			switch( iLogCat)
			{
				case	LogCat.TRACE : 	return sFileTrace;
				case	LogCat.ERROR : 	return sFileError;
				case	LogCat.DEBUG : 	return sFileDebug;
				case	LogCat.SQL : 	return sFileSql;
				default : 				return sFileError;
			}
		}
		
		private string GetMessage(string sMsgCd)
		{
			return Messages.Get(sMsgCd);
		}
		
		private string GetMessage(string sMsgCd, string replace)
		{
			return Messages.Get(sMsgCd, replace);
		}
		
		/// <summary>
		/// FileInfo.Length throws FileNotFoundException for a missing file, which leaves the size
		/// at 0, so no rotation happens.
		/// </summary>
		private void ChkFile(string filename)
		{
			int fileSize = 0 ;
			try
			{
				System.IO.FileInfo fileinfo = new FileInfo(filename);
				fileSize = (int) fileinfo.Length;
			}
			catch (FileNotFoundException)
			{
				//Chk Only 
			}
			if (fileSize > Properties.LOG_MAX_FILE_SIZE)
			{
				FileBackUp(filename);
			}
		}
		
		/// <summary>
		/// Shifts backups up by one, from oldest to newest. With LOG_MAX_FILES 3, name_1 is copied
		/// to name_2 (an existing name_2 is deleted first) and removed; then name is copied to
		/// name_1 and removed, so the next write starts a new file. With LOG_MAX_FILES 1 or less,
		/// the loop does not run.
		/// </summary>
		private void FileBackUp(string filename)
		{
			System.IO.FileInfo fileinfo = null;
			for(int inx = Properties.LOG_MAX_FILES - 1; inx > 0 ; inx--)
			{
				string suffix = "";
				
				if (inx > 1)
				{
					suffix = "_" + (inx - 1).ToString();
				}
				
				fileinfo = new FileInfo(filename + suffix);
				
				if (fileinfo.Exists)
				{
					string fileBackupName = filename + "_" + inx.ToString();
					
					System.IO.FileInfo fileinfoBK = new FileInfo(fileBackupName);
					if (fileinfoBK.Exists)
					{
						fileinfoBK.Delete();
					}
					fileinfo.CopyTo(fileBackupName);
					fileinfo.Delete();
				}
			}
		}
		#endregion
	}
}
