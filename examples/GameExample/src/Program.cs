using Microsoft.Xna.Framework;
using SybeVan.Xna;
using SybeVan.Xna.TW3D.Cameras;
using SybeVan.Xna.TW3D.Lights;
using SybeVan.Xna.TW3D.Models;
using SybeVan.Xna.ui;

namespace SybeVan.Examples
{
    /// <summary>
    /// A game on the engine: a keyboard player, a world with a camera, a cube and a light, and a
    /// cursor that the arrow keys move. Escape ends it.
    /// </summary>
    public class ExampleGame : TWGame
    {
        private TWWorld m_World = new TWWorld();

        public ExampleGame()
        {
            Content.RootDirectory = "Content";
            TWHelper.SetCWD();
        }

        protected override void Initialize()
        {
            new TWPlayer(TWControllerType.Keyboard);

            TWCursor l_Cursor = new TWCursor();
            l_Cursor.SetPosition(400, 300, 8, 8);
            l_Cursor.BoundingRect = new Rectangle(0, 0, 792, 592);
            TWObject.UIMgr.Add(l_Cursor);

            base.Initialize();

            new TWCamera(m_World).Position = new Vector3(3, 2, 5);
            m_World.Add(new TWCube(m_World));
            m_World.Add(new TWOmniLight(m_World) { Position = new Vector3(0, 5, 0) });
            m_World.m_BGColor = Color.CornflowerBlue;
            m_World.Init();
            l_Cursor.Texture = TWObject.ResMgr.SinglePixelTexture;
        }

        protected override void Update(GameTime p_GT)
        {
            if (TWController.AnyonePressBack())
            {
                Exit();
            }
            base.Update(p_GT);
            m_World.Update(p_GT);
        }

        protected override void Draw(GameTime p_GT)
        {
            // The world clears the screen, then the UI draws over it.
            m_World.Draw(p_GT);
            TWObject.UIMgr.Draw(p_GT);
        }

        public static void Main(string[] p_Args)
        {
            using (ExampleGame l_Game = new ExampleGame())
            {
                l_Game.Run();
            }
        }
    }
}
