using Microsoft.Xna.Framework;

namespace SybeVan.Xna.ui
{
    /// <summary>
    /// On-screen cursor driven by the relative motion of a controller.
    /// </summary>
    public class TWCursor : TW2DSprite
    {
        public TWController Controller = null; // if null, use main player controller
        public float Sensibility = 10.0f;  // speed of cursor (percentage of 2d dx and dy values)
        public Rectangle BoundingRect = Rectangle.Empty; // optional bounding rect; if width==0 no bounding occurs

        public override bool Init()
        {
            if (Controller == null)
            {
                // Resolved at Init, so a controller assigned after Init is still honoured, and the
                // main player's controller is used only when none was set.
                Controller = TWObject.MainPlayer.Controller;
            }

            return base.Init();
        }

        public override void Update(GameTime p_GT)
        {
            if (Controller != null)
            {
                // update cursor position and clamp it to screen dims
                Translate(Controller.DX * Sensibility, -Controller.DY * Sensibility);

                // The cursor can reach Right and Bottom themselves, one pixel past the rectangle's
                // last column and row.
                if (BoundingRect.Width > 0)
                {
                    if ((int)Position.X < BoundingRect.X)
                        Position.X = BoundingRect.X;
                    else if ((int)Position.X > BoundingRect.Right)
                        Position.X = BoundingRect.Right;

                    if ((int)Position.Y < BoundingRect.Y)
                        Position.Y = BoundingRect.Y;
                    else if ((int)Position.Y > BoundingRect.Bottom)
                        Position.Y = BoundingRect.Bottom;
                }
                base.Update(p_GT);
            }
        }

    }
}
