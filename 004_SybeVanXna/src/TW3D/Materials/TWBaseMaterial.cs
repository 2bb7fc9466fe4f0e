using System;
using System.Collections.Generic;

// Microsoft XNA
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.TW3D.Materials
{
    //
    // SybeVan 3D Material Class
    // Contains texture data for 3D models.
    // Requires:        Microsoft XNA library
    // Date begun:      28/06/10    
    // Date end:        ongoing
    // Notes:
    //      I'm not sure this class is really needed, but it might be useful with models that have many textures.
    //
    public class TWBaseMaterial : TWRenderableObject
    {
        public Effect   Shader = null;

        public Texture2D DiffuseMap;                    // RGB channels contain the colour.
        public Texture2D NormalMap;                     // Normal vector map, only RGB is used (vertex normals for each pixel)
        public float NormalMapValue;
        public Texture2D SpecularMap;                   // Grayscale, where color channel is the amount of specular reflection.
        public Texture2D ReflectMap;                    // Texture to reflect, for simple scene mapping
        public float ReflectValue;
        public Texture2D RefractMap;                    // Refracts rather than reflects
        public float RefractValue;
        public float SpecularValue = 0.2f;              // Brightness?
        public int SpecularPower = 4;                   // Intensity of specular.

        public Color DiffuseColor = Color.White;
        public Color AmbientColor = Color.Black;
        public Color SpecularColor = Color.White;

        /// <summary>
        /// Models this material is linked to. Apply and Discard keep this list and each model's
        /// Materials list in step.
        /// </summary>
        protected List<TWModel> m_Models = new List<TWModel>();

        public TWBaseMaterial(TWWorld p_World)
        {
            m_World = p_World;
        }

        //
        // APPLY: Adds new material/model link
        //
        public void Apply(TWModel p_model )
        {
            // A duplicate Apply does nothing, so the shader is not set again.
            if (m_Models.Contains(p_model)) return;
            m_Models.Add(p_model);
            
            if( !p_model.Materials.Contains(this) )
                p_model.Materials.Add(this);

            // With no shader, the model keeps its current effect.
            if( Shader != null )
                p_model.SetEffect(Shader);
        }

        //
        // DISCARD: Removes material/model link
        //
        public void Discard(TWModel p_model)
        {
            if (!m_Models.Contains(p_model)) return;
            m_Models.Remove(p_model);
            // This only unlinks the model; its effect is left as Apply set it.
            p_model.Materials.Remove(this);
        }

        //
        // SETEFFECTPARAMETERS: Called by the model to set effect parameters.
        //
        public void SetEffectParameters(Effect p_fx)
        {
            if( DiffuseMap != null )
                p_fx.Parameters["DiffuseTexture"].SetValue(DiffuseMap);

            // Only the first light in the world is passed to the shader.
            if (m_World.Lights.Count > 0)
            {
                p_fx.Parameters["LightPosition"].SetValue(m_World.Lights[0].AbsolutePosition);
            }

            if (m_World.m_ActiveCam != null)
            {
                p_fx.Parameters["CameraPosition"].SetValue(m_World.m_ActiveCam.AbsolutePosition);
            }
        }
    }
}
