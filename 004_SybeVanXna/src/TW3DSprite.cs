// Microsoft XNA
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna
{
    //
    // SybeVan 3D Sprite class
    // Requires:        Microsoft XNA library
    // Date begun:      27/07/10    
    // Date end:        ongoing
    // Notes:
    //      3D Sprites are meant to contain thickness.
    //
    class TW3DSprite
    {

        public TW3DSprite()
        {

        }
    }
}
