/*
 * Describes a shared border style made of line style, thickness and color, with change
 * notification to the owner and XML reading and writing. ReadXml falls back to Solid, 0.1 and an
 * empty color for missing attributes. WriteXml leaves out the line style when it is Solid and the
 * color when it is empty, so both read back unchanged.
 */
using System;
using System.Xml;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

namespace C1.Win.C1Gauge
{
	public class CommonBorder : GaugeElement3
	{
		internal override void ReadXml(System.Xml.XmlNode node)
		{
			this.Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "lineStyle", string.Empty);
			if (text.Length > 0)
			{
				// Enum.Parse is case-sensitive here and throws ArgumentException for text that
				// names no C1GaugeBorderStyle member.
				this.LineStyle((C1GaugeBorderStyle)System.Enum.Parse(typeof(C1GaugeBorderStyle), text));
			}
			else
			{
				this.LineStyle(C1GaugeBorderStyle.Solid);
			}
			// A thickness of 0 in the XML is ignored by the setter, which leaves the current value
			// in place.
			this.Thickness(XmlAttributeHelper.ReadDoubleAttribute(node, "thickness", 0.1));
			text = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
			if (text.Length > 0)
			{
				this.BorderColor(GaugeHelper.ParseColor(text));
			}
			else
			{
				// A missing color resets to Color.Empty, which HasColor treats as no color.
				this.ClearColor();
			}
		}

		internal override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("commonBorder");
			XmlAttributeHelper.WriteStringAttribute(writer, "name", this.Name(), string.Empty);
			if (this.LineStyle() != C1GaugeBorderStyle.Solid)
			{
				writer.WriteAttributeString("lineStyle", this.LineStyle().ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "thickness", this.Thickness(), 0.1);
			// The color attribute is written only when a color has been set.
			if (this.HasColor())
			{
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(this.BorderColor()));
			}
			writer.WriteEndElement();
		}

		internal override GaugeElement3 CreateInstance()
		{
			return new CommonBorder2();
		}

		internal override void CopyFrom(GaugeElement3 source)
		{
			// Only line style, thickness and color are copied, and they are assigned directly to
			// fields, so no change notification is raised.
			CommonBorder2 border = (CommonBorder2)source;
			this.lineStyle = border.lineStyle;
			this.thickness = border.thickness;
			this.borderColor = border.borderColor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public C1GaugeBorderStyle LineStyle()
		{
			return this.lineStyle;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void LineStyle(C1GaugeBorderStyle value)
		{
			if (this.lineStyle != value)
			{
				this.lineStyle = value;
				this.NotifyChanged();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double Thickness()
		{
			return this.thickness;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Thickness(double value)
		{
			if (this.thickness != value)
			{
				// A value of zero is rejected, so this setter never sets the thickness to 0;
				// negative values are accepted.
				if (value != 0.0)
				{
					this.thickness = value;
					this.NotifyChanged();
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Color BorderColor()
		{
			return this.borderColor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void BorderColor(System.Drawing.Color value)
		{
			if (this.borderColor != value)
			{
				this.borderColor = value;
				this.NotifyChanged();
			}
		}

		protected bool HasColor()
		{
			// The check compares against Color.Empty itself, so a fully transparent color such as
			// Color.Transparent still counts as set, because Color equality also compares how the
			// color was created.
			return this.BorderColor() != System.Drawing.Color.Empty;
		}

		protected void ClearColor()
		{
			this.BorderColor(System.Drawing.Color.Empty);
		}


		private double thickness = 0.1;
		private C1GaugeBorderStyle lineStyle = C1GaugeBorderStyle.Solid;
		private System.Drawing.Color borderColor = System.Drawing.Color.Empty;
	}
}
