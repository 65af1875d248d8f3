/*
 * Maps a document to its root element: Select yields zero or one element, and RemoveNodes detaches
 * the root, doing nothing when there is none.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal sealed class RootOp : XmlOperator<XDocument, XElement>
	{
		public RootOp()
			: base(_nameNotSpecified)
		{
		}

		public override IEnumerable<XElement> Select(XDocument source)
		{
			if (source.Root != null)
			{
				yield return source.Root;
			}
		}

		public override void RemoveNodes(XDocument parent)
		{
			if (parent.Root != null)
				parent.Root.Remove();
		}
	}
}
