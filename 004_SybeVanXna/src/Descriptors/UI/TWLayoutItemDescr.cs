/*
 * Describes one UI layout item: a position rectangle, colors, texts, texture names, tags,
 * sprite-map settings and a stacking index, plus a name-keyed tree of child items, each linked
 * back through Parent. LoadFromNode and SaveToNode map these fields to XML attributes and recurse
 * into a "children" element with one element per child. CopyFrom rebuilds the child tree as new
 * items. AbsolutePosition walks up the Parent links, so the Parent set during a load or copy
 * decides where an item lands on screen.
 */
using System;
using System.Xml;


namespace SybeVan.Xna.Descriptors.UI
{
	public class TWLayoutItemDescr : TWBaseDescriptor
	{
	    public bool PreserveTextureSize = false;

	    /// <summary>
	    /// Stacking index, written and read as the "index" attribute; it stays 0 when the attribute
	    /// is absent.
	    /// </summary>
	    public int Index = 0;

	    /// <summary>
	    /// Hands out the live dictionary, not a copy, so adding or removing through it changes this
	    /// item's children.
	    /// </summary>
	    public TWDictionary<TWLayoutItemDescr> Children
	    {
	        get { return m_Children; }
	    }

	    /// <summary>
	    /// Not written to XML; LoadFromNode and CopyFrom set it on each child they create, and a
	    /// root item keeps whatever the caller assigns.
	    /// </summary>
	    public TWLayoutItemDescr Parent { get; set; }

	    /// <summary>
	    /// Rectangle is a struct, so tmp is a copy and Offset leaves Position unchanged. The
	    /// location is added recursively up to the root, and the size stays unchanged. Example: a
	    /// parent at (10,20) under a root at (100,0), with a child at (5,5), gives the child
	    /// (115,25).
	    /// </summary>
	    public Microsoft.Xna.Framework.Rectangle AbsolutePosition
	    {
	        get
	        {
	            var tmp = Position;
                if (Parent != null) tmp.Offset(Parent.AbsolutePosition.Location);
                return tmp;
	        }
	    }
        /// <summary>
        /// These write into the Position field in place, which works because Position is a field
        /// and not a property that returns a copy.
        /// </summary>
        public int X { get { return this.Position.X; } set { this.Position.X = value; } }
        public int Y { get { return this.Position.Y; } set { this.Position.Y = value; } }
        public int Width { get { return this.Position.Width; } set { this.Position.Width = value; } }
        public int Height { get { return this.Position.Height; } set { this.Position.Height = value; } }

	    protected TWDictionary<TWLayoutItemDescr> m_Children = new TWDictionary<TWLayoutItemDescr>();

        /// <summary>
        /// Empty means zero location and zero size until loaded or set.
        /// </summary>
        public Microsoft.Xna.Framework.Rectangle Position = Microsoft.Xna.Framework.Rectangle.Empty;
        public Microsoft.Xna.Framework.Color ForeColor = Microsoft.Xna.Framework.Color.Black;
        public Microsoft.Xna.Framework.Color AltColor = Microsoft.Xna.Framework.Color.Black;
        /// <summary>
        /// White with alpha 0, so fully transparent by default.
        /// </summary>
        public Microsoft.Xna.Framework.Color BackColor = new Microsoft.Xna.Framework.Color(255, 255, 255, 0);
        public bool Visible = true;
        public string Text = "";
        public string AltText = "";
        public string Verb = "";
        public string Texture = "";
        public string AltTexture = "";
        public string Tag0 = "";
        public string Tag1 = "";
        public string Tag2 = "";
        public string Tag3 = "";
        public int SpriteMapCols = 1;
        public int SpriteMapRows = 1;
        public int AnimSpeed = 1;

        /// <summary>
        /// Parent is saved and restored around the base copy, so this item keeps its own place in
        /// the tree whatever the base copies. When the source is a layout item, the existing
        /// children are dropped and rebuilt as new items with this as their Parent; otherwise only
        /// the base copy runs and the children are kept.
        /// </summary>
        public override bool CopyFrom(TWBaseDescriptor p_Src)
		{
			TWLayoutItemDescr src = p_Src as TWLayoutItemDescr;

            var parent = Parent;
            bool rc = base.CopyFrom(p_Src);
            Parent = parent;

            if (src != null)
            {
                m_Children.Clear();

                foreach (TWLayoutItemDescr ld in src.m_Children.Values)
                {
                    TWLayoutItemDescr ldnew = new TWLayoutItemDescr();
                    // Recurses through the whole subtree; Parent is assigned after this call so
                    // the restore inside CopyFrom cannot overwrite it.
                    ldnew.CopyFrom(ld);
                    ldnew.Parent = this;
                    this.m_Children.Add(ldnew.Name, ldnew);
                }
            }
			return rc;
		}

		/// <summary>
		/// Empty strings are omitted, and a load then keeps the "" default; the name, class name,
		/// colors, geometry, sprite settings and index are written every time. A "children" element
		/// is appended even when there are no children, and the method returns true.
		/// </summary>
		public override bool SaveToNode(XmlElement p_Node)
		{
			p_Node.SetAttribute("name", this.Name);
			p_Node.SetAttribute("classname", this.ClassName);

			if (this.Text != "") p_Node.SetAttribute("text", this.Text);
            if (this.AltText != "") p_Node.SetAttribute("alttext", this.AltText);
			if (this.Verb != "") p_Node.SetAttribute("verb", this.Verb);
			if (this.Texture != "") p_Node.SetAttribute("texture", this.Texture);
			if (this.AltTexture != "") p_Node.SetAttribute("alttexture", this.AltTexture);
			if (this.Tag0 != "") p_Node.SetAttribute("tag0", this.Tag0);
			if (this.Tag1 != "") p_Node.SetAttribute("tag1", this.Tag1);
			if (this.Tag2 != "") p_Node.SetAttribute("tag2", this.Tag2);
			if (this.Tag3 != "") p_Node.SetAttribute("tag3", this.Tag3);

			p_Node.SetAttribute("fgcolor", TWHelper.ColorToString(this.ForeColor));
			p_Node.SetAttribute("bgcolor", TWHelper.ColorToString(this.BackColor));
			p_Node.SetAttribute("altcolor", TWHelper.ColorToString(this.AltColor));

			p_Node.SetAttribute("x", this.X.ToString());
			p_Node.SetAttribute("y", this.Y.ToString());
			p_Node.SetAttribute("width", this.Width.ToString());
			p_Node.SetAttribute("height", this.Height.ToString());

			p_Node.SetAttribute("spritemap_rows", this.SpriteMapRows.ToString());
			p_Node.SetAttribute("spritemap_cols", this.SpriteMapCols.ToString());
			p_Node.SetAttribute("anim_speed", this.AnimSpeed.ToString());
            
            // save stacking index
            p_Node.SetAttribute("index", this.Index.ToString());

			// child items
            XmlElement childs = p_Node.OwnerDocument.CreateElement("children");
            p_Node.AppendChild(childs);
            foreach (TWLayoutItemDescr ld in this.m_Children.Values)
            {
                XmlElement childNode = childs.OwnerDocument.CreateElement("item");
                // A child node is appended only when its own save succeeds; for this class that is
                // always the case.
                if (ld.SaveToNode(childNode))
                {
                    childs.AppendChild(childNode);
                }
            }

			return true;
		}

        /// <summary>
        /// An attribute that is absent leaves the current value in place, so loading into a reused
        /// item keeps earlier values for those fields; the children, however, are always cleared
        /// first. The method returns true whatever the attributes hold.
        /// </summary>
        public override bool LoadFromNode(XmlElement p_Node)
		{
			bool rc = true;

			if (p_Node.HasAttribute("name")) this.Name = p_Node.GetAttribute("name");
			if (p_Node.HasAttribute("classname")) this.ClassName = p_Node.GetAttribute("classname");

			if (p_Node.HasAttribute("text")) this.Text = p_Node.GetAttribute("text");
            if (p_Node.HasAttribute("alttext")) this.AltText = p_Node.GetAttribute("alttext");
			if (p_Node.HasAttribute("verb")) this.Verb = p_Node.GetAttribute("verb");

			if (p_Node.HasAttribute("texture")) this.Texture = p_Node.GetAttribute("texture");
			if (p_Node.HasAttribute("alttexture")) this.AltTexture = p_Node.GetAttribute("alttexture");
			if (p_Node.HasAttribute("tag0")) this.Tag0 = p_Node.GetAttribute("tag0");
			if (p_Node.HasAttribute("tag1")) this.Tag1 = p_Node.GetAttribute("tag1");
			if (p_Node.HasAttribute("tag2")) this.Tag2 = p_Node.GetAttribute("tag2");
			if (p_Node.HasAttribute("tag3")) this.Tag3 = p_Node.GetAttribute("tag3");

			if (p_Node.HasAttribute("fgcolor")) this.ForeColor = TWHelper.ParseColor(p_Node.GetAttribute("fgcolor"));
			if (p_Node.HasAttribute("bgcolor")) this.BackColor = TWHelper.ParseColor(p_Node.GetAttribute("bgcolor"));
			if (p_Node.HasAttribute("altcolor")) this.AltColor = TWHelper.ParseColor(p_Node.GetAttribute("altcolor"));

			if (p_Node.HasAttribute("x")) this.X = TWHelper.ParseInt(p_Node.GetAttribute("x"));
			if (p_Node.HasAttribute("y")) this.Y = TWHelper.ParseInt(p_Node.GetAttribute("y"));
			if (p_Node.HasAttribute("width")) this.Width = TWHelper.ParseInt(p_Node.GetAttribute("width"));
			if (p_Node.HasAttribute("height")) this.Height = TWHelper.ParseInt(p_Node.GetAttribute("height"));

			if (p_Node.HasAttribute("spritemap_rows")) this.SpriteMapRows = TWHelper.ParseInt(p_Node.GetAttribute("spritemap_rows"));
			if (p_Node.HasAttribute("spritemap_cols")) this.SpriteMapCols = TWHelper.ParseInt(p_Node.GetAttribute("spritemap_cols"));
			if (p_Node.HasAttribute("anim_speed")) this.AnimSpeed = TWHelper.ParseInt(p_Node.GetAttribute("anim_speed"));

            // load stacking index
            if (p_Node.HasAttribute("index")) this.Index = TWHelper.ParseInt(p_Node.GetAttribute("index"));

            // load chld items if present
            m_Children.Clear();
            // Takes the first direct child element named "children"; any later ones are ignored.
            XmlElement childs = p_Node.SelectSingleNode("children") as XmlElement;
            if (childs != null)
            {
                // Comments and other nodes between the items are passed over.
                childs = childs.SelectSingleNode("*") as XmlElement;
                // Steps only over element siblings through the XPath axis, and does not check the
                // element name, so any element under "children" is loaded as an item.
                while (childs != null)
                {
                    TWLayoutItemDescr ld = new TWLayoutItemDescr();
                    if (ld.LoadFromNode(childs))
                    {
                        // When names repeat, the first child with that name is kept and later ones
                        // are dropped.
                        if (!this.m_Children.ContainsKey(ld.Name))
                        {
                            this.m_Children.Add(ld.Name, ld);
                            ld.Parent = this;
                        }
                    }
                    childs = childs.SelectSingleNode("following-sibling::*") as XmlElement;
                }
            }

			return rc;
		}
	}
}
