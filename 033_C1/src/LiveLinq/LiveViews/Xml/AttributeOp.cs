/*
 * Selects an element's attributes, either all of them or only those with the operator's name, and
 * removes them the same way. Change handling comes from the XmlOperator base.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal sealed class AttributeOp : XmlOperator<XElement, XAttribute>
	{
		public AttributeOp(XName name) : base(name) { }
		public AttributeOp() : this(_nameNotSpecified) { }

		public override IEnumerable<XAttribute> Select(XElement element)
		{
			return NameIsSpecified ? element.Attributes(this.Name) : element.Attributes();
		}

		public override void RemoveNodes(XElement parent)
		{
			if (NameIsSpecified)
			{
				var attr = parent.Attribute(this.Name);
				if (attr != null) attr.Remove();
			}
			else parent.RemoveAttributes();
		}
	}
}
