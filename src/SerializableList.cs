/*
 * A List that XmlSerializer writes as one element per item, each through the item type's
 * serializer. The wrapper element is left to the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
public class SerializableList<T> : List<T>, IXmlSerializable
{
	public SerializableList()
	{
	}

	public SerializableList(int capacity) : base(capacity)
	{
	}

	public XmlSchema GetSchema()
	{
		return null;
	}

	// Read into a new list: the items saved, not added after those a constructor put in.
	public void ReadXml(XmlReader reader)
	{
		XmlSerializer itemSerializer = new XmlSerializer(typeof(T));
		// An empty element has no children or end tag, so reading stops right after it.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();
		if (wasEmpty)
			return;
		reader.MoveToContent();
		// MoveToContent skips whitespace, and the first non-element node, normally the end tag,
		// ends the loop.
		while (reader.NodeType == XmlNodeType.Element)
		{
			Add((T)itemSerializer.Deserialize(reader));
			reader.MoveToContent();
		}
		// Consumes the list's own end tag.
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlSerializer itemSerializer = new XmlSerializer(typeof(T));
		foreach (T item in this)
			itemSerializer.Serialize(writer, item);
	}
}
