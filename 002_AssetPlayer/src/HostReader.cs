/*
 * Runs a line-based command channel over TCP on the loopback address, for a host process that
 * drives the player. Unless in extract mode, the constructor binds the socket and starts a thread
 * that accepts a single client. The thread then reads UTF-8 lines and dispatches on the first
 * "|"-separated field. UPDATEPOS moves the window through MainFrame, QUERY is answered with the
 * asset type and export formats, EXPORT saves the asset, and QUIT stops. ThreadStatus is shared
 * between this thread and Release, which Program calls after the game loop returns. When the loop
 * ends, the game exits on QUIT, and in embedded mode whenever the connection ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace AssetPlayer
{
    public class HostReader
    {
        public static HostReader Instance;
        private Socket m_ClientSocket;
        private Socket m_ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        private StreamReader m_Reader;
        private Thread m_EventThread;
        public string ThreadStatus = "";

        public HostReader()
        {
            Instance = this;
            if (!ParamsParser.Instance.ExtractMode)
                this.Init();
        }

        public void Init()
        {
            try
            {
                // Uses ParamsParser's Port, whose default is 23, since no argument in FromArgs
                // sets it; a bind failure shows on the overlay's error line.
                this.m_ServerSocket.Bind(new IPEndPoint(IPAddress.Loopback, ParamsParser.Instance.Port));

                this.m_EventThread = new Thread(new ThreadStart(this.EventLoop));
                this.m_EventThread.SetApartmentState(ApartmentState.STA);
                this.m_EventThread.Start();
            }
            catch (Exception ex)
            {
              AssetPlayer.Instance.Infos= "Err: " + ex.Message;
            }
        }

        public void Release()
        {
            try
            {
                // Any status other than "Running" ends the loop after the current command.
                this.ThreadStatus = "Release";
                // Closing the sockets ends a blocking Accept or Receive, which an abort does not
                // interrupt.
                this.m_ServerSocket.Close();
                if (this.m_ClientSocket != null)
                    this.m_ClientSocket.Close();
                this.m_EventThread.Abort();
            }
            catch (Exception)
            {
            }
        }

        public void EventLoop()
        {
            try
            {
                // Only one client is ever accepted; once it goes, the loop ends rather than
                // waiting for another.
                this.m_ServerSocket.Listen(0);
                this.m_ClientSocket = this.m_ServerSocket.Accept();
                string line = this.ReadLine();
                this.ThreadStatus = "Running";
                while (true)
                {
                    if (line.Trim() != "")
                    {
                        // For example "UPDATEPOS|10|20|640|480" gives x, y, width and height.
                        string[] param = line.Split('|');

                        if (param[0] == "UPDATEPOS")
                        {
                            try
                            {
                                // Missing or non-numeric fields throw here and are ignored, so
                                // only that command is dropped.
                                MainFrame.Instance.UpdatePos(
                                    int.Parse(param[1]),
                                    int.Parse(param[2]),
                                    int.Parse(param[3]),
                                    int.Parse(param[4]));
                            }
                            catch (Exception) { }
                        }
                        else if (param[0] == "QUIT")
                            this.ThreadStatus = "ExitApp";
                        else if (param[0] == "QUERY")
                        {
                            // A loaded texture gives "INFOS|Texture2D|png,jpg"; nothing loaded
                            // gives "INFOS|Unknown|".
                            string l_Line = "INFOS|";
                            l_Line += AssetPlayer.Instance.m_Selector.m_AssetType + "|";
                            l_Line += AssetPlayer.Instance.m_Selector.GetExportableFormat();
                            this.WriteLine(l_Line);

                        }
                        else if (param[0] == "EXPORT")
                        {
                            // The export result is not sent back to the host.
                            AssetPlayer.Instance.m_Selector.ExportTo(param[1]);
                        }
                    }
                    if (this.ThreadStatus != "Running")
                        break;

                    line = this.ReadLine();
                }
            }
            catch (Exception ex)
            {
                // Overwrites aplayer.log in the startup folder on each failure.
                System.IO.TextWriter tw = System.IO.File.CreateText(System.Windows.Forms.Application.StartupPath + "\\aplayer.log");
                tw.WriteLine("An error occured in the communication thread:\r\n" + ex.Message);
                tw.Close();
            }
            try
            {
                this.m_ClientSocket.Close();
                this.m_ServerSocket.Close();
            }
            catch (Exception)
            {
            }

            if (this.ThreadStatus== "ExitApp" || ParamsParser.Instance.IsEmbedded)
                AssetPlayer.Instance.Exit();
        }

        /// <summary>
        /// Sends one CRLF-terminated UTF-8 line; send failures are dropped silently.
        /// </summary>
        private void WriteLine(string p_Line)
        {
            if (this.m_ClientSocket != null)
            {
                try
                {
                    byte[] line = Encoding.UTF8.GetBytes(p_Line + "\r\n");
                    this.m_ClientSocket.Send(line, 0, line.Length, SocketFlags.None);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads up to the next line end, however the host's lines arrive: several in one receive,
        /// or one across several.
        /// </summary>
        private string ReadLine()
        {
            string line = "";
            if (this.m_ClientSocket != null)
            {
                try
                {
                    if (this.m_Reader == null)
                        this.m_Reader = new StreamReader(new NetworkStream(this.m_ClientSocket), Encoding.UTF8);
                    line = this.m_Reader.ReadLine();
                    // A null line means the host closed its end of the stream.
                    if (line == null)
                    {
                        this.ThreadStatus = "Closed";
                        line = "";
                    }
                    line = line.Trim();
                    // Cuts at the first NUL and trims again, so "QUIT\0\0" reads as "QUIT".
                    int l_End = line.IndexOf('\0');
                    if (l_End >= 0)
                    {
                        line = line.Substring(0, l_End);
                        line = line.Trim();
                    }
                }
                catch (Exception)
                {
                    // A failed receive ends the loop, rather than failing again at once.
                    this.ThreadStatus = "Closed";
                    line = "";
                }
            }
            return line;
        }
    }
}
