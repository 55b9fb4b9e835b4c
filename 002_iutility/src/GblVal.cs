/*
 * Holds process-wide session values in static fields behind plain get/set properties, and converts
 * number strings written with either a dot or a comma. Nothing is initialized here: each value is
 * null or zero until a caller sets it. AppPath must be set before DLLWrapper reads its config file
 * or a Logger builds its error-log path.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System;
using System.Xml;


namespace iutility
{
    public static class GblVal 
	{
		static string appPath;
		static string userip;
		static string userName;
		static int userID;
		static string userRights;
		static Form mdiParentInst;
        static string currentpdffilename;
        static Object currentAnnViewer;
        static XmlDocument tetml;

		/// <summary>
		/// Tries the string with dots turned into the culture's currency decimal separator, and if
		/// that fails, tries again with commas turned into it. In a culture using ".", "1,5" fails
		/// the first parse because Float allows no group separators; the second pass makes it "1.5"
		/// and returns 1.5. If both fail, a message box shows the error and 0 is returned, so a
		/// failure looks like a real zero to callers.
		/// </summary>
		public static double ConvertToDoubleQ(string value)
		{
			double d = 0d;
			try{
				d = double.Parse(value.Replace(".",CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),
					NumberStyles.Float, CultureInfo.CurrentCulture);
			}catch(Exception){
				//Could not convert as double
				try{
					d = Convert.ToDouble(value.Replace(",",CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator),
						CultureInfo.CurrentCulture);
				}catch(Exception e){
					MessageBox.Show(value + " "+ e.Message + " " + e.StackTrace);
				}
			}
            return d;
		}

        /// <summary>
        /// Null until some caller assigns it.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, System.Windows.Forms.Control> ControlsCollection { get; set; }

        #region properties
        public static string AppPath
		{
			get
			{
				return appPath;
			}
			set
			{
				appPath = value;
			}
		}

		public static string UserIP
		{
			get
			{
				return userip;
			}
			set
			{
				userip = value;
			}
		}
		public static string UserName{
			get{
				return userName;
			}
			set{
				userName = value;
			}
		}
		
		public static int UserID{
			get{
				return userID;
			}
			set{
				userID = value;
			}
		}
		
		public static string UserRights{
			get{
				return userRights;
			}
			set{
				userRights = value;
			}
		}
		
		public static Form MDIParentInst
		{
			get{
				return mdiParentInst;
			}
			set{
				mdiParentInst = value;
			}
		}

        public static string CurrentPDFFileName
        {
            get
            {
                return currentpdffilename;
            }
            set
            {
                currentpdffilename = value;
            }
        }

        public static Object CurrentAnnViewer
        {
            get
            {
                return currentAnnViewer;
            }
            set
            {
                currentAnnViewer = value;
            }
        }

        public static XmlDocument TETml
        {
            get
            {
                return tetml;
            }
            set
            {
                tetml = value;
            }
        }
        #endregion
	}
}
