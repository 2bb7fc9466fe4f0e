/*
 * A model type that adds nothing to TWModel beyond passing the world through.
 */
using Microsoft.Xna.Framework.Graphics;
using SybeVan.Xna.TW3D;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.TW3D
{
    public class TWAnimatedModel : TWModel
    {
        public TWAnimatedModel(TWWorld p_World) : base(p_World)
        {
        }
    }
}
