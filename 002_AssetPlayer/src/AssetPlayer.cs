/*
 * Shows one content asset chosen on the command line in an XNA game window, and can export it
 * instead when asked. The constructor publishes the game through the static Instance, which
 * AssetSelector, HostReader and MainFrame all use to reach it. The constructor also picks the
 * content root. LoadContent then loads the overlay's own pixel and font, and hands the content
 * manager to AssetSelector, which finds the asset and its type. Update toggles the info overlay
 * and replays audio assets on a timer. Draw dispatches on the asset type, then lays the info
 * overlay on top.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace AssetPlayer
{
    public class AssetPlayer : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Set in the constructor, before MainFrame and HostReader are built, because both read the
        /// game through it.
        /// </summary>
        public static AssetPlayer Instance;
        internal GraphicsDeviceManager m_Graphics;
        SpriteBatch m_SpriteBatch;
        Texture2D m_SinglePixelTexture;
        Rectangle m_InfoRect = Rectangle.Empty;
        /// <summary>
        /// Alpha 100 of 255 makes the overlay backing a translucent black.
        /// </summary>
        Color m_InfoBGCol = new Color(0, 0, 0, 100);
        Color m_InfoFGCol = Color.LightBlue;
        Color m_InfoTitleCol = Color.CornflowerBlue;

        SpriteFont m_InfoFont;
        bool m_DisplayInfo = true;

        /// <summary>
        /// Filled in LoadContent; HostReader's thread reads its type and calls its export while the
        /// game runs.
        /// </summary>
        internal AssetSelector m_Selector = new AssetSelector();
        /// <summary>
        /// Game time, in seconds, at which the loaded sound or song next starts; one timer serves
        /// both because at most one of them is ever loaded.
        /// </summary>
        double m_NextAudio = 0;
        int m_LastAction;

        /// <summary>
        /// A second overlay line that HostReader and Outfile use for error text.
        /// </summary>
        internal string Infos = "";
        internal Outfile m_AssetsInfos = new Outfile();

        public AssetPlayer()
        {
            AssetPlayer.Instance = this;
            this.m_Graphics = new GraphicsDeviceManager(this);

            // The Outfile constructor sets the version to "4.0", so this picks Content40; any
            // other value leaves the root unchanged.
            switch (this.m_AssetsInfos.XnaFrameworkVersion)
            {
                case "2.0": this.Content.RootDirectory = "Content20"; break;
                case "3.0": this.Content.RootDirectory = "Content30"; break;
                case "3.1": this.Content.RootDirectory = "Content31"; break;
                case "4.0": this.Content.RootDirectory = "Content40"; break;
                default: break;
            }
        }

        protected override void Initialize()
        {
            base.Initialize(); 
        }

        protected override void LoadContent()
        {
            this.m_SpriteBatch = new SpriteBatch(GraphicsDevice);
            // A single pixel stretched over a rectangle draws the overlay backing.
            this.m_SinglePixelTexture = Content.Load<Texture2D>("Textures/single_pixel");
            this.m_InfoFont = Content.Load<SpriteFont>("Fonts\\Default");

            // Must follow the root setup above, since the selector builds its own manager from
            // this one's services.
            this.m_Selector.Init(this.Content);

            // Extract mode exports and requests exit straight after loading, without waiting for
            // the host.
            if (ParamsParser.Instance.ExtractMode)
            {
                // A failed export ends the player with exit code 1.
                if (!this.m_Selector.ExportTo(ParamsParser.Instance.OutPath))
                    Environment.ExitCode = 1;
                this.Exit();
            }
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            if (this.m_LastAction > 0)
                this.m_LastAction--;
            else if (Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.I))
            {
                this.m_LastAction = 10;
                this.m_DisplayInfo = (!this.m_DisplayInfo);
            }

            if (this.m_Selector.AudioSfx != null)
            {
                // A 3-second sound played at t=5 s is scheduled again at 5+3+2 = 10 s, leaving a
                // 2-second gap between plays.
                if (this.m_NextAudio < gameTime.TotalGameTime.TotalSeconds)
                {
                    this.m_Selector.AudioSfx.Play();
                    this.m_NextAudio = gameTime.TotalGameTime.TotalSeconds + this.m_Selector.AudioSfx.Duration.TotalSeconds + 2;
                }
            }

            if (this.m_Selector.AudioSong != null)
            {
                if (this.m_NextAudio < gameTime.TotalGameTime.TotalSeconds)
                {
                    // Songs go through MediaPlayer, with the same replay schedule as sound
                    // effects.
                    MediaPlayer.Play(this.m_Selector.AudioSong);
                    this.m_NextAudio = gameTime.TotalGameTime.TotalSeconds + this.m_Selector.AudioSong.Duration.TotalSeconds + 2;
                }
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            m_Graphics.GraphicsDevice.Clear(Color.Black); 
            base.Draw(gameTime);

            // Audio types and Unknown draw nothing here, so only the overlay shows.
            switch (this.m_Selector.m_AssetType)
            {
                case AssetType.Texture2D:
                    this.DrawTexture();
                    break;
                case AssetType.TextureCube:
                    this.DrawTextureCube();
                    break;
                case AssetType.SpriteFont:
                    this.DrawSpriteFont();
                    break;
                case AssetType.Model:
                    this.DrawModel();
                    break;
            }

            // The overlay gets its own batch after the asset passes, so it lands on top of them.
            this.m_SpriteBatch.Begin();
            if (m_DisplayInfo)
            {
                // Any exception skips the rest of the overlay for this frame, yet Begin and End
                // stay paired.
                try
                {
                    // The backing spans the window, down past the title and the asset's lines.
                    this.m_InfoRect.Width = GraphicsDevice.Viewport.Width;
                    // The height is 20 pixels for the title plus one LineSpacing per line of the
                    // selector's text. Infos ends with "\n", so Split counts one extra empty line:
                    // three lines at a spacing of 18 give 20 + 4×18 = 92.
                    this.m_InfoRect.Height = 20 + this.m_Selector.Infos.Split('\n').Length * this.m_InfoFont.LineSpacing;
                    this.m_SpriteBatch.Draw(this.m_SinglePixelTexture, this.m_InfoRect, this.m_InfoBGCol);
                    this.m_SpriteBatch.DrawString(this.m_InfoFont, "Infos (press i to toggle)", new Vector2(2, 2), this.m_InfoTitleCol);
                    this.m_SpriteBatch.DrawString(this.m_InfoFont, this.m_Selector.Infos, new Vector2(2, 20), this.m_InfoFGCol);
                    // Drawn at a fixed y of 200, whatever the backing's height.
                    this.m_SpriteBatch.DrawString(this.m_InfoFont, this.Infos, new Vector2(2, 200), this.m_InfoFGCol);
                }
                catch (Exception)
                {
                }
            }
            this.m_SpriteBatch.End();
        }

        /// <summary>
        /// Frames the model by merging each mesh's bounding sphere, moved to world space by its
        /// bone. The camera sits on +Z at three radii from the centre, with clip planes at 0.1 and
        /// 10 radii. For a radius of 2, the eye is 6 units away, near is 0.2 and far is 20.
        /// </summary>
        private void DrawModel()
        {
            Model l_Model = this.m_Selector.Model;
            Matrix[] l_Bones = new Matrix[l_Model.Bones.Count];
            l_Model.CopyAbsoluteBoneTransformsTo(l_Bones);

            BoundingSphere l_Bounds = new BoundingSphere();
            for (int i = 0; i < l_Model.Meshes.Count; i++)
            {
                BoundingSphere l_Sphere = l_Model.Meshes[i].BoundingSphere.Transform(l_Bones[l_Model.Meshes[i].ParentBone.Index]);
                // The first mesh seeds the bounds, because merging with the default sphere would
                // drag them toward the origin.
                l_Bounds = (i == 0) ? l_Sphere : BoundingSphere.CreateMerged(l_Bounds, l_Sphere);
            }
            // The floor keeps the near plane positive and the eye apart from the target when the
            // bounds have zero radius.
            float l_Radius = Math.Max(l_Bounds.Radius, 0.01f);
            Matrix l_View = Matrix.CreateLookAt(l_Bounds.Center + new Vector3(0, 0, l_Radius * 3), l_Bounds.Center, Vector3.Up);
            Matrix l_Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, GraphicsDevice.Viewport.AspectRatio, l_Radius * 0.1f, l_Radius * 10);

            foreach (ModelMesh l_Mesh in l_Model.Meshes)
            {
                foreach (Effect l_Effect in l_Mesh.Effects)
                {
                    // Effects other than BasicEffect are drawn with whatever parameters they
                    // already carry.
                    BasicEffect l_Basic = l_Effect as BasicEffect;
                    if (l_Basic != null)
                    {
                        l_Basic.EnableDefaultLighting();
                        l_Basic.World = l_Bones[l_Mesh.ParentBone.Index];
                        l_Basic.View = l_View;
                        l_Basic.Projection = l_Projection;
                    }
                }
                l_Mesh.Draw();
            }
        }

        private void DrawSpriteFont()
        {
            this.m_SpriteBatch.Begin();
            // Capitals, lower case, digits, symbols, accented letters and Japanese, to show which
            // glyphs the font covers.
            string l_Message = "ABCDEFGHIJKLMNOPQRSTUVWXYZ\n";
            l_Message += "abcdefghijklmnopqrstuvwxyz\n";
            l_Message += "0123456789/*-+$&\\\n";
            l_Message += "éèêêùàâç\n";
            l_Message += "日本語のテスト\n";

            try
            {
                // If the font cannot draw the string, the exception drops the whole sample and
                // nothing is drawn.
                this.m_SpriteBatch.DrawString(this.m_Selector.Font, l_Message, new Vector2(100, 100), new Color(200, 200, 200, 255));
            }
            catch (Exception)
            {
            }
            this.m_SpriteBatch.End();
        }

        /// <summary>
        /// Built from the cube on its first draw and reused on every later frame.
        /// </summary>
        private Texture2D[] m_CubeFaces;

        private void DrawTextureCube()
        {
            TextureCube l_Cube = this.m_Selector.CubeTexture;
            if (this.m_CubeFaces == null)
            {
                this.m_CubeFaces = new Texture2D[6];
                // One pixel buffer is reused for each of the six faces in turn.
                Color[] l_Pixels = new Color[l_Cube.Size * l_Cube.Size];
                for (int i = 0; i < 6; i++)
                {
                    // The index follows the CubeMapFace order: +X, -X, +Y, -Y, +Z, -Z.
                    l_Cube.GetData((CubeMapFace)i, l_Pixels);
                    this.m_CubeFaces[i] = new Texture2D(GraphicsDevice, l_Cube.Size, l_Cube.Size);
                    this.m_CubeFaces[i].SetData(l_Pixels);
                }
            }

            // Laid out flat as a cross: +Y on top, then -X, +Z, +X, -Z, and -Y below.
            int[] l_Cols = { 2, 0, 1, 1, 1, 3 };
            int[] l_Rows = { 1, 1, 0, 2, 1, 1 };
            // The net is 4 faces wide and 3 high. In an 800×600 viewport the face size is min(200,
            // 200) = 200 with no margin; at 1024×600 it is 200, with left = (1024 - 800) / 2 =
            // 112.
            int l_Size = Math.Min(GraphicsDevice.Viewport.Width / 4, GraphicsDevice.Viewport.Height / 3);
            int l_Left = (GraphicsDevice.Viewport.Width - 4 * l_Size) >> 1;
            int l_Top = (GraphicsDevice.Viewport.Height - 3 * l_Size) >> 1;
            this.m_SpriteBatch.Begin();
            for (int i = 0; i < 6; i++)
                this.m_SpriteBatch.Draw(this.m_CubeFaces[i], new Rectangle(l_Left + l_Cols[i] * l_Size, l_Top + l_Rows[i] * l_Size, l_Size, l_Size), Color.White);
            this.m_SpriteBatch.End();
        }

        /// <summary>
        /// Centres the texture at its own size, without scaling. One wider than the viewport gets a
        /// negative X and is cropped evenly: 1024 pixels in 800 gives X = -112.
        /// </summary>
        private void DrawTexture()
        {
            if (this.m_Selector.Texture != null)
            {
                this.m_SpriteBatch.Begin();
                Rectangle l_Rect = new Rectangle(0, 0, this.m_Selector.Texture.Width, this.m_Selector.Texture.Height);
                l_Rect.X = (GraphicsDevice.Viewport.Width - l_Rect.Width) >> 1;
                l_Rect.Y = (m_Graphics.GraphicsDevice.Viewport.Height - l_Rect.Height) >> 1;
                this.m_SpriteBatch.Draw(this.m_Selector.Texture, l_Rect, Color.White);
                this.m_SpriteBatch.End();
            }
        }
    }
}
