using System.Xml;

/// <summary>
/// Turns XML text into an XMLNode tree. The children of an element sit under their tag name as an
/// XMLNodeList, its attributes under "@name" and its text under "_text".
/// </summary>
public class XMLParser {

	public XMLNode Parse(string content)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(content);
		XMLNode rootNode = new XMLNode();
		AddElement(rootNode, doc.DocumentElement);
		return rootNode;
	}

	void AddElement(XMLNode parentNode, XmlElement element)
	{
		XMLNode node = new XMLNode();
		foreach (XmlAttribute attribute in element.Attributes)
			node["@" + attribute.Name] = attribute.Value;

		string text = string.Empty;
		foreach (XmlNode child in element.ChildNodes) {
			if (child is XmlElement)
				AddElement(node, (XmlElement) child);
			else if (child is XmlCharacterData && !(child is XmlComment))
				text += child.Value;
		}
		node["_text"] = text;

		XMLNodeList list = parentNode[element.Name] as XMLNodeList;
		if (list == null) {
			list = new XMLNodeList();
			parentNode[element.Name] = list;
		}
		list.Add(node);
	}
}
