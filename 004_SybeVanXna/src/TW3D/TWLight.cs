using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D
{
    /// <summary>
    /// Placeholder with no behaviour beyond TW3DObject.
    /// </summary>
    public class TWLight : TW3DObject
    {
    }
}
