/*
 * Defines a terrain vertex with a position, a normal and two four-component texture channels, plus
 * the vertex declaration XNA uses to read it from a buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.CustomVertex
{
    struct TWLandScapeVertex : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector4 TextureCoordinate;
        public Vector4 TexWeights;

        public static readonly VertexDeclaration VertexDeclaration;

        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        /// <summary>
        /// The offsets follow the field sizes. A Vector3 takes 12 bytes, so the normal starts at
        /// 12, the first Vector4 at 24 and the second at 40, giving 56 bytes per vertex. TexWeights
        /// goes to texture coordinate usage index 1.
        /// </summary>
        static TWLandScapeVertex()
        {
            VertexElement[] elements = new VertexElement[4];
            elements[0] = new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0);
            elements[1] = new VertexElement(
                12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0);
            elements[2] = new VertexElement(
                24, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0);
            elements[3] = new VertexElement(
                40, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 1);
            VertexDeclaration = new VertexDeclaration(elements);
        }
    }
}
