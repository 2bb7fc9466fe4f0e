using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D
{
    /// <summary>
    /// Placeholder with no behaviour beyond TWRenderableObject.
    /// </summary>
    public class TWParticleEmitter : TWRenderableObject
    {
    }
}
