/*
 * Lets a host program drive the player over one TCP connection on the loopback address. Unless
 * extract mode is on, the constructor binds the listening socket and starts a background thread.
 * That thread accepts a single client and reads text lines made of '|'-separated fields. UPDATEPOS
 * moves and sizes the window through MainFrame, QUERY replies with the asset type and export
 * formats, and QUIT ends the loop, as does a closed or failed link. When the loop ends, the thread
 * closes the sockets and, on QUIT or in embedded mode, exits the game; Release, called after the
 * game stops, closes the sockets and aborts the thread.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.IO;
using System.Windows.Forms;
namespace AssetPlayer
{
    public class HostReader
    {
        public static HostReader Instance;
        private Thread m_EventThread;

        private StreamReader m_Reader;
        private Socket m_ClientSocket;
        private Socket m_ServerSocket = new Socket(AddressFamily.InterNetwork,
                                                   SocketType.Stream,
                                                   ProtocolType.Tcp);
        /// <summary>
        /// While this reads "Running" the loop goes on; ReadLine sets "Closed", QUIT sets "ExitApp"
        /// and Release sets "Release", and any of these ends the loop after the current line.
        /// </summary>
        public string ThreadStatus = "";
        
        public HostReader()
        {
            Instance = this;
            if (!ParamsParser.Instance.ExtractMode)
            {
                Init();
            }
        }
        public void Init()
        {
            try
            {
                m_ServerSocket.Bind(new IPEndPoint(IPAddress.Loopback, ParamsParser.Instance.Port));
                // Demarrage du thread de reception
                m_EventThread = new Thread(EventLoop);
                m_EventThread.SetApartmentState(ApartmentState.STA);
                m_EventThread.Start();
            }
            catch (Exception ex)
            {
                AssetPlayer.Instance.Infos = "Err: "+ex.Message;
            }
        }
        public void Release()
        {
            try
            {
                ThreadStatus = "Release";
                // Closing the sockets ends a blocking Accept or Receive, which an abort does not
                // interrupt.
                m_ServerSocket.Close();
                if (m_ClientSocket != null)
                    m_ClientSocket.Close();
                m_EventThread.Abort();
            }
            catch (Exception ex)
            {
            }
        }
        public void EventLoop()
        {
            string l_Line;
            try
            {
                // There is a single Accept, so only the first host that connects is ever served.
                m_ServerSocket.Listen(0);
                m_ClientSocket = m_ServerSocket.Accept();
                l_Line = ReadLine();
                ThreadStatus = "Running";
                while (true)
                {
                    if (l_Line.Trim() != "")
                    {
                        string[] l_Cmd = l_Line.Split('|');
                        // Example: "UPDATEPOS|10|20|640|480" puts the window at 10,20 with a size
                        // of 640x480; a missing or non-numeric field throws, and that line is
                        // ignored.
                        if (l_Cmd[0] == "UPDATEPOS")
                        {
                            try
                            {
                                MainFrame.Instance.UpdatePos(
                                    Int32.Parse(l_Cmd[1]),
                                    Int32.Parse(l_Cmd[2]),
                                    Int32.Parse(l_Cmd[3]),
                                    Int32.Parse(l_Cmd[4]));
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        else if (l_Cmd[0] == "QUIT")
                        {
                            ThreadStatus = "ExitApp";
                            break;
                        }
                        else if (l_Cmd[0] == "QUERY")
                        {
                            // For a loaded texture the reply is "INFOS|Texture2D|png,jpg"; for
                            // other types the last field is empty.
                            string l_Message = "INFOS|";
                            l_Message += AssetPlayer.Instance.m_Selector.m_AssetType.ToString() + "|";
                            l_Message += AssetPlayer.Instance.m_Selector.GetExportableFormat();
                            WriteLine(l_Message);
                        }

                    }
                    // Checked after each line, so a status set by ReadLine, QUIT or Release stops
                    // the loop before the next blocking read.
                    if (ThreadStatus != "Running")
                        break;
                    l_Line = ReadLine();
                }

            }
            catch (Exception ex)
            {
                // CreateText replaces any earlier log, so the file holds only the latest error.
                TextWriter tw = File.CreateText(Application.StartupPath + "\\aplayer.log");
                tw.WriteLine("An error occured in the communication thread:\r\n" + ex.Message);
                tw.Close();
            }
            try
            {
                m_ClientSocket.Close();
                m_ServerSocket.Close();
            }
            catch (Exception ex)
            {
            }
            // In embedded mode, losing the host for any reason ends the game; a standalone player
            // keeps running after the link closes without a QUIT.
            if (ThreadStatus == "ExitApp" ||  ParamsParser.Instance.IsEmbedded)
            {
                AssetPlayer.Instance.Exit();
            }
        }
        private void WriteLine(string p_Line)
        {
            if (m_ClientSocket != null)
            {
                try
                {
                    // Each reply is UTF-8 text ending in CRLF; send errors are dropped.
                    byte[] l_Buffer = Encoding.UTF8.GetBytes(p_Line + "\r\n");
                    m_ClientSocket.Send(l_Buffer, 0, l_Buffer.Length, SocketFlags.None);
                }
                catch (Exception ex)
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
            string l_Line = "";
            if (m_ClientSocket != null)
            {
                try
                {
                    if (m_Reader == null)
                        m_Reader = new StreamReader(new NetworkStream(m_ClientSocket), Encoding.UTF8);
                    l_Line = m_Reader.ReadLine();
                    // Nothing received: the host closed the link, which ends the loop.
                    if (l_Line == null)
                    {
                        ThreadStatus = "Closed";
                        l_Line = "";
                    }
                    l_Line = l_Line.Trim();
                    // Text from the first NUL onward is dropped, so "QUERY\0\0" becomes "QUERY".
                    int l_End = l_Line.IndexOf('\0');
                    if(l_End >= 0)
                        l_Line = l_Line.Substring(0, l_End).Trim();
                }
                catch (Exception ex)
                {
                    // A failed receive ends the loop too, rather than failing again at once.
                    ThreadStatus = "Closed";
                    l_Line = "";
                }
            }
            return l_Line;
        }
    }
}
