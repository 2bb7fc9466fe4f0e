using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace SybeVan.logs
{
    public enum TWLogStatus
    {
        Info,
        Warning,
        Error,
    }

    internal delegate void LogDelegate(TWLog p_Log);

    public interface ILogsHandler
    {
        Control GetControl();
        void OnNewLog(TWLog p_Log);
    }

    public class TWLogs
    {
        // Static stuff

        private static TWLogs g_Instance = new TWLogs();
        /// <summary>
        /// Made with the class, so threads that trace first at once share one instance.
        /// </summary>
        public static TWLogs Instance
        {
            get
            {
                if (g_Instance == null)
                    g_Instance = new TWLogs();
                return g_Instance;
            }
        }

        // Instance

        public ILogsHandler LogsHandler = null;
        public List<TWLog> Messages = new List<TWLog>();

        private TWLogs()
        {
        }

        /// <summary>
        /// Newest first: index 0 always holds the latest message, so the list and the HTML file
        /// read in reverse time order. Any thread may trace: the list is locked while it changes
        /// and while SaveToHtml reads it.
        /// </summary>
        private void AddLog(TWLog p_Log)
        {
            // Store the message
            lock (Messages)
                Messages.Insert(0, p_Log);

            // Send to the handler
            if (LogsHandler != null)
            {
                LogDelegate f = (log) =>
                {
                    LogsHandler.OnNewLog(log);
                };
                try
                {
                    // Control.Invoke runs the handler on the control's UI thread and blocks until
                    // it returns; if the control has no window handle yet or is disposed, it
                    // throws and the message stays only in Messages.
                    LogsHandler.GetControl().Invoke(f, p_Log);
                }
                catch (Exception e)
                {
                    Debug.Write(e.Message);
                }
            }
        }

        public void TraceInfo(string p_Msg)
        {
            AddLog(new TWLog(p_Msg, TWLogStatus.Info));
        }

        public void TraceWarning(string p_Msg)
        {
            AddLog(new TWLog(p_Msg, TWLogStatus.Warning));
        }

        public void TraceError(string p_Msg)
        {
            AddLog(new TWLog(p_Msg, TWLogStatus.Error));
        }

        public void SaveToHtml(string p_Path)
        {
            // Create the HTML
            string l_Html = "<html>\n\t<body>\n";
            l_Html += "\t\t<table>\n";
            lock (Messages)
            foreach (TWLog l_Log in Messages)
            {
                string l_Color = "#005500";
                if (l_Log.Status == TWLogStatus.Error)
                    l_Color = "red";
                else if (l_Log.Status == TWLogStatus.Warning)
                    l_Color = "orange";

                // Message text is written as-is, so any markup in it becomes part of the page.
                l_Html += "\t\t\t<tr><td><i><font color='" + l_Color + "'>" + l_Log.LogTime.ToString() + "</font></i></td>";
                l_Html += "<td><font color='" + l_Color + "'>" + l_Log.Message + "</font></td></tr>\n";
            }
            l_Html += "\t\t</table>\n";
            l_Html += "\t</body>\n</html>";

            // Save as HTML, create the folder if it doesn't exist
            string l_DirName = Path.GetDirectoryName(p_Path);
            // A bare file name gives an empty directory name; the file then goes to the current
            // working directory.
            if (!string.IsNullOrEmpty(l_DirName))
            {
                DirectoryInfo l_Dir = new DirectoryInfo(l_DirName);
                if (!l_Dir.Exists)
                    l_Dir.Create();
            }
            // The second argument false overwrites any existing file instead of appending.
            StreamWriter l_File = new StreamWriter(p_Path, false, System.Text.Encoding.UTF8);
            l_File.Write(l_Html);
            l_File.Close();
        }
    }
}
