/*
 * Provides two hooks into the shared TWObject state. TWLogsHook makes itself TWObject.Logs when
 * constructed and appends each message as a one-row HTML table, with a timestamp, to "logs.htm" in
 * the working directory; the error, warning and info variants wrap the text in a colored font tag.
 * TWGame is the XNA Game that registers itself with TWObject, picks up the graphics device and
 * initializes the resource and UI managers after base initialization. Each frame it updates UI,
 * audio and players, then clears the screen and draws the UI.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SybeVan.Xna
{
	/// <summary>
	/// add a new trace class here if you need special logging features
	/// </summary>
	public class TWLogsHook : TWObject
	{
		public TWLogsHook()
        {
            Logs = this;
        }

		/// <summary>
		/// The file is opened and closed for every message, and any exception is swallowed, so a
		/// logging failure never reaches the caller. The message is inserted as raw HTML, which is
		/// how the color wrappers take effect.
		/// </summary>
		public virtual void Trace(String p_Msg)
		{
			try
			{
                StreamWriter log;
                log = File.AppendText("logs.htm");

                String msg;
                msg = "<table><tr><td><font color=gray>"+DateTime.Now.ToString()+"</font></td><td>" 
                        + p_Msg + "</td></tr></table>";
                                
                log.WriteLine(msg);
                log.Close();
            }
            catch (Exception)
            {
                // do nothing				
            }
		}

		public virtual void TraceError(String p_Msg)
		{
			this.Trace("<font color=red>" + p_Msg + "</font>");
		}

		public virtual void TraceWarning(String p_Msg)
		{
			this.Trace("<font color=orange>" + p_Msg + "</font>");
		}

		public virtual void TraceInfo(String p_Msg)
		{
			this.Trace("<font color=black>" + p_Msg + "</font>");
		}
	}

	public class TWGame : Game
	{
        public TWGame()
        {
            TWObject.InitGame(this);
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The device is copied only when none was set already, and only after base.Initialize,
            // by which point the graphics manager has a device.
            if (TWObject.GfxDevice == null && TWObject.GfxMgr != null)
            {
                TWObject.GfxDevice = TWObject.GfxMgr.GraphicsDevice;
            }

            TWObject.ResMgr.Init();
            TWObject.UIMgr.Init();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            TWObject.UIMgr.Update(gameTime);

            TWObject.Audio.Update(gameTime);

            // give players a chace to update their characters
            foreach (TWPlayer pl in TWObject.Players)
            {
                pl.Update(gameTime);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Depth is cleared to 1.0, the far plane, and stencil to 0.
            TWObject.GfxDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            TWObject.UIMgr.Draw(gameTime);
        }
    }

}
