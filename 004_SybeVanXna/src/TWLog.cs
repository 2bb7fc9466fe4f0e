/*
 * Appends timestamped lines, each tagged with a level, to a text log file and flushes after every
 * write. The constructor opens the file for appending in UTF-16 (Encoding.Unicode). If opening
 * fails, the writer stays null and every trace call returns without writing, just as after
 * CloseLogFile. Each traced line is "H:MM:SS [Level] message" followed by CRLF, built the same way
 * by all four trace methods.
 */
using System;
using System.IO;
using System.Text;

namespace SybeVan.Xna
{
    public class TWLog
    {
        //////////////////////////////////////////////////////////////////////
        // Logs management

        #region Logs Management
		
		private StreamWriter m_LogFile;
		
        /// <summary>
        /// Opens Log.txt in append mode.
		/// </summary>
        public TWLog() : this("Log.txt")
        {
        }

        /// <summary>
		/// Opens the file p_LogFilePath in append mode. 
        /// </summary>
        /// <param name="p_LogFilePath">The path to the log file. Can be absolute or relative.</param>
        public TWLog(string p_LogFilePath)
        {
            try
            {
                // true means append rather than overwrite. 1024 is the writer's buffer size in
                // characters.
                m_LogFile = new StreamWriter(p_LogFilePath, true, Encoding.Unicode, 1024);
            }
            catch (Exception)
            {
                // Any open error, such as a bad path or a locked file, turns logging off instead
                // of throwing.
                m_LogFile = null;
            }
        }

        // Closes the log file
        public void CloseLogFile()
        {
            // A second call does nothing, and later traces are dropped.
            if (m_LogFile != null)
            {
                m_LogFile.Close();
                m_LogFile = null;
            }
        }

        #endregion Logs Management

        //////////////////////////////////////////////////////////////////////
        // Trace methods

        #region Trace Variables
		
        /// <summary>
        /// Traces common messages
        /// </summary>
        /// <param name="p_Msg">The message to trace</param>
        public void Trace(string p_Msg)
        {
            if (m_LogFile == null)
                return;

            DateTime loc_DateTime = DateTime.Now;
            // Hours are not padded but minutes and seconds are, giving for example 9:05:07.
            String loc_Date = DisplayTime(loc_DateTime.Hour) + ":"
                        + DisplayTime(loc_DateTime.Minute, true) + ":"
                        + DisplayTime(loc_DateTime.Second, true) + " [Trace]   ";

            // Every level tag is padded to ten characters, so messages start in the same column.
            String strMessage = new StringBuilder().Append(loc_Date).Append(p_Msg).Append("\r\n").ToString();

            m_LogFile.Write(strMessage);
            // Flushing each line keeps the file up to date if the process stops abruptly, at the
            // cost of one disk write per call.
            m_LogFile.Flush();
        }

        /// <summary>
        /// Traces informative messages
        /// </summary>
        /// <param name="p_Msg">The message to trace</param>
        public void TraceInfo(string p_Msg)
        {
            if (m_LogFile == null)
                return;

            DateTime loc_DateTime = DateTime.Now;
            String loc_Date = DisplayTime(loc_DateTime.Hour) + ":"
                        + DisplayTime(loc_DateTime.Minute, true) + ":"
                        + DisplayTime(loc_DateTime.Second, true) + " [Info]    ";

            String strMessage = new StringBuilder().Append(loc_Date).Append(p_Msg).Append("\r\n").ToString();

            m_LogFile.Write(strMessage);
            m_LogFile.Flush();
        }

        /// <summary>
        /// Traces warning errors
        /// </summary>
        /// <param name="p_Msg">The message to trace</param>
        public void TraceWarning(string p_Msg)
        {
            if (m_LogFile == null)
                return;

            DateTime loc_DateTime = DateTime.Now;
            String loc_Date = DisplayTime(loc_DateTime.Hour) + ":"
                        + DisplayTime(loc_DateTime.Minute, true) + ":"
                        + DisplayTime(loc_DateTime.Second, true) + " [WARNING] ";

            String strMessage = new StringBuilder().Append(loc_Date).Append(p_Msg).Append("\r\n").ToString();

            m_LogFile.Write(strMessage);
            m_LogFile.Flush();
        }

        /// <summary>
        /// Traces errors
        /// </summary>
        /// <param name="p_Msg">The message to trace</param>
        public void TraceError(string p_Msg)
        {
            if (m_LogFile == null)
                return;

            DateTime loc_DateTime = DateTime.Now;
            String loc_Date = DisplayTime(loc_DateTime.Hour) + ":"
                        + DisplayTime(loc_DateTime.Minute, true) + ":"
                        + DisplayTime(loc_DateTime.Second, true) + " [ERROR]   ";

            String strMessage = new StringBuilder().Append(loc_Date).Append(p_Msg).Append("\r\n").ToString();

            m_LogFile.Write(strMessage);
            m_LogFile.Flush();
        }

        #endregion Trace Variables

        /// <summary>
        /// Writes a string in the log file.
        /// </summary>
        ///   
        /// <param name="p_Message">String trace to write.</param>
        public void Write(string p_Message)
        {
            if (m_LogFile == null)
                return;

            // Written as given, with no timestamp, tag or line break added.
            m_LogFile.Write(p_Message);
            m_LogFile.Flush();
        }

        //////////////////////////////////////////////////////////////////////
        // Useful stuff

        #region Utilities
		
        public static string DisplayTime(int value)
        {
            return DisplayTime(value, false);
        }

        /// <summary>
        /// Adds a leading zero only when asked and the value is below 10. (7, true) gives "07", (7,
        /// false) gives "7", and (12, true) gives "12".
        /// </summary>
        public static string DisplayTime(int value, bool pad)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (pad && value < 10)
            {
                stringBuilder.Append('0');
            }
            stringBuilder.Append(value);
            return stringBuilder.ToString();
        }
		
        #endregion Utilities
    }
}
