using System.Xml;
using Microsoft.Xna.Framework;

namespace SybeVan.Xna.Descriptors.TW3D
{
    /// <summary>
    /// An object's element in a world file: name, classname, position "(x;y;z)", and its other
    /// attributes as parameters.
    /// </summary>
    public class TWRenderableObjectDescr : TWBaseDescriptor
    {
        public Vector3 Position = Vector3.Zero;

        public override bool SaveToNode(XmlElement p_Node)
        {
            p_Node.SetAttribute("position", "(" + Position.X + ";" + Position.Y + ";" + Position.Z + ")");
            return base.SaveToNode(p_Node);
        }

        public override bool LoadFromNode(XmlElement p_Node)
        {
            bool l_Res = base.LoadFromNode(p_Node);
            Position = Vector3.Zero;
            if (HasParam("position"))
            {
                Position = TWHelper.ParseVector3(Params["position"]);
                Params.Remove("position");
            }
            return l_Res;
        }
    }
}
