/*
 * Wraps an XNA Model as a renderable object drawn with its TWWorld's active camera. The model,
 * texture and effect come from TWObject.ResMgr: the name setters pick up a resource that is
 * already cached, while Init loads the named resources and puts the effect onto every mesh part.
 * Draw sets up each mesh's effects: a BasicEffect gets default lighting, the matrices and an
 * optional texture, and any other effect gets World, View and Projection parameters, then the
 * first material's parameters. A static helper computes a model's bounding box from its mesh
 * spheres.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using SybeVan.Xna.Descriptors.TW3D;
using SybeVan.Xna.TW3D.Materials;

namespace SybeVan.Xna.TW3D
{
    public class TWModel : TWRenderableObject
    {
        /// <summary>
        /// The setter swaps m_Texture only when the name is already cached in ResMgr.Textures;
        /// otherwise the previous texture stays until Init or LoadTexture supplies one.
        /// </summary>
        public string TextureName
        { 
            get { return m_TextureName; }
            set 
            {
                m_TextureName = value; 
                if(TWObject.ResMgr.Textures.ContainsKey(value))
                    m_Texture= TWObject.ResMgr.Textures[value];
            }
        }

        public string ModelName
        {
            get { return m_ModelName; }
            set 
            { 
                m_ModelName = value;
                if (TWObject.ResMgr.Models.ContainsKey(value))
                    m_Model = TWObject.ResMgr.Models[value];
            }
        }





		public Texture2D m_Texture = null;
        public Model m_Model = null;
        public Effect m_Effect = null;

        /// <summary>
        /// Draw reads only the first entry, and only for effects that are not a BasicEffect.
        /// </summary>
        internal List<TWBaseMaterial> Materials = new List<TWBaseMaterial>();

        protected string m_ModelName = "";
        protected string m_TextureName = "";

        /// <summary>
        /// When true, each mesh is placed by its bone's absolute transform times the world matrix;
        /// when false, every mesh gets the world matrix alone.
        /// </summary>
        public bool UseAbsoluteBoneTransform = true;
        public string EffectName = "";

        public TWModel(TWWorld p_World)
            : base(p_World)
        {
        }

        public TWModel() 
        {

        }


        #region Initialization

        /// <summary>
        /// The model is loaded before the effect because SetEffect does nothing without a model.
        /// </summary>
        public override bool Init()
        {       
            if (!String.IsNullOrEmpty(ModelName))
            {
                m_Model = TWObject.ResMgr.LoadModel(ModelName);
            }

            if (!String.IsNullOrEmpty(TextureName))
            {
                m_Texture = TWObject.ResMgr.LoadTexture(TextureName);
            }

            if (!String.IsNullOrEmpty(EffectName))
            {
                SetEffect(TWObject.ResMgr.LoadEffect(EffectName));
            }

            return base.Init();
        }

		/// <summary>
		/// Returns false and leaves ModelName unchanged when loading gives null. On success the
		/// ModelName setter runs too, and it may reassign m_Model from the ResMgr cache.
		/// </summary>
		public bool Load(String p_Model)
		{
			bool rc = false;

            m_Model = TWObject.ResMgr.LoadModel(p_Model);
            if (m_Model != null)
            {
                ModelName = p_Model;
                rc = true;
            }

			return rc;
		}

		public override void Draw(GameTime p_GT)
		{
		    if (m_Model == null)
               return;

            // Allocated on every draw call, sized to the bone count.
            Matrix[] boneTransforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            Matrix TransformedWorldMatrix = new Matrix();

		    foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {

                    if (UseAbsoluteBoneTransform)
                    {
                        // Bone transform first, then world. Example: a bone translating by (0,1,0)
                        // and a world translating by (5,0,0) put the mesh origin at (5,1,0).
                        Matrix.Multiply(ref boneTransforms[mesh.ParentBone.Index], ref m_WorldMatrix,
                                        out TransformedWorldMatrix);
                    }
                    else
                    {
                        TransformedWorldMatrix = m_WorldMatrix;
                    }
                    
                    var basicEffect =  effect as BasicEffect;
                    // Any effect other than a BasicEffect is expected to expose parameters named
                    // World, View and Projection.
                    if(basicEffect == null)
                    {
                        // offload rendering to material
                        effect.Parameters["World"].SetValue(TransformedWorldMatrix);
                        effect.Parameters["View"].SetValue(m_World.m_ActiveCam.m_ViewMatrix);
                        effect.Parameters["Projection"].SetValue(m_World.m_ActiveCam.m_ProjMatrix);

                        if (Materials.Count > 0)
                            Materials[0].SetEffectParameters(effect);
                    }
                    else
                    {
                        // Enabled on every draw, which overrides any lighting set on the effect
                        // elsewhere.
                        basicEffect.EnableDefaultLighting();

                        basicEffect.World = TransformedWorldMatrix;
                        basicEffect.View = m_World.m_ActiveCam.m_ViewMatrix;
                        basicEffect.Projection = m_World.m_ActiveCam.m_ProjMatrix;

                        // With no texture, the effect keeps whatever texture and texture setting
                        // it already had.
                        if (m_Texture != null)
                        {
                            basicEffect.Texture = m_Texture;
                            basicEffect.TextureEnabled = true;
                        }

                    }

                }
                
                // Drawn once all of the mesh's effects are set up.
                mesh.Draw();       
            }
		}

        /// <summary>
        /// Every mesh part gets the same effect instance. The call does nothing when there is no
        /// model or no effect, so calling it before the model loads has no effect. After the swap,
        /// Draw takes the non-BasicEffect path unless e is a BasicEffect.
        /// </summary>
        public virtual void SetEffect(Effect e)
        {
            if (m_Model == null || e == null)
                return;

            m_Effect = e;
            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    part.Effect = e;
                }
            }

        }

        /// <summary>
        /// Starts from a zero box that the first mesh replaces, so a model with no meshes yields a
        /// point box at the origin. Each sphere is moved into model space and boxed, so the result
        /// encloses the spheres, not the exact geometry; for example, a radius-2 sphere at the
        /// origin with an identity bone gives (-2,-2,-2) to (2,2,2).
        /// </summary>
        public static BoundingBox GetBoundingBoxFromModel(Model model)
        {
            BoundingBox bb = new BoundingBox(new Vector3(0,0,0),new Vector3(0,0,0));
            // Each mesh's sphere is in its parent bone's space.
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                BoundingBox meshBox = BoundingBox.CreateFromSphere(model.Meshes[i].BoundingSphere.Transform(boneTransforms[model.Meshes[i].ParentBone.Index]));
                bb = (i == 0) ? meshBox : BoundingBox.CreateMerged(bb, meshBox);
            }

            return bb;
        }

        #endregion
	} 

}
