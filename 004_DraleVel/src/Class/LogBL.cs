/*
 * Each message becomes one line prefixed with local time to the second; any failure to write is
 * swallowed, so logging cannot interrupt a caller.
 */
using System;
using System.IO;

namespace DraleVel.Class
{
    /// <summary>
    /// Appends timestamped lines to Log.txt beside the program.
    /// </summary>
    public static class LogBL
    {
        public static string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log.txt");

        public static void WriteLog(string msg)
        {
            try
            {
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
