/*
 * Declares an internal class with only an empty constructor and no other members.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.Materials
{
    class TWToonMaterial
    {
        public TWToonMaterial()
        {
        }
    }
}
