/*
 * Two XML-backed descriptors: one maps a property to a named attribute of an element, the other to
 * a named child element of a container. Both supply the string get, set and clear steps that
 * XNodeProperty calls, and both read a missing node as null.
 */
using System;
using System.Xml.Linq;
using System.Diagnostics.Contracts;

namespace C1.LiveLinq.Metadata
{
    class XAttributeProperty : XNodeProperty<XElement>
    {
        public XAttributeProperty(XName nodeName, Type valueType)
            : base (nodeName, valueType)
        {
        }

        protected override string GetNodeValue(XElement node)
        {
            var attribute = node.Attribute(NodeName);
            return attribute != null ? attribute.Value : null;
        }

        protected override void SetNodeValue(XElement node, string value)
        {
            // SetAttributeValue adds the attribute when it is absent and replaces its value
            // otherwise.
            node.SetAttributeValue(NodeName, value);
        }

        protected override void ClearNodeValue(XElement node)
        {
            var attribute = node.Attribute(NodeName);
            // Clearing keeps the attribute with an empty value instead of removing it;
            // XNodeProperty reads empty text back as null for types other than string.
            if (attribute != null)
                attribute.Value = string.Empty;
        }
    }

    class XElementProperty : XNodeProperty<XContainer>
    {
        public XElementProperty(XName nodeName, Type valueType)
            : base(nodeName, valueType)
        {
        }

        protected override string GetNodeValue(XContainer node)
        {
            var element = node.Element(NodeName);
            return element != null ? element.Value : null;
        }

        protected override void SetNodeValue(XContainer node, string value)
        {
            var element = node.Element(NodeName);
            // A missing child element is created; an existing one is written only when its text
            // differs.
            if (element == null)
                node.Add(new XElement(NodeName, value));
            else if (element.Value != value)
                element.Value = value;
        }

        protected override void ClearNodeValue(XContainer node)
        {
            // As with attributes, clearing leaves the child element in place with empty text.
            var attribute = node.Element(NodeName);
            if (attribute != null)
                attribute.Value = string.Empty;
        }
    }
}
