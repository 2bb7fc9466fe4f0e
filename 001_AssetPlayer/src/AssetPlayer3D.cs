/*
 * Previews the selector's current 3D asset: a cube texture is unfolded onto the screen as a cross
 * of six squares, and a model is drawn with its basic effects from a camera that frames all of its
 * meshes. The cube's faces are copied once into m_CubeFaces on the first draw and reused on later
 * draws without reading the selector's cube again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AssetPlayer
{
    /// <summary>
    /// The other part of the player: cube textures and models.
    /// </summary>
    public partial class AssetPlayer
    {
        /// <summary>
        /// Copies of the six cube faces as plain textures, indexed by CubeMapFace value.
        /// </summary>
        private Texture2D[] m_CubeFaces;

        /// <summary>
        /// The six faces laid out flat as a cross: +Y on top, then -X, +Z, +X, -Z, and -Y below.
        /// </summary>
        private void DrawTextureCube()
        {
            TextureCube l_Cube = m_Selector.CubeTexture;
            if (m_CubeFaces == null)
            {
                m_CubeFaces = new Texture2D[6];
                // One buffer serves all six faces because every face is Size by Size; each face is
                // uploaded by SetData before the next GetData overwrites the buffer.
                Color[] l_Pixels = new Color[l_Cube.Size * l_Cube.Size];
                for (int i = 0; i < 6; i++)
                {
                    // The cast uses XNA's face numbering: PositiveX 0, NegativeX 1, PositiveY 2,
                    // NegativeY 3, PositiveZ 4, NegativeZ 5.
                    l_Cube.GetData((CubeMapFace)i, l_Pixels);
                    m_CubeFaces[i] = new Texture2D(GraphicsDevice, l_Cube.Size, l_Cube.Size);
                    m_CubeFaces[i].SetData(l_Pixels);
                }
            }
            // Column and row of each face in a 4 by 3 grid, by face index: +X at (2,1), -X at
            // (0,1), +Y at (1,0), -Y at (1,2), +Z at (1,1), -Z at (3,1).
            int[] l_Cols = { 2, 0, 1, 1, 1, 3 };
            int[] l_Rows = { 1, 1, 0, 2, 1, 1 };
            Viewport l_Viewport = m_Graphics.GraphicsDevice.Viewport;
            // Largest square that fits the grid: 800x600 gives min(200, 200) = 200, and 1280x720
            // gives min(320, 240) = 240.
            int l_Size = Math.Min(l_Viewport.Width / 4, l_Viewport.Height / 3);
            // Subtraction binds tighter than the shift, so this halves the spare width: (1280 -
            // 960) >> 1 = 160.
            int l_Left = l_Viewport.Width - 4 * l_Size >> 1;
            int l_Top = l_Viewport.Height - 3 * l_Size >> 1;
            spriteBatch.Begin();
            for (int i = 0; i < 6; i++)
            {
                spriteBatch.Draw(m_CubeFaces[i], new Rectangle(l_Left + l_Cols[i] * l_Size, l_Top + l_Rows[i] * l_Size, l_Size, l_Size), Color.White);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Each mesh is drawn with its BasicEffect, from a view that frames the meshes' bounding
        /// spheres.
        /// </summary>
        private void DrawModel()
        {
            Model l_Model = m_Selector.Model;
            Matrix[] l_Bones = new Matrix[l_Model.Bones.Count];
            l_Model.CopyAbsoluteBoneTransformsTo(l_Bones);

            BoundingSphere l_Bounds = new BoundingSphere();
            for (int i = 0; i < l_Model.Meshes.Count; i++)
            {
                BoundingSphere l_Sphere = l_Model.Meshes[i].BoundingSphere.Transform(l_Bones[l_Model.Meshes[i].ParentBone.Index]);
                // The first sphere replaces the empty default so the origin is not merged in; a
                // model without meshes keeps a zero sphere at the origin.
                l_Bounds = i == 0 ? l_Sphere : BoundingSphere.CreateMerged(l_Bounds, l_Sphere);
            }
            // The floor keeps the near plane above zero, which the perspective projection
            // requires. Radius 2 puts the camera 6 units along +Z from the centre, near 0.2 and
            // far 20.
            float l_Radius = Math.Max(l_Bounds.Radius, 0.01f);
            Matrix l_View = Matrix.CreateLookAt(l_Bounds.Center + new Vector3(0, 0, l_Radius * 3), l_Bounds.Center, Vector3.Up);
            Matrix l_Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, m_Graphics.GraphicsDevice.Viewport.AspectRatio, l_Radius * 0.1f, l_Radius * 10);

            foreach (ModelMesh l_Mesh in l_Model.Meshes)
            {
                foreach (Effect l_Effect in l_Mesh.Effects)
                {
                    // Meshes with other effect types are still drawn, with whatever matrices their
                    // effects already hold.
                    BasicEffect l_Basic = l_Effect as BasicEffect;
                    if (l_Basic != null)
                    {
                        l_Basic.EnableDefaultLighting();
                        l_Basic.World = l_Bones[l_Mesh.ParentBone.Index];
                        l_Basic.View = l_View;
                        l_Basic.Projection = l_Projection;
                    }
                }
                l_Mesh.Draw();
            }
        }
    }
}
