/*
 * Reads one asset entry from an XML element, then hands itself to the shared resource manager for
 * loading. The element's tag name picks the asset type. Its attributes fill the name, source and
 * audio bank fields, and the loaded object is kept in a private field.
 */
using System;
using System.Xml;

namespace SybeVan.Xna.ResourceMgr
{
    public class TWAsset
    {
        public string Name = "";
        public string Src = "";
        public TWAssetType AssetType;
        public string SoundBank = "";
        public string WaveBank = "";

        private object m_LoadedAsset;

        internal bool LoadAssetFromNode(XmlElement p_Node)
        {
            // The tag name must match a TWAssetType member, ignoring case, or Enum.Parse throws.
            // For example, <Texture> and <texture> both give Texture.
            AssetType = (TWAssetType)Enum.Parse(typeof(TWAssetType), p_Node.Name, true);

            if (p_Node.HasAttribute("name"))
            {
                Name = p_Node.GetAttribute("name");
            }

            if (p_Node.HasAttribute("src"))
            {
                Src = p_Node.GetAttribute("src");
            }

            if (p_Node.HasAttribute("soundbank"))
            {
                SoundBank = p_Node.GetAttribute("soundbank");
            }

            if (p_Node.HasAttribute("wavebank"))
            {
                WaveBank = p_Node.GetAttribute("wavebank");
            }

            // A missing name falls back to the source and a missing source to the name, so
            // <texture src="rock"/> gets the Name "rock". The entry counts as valid only if a name
            // results.
            if (Name == "")
            {
                Name = Src;
            }
            else if (Src == "")
            {
                Src = Name;
            }

            return Name != "";
        }

        internal void LoadAsset()
        {
            m_LoadedAsset = TWObject.ResMgr.LoadAsset(this);
        }
    }
}
