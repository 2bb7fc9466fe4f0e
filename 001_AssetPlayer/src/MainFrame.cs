/*
 * Controls the WinForms form that hosts the game window. The constructor finds that form from the
 * window handle. In embedded or extract mode it hides the form, with a 2x2 back buffer, no border
 * and no taskbar entry; otherwise it lets the user resize the window. UpdatePos is called from
 * HostReader's thread and passes the work to the form's thread through Invoke, where _UpdatePos
 * moves the form and, on a size change, also resizes it and the back buffer.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Graphics;

namespace AssetPlayer
{
    public class MainFrame
    {
        public static MainFrame Instance;

        private delegate void DGUpdatePos(int p_X, int p_Y, int p_Width, int p_Height);

        private Form m_Form;

        public MainFrame()
        {
            Instance = this;
            try
            {
                Control l_Control = Control.FromHandle(AssetPlayer.Instance.Window.Handle);
                m_Form = l_Control.FindForm();
                if(ParamsParser.Instance.IsEmbedded || ParamsParser.Instance.ExtractMode)
                {

                    m_Form.Visible = false;
                    AssetPlayer.Instance.m_Graphics.PreferredBackBufferWidth = 2;
                    AssetPlayer.Instance.m_Graphics.PreferredBackBufferHeight = 2;
                    m_Form.FormBorderStyle = FormBorderStyle.None;
                    m_Form.ShowInTaskbar = false;
                    m_Form.TopMost = true;
                }else
                {
                    AssetPlayer.Instance.Window.AllowUserResizing = true;
                }

            }
            catch (Exception ex)
            {
            }

        }


        public void _UpdatePos(int p_X, int p_Y, int p_Width, int p_Height)
        {
            Viewport v = AssetPlayer.Instance.m_Graphics.GraphicsDevice.Viewport;
            v.X = 0;
            v.Y = 0;
            AssetPlayer.Instance.m_Graphics.GraphicsDevice.Viewport = v;
            // A new size needs ApplyChanges to rebuild the back buffer, so the form is hidden
            // during that step and shown again at its new place; a move alone skips it.
            if (m_Form.Width != p_Width || m_Form.Height != p_Height)
            {
                m_Form.Width = p_Width;
                m_Form.Height = p_Height;
                AssetPlayer.Instance.m_Graphics.PreferredBackBufferWidth = p_Width;
                AssetPlayer.Instance.m_Graphics.PreferredBackBufferHeight = p_Height;
                m_Form.Visible = false;
                AssetPlayer.Instance.m_Graphics.ApplyChanges();

                m_Form.Left = p_X;
                m_Form.Top = p_Y;
                m_Form.Visible = true;
            }
            else
            {
                m_Form.Left = p_X;
                m_Form.Top = p_Y;
            }
            // Turning TopMost on and straight off raises the form above other windows once without
            // keeping it pinned there.
            m_Form.TopMost = true;
            m_Form.TopMost = false;
        }
        public void UpdatePos(int p_X, int p_Y, int p_Width, int p_Height)
        {
            DGUpdatePos l_Dg = new DGUpdatePos(_UpdatePos);
            // Invoke blocks the network thread until the form's thread has run _UpdatePos; any
            // exception comes back to HostReader, which drops that command.
            m_Form.Invoke(l_Dg, p_X, p_Y, p_Width, p_Height);
        }
    }
}
