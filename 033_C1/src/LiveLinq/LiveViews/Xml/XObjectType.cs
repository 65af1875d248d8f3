/*
 * Categories of XML objects, from document and element to document type.
 */
namespace C1.LiveLinq.LiveViews.Xml
{
	internal enum XObjectType
	{
		Document,
		Declaration,
		Node,
		Element,
		Attribute,
		Text,
		Comment,
		CData,
		ProcessingInstruction,
		DocumentType
	}
}
