/*
 * Camera descriptor that adds a second renderable-object descriptor for the look-at target, filled
 * from an optional LookAt child element of the same XML node.
 */
using System.Xml;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.Descriptors.TW3D
{
    public class TWCameraDescr : TWRenderableObjectDescr
    {
        protected TWRenderableObjectDescr m_LookAt = new TWRenderableObjectDescr();
        public TWRenderableObjectDescr LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        public override bool LoadFromNode(XmlElement p_Node)
        {
            XmlElement el = p_Node.SelectSingleNode("LookAt") as XmlElement;
            if (el != null)
            {
                m_LookAt.LoadFromNode(el);
            }            
            // The look-at load result is not used; only the base load decides the return value.
            return base.LoadFromNode(p_Node);
        }
    }
}
