using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using SybeVan.Xna; // Contains the logging facilities


namespace SybeVan.Xna
{
  [XmlRoot("twdictionary")]
  public class TWDictionary<TWVal> : Dictionary<string, TWVal>, IXmlSerializable
  {
    #region IXmlSerializable Members

    public System.Xml.Schema.XmlSchema GetSchema()
    {
      return null;
    }

    public void ReadXml(System.Xml.XmlReader reader)
    {
      XmlSerializer valueSerializer = new XmlSerializer(typeof(TWVal));

      reader.ReadStartElement();
      while (reader.NodeType != XmlNodeType.EndElement)
      {
        reader.ReadStartElement("item");
        // The key is read after ReadStartElement has moved past the item, so it is taken from the
        // reader's current node.
        string key = reader.GetAttribute("key");
        TWVal value = (TWVal)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();
        // Add throws on a duplicate key.
        this.Add(key, value);
        reader.ReadEndElement();
        // Skips whitespace so the loop test sees the next item or the closing tag.
        reader.MoveToContent();
      }
      reader.ReadEndElement();
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
      writer.WriteStartElement("twdictionary");

      XmlSerializer valueSerializer = new XmlSerializer(typeof(TWVal));

      foreach (string key in this.Keys)
      {
        writer.WriteStartElement("item");
        writer.WriteAttributeString("key", key);
        TWVal value = this[key];
        valueSerializer.Serialize(writer, value);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    #endregion
  }
}
