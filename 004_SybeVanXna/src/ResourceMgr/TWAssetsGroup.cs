/*
 * Reads one XML group element into a list of assets and later loads them. LoadGroupFromNode must
 * run first: it sets the ID, the load priority and the asset list. LoadAssets then calls each
 * asset's LoadAsset in list order and marks the group Loaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace SybeVan.Xna.ResourceMgr
{
    #region Class TWAssetsGroup
    /// <summary>
    /// A group of assets that needs to be loaded/unloaded 
    /// The class also takes care of reading the descriptors of the assets
    /// and loading the asset accordingly.
    /// </summary>
    public class TWAssetsGroup
    {
        #region Variables
        public String ID;
        public TWLoadPriority LoadPriority = TWLoadPriority.Deferred;
        public bool Loaded;
        public List<TWAsset> Assets = new List<TWAsset>();
        #endregion

        #region Methods
        internal bool LoadGroupFromNode(XmlElement p_Node)
        {
            if (p_Node.HasAttribute("id"))
            {
                ID = p_Node.GetAttribute("id");
            }
            else
            {
                // A group without an id gets a new GUID, so the error message below still names
                // it.
                ID = Guid.NewGuid().ToString();
            }

            if (p_Node.HasAttribute("load"))
            {
                try
                {
                    // Parsing ignores case, so load="deferred" gives TWLoadPriority.Deferred; an
                    // unknown name throws and is logged, and the priority falls back to Deferred.
                    LoadPriority = (TWLoadPriority)Enum.Parse(typeof(TWLoadPriority), p_Node.GetAttribute("load"), true);
                }
                catch (Exception e)
                {
                    TWObject.Logs.TraceError("Could not parse the load property of the asset group " + ID + ":\n" + e.Message);
                    LoadPriority = TWLoadPriority.Deferred;
                }
            }

            // Only element children become assets; text and comment nodes are skipped, and assets
            // whose LoadAssetFromNode returns false are dropped without a log entry.
            foreach (XmlNode node in p_Node.ChildNodes)
            {
                XmlElement el = node as XmlElement;
                if (el != null)
                {
                    TWAsset asset = new TWAsset();
                    if (asset.LoadAssetFromNode(el))
                    {
                        Assets.Add(asset);
                    }
                }
            }
            // Returns true even when no asset could be read.
            return true;
        }

        internal void LoadAssets()
        {
            foreach (TWAsset asset in Assets)
            {
                asset.LoadAsset();
            }
            // Loaded is set after the loop without looking at any per-asset result.
            Loaded = true;
        }

        #endregion
    }
    #endregion
}
