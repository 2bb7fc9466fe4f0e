using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SybeVan.Xna.Audio;
using SybeVan.Xna.ResourceMgr;
using SybeVan.Xna.ui;

namespace SybeVan.Xna
{
    /// <summary>
    /// Base of the engine's classes; holds the engine's shared state.
    /// </summary>
    public class TWObject
    {
        #region Shared state
        public static Game Game;
        public static GraphicsDeviceManager GfxMgr;
        public static GraphicsDevice GfxDevice;
        public static TWResourceMgr ResMgr;
        public static TWUIMgr UIMgr;
        public static TWAudio Audio;
        public static List<TWPlayer> Players = new List<TWPlayer>();
        public static TWPlayer MainPlayer;

        /// <summary>
        /// There from the start, so that every trace works; a newer hook replaces it.
        /// </summary>
        public static TWLogsHook Logs = new TWLogsHook();
        #endregion

        /// <summary>
        /// Called by TWGame's constructor: sets up the graphics device manager, the resource
        /// manager, the UI manager and audio for the game.
        /// </summary>
        public static void InitGame(Game p_Game)
        {
            Game = p_Game;
            GfxMgr = new GraphicsDeviceManager(p_Game);
            GfxDevice = null;
            ResMgr = new TWResourceMgr();
            UIMgr = new TWUIMgr();
            Audio = new TWAudio();
            Players.Clear();
            MainPlayer = null;
        }
    }
}
