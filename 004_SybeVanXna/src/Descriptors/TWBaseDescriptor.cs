using System.Reflection;
using System.Xml;

namespace SybeVan.Xna.Descriptors
{
    /// <summary>
    /// Describes an object to create: its name, its class name and named parameters, saved to and
    /// loaded from the attributes of an XML element.
    /// </summary>
    public class TWBaseDescriptor
    {
        public string Name = "";
        public string ClassName = "";
        public TWDictionary<string> Params = new TWDictionary<string>();

        public bool HasParam(string p_Name)
        {
            return Params.ContainsKey(p_Name);
        }

        public string GetParam(string p_Name, string p_Default)
        {
            string l_Value;
            return Params.TryGetValue(p_Name, out l_Value) ? l_Value : p_Default;
        }

        /// <summary>
        /// Read with TWHelper.ParseBool: only "false" and "0" are false.
        /// </summary>
        public bool GetParamAsBool(string p_Name, bool p_Default)
        {
            return HasParam(p_Name) ? TWHelper.ParseBool(Params[p_Name]) : p_Default;
        }

        public virtual void Clear()
        {
            Name = "";
            ClassName = "";
            Params.Clear();
        }

        /// <summary>
        /// Copies every public field and settable property that this descriptor shares with p_Src.
        /// The parameters go into this descriptor's own dictionary.
        /// </summary>
        public virtual bool CopyFrom(TWBaseDescriptor p_Src)
        {
            TWDictionary<string> l_Params = Params;
            foreach (FieldInfo l_Field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (l_Field.DeclaringType.IsInstanceOfType(p_Src))
                    l_Field.SetValue(this, l_Field.GetValue(p_Src));
            }
            foreach (PropertyInfo l_Prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (l_Prop.CanRead && l_Prop.GetSetMethod() != null && l_Prop.DeclaringType.IsInstanceOfType(p_Src))
                    l_Prop.SetValue(this, l_Prop.GetValue(p_Src, null), null);
            }
            Params = l_Params;
            Params.Clear();
            foreach (string l_Key in p_Src.Params.Keys)
            {
                Params[l_Key] = p_Src.Params[l_Key];
            }
            return true;
        }

        public virtual bool SaveToNode(XmlElement p_Node)
        {
            p_Node.SetAttribute("name", Name);
            p_Node.SetAttribute("classname", ClassName);
            foreach (string l_Key in Params.Keys)
            {
                p_Node.SetAttribute(l_Key, Params[l_Key]);
            }
            return true;
        }

        /// <summary>
        /// Takes name and classname; every other attribute becomes a parameter. False without a
        /// name.
        /// </summary>
        public virtual bool LoadFromNode(XmlElement p_Node)
        {
            Clear();
            foreach (XmlAttribute l_Attr in p_Node.Attributes)
            {
                if (l_Attr.Name == "name")
                    Name = l_Attr.Value;
                else if (l_Attr.Name == "classname")
                    ClassName = l_Attr.Value;
                else
                    Params[l_Attr.Name] = l_Attr.Value;
            }
            return Name != "";
        }
    }
}
