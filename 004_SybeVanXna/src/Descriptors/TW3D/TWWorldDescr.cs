/*
 * Holds a world description as five name-keyed collections (lights, models, cameras, triggers and
 * helpers) and moves it to and from XML files. Loading parses the file with an XmlDocument, clears
 * each collection, then fills it from the same-named child element of the root through
 * LoadCollection. Saving goes through XmlSerializer instead, so the written layout follows the
 * serializer's handling of the public properties, not the element walk used on load. Both methods
 * log failures through TWObject.Logs and return false rather than throwing.
 */
using System;
using System.IO;

using System.Xml;
using System.Xml.Serialization;

namespace SybeVan.Xna.Descriptors.TW3D
{
	/// <summary>
	/// serialize this to a file with the following structur:
	/// 
	/// <world>
    ///     <Lights>
    ///         <light name="...">...data...</light>
    ///         ...more lights...
    ///     </Lights>
    ///     <Models>
    ///         <model name="...">...data...</model>
    ///         ...more models...
    ///     </Models>
    ///     <Cameras>
    ///         <camera name="...">...data...</camera>
    ///         ...more cameras...
    ///     </Cameras>
    ///     <Triggers>
    ///         <trigger name="...">...data...</trigger>
    ///         ...more triggers...
    ///     </Triggers>
    /// </world>
	/// </summary>
	[XmlRoot("world")]
	public class TWWorldDescr : TWBaseDescriptor
	{
        public TWDictionary<TWLightDescr> Lights { get; set; }
        public TWDictionary<TWModelDescr> Models { get; set; }
        public TWDictionary<TWCameraDescr> Cameras { get; set; }
        public TWDictionary<TWTriggerDescr> Triggers { get; set; }
        public TWDictionary<TWHelperDescr> Helpers { get; set; }

        public TWWorldDescr()
        {
            this.ClassName = "twworld";
            this.Lights = new TWDictionary<TWLightDescr>();
            this.Models = new TWDictionary<TWModelDescr>();
            this.Cameras = new TWDictionary<TWCameraDescr>();
            this.Triggers = new TWDictionary<TWTriggerDescr>();
            this.Helpers = new TWDictionary<TWHelperDescr>();
        }

        /// <summary>
        /// Uses only the first direct child of p_Parent with the given name; if there is none, the
        /// collection stays as the caller left it. Text and comment nodes are skipped, one
        /// descriptor is built per element child, and only descriptors whose LoadFromNode returns
        /// true are added, keyed by their Name.
        /// </summary>
        void LoadCollection<TWType>(XmlElement p_Parent, String p_NodeName, TWDictionary<TWType> p_Col) where TWType : TWRenderableObjectDescr, new()
        {
            var obj = p_Parent.SelectSingleNode(p_NodeName) as XmlElement;
            XmlNode node = null;
            if (obj != null)
            {
                node = obj.FirstChild;
                while (node != null)
                {
                    var child = node as XmlElement;
                    if (child != null)
                    {
                        TWType d = new TWType();
                        if (d.LoadFromNode(child))
                        {
                            p_Col.Add(d.Name, d);
                        }
                    }

                    node = node.NextSibling;
                }
            }
        }

		public bool LoadFromFile(String p_FileName)
		{
			bool rc = true;

			try
			{
                var doc = new XmlDocument();
                // With no resolver, the document loads without fetching external resources such as
                // DTDs or external entities.
                doc.XmlResolver = null;
                doc.Load(p_FileName);

                // The collections are cleared only after the file has parsed, so a file that fails
                // to load keeps the previous contents; an exception later in this block can leave
                // some collections refilled and others cleared.
                Lights.Clear();
                LoadCollection(doc.DocumentElement, "Lights", Lights);

                Models.Clear();
                LoadCollection(doc.DocumentElement, "Models", Models);

                Cameras.Clear();
                LoadCollection(doc.DocumentElement, "Cameras", Cameras);

                Triggers.Clear();
                LoadCollection(doc.DocumentElement, "Triggers", Triggers);

                Helpers.Clear();
                LoadCollection(doc.DocumentElement, "Helpers", Helpers);
			}
			catch (Exception ex)
			{
				TWObject.Logs.TraceError("Could not load " + p_FileName + "\n" + ex.Message);
				rc = false;
			}

			return rc;
		}

		public bool SaveToFile(String p_FileName)
		{
			bool rc = true;

			try
			{
				// Built from the runtime type, so members added by a subclass are written as well.
				XmlSerializer serializer = new XmlSerializer(this.GetType());
				// The using block disposes the writer even if Serialize throws, which also flushes
				// whatever was written.
				using (TextWriter writer = new StreamWriter(p_FileName))
					serializer.Serialize(writer, this);
			}
			catch (Exception ex)
			{
				TWObject.Logs.TraceError("Could not save world to " + p_FileName + "\n" + ex.Message);
				rc = false;
			}

			return rc;
		}
	
	}
}
