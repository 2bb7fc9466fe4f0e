using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SybeVan.Xna.Descriptors;

namespace SybeVan.Xna.TW3D.Models
{
    /// <summary>
    /// Model that stays centred on the active camera. It is textured either by a single cubemap or
    /// by six separate face textures, and the cubemap takes priority.
    /// </summary>
    public class TWSkybox : TWModel
    {
        // Empty faces until LoadTextures, so a skybox with neither a cubemap nor textures draws
        // untextured.
        private Texture2D[] m_Textures = new Texture2D[6];
        private TextureCube m_Cubemap;
        private string m_CubemapPath = "";
        private string m_TexturesPath = "";

        //
        // Constructors
        //
        public TWSkybox(TWWorld p_World)
            : base(p_World)
        {
            CastReflection = true; // allow skybox to be grabbed by reflection shader
        }

        public TWSkybox()
        {
            CastReflection = true; // allow skybox to be grabbed by reflection shader
        }

        public override bool FromDescr(TWBaseDescriptor p_Descr)
        {
            if (p_Descr.HasParam("cubemap"))
                m_CubemapPath = p_Descr.GetParam("cubemap", "");

            if (p_Descr.HasParam("textures"))
                m_TexturesPath = p_Descr.GetParam("textures", "");

            return base.FromDescr(p_Descr);
        }

        public override bool Init()
        {
            ModelName = "skybox";
            EffectName = "TWSkybox";
            // Scaled up so the box surrounds the camera.
            SetScale(100.0f, 100.0f, 100.0f);

            if(m_CubemapPath != "")
                LoadCubemap(m_CubemapPath);
            else if(m_TexturesPath != "")
                LoadTextures(m_TexturesPath);

            return base.Init();
        }

        /* loads the six textures named by p_Prefix:
         * top = prefix + "_top"
         * right = prefix + "_right"
         * left = prefix + "_left"
         * front = prefix + "_front"
         * back = prefix + "_back"
         * bottom = prefix + "_bottom"
         */
        public void LoadTextures(string p_Prefix)
        {
            // The order here must match the mesh order in the skybox model, because Draw hands out
            // textures by a running index.
            m_Textures = new Texture2D[6];
            m_Textures[0] = TWObject.ResMgr.LoadTexture(p_Prefix + "_top");
            m_Textures[1] = TWObject.ResMgr.LoadTexture(p_Prefix + "_right");
            m_Textures[2] = TWObject.ResMgr.LoadTexture(p_Prefix + "_left");
            m_Textures[3] = TWObject.ResMgr.LoadTexture(p_Prefix + "_front");
            m_Textures[4] = TWObject.ResMgr.LoadTexture(p_Prefix + "_back");
            m_Textures[5] = TWObject.ResMgr.LoadTexture(p_Prefix + "_bottom");
        }

        /*
         * sets the right cubemap texture by name
         */
        public void LoadCubemap(string p_TextureName)
        {
            m_Cubemap = TWObject.ResMgr.Load<TextureCube>("Textures/" + p_TextureName);
        }

        public override void Update(GameTime p_GT)
        {
        }

        public override void Draw(GameTime p_GT)
        {
            // center to cam pos
            Position = m_World.m_ActiveCam.AbsolutePosition;

            // Update is deliberately empty, so the world matrix is rebuilt here, after the
            // position has been moved to the camera.
            base.Update(p_GT);

            // Draw the skybox model, using the appropriate effect.
            Matrix[] l_BoneTransforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(l_BoneTransforms);

            int i = 0;
            // for each of the meshes
            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                // for each of the materials
                foreach (Effect effect in mesh.Effects)
                {
                    // compute combined worldmatrix
                    Matrix l_World = l_BoneTransforms[mesh.ParentBone.Index] * m_WorldMatrix;
                    if (m_Cubemap != null)
                    {
                        // Cubemap
                        effect.CurrentTechnique = effect.Techniques["TWSkyboxCube"];
                        effect.Parameters["xCubemap"].SetValue(m_Cubemap);
                    }
                    else
                    {
                        // textures
                        effect.CurrentTechnique = effect.Techniques["TWSkybox"];
                        // Takes one texture per effect across all meshes, so the model needs
                        // exactly six effects to match the six loaded textures.
                        effect.Parameters["xTexture"].SetValue(m_Textures[i++]);
                    }
                    effect.Parameters["xWorld"].SetValue(l_World);
                    effect.Parameters["xView"].SetValue(m_World.m_ActiveCam.m_ViewMatrix);
                    effect.Parameters["xProjection"].SetValue(m_World.m_ActiveCam.m_ProjMatrix);
                }
                mesh.Draw();
            }
        }
    }
}
