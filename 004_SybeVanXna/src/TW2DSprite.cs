using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna
{
    /// <summary>
    /// A screen-space item: a position and a size, drawn with the shared sprite batch when it has
    /// a texture.
    /// </summary>
    public class TW2DSprite : TWObject
    {
        public Vector2 Position = Vector2.Zero;
        public Vector2 Size = Vector2.Zero;
        public Texture2D Texture = null;

        public void Translate(float p_DX, float p_DY)
        {
            Position.X += p_DX;
            Position.Y += p_DY;
        }

        public void SetPosition(int p_X, int p_Y, int p_Width, int p_Height)
        {
            Position = new Vector2(p_X, p_Y);
            Size = new Vector2(p_Width, p_Height);
        }

        public virtual bool Init()
        {
            return true;
        }

        public virtual void Update(GameTime p_GT)
        {
        }

        /// <summary>
        /// Called between the sprite batch's Begin and End.
        /// </summary>
        public virtual void Draw(GameTime p_GT)
        {
            if (Texture != null)
            {
                ResMgr.SpriteBatch.Draw(Texture, new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y), Color.White);
            }
        }
    }
}
