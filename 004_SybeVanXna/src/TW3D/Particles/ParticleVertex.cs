/*
 * A particle vertex whose fields take 12 + 12 + 4 + 4 = 32 bytes, matching SizeInBytes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.Particles
{
    struct ParticleVertex
    {
        public const int SizeInBytes = 32;

        public Vector3 Position;

        public Vector3 Velocity;

        public Color Random;

        public float Time;

        public static readonly VertexElement[] VertexElements = new VertexElement[0];
    }
}
