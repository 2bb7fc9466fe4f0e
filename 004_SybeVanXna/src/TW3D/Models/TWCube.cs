/*
 * Draws a unit cube spanning 0 to 1 on each axis as 12 indexed triangles, sent straight from
 * client memory on every Draw. All eight corners carry zero normals and zero texture coordinates,
 * so lighting or texturing that uses them gets nothing useful.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SybeVan.Xna.TW3D.Models
{
    public class TWCube : TWModel
    {
        /// <summary>
        /// Corner index bits: bit 0 is x, bit 1 is y and bit 2 is z. For example, index 5 (binary
        /// 101) is the corner (1,0,1).
        /// </summary>
        private VertexPositionNormalTexture[] m_Vertices = new VertexPositionNormalTexture[8];
        /// <summary>
        /// Three indices per triangle and two triangles per face, for six faces.
        /// </summary>
        private int[] m_Indices = new int[3 * 12];

        public TWCube(TWWorld p_World) : base(p_World)
        {
            m_Vertices[0] = new VertexPositionNormalTexture(new Vector3(0, 0, 0), Vector3.Zero, Vector2.Zero);
            m_Vertices[1] = new VertexPositionNormalTexture(new Vector3(1, 0, 0), Vector3.Zero, Vector2.Zero);
            m_Vertices[2] = new VertexPositionNormalTexture(new Vector3(0, 1, 0), Vector3.Zero, Vector2.Zero);
            m_Vertices[3] = new VertexPositionNormalTexture(new Vector3(1, 1, 0), Vector3.Zero, Vector2.Zero);
            m_Vertices[4] = new VertexPositionNormalTexture(new Vector3(0, 0, 1), Vector3.Zero, Vector2.Zero);
            m_Vertices[5] = new VertexPositionNormalTexture(new Vector3(1, 0, 1), Vector3.Zero, Vector2.Zero);
            m_Vertices[6] = new VertexPositionNormalTexture(new Vector3(0, 1, 1), Vector3.Zero, Vector2.Zero);
            m_Vertices[7] = new VertexPositionNormalTexture(new Vector3(1, 1, 1), Vector3.Zero, Vector2.Zero);

            // Faces at z=0 (corners 0,1,2,3) and at y=1 (corners 2,3,6,7).
            m_Indices[0] = 0;
            m_Indices[1] = 2;
            m_Indices[2] = 1;
            m_Indices[3] = 1;
            m_Indices[4] = 2;
            m_Indices[5] = 3;
            m_Indices[6] = 3;
            m_Indices[7] = 2;
            m_Indices[8] = 6;
            m_Indices[9] = 6;
            m_Indices[10] = 7;
            m_Indices[11] = 3;

            // Faces at z=1 (corners 4,5,6,7) and at y=0 (corners 0,1,4,5).
            m_Indices[12] = 6;
            m_Indices[13] = 4;
            m_Indices[14] = 5;
            m_Indices[15] = 6;
            m_Indices[16] = 5;
            m_Indices[17] = 7;
            m_Indices[18] = 0;
            m_Indices[19] = 1;
            m_Indices[20] = 4;
            m_Indices[21] = 1;
            m_Indices[22] = 5;
            m_Indices[23] = 4;

            // Faces at x=0 (corners 0,2,4,6) and at x=1 (corners 1,3,5,7).
            m_Indices[24] = 2;
            m_Indices[25] = 0;
            m_Indices[26] = 6;
            m_Indices[27] = 6;
            m_Indices[28] = 0;
            m_Indices[29] = 4;
            m_Indices[30] = 7;
            m_Indices[31] = 5;
            m_Indices[32] = 1;
            m_Indices[33] = 1;
            m_Indices[34] = 3;
            m_Indices[35] = 7;
        }

        public override void Draw(GameTime p_GT)
        {
            // The primitive count is 36 / 3 = 12. No effect is applied here, so whatever the
            // caller set on the device is used.
            TWObject.GfxDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, m_Vertices, 0, m_Vertices.Length, m_Indices,
                0, m_Indices.Length / 3);
        }
    }
}
