using Microsoft.Xna.Framework;

using SybeVan.Xna.Descriptors;
using SybeVan.Xna.Descriptors.TW3D;

namespace SybeVan.Xna
{
    /// <summary>
    /// The pass a world draws: the scene itself, or its reflection or refraction.
    /// </summary>
    public enum RenderType
    {
        Default,
        Reflection,
        Refraction,
    }

    /// <summary>
    /// An object of a world: a position (relative to its parent object), a scale and a rotation,
    /// from which Update rebuilds its world matrix.
    /// </summary>
    public class TWRenderableObject : TWObject
    {
        #region Variables
        public string Name = "";
        public Vector3 Position = Vector3.Zero;
        public Quaternion Rotation = Quaternion.Identity;
        public TWRenderableObject ParentObject = null;
        public TWWorld m_World = null;
        public Matrix m_WorldMatrix = Matrix.Identity;
        public bool Visible = true;
        public bool CastReflection = false;
        public bool CastRefraction = false;

        protected Vector3 m_Scale = Vector3.One;
        #endregion

        #region Properties
        public Vector3 AbsolutePosition
        {
            get { return ParentObject == null ? Position : Position + ParentObject.AbsolutePosition; }
        }
        #endregion

        #region Constructors
        public TWRenderableObject()
        {
        }

        /// <summary>
        /// The object belongs to p_World; adding it to the world's lists is the caller's choice.
        /// </summary>
        public TWRenderableObject(TWWorld p_World)
        {
            m_World = p_World;
        }
        #endregion

        #region Methods
        public void SetScale(float p_X, float p_Y, float p_Z)
        {
            m_Scale = new Vector3(p_X, p_Y, p_Z);
        }

        /// <summary>
        /// A hidden object is never drawn; the reflection and refraction passes draw only the
        /// objects that cast them.
        /// </summary>
        public virtual bool ShouldDraw(RenderType p_Type)
        {
            if (p_Type == RenderType.Reflection)
                return Visible && CastReflection;
            if (p_Type == RenderType.Refraction)
                return Visible && CastRefraction;
            return Visible;
        }

        /// <summary>
        /// Takes the name and, from an object descriptor, the position.
        /// </summary>
        public virtual bool FromDescr(TWBaseDescriptor p_Descr)
        {
            Name = p_Descr.Name;
            TWRenderableObjectDescr l_Descr = p_Descr as TWRenderableObjectDescr;
            if (l_Descr != null)
            {
                Position = l_Descr.Position;
            }
            return true;
        }

        public virtual bool Init()
        {
            return true;
        }

        public virtual void Update(GameTime p_GT)
        {
            m_WorldMatrix = Matrix.CreateScale(m_Scale) * Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(AbsolutePosition);
        }

        public virtual void PreDraw(GameTime p_GT)
        {
        }

        public virtual void Draw(GameTime p_GT)
        {
        }
        #endregion
    }
}
