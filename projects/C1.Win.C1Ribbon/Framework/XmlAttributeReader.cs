using System.Xml;

namespace C1.Framework
{
	/// <summary>
	/// Reads and writes the attributes of the ribbon's XML templates and clipboard data.
	/// </summary>
	public static class XmlAttributeReader
	{
		public static string GetAttribute(XmlNode node, string name, string defaultValue)
		{
			XmlAttribute a = node == null || node.Attributes == null ? null : node.Attributes[name];
			return a == null ? defaultValue : a.Value;
		}

		/// <summary>
		/// Writes an attribute unless its value is empty.
		/// </summary>
		public static void WriteAttribute(XmlWriter writer, string name, string value, string ns)
		{
			if (!string.IsNullOrEmpty(value))
				writer.WriteAttributeString(name, string.IsNullOrEmpty(ns) ? null : ns, value);
		}
	}
}
