using System;
using System.Windows.Forms;
using SybeVan.logs;

namespace SybeVan.Examples
{
    /// <summary>
    /// A form that lists each new log line of TWLogs as it arrives, traces an info, a warning and
    /// an error, saves the log as HTML to the path given on the command line, then closes.
    /// </summary>
    public class LogsForm : Form, ILogsHandler
    {
        private ListBox m_List = new ListBox();
        private string m_HtmlPath;

        public LogsForm(string p_HtmlPath)
        {
            m_HtmlPath = p_HtmlPath;
            Text = "SybeVan logs";
            m_List.Dock = DockStyle.Fill;
            Controls.Add(m_List);
            Shown += OnShown;
        }

        public Control GetControl()
        {
            return this;
        }

        public void OnNewLog(TWLog p_Log)
        {
            m_List.Items.Add(p_Log.LogTime.ToLongTimeString() + " [" + p_Log.Status + "] " + p_Log.Message);
        }

        private void OnShown(object p_Sender, EventArgs p_Args)
        {
            TWLogs.Instance.LogsHandler = this;
            TWLogs.Instance.TraceInfo("The example started.");
            TWLogs.Instance.TraceWarning("This is a warning.");
            TWLogs.Instance.TraceError("This is an error.");
            TWLogs.Instance.SaveToHtml(m_HtmlPath);
            TWLogs.Instance.TraceInfo("Saved the log to " + m_HtmlPath);

            Timer l_Close = new Timer();
            l_Close.Interval = 3000;
            l_Close.Tick += (s, e) => Close();
            l_Close.Start();
        }

        [STAThread]
        public static void Main(string[] p_Args)
        {
            Application.Run(new LogsForm(p_Args.Length > 0 ? p_Args[0] : "logs.html"));
        }
    }
}
