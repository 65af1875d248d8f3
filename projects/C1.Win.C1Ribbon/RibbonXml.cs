using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Xml;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	// The XML form of tabs, groups and items, used by templates and by the designer's clipboard:
	// <tab id text tooltip><group ...><item type="RibbonButton" ...><item .../></item></group></tab>
	public abstract partial class RibbonComponent
	{
		// the properties 063's floaties and editors set besides text, tooltip and visible; each is
		// written, as an attribute of its name in lower case, where the element has it and it is
		// not at its default; images are written as PNG in base64
		private static readonly string[] EditedProperties = { "Description", "Label", "Enabled", "SmallImage", "LargeImage", "Image",
			"HasLauncherButton", "Pressed", "CanDepress", "ToggleGroupName", "Checked", "Minimum", "Maximum", "Value", "StepFrequency",
			"TickFrequency", "Width", "Height", "ButtonPressDelay", "ButtonPressInterval", "TextAreaWidth", "TextAlign", "MaxLength", "DropDownStyle" };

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
			foreach (string name in EditedProperties)
			{
				PropertyInfo p = GetType().GetProperty(name);
				object value = p == null ? null : p.GetValue(this, null);
				DefaultValueAttribute d = value == null ? null : (DefaultValueAttribute)Attribute.GetCustomAttribute(p, typeof(DefaultValueAttribute));
				if (value != null && (d == null || !Equals(d.Value, value)))
					writer.WriteAttributeString(name.ToLowerInvariant(), ToXmlValue(value));
			}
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

		private static string ToXmlValue(object value)
		{
			Image image = value as Image;
			if (image == null)
				return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		private static object FromXmlValue(string text, Type type)
		{
			// the bitmap keeps its stream, as GDI+ asks
			if (typeof(Image).IsAssignableFrom(type))
				return new Bitmap(new MemoryStream(Convert.FromBase64String(text)));
			return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}

		/// <summary>
		/// Reads the element's properties and adds what it holds, as written by <see cref="Save"/>.
		/// </summary>
		public void Load(XmlNode node)
		{
			Text = XmlAttributeReader.GetAttribute(node, "text", string.Empty);
			ToolTip = XmlAttributeReader.GetAttribute(node, "tooltip", string.Empty);
			Visible = XmlAttributeReader.GetAttribute(node, "visible", "true") != "false";
			foreach (string name in EditedProperties)
			{
				PropertyInfo p = GetType().GetProperty(name);
				string text = XmlAttributeReader.GetAttribute(node, name.ToLowerInvariant(), null);
				if (p != null && text != null)
					p.SetValue(this, FromXmlValue(text, p.PropertyType), null);
			}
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
