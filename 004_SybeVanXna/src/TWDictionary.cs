/*
 * Makes a string-keyed Dictionary readable and writable by XmlSerializer by handling its entries
 * directly. WriteXml emits an inner twdictionary element with one item element per entry. Each
 * item carries the key as an attribute and the value serialized inside it by an XmlSerializer for
 * the value type. ReadXml walks the same shape back and adds each pair.
 */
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

      // Consumes the outer element that the calling serializer positioned the reader on.
      reader.ReadStartElement();
      // WriteXml wraps the items in an inner twdictionary element, empty when there are none.
      bool isEmpty = reader.IsEmptyElement;
      reader.ReadStartElement("twdictionary");
      reader.MoveToContent();
      // Each pass reads one item. A key that appears twice makes Add throw.
      while (!isEmpty && reader.NodeType != XmlNodeType.EndElement)
      {
        // The key is read while the reader is still on the item element.
        string key = reader.GetAttribute("key");
        reader.ReadStartElement("item");
        TWVal value = (TWVal)valueSerializer.Deserialize(reader);
        reader.ReadEndElement();
        this.Add(key, value);
        reader.MoveToContent();
      }
      if (!isEmpty)
        reader.ReadEndElement();
      // Closes the outer element, leaving the reader after this dictionary for the calling
      // serializer.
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
