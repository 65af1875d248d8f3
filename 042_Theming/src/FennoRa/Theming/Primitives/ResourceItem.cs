/*
 * Wraps one keyed XAML resource with the name of its source. Equality and hashing use only the
 * key, so items with equal keys are interchangeable in sets and maps.
 */
using System;
using System.Xml.Linq;

namespace FennoRa.Theming.Primitives
{
	internal class ResourceItem
	{
		protected ResourceItem() { }

		public ResourceItem(XElement element, string source, object key)
		{
			if (element == null)
				throw new ArgumentNullException("element");
			Resource = element;
			Source = source;
			Key = key;
		}

		public object Key { get; protected set; }
		public XElement Resource { get; protected set; }

		public string Source { get; protected set; }

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is ResourceItem && object.Equals(Key, ((ResourceItem)obj).Key);
		}
	}

	/// <summary>
	/// Placeholder for a key referenced before any resource with it exists; it keeps a dummy
	/// element and the item that first referenced it, for error messages.
	/// </summary>
	internal class TemporalResourceItem : ResourceItem
	{
		public TemporalResourceItem(string key, ResourceItem referencedBy)
		{
			Resource = new XElement(XName.Get("temporal"));
			Key = key;
			Source = "?";
			ReferencedBy = referencedBy;
		}

		public ResourceItem ReferencedBy { get; set; }
	}
}
