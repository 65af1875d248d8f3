/*
 * Yields the direct child elements of each source container, filtered by name only when one was
 * given.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal sealed class ElementsOp<TSource> : XmlOperator<TSource, XElement>
		where TSource : XContainer
	{
		public ElementsOp(XName elementName)
			: base(elementName)
		{
		}

		public ElementsOp()
			: this(_nameNotSpecified)
		{
		}

		public override IEnumerable<XElement> Select(TSource source)
		{
			return NameIsSpecified ? source.Elements(Name) : source.Elements();
		}
	}
}
