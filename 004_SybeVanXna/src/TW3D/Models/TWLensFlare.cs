using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SybeVan.Xna.TW3D.Cameras;

namespace SybeVan.Xna.TW3D.Models
{
    /// <summary>
    /// A flare drawn with the sprite batch where its position projects on the screen, while
    /// Visible. It adds itself to its world so that the world draws it.
    /// </summary>
    public class TWLensFlare : TWRenderableObject
    {
        protected Texture2D m_Texture;
        protected int m_Size = 32;

        public TWLensFlare(TWWorld p_World)
            : base(p_World)
        {
            if (p_World != null)
            {
                p_World.Add(this);
            }
        }

        public override bool Init()
        {
            m_Texture = ResMgr.SinglePixelTexture;
            return base.Init();
        }

        public override void Draw(GameTime p_GT)
        {
            TWCamera l_Cam = m_World == null ? null : m_World.m_ActiveCam;
            if (!Visible || l_Cam == null || m_Texture == null)
            {
                return;
            }

            Vector3 l_Screen = GfxDevice.Viewport.Project(AbsolutePosition, l_Cam.m_ProjMatrix, l_Cam.m_ViewMatrix, Matrix.Identity);
            // Behind the camera or past the far plane: no flare.
            if (l_Screen.Z < 0 || l_Screen.Z > 1)
            {
                return;
            }

            ResMgr.SpriteBatch.Begin();
            ResMgr.SpriteBatch.Draw(m_Texture, new Rectangle((int)l_Screen.X - m_Size / 2, (int)l_Screen.Y - m_Size / 2, m_Size, m_Size), Color.White);
            ResMgr.SpriteBatch.End();
        }
    }
}
