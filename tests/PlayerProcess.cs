using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SybeVan.Tests
{
    /// <summary>
    /// Starts an asset player as a process, under Mono, the way the README does, and talks to it
    /// over its host link on 127.0.0.1 port 23.
    /// </summary>
    internal sealed class PlayerProcess : IDisposable
    {
        private Process m_Process;
        private TcpClient m_Client;

        public PlayerProcess(int p_Version, string p_Args)
        {
            ProcessStartInfo l_Info = new ProcessStartInfo("mono", "AssetPlayer" + p_Version + ".exe " + p_Args);
            l_Info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            l_Info.UseShellExecute = false;
            l_Info.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_Process = Process.Start(l_Info);
        }

        public bool WaitForExit(int p_Ms) { return m_Process.WaitForExit(p_Ms); }

        public int ExitCode { get { return m_Process.ExitCode; } }

        /// <summary>Connects to the player's host link once it listens.</summary>
        public void Connect()
        {
            for (int i = 0; i < 200 && m_Client == null; i++)
            {
                try { m_Client = new TcpClient("127.0.0.1", 23); }
                catch (SocketException) { Thread.Sleep(100); }
            }
            if (m_Client == null)
                throw new TimeoutException("The player never listened on port 23.");
            m_Client.ReceiveTimeout = 10000;
            // The player listens before it loads its asset: give it time to load and draw.
            Thread.Sleep(2500);
        }

        public void Send(string p_Line) { Write(p_Line + "\r\n"); }

        /// <summary>Sends the text as it is, in one write, and gives the player time to act on it.</summary>
        public void Write(string p_Text)
        {
            byte[] l_Bytes = Encoding.UTF8.GetBytes(p_Text);
            m_Client.GetStream().Write(l_Bytes, 0, l_Bytes.Length);
            Thread.Sleep(300);
        }

        /// <summary>Reads until the player has answered p_Lines lines.</summary>
        public string Read(int p_Lines)
        {
            string l_Text = "";
            byte[] l_Buffer = new byte[256];
            while (l_Text.Split('\n').Length <= p_Lines)
            {
                int l_Length = m_Client.GetStream().Read(l_Buffer, 0, l_Buffer.Length);
                if (l_Length == 0)
                    break;
                l_Text += Encoding.UTF8.GetString(l_Buffer, 0, l_Length);
            }
            return l_Text.Trim();
        }

        public string Query()
        {
            Send("QUERY");
            return Read(1);
        }

        public void Disconnect()
        {
            m_Client.Close();
        }

        /// <summary>The screen after the player has drawn a few frames.</summary>
        public static Bitmap Screen()
        {
            Thread.Sleep(1500);
            Bitmap l_Shot = new Bitmap(1024, 768);
            using (Graphics l_G = Graphics.FromImage(l_Shot))
                l_G.CopyFromScreen(0, 0, 0, 0, l_Shot.Size);
            return l_Shot;
        }

        /// <summary>Holds a key down in the player's window for a few frames (xdotool).</summary>
        public static void PressKey(string p_Key)
        {
            foreach (string l_Action in new[] { "keydown", "keyup" })
            {
                using (Process l_Tool = Process.Start(new ProcessStartInfo("xdotool", l_Action + " " + p_Key) { UseShellExecute = false }))
                    l_Tool.WaitForExit();
                Thread.Sleep(80);
            }
        }

        public static string TempDir()
        {
            string l_Dir = Path.Combine(Path.GetTempPath(), "sybevan-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(l_Dir);
            return l_Dir;
        }

        public void Dispose()
        {
            if (m_Client != null)
                m_Client.Close();
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
                m_Process.WaitForExit(10000);
            }
            m_Process.Dispose();
        }
    }
}
