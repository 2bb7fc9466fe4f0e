using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AssetPlayer
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class AssetPlayer : Game
    {
        public static AssetPlayer Instance;
        SpriteBatch spriteBatch;
        Texture2D m_SinglePixelTexture;
          internal GraphicsDeviceManager m_Graphics;
          internal AssetSelector m_Selector = new AssetSelector();
          SpriteFont m_InfoFont;
          internal string Infos = "";
          internal Outfile m_AssetsInfos = new Outfile();
          private bool m_DisplayInfo = true;
          private Rectangle m_InfoRect = Rectangle.Empty;
          private Color m_InfoBGCol = new Color(0,0,0,100);
          private Color m_InfoFGCol = Color.LightBlue;
          private Color m_InfoTitleCol = Color.CornflowerBlue;
          private int m_LastAction = 0;
        public AssetPlayer()
            
        {
            Instance = this;
            m_Graphics = new GraphicsDeviceManager(this);
            // Always "3.1" from the Outfile constructor, so Content31 is the root used.
            switch (m_AssetsInfos.XnaFrameworkVersion)
            {
                case "2.0":
                    Content.RootDirectory = "Content20";
                    break;
                case "3.0":
                    Content.RootDirectory = "Content30";
                    break;
                case "3.1":
                    Content.RootDirectory = "Content31";
                    break;
                case "4.0":
                    Content.RootDirectory = "Content40";
                    break;
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            m_SinglePixelTexture = Content.Load<Texture2D>("Textures/single_pixel");
            m_InfoFont= Content.Load<SpriteFont>("Fonts\\Default");
            // A failed load leaves m_AssetType Unknown; the window then shows only the info text.
            m_Selector.Init(Content);
            if(ParamsParser.Instance.ExtractMode)
            {
                // The summary file is never written here, because OutPath is the export target in
                // this mode. A failed export ends the player with exit code 1.
                if (!m_Selector.ExportTo(ParamsParser.Instance.OutPath))
                    Environment.ExitCode = 1;
                Exit();
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // After a toggle, input is ignored for 10 updates so one key press does not flip the
            // overlay every frame.
            if (m_LastAction > 0)
                m_LastAction--;
            else if (Keyboard.GetState().IsKeyDown(Keys.I))
            {
                m_LastAction = 10;
                m_DisplayInfo = !m_DisplayInfo;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
     
            m_Graphics.GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
            // Model and cube textures are drawn by methods of the other part of this partial
            // class.
            switch (m_Selector.m_AssetType)
            {
                case AssetType.Texture2D:
                    DrawTexture();
                    break;
                case AssetType.TextureCube:
                    DrawTextureCube();
                    break;
                case AssetType.SpriteFont:
                    DrawSpriteFont();
                    break;
                case AssetType.Model:
                    DrawModel();
                    break;
            }
			
			// A separate batch after the asset, so the overlay is drawn on top.
			spriteBatch.Begin();
			if (m_DisplayInfo)
			{
                try
                {

					// The backing spans the window, down past the title and the asset's lines.
					m_InfoRect.Width = m_Graphics.GraphicsDevice.Viewport.Width;
					m_InfoRect.Height = 20 + m_Selector.Infos.Split('\n').Length * m_InfoFont.LineSpacing;
					spriteBatch.Draw(m_SinglePixelTexture, m_InfoRect, m_InfoBGCol);
                    spriteBatch.DrawString(m_InfoFont, "Infos (press i to toggle)", new Vector2(2, 2), m_InfoTitleCol);
                    spriteBatch.DrawString(m_InfoFont, m_Selector.Infos, new Vector2(2, 20), m_InfoFGCol);
                    spriteBatch.DrawString(m_InfoFont, Infos, new Vector2(2, 200), m_InfoFGCol);
                }
                catch (Exception ex)
                {
                }
            }
			spriteBatch.End();
        }

        private void DrawSpriteFont()
        {
            spriteBatch.Begin();
            string l_Fonttext = "ABCDEFGHIJKLMNOPQRSTUVWXYZ\n";
            l_Fonttext += "abcdefghijklmnopqrstuvwxyz\n";
            l_Fonttext += "0123456789/*-+$&\\\n";
            l_Fonttext += "éèêêùàâç\n";
            l_Fonttext += "日本語のテスト\n";
            try
            {
                // Characters missing from the font make DrawString throw, so the sample is skipped
                // rather than ending the draw.
                spriteBatch.DrawString(m_Selector.Font, l_Fonttext, new Vector2(100,100), new Color(200, 200, 200, 255));
            }
            catch (Exception ex)
            {
            }
            spriteBatch.End();
        }

        private void DrawTexture()
        {
            spriteBatch.Begin();
            Rectangle l_DrawRect = new Rectangle(0,0,m_Selector.Texture.Width, m_Selector.Texture.Height);
            // Re-centred every frame on the current viewport, so resizes are followed, unlike
            // TextureBestRect.
            l_DrawRect.X = m_Graphics.GraphicsDevice.Viewport.Width - l_DrawRect.Width >> 1;
            l_DrawRect.Y = m_Graphics.GraphicsDevice.Viewport.Height - l_DrawRect.Height >> 1;
            spriteBatch.Draw(m_Selector.Texture, l_DrawRect, Color.White);
            spriteBatch.End();
        }
    }
}
