/*
 * Checks TWLogs, a shared instance, so each test clears Messages first. Traces are added to
 * Messages newest first and, when a handler is set, passed to it on the thread that owns its
 * control; SaveToHtml writes them in that order with a colour per status. The tests use a real
 * WinForms message loop on its own thread, a control without a window, and several tracing threads
 * racing a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SybeVan.logs;
using Xunit;

namespace SybeVan.Tests
{
    /// <summary>
    /// 003: TWLogs keeps the traces newest first, hands each to the caller's handler on its
    /// control's thread and saves them as HTML.
    /// </summary>
    public class LogsTests
    {
        /// <summary>
        /// Notes each call's status, text and thread; GetControl hands over the control whose
        /// thread the traces are passed on.
        /// </summary>
        private class Handler : ILogsHandler
        {
            public Control Control;
            public List<string> Received = new List<string>();
            public List<int> Threads = new List<int>();
            public Control GetControl() { return Control; }
            public void OnNewLog(TWLog p_Log)
            {
                Received.Add(p_Log.Status + ":" + p_Log.Message);
                Threads.Add(Thread.CurrentThread.ManagedThreadId);
            }
        }

        [Fact]
        public void Traces_ReachTheHandlerOnItsThreadAndSaveAsHtml()
        {
            TWLogs l_Logs = TWLogs.Instance;
            l_Logs.Messages.Clear();
            Handler l_Handler = new Handler();
            int l_UiThread = 0;
            Form l_Form = null;
            ManualResetEvent l_Ready = new ManualResetEvent(false);
            // A form with a running message loop on its own STA thread, as WinForms needs, gives
            // the traces a thread to be marshalled to.
            Thread l_Ui = new Thread(() =>
            {
                l_Form = new Form();
                // The window is made here, so that this thread owns it.
                IntPtr l_Handle = l_Form.Handle;
                // Signalled from Load, so the loop is running before any trace is sent.
                l_Form.Load += (s, e) => l_Ready.Set();
                l_UiThread = Thread.CurrentThread.ManagedThreadId;
                Application.Run(l_Form);
            });
            l_Ui.SetApartmentState(ApartmentState.STA);
            l_Ui.Start();
            Assert.True(l_Ready.WaitOne(20000));
            l_Handler.Control = l_Form;
            l_Logs.LogsHandler = l_Handler;
            try
            {
                l_Logs.TraceInfo("started");
                l_Logs.TraceWarning("low <b>disk</b>");
                l_Logs.TraceError("failed");
            }
            finally
            {
                // The handler is cleared first, so no later trace tries to reach a closed form;
                // Close runs on the form's own thread, which ends Application.Run.
                l_Logs.LogsHandler = null;
                l_Form.Invoke((Action)l_Form.Close);
                l_Ui.Join(10000);
            }

            // The text is passed on as given, markup included.
            Assert.Equal(new[] { "Info:started", "Warning:low <b>disk</b>", "Error:failed" }, l_Handler.Received);
            Assert.All(l_Handler.Threads, t => Assert.Equal(l_UiThread, t));
            // Messages holds them newest first, and SaveToHtml keeps that order, with red, orange
            // and dark green for error, warning and info.
            Assert.Equal(new[] { "failed", "low <b>disk</b>", "started" }, l_Logs.Messages.ConvertAll(m => m.Message));
            Assert.True(l_Logs.Messages[0].LogTime >= l_Logs.Messages[2].LogTime);

            // The folder named new does not exist yet; the save creates it.
            string l_Path = Path.Combine(PlayerProcess.TempDir(), "new", "logs.html");
            l_Logs.SaveToHtml(l_Path);
            string l_Html = File.ReadAllText(l_Path);
            int l_Error = l_Html.IndexOf("<font color='red'>failed</font>");
            int l_Warning = l_Html.IndexOf("<font color='orange'>low <b>disk</b></font>");
            int l_Info = l_Html.IndexOf("<font color='#005500'>started</font>");
            Assert.True(l_Error > 0 && l_Warning > l_Error && l_Info > l_Warning);
        }

        [Fact]
        public void Traces_StayInMessagesWhenTheControlHasNoWindow()
        {
            TWLogs l_Logs = TWLogs.Instance;
            l_Logs.Messages.Clear();
            // A Control that was never shown has no window handle, so nothing reaches the handler,
            // yet the trace is still kept.
            Handler l_Handler = new Handler { Control = new Control() };
            l_Logs.LogsHandler = l_Handler;
            try
            {
                l_Logs.TraceInfo("kept");
            }
            finally
            {
                l_Logs.LogsHandler = null;
            }
            Assert.Empty(l_Handler.Received);
            Assert.Equal("kept", l_Logs.Messages[0].Message);
        }

        [Fact]
        public void Traces_FromSeveralThreadsWhileSavingAreAllKept()
        {
            TWLogs l_Logs = TWLogs.Instance;
            l_Logs.Messages.Clear();
            string l_Path = Path.Combine(PlayerProcess.TempDir(), "logs.html");
            Thread[] l_Threads = new Thread[4];
            for (int t = 0; t < l_Threads.Length; t++)
            {
                // Four threads of 1000 traces each race a save: all 4000 must be kept, none lost
                // or null.
                l_Threads[t] = new Thread(() => { for (int i = 0; i < 1000; i++) l_Logs.TraceInfo("line"); });
                l_Threads[t].Start();
            }
            try
            {
                l_Logs.SaveToHtml(l_Path);
            }
            finally
            {
                foreach (Thread l_Thread in l_Threads)
                    l_Thread.Join();
            }
            Assert.Equal(4000, l_Logs.Messages.Count);
            Assert.DoesNotContain(null, l_Logs.Messages);
        }
    }
}
