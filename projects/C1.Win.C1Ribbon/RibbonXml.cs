using System;
using System.Xml;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	// The XML form of tabs, groups and items, used by templates and by the designer's clipboard:
	// <tab id text tooltip><group ...><item type="RibbonButton" ...><item .../></item></group></tab>
	public abstract partial class RibbonComponent
	{
		/// <summary>
		/// Writes the element and what it holds.
		/// </summary>
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement(this is RibbonTab ? "tab" : this is RibbonGroup ? "group" : "item");
			if (this is RibbonItem)
				writer.WriteAttributeString("type", GetType().Name);
			XmlAttributeReader.WriteAttribute(writer, "id", Site != null ? Site.Name : Name, null);
			XmlAttributeReader.WriteAttribute(writer, "text", Text, null);
			XmlAttributeReader.WriteAttribute(writer, "tooltip", ToolTip, null);
			if (!Visible)
				writer.WriteAttributeString("visible", "false");
			RibbonTextItem textItem = this as RibbonTextItem;
			if (textItem != null)
				XmlAttributeReader.WriteAttribute(writer, "label", textItem.Label, null);
			RibbonTab tab = this as RibbonTab;
			if (tab != null)
			{
				foreach (RibbonGroup group in tab.Groups)
					group.Save(writer);
			}
			foreach (RibbonItemListKind kind in new RibbonItemListKind[] { RibbonItemListKind.Items, RibbonItemListKind.LeftPaneItems })
			{
				RibbonItemCollectionBase items = GetItems(kind);
				if (items == null)
					continue;
				foreach (RibbonItem item in items)
					item.Save(writer);
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the element's properties and adds what it holds, as written by <see cref="Save"/>.
		/// </summary>
		public void Load(XmlNode node)
		{
			Text = XmlAttributeReader.GetAttribute(node, "text", string.Empty);
			ToolTip = XmlAttributeReader.GetAttribute(node, "tooltip", string.Empty);
			Visible = XmlAttributeReader.GetAttribute(node, "visible", "true") != "false";
			RibbonTextItem textItem = this as RibbonTextItem;
			if (textItem != null)
				textItem.Label = XmlAttributeReader.GetAttribute(node, "label", string.Empty);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				if (child.Name == "group" && this is RibbonTab)
				{
					RibbonGroup group = new RibbonGroup();
					group.Name = XmlAttributeReader.GetAttribute(child, "id", string.Empty);
					((RibbonTab)this).Groups.Add(group);
					group.Load(child);
				}
				else if (child.Name == "item")
				{
					RibbonItem item = RibbonItem.FromXml(child);
					RibbonItemCollectionBase items = GetItems(RibbonItemListKind.Items);
					if (item != null && items != null)
					{
						items.Add(item);
						item.Load(child);
					}
				}
			}
		}
	}

	public abstract partial class RibbonItem
	{
		/// <summary>
		/// Creates the item an "item" element describes, without its properties and children, which
		/// <see cref="RibbonComponent.Load"/> reads once the item has its place.
		/// </summary>
		public static RibbonItem FromXml(XmlNode node)
		{
			Type type = typeof(RibbonItem).Assembly.GetType(typeof(RibbonItem).Namespace + "." + XmlAttributeReader.GetAttribute(node, "type", string.Empty));
			if (type == null || !typeof(RibbonItem).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			RibbonItem item = (RibbonItem)Activator.CreateInstance(type);
			item.Name = XmlAttributeReader.GetAttribute(node, "id", string.Empty);
			return item;
		}
	}
}
