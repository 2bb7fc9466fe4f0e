/*
 * Finds the Windows Forms form behind the XNA window and fits it to the launch mode. Embedded or
 * extract runs hide it and shrink the back buffer to 2×2; standalone runs make it resizable. The
 * HostReader thread calls UpdatePos, which uses Form.Invoke to run _UpdatePos on the form's
 * thread, where the size and position change. Must be built after the AssetPlayer, whose window it
 * reads.
 */
using System;
using System.Windows.Forms;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AssetPlayer
{
    public class MainFrame
    {
        private Form m_Form;
        public static MainFrame Instance;

        public MainFrame()
        {
            MainFrame.Instance = this;

            try {
                Control clientpanel = Control.FromHandle(AssetPlayer.Instance.Window.Handle);
                this.m_Form = clientpanel.FindForm();

                if (ParamsParser.Instance.IsEmbedded || ParamsParser.Instance.ExtractMode)
                {
                    this.m_Form.Visible = false;

                    // The 2×2 buffer stays until a host position update brings a real size.
                    AssetPlayer.Instance.m_Graphics.PreferredBackBufferWidth = 2;
                    AssetPlayer.Instance.m_Graphics.PreferredBackBufferHeight = 2;
                    this.m_Form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    this.m_Form.ShowInTaskbar = false;
                    this.m_Form.TopMost = true;
                }
                else
                    AssetPlayer.Instance.Window.AllowUserResizing = true;
            }
            catch (Exception)
            {
            }
        }

        public void _UpdatePos(int p_X, int p_Y, int p_Width, int p_Height)
        {
            // Viewport is a struct, so the copy is edited and then assigned back.
            Viewport port = AssetPlayer.Instance.m_Graphics.GraphicsDevice.Viewport;
            port.X = 0;
            port.Y = 0;
            AssetPlayer.Instance.m_Graphics.GraphicsDevice.Viewport = port;

            // Only a size change rebuilds the back buffer; otherwise the form is just moved.
            if (this.m_Form.Width != p_Width || this.m_Form.Height != p_Height)
            {
                this.m_Form.Width = p_Width;
                this.m_Form.Height = p_Height;

                AssetPlayer.Instance.m_Graphics.PreferredBackBufferWidth = p_Width;
                AssetPlayer.Instance.m_Graphics.PreferredBackBufferHeight = p_Height;

                //Refresh BackBuffer
                this.m_Form.Visible = false;
                AssetPlayer.Instance.m_Graphics.ApplyChanges();

                this.m_Form.Left = p_X;
                this.m_Form.Top = p_Y;
                // An embedded form hidden at startup first becomes visible here, on the first
                // update that changes its size.
                this.m_Form.Visible = true;
            }
            else
            {
                this.m_Form.Left = p_X;
                this.m_Form.Top = p_Y;
            }
            
            // Setting TopMost on then off raises the form to the front without leaving it topmost.
            this.m_Form.TopMost = true;
            this.m_Form.TopMost = false;
        }

        public void UpdatePos(int p_X, int p_Y, int p_Width, int p_Height)
        {
            DGUpdatePos method = new DGUpdatePos(this._UpdatePos);
            // Invoke blocks the reader thread until the form's thread has run the update.
            this.m_Form.Invoke(method, p_X, p_Y, p_Width, p_Height);
        }

        private delegate void DGUpdatePos(int p_X, int p_Y, int p_Width, int p_Height);
    }

    class APForm : Form
    {
        /// <summary>
        /// Passes every message to the base form unchanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
}
