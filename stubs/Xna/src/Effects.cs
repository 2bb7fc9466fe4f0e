// Stand-in for Microsoft's XNA framework: effects and models. An effect is kept as loaded; its
// parameters and techniques give a named entry for each name asked and keep the last value set.
// Drawing a mesh applies its effects' passes and hands its parts to the device, which draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class EffectParameter
    {
        private object m_Value;
        public string Name { get; private set; }
        internal EffectParameter(string p_Name) { Name = p_Name; }

        public void SetValue(bool p_Value) { m_Value = p_Value; }
        public void SetValue(int p_Value) { m_Value = p_Value; }
        public void SetValue(float p_Value) { m_Value = p_Value; }
        public void SetValue(Vector2 p_Value) { m_Value = p_Value; }
        public void SetValue(Vector3 p_Value) { m_Value = p_Value; }
        public void SetValue(Vector4 p_Value) { m_Value = p_Value; }
        public void SetValue(Matrix p_Value) { m_Value = p_Value; }
        public void SetValue(Matrix[] p_Value) { m_Value = p_Value; }
        public void SetValue(Texture p_Value) { m_Value = p_Value; }

        public int GetValueInt32() { return (int)m_Value; }
        public float GetValueSingle() { return (float)m_Value; }
        public Vector3 GetValueVector3() { return (Vector3)m_Value; }
        public Matrix GetValueMatrix() { return (Matrix)m_Value; }
        public Texture2D GetValueTexture2D() { return (Texture2D)m_Value; }
        public TextureCube GetValueTextureCube() { return (TextureCube)m_Value; }
    }

    /// <summary>Gives the entry of each name asked, made on first use.</summary>
    public abstract class EffectNamedCollection<T>
    {
        private Dictionary<string, T> m_Items = new Dictionary<string, T>();
        private Func<string, T> m_Make;
        internal EffectNamedCollection(Func<string, T> p_Make) { m_Make = p_Make; }

        /// <summary>
        /// Any name gives an entry here, made and kept on first use; XNA's parameter and technique
        /// collections return null for a name the effect does not define, so a null check on the
        /// result never fires in this stub.
        /// </summary>
        public T this[string p_Name]
        {
            get
            {
                T l_Item;
                if (!m_Items.TryGetValue(p_Name, out l_Item))
                    m_Items[p_Name] = l_Item = m_Make(p_Name);
                return l_Item;
            }
        }
    }

    public class EffectParameterCollection : EffectNamedCollection<EffectParameter>
    {
        internal EffectParameterCollection() : base(n => new EffectParameter(n)) { }
    }

    public class EffectPass
    {
        public string Name { get; private set; }
        internal EffectPass(string p_Name) { Name = p_Name; }
        /// <summary>
        /// Sets no device state in this stub; XNA's Apply binds the pass's shaders and parameter
        /// values to the device.
        /// </summary>
        public void Apply() { }
    }

    public class EffectTechnique
    {
        public string Name { get; private set; }
        public ReadOnlyCollection<EffectPass> Passes { get; private set; }
        internal EffectTechnique(string p_Name)
        {
            Name = p_Name;
            // Every technique has just this one pass, whatever the effect code holds; XNA builds
            // the passes from the compiled effect.
            Passes = new List<EffectPass> { new EffectPass("P0") }.AsReadOnly();
        }
    }

    public class EffectTechniqueCollection : EffectNamedCollection<EffectTechnique>
    {
        internal EffectTechniqueCollection() : base(n => new EffectTechnique(n)) { }
    }

    public class Effect : GraphicsResource
    {
        private EffectTechnique m_CurrentTechnique;
        internal byte[] m_Code;

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }

        public EffectTechnique CurrentTechnique
        {
            // With none set, this gives a technique made under the name Default; XNA starts with
            // the effect's first technique.
            get { return m_CurrentTechnique ?? (m_CurrentTechnique = Techniques["Default"]); }
            set { m_CurrentTechnique = value; }
        }

        public Effect(GraphicsDevice p_Device, byte[] p_Code)
        {
            GraphicsDevice = p_Device;
            m_Code = p_Code;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
        }
    }

    public class BasicEffect : Effect
    {
        public BasicEffect(GraphicsDevice p_Device) : base(p_Device, new byte[0])
        {
            // SpecularColor and SpecularPower stay zero here, whereas XNA's BasicEffect starts
            // them at white and 16.
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool LightingEnabled { get; set; }
        public bool VertexColorEnabled { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public float SpecularPower { get; set; }
        public float Alpha { get; set; }
        /// <summary>
        /// Only turns lighting on; XNA's version also sets up three directional lights and an
        /// ambient colour.
        /// </summary>
        public void EnableDefaultLighting() { LightingEnabled = true; }
    }

    public class ModelBone
    {
        public string Name { get; internal set; }
        public int Index { get; internal set; }
        public Matrix Transform { get; set; }
        public ModelBone Parent { get; internal set; }
        public List<ModelBone> Children { get; private set; }
        internal ModelBone() { Children = new List<ModelBone>(); }
    }

    public class ModelMeshPart
    {
        public ModelMesh ParentMesh { get; internal set; }
        public Effect Effect { get; set; }
        public VertexBuffer VertexBuffer { get; internal set; }
        public IndexBuffer IndexBuffer { get; internal set; }
        public int VertexOffset { get; internal set; }
        public int NumVertices { get; internal set; }
        public int StartIndex { get; internal set; }
        public int PrimitiveCount { get; internal set; }
        public object Tag { get; set; }
    }

    public class ModelMesh
    {
        public string Name { get; internal set; }
        public ModelBone ParentBone { get; internal set; }
        public BoundingSphere BoundingSphere { get; set; }
        public List<ModelMeshPart> MeshParts { get; private set; }
        public object Tag { get; set; }
        internal GraphicsDevice m_Device;

        internal ModelMesh() { MeshParts = new List<ModelMeshPart>(); }

        /// <summary>The distinct effects of the mesh's parts, in part order.</summary>
        public ReadOnlyCollection<Effect> Effects
        {
            get { return MeshParts.Select(p => p.Effect).Where(e => e != null).Distinct().ToList().AsReadOnly(); }
        }

        public void Draw()
        {
            foreach (ModelMeshPart l_Part in MeshParts)
            {
                if (l_Part.Effect == null)
                    continue;
                foreach (EffectPass l_Pass in l_Part.Effect.CurrentTechnique.Passes)
                {
                    l_Pass.Apply();
                    if (m_Device != null)
                    {
                        m_Device.SetVertexBuffer(l_Part.VertexBuffer);
                        m_Device.Indices = l_Part.IndexBuffer;
                        m_Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, l_Part.VertexOffset, 0, l_Part.NumVertices, l_Part.StartIndex, l_Part.PrimitiveCount);
                    }
                }
            }
        }
    }

    public class Model
    {
        public List<ModelBone> Bones { get; private set; }
        public List<ModelMesh> Meshes { get; private set; }
        public ModelBone Root { get; internal set; }
        public object Tag { get; set; }

        internal Model() { Bones = new List<ModelBone>(); Meshes = new List<ModelMesh>(); }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] p_Transforms)
        {
            if (p_Transforms == null || p_Transforms.Length < Bones.Count)
                throw new ArgumentOutOfRangeException("destinationBoneTransforms");
            // Parents come before their children in the bone list.
            foreach (ModelBone l_Bone in Bones)
                p_Transforms[l_Bone.Index] = l_Bone.Parent == null ? l_Bone.Transform : l_Bone.Transform * p_Transforms[l_Bone.Parent.Index];
        }
    }
}
