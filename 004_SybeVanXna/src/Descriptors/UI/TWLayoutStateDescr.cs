/*
 * Describes one UI layout state: a name plus a main frame item that defaults to a 1280 by 720
 * frame with a white foreground. It can be copied from another descriptor, read from an XML
 * element with a "mainframe" child, and written back the same way. NextState and PrevState can
 * link states into a chain, but they are neither copied nor serialized here.
 */
using Microsoft.Xna.Framework;
using System.Xml;

namespace SybeVan.Xna.Descriptors.UI
{
    public class TWLayoutStateDescr : TWBaseDescriptor
    {
        public TWLayoutItemDescr MainFrame
        {
            get { return m_MainFrame; }
        }

        protected TWLayoutItemDescr m_MainFrame = new TWLayoutItemDescr();

        public TWLayoutStateDescr NextState = null;
        public TWLayoutStateDescr PrevState = null;

        public TWLayoutStateDescr()
        {
            MainFrame.Width = 1280;
            MainFrame.Height = 720;
            MainFrame.ForeColor = Color.White;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Base fields are copied first. The frame is copied only when the source is also a layout
        /// state, and the base result is returned in either case.
        /// </summary>
        public override bool CopyFrom(TWBaseDescriptor p_Src)
        {
            bool l_Res = base.CopyFrom(p_Src);

            TWLayoutStateDescr l_Src = p_Src as TWLayoutStateDescr;
            if (l_Src != null)
            {
                MainFrame.CopyFrom(l_Src.MainFrame);
            }

            return l_Res;
        }

        /// <summary>
        /// The result reflects only the mainframe child. A node that has a name but no mainframe
        /// returns false and leaves the constructor's frame defaults in place.
        /// </summary>
        public override bool LoadFromNode(XmlElement p_Node)
        {
            bool l_Res = false;

            // load name attrib
            if (p_Node.HasAttribute("name"))
                Name = p_Node.GetAttribute("name");

            XmlElement l_Node = p_Node.SelectSingleNode("mainframe") as XmlElement;
            
            if (l_Node != null)
            {
                // mainframe found, load info into mainframe descr
                l_Res = m_MainFrame.LoadFromNode(l_Node);
            }

            return l_Res;
        }

        /// <summary>
        /// The name attribute is always set, but the mainframe child is appended only when its own
        /// save succeeded.
        /// </summary>
        public override bool SaveToNode(XmlElement p_Node)
        {
            bool l_Res = true;

            //set name attribute
            p_Node.SetAttribute("name", Name);

            // create new mainframe node
            XmlElement l_Node = p_Node.OwnerDocument.CreateElement("mainframe");

            // save things to mainframe node
            l_Res = m_MainFrame.SaveToNode(l_Node);

            // add mainframe node to state node
            if(l_Res)
                p_Node.AppendChild(l_Node);

            return l_Res;
        }
    }
}
