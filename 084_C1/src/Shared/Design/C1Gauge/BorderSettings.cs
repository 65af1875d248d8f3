/*
 * Holds a gauge element's border line settings (common border name, line style, thickness and
 * color), reads and writes them as XML attributes, and turns them into a GDI+ Pen for drawing.
 * Each setter that changes a value calls OnChanged, which forwards to the owning element's
 * NotifyChanged. CopyFrom assigns the fields directly and raises no notification. CreatePen looks
 * up a named common border first on the owning gauge and then on the container, and uses the local
 * values only when neither has one.
 */
using System;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using C1.Util.Localization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Shared.Design.C1Gauge
{
	public class BorderSettings
	{
		/// <summary>
		/// Null when the object is created through the parameterless constructor; changes then
		/// notify nobody.
		/// </summary>
		private IGaugeElement owner;

		/// <summary>
		/// CreatePen scales positive values and takes a negative value as an absolute pen width.
		/// </summary>
		private double thickness = 0.1;

		private C1GaugeBorderStyle lineStyle = C1GaugeBorderStyle.Solid;

		private Color color = System.Drawing.Color.Empty;

		private string commonBorderName = string.Empty;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public BorderSettings()
		{
		}

		internal BorderSettings(IGaugeElement owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Each missing attribute is reset to its default, so loading from an empty node such as
		/// the shared dummy element clears earlier settings. An unknown lineStyle name makes
		/// Enum.Parse throw. A stored thickness of 0 is ignored by the setter, so the previous
		/// thickness stays.
		/// </summary>
		internal void LoadFrom(XmlNode node)
		{
			CommonBorderName(XmlAttributeHelper.ReadStringAttribute(node, "commonBorderName", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "lineStyle", string.Empty);
			if (text.Length > 0) LineStyle((C1GaugeBorderStyle)Enum.Parse(typeof(C1GaugeBorderStyle), text));
			else LineStyle(C1GaugeBorderStyle.Solid);
			Thickness(XmlAttributeHelper.ReadDoubleAttribute(node, "thickness", 0.1));
			text = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
			if (text.Length > 0) Color(GaugeHelper.ParseColor(text));
			else ResetColor();
		}

		/// <summary>
		/// Writes only values that differ from the defaults LoadFrom assumes (empty name, Solid,
		/// 0.1, empty color), so a save followed by a load restores the same state.
		/// </summary>
		internal void SaveTo(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			XmlAttributeHelper.WriteStringAttribute(writer, "commonBorderName", CommonBorderName(), string.Empty);
			if (LineStyle() != C1GaugeBorderStyle.Solid)
			{
				writer.WriteAttributeString("lineStyle", LineStyle().ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "thickness", Thickness(), 0.1);
			if (HasColor())
			{
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(Color()));
			}
			writer.WriteEndElement();
		}

		internal void CopyFrom(BorderSettings source)
		{
			commonBorderName = source.commonBorderName;
			lineStyle = source.lineStyle;
			thickness = source.thickness;
			color = source.color;
		}

		public string CommonBorderName()
		{
			return commonBorderName;
		}

		public void CommonBorderName(string value)
		{
			if (value == null) value = string.Empty;
			if (commonBorderName != value)
			{
				commonBorderName = value;
				OnChanged();
			}
		}

		public C1GaugeBorderStyle LineStyle()
		{
			return lineStyle;
		}

		public void LineStyle(C1GaugeBorderStyle value)
		{
			if (lineStyle != value)
			{
				lineStyle = value;
				OnChanged();
			}
		}

		public double Thickness()
		{
			return thickness;
		}

		/// <summary>
		/// Zero and unchanged values are rejected without notification; hiding the border is done
		/// through the None line style, which makes CreatePen return null.
		/// </summary>
		public void Thickness(double value)
		{
			if (thickness == value) return;
			if (value == 0) return;
			thickness = value;
			OnChanged();
		}

		public Color Color()
		{
			return color;
		}

		public void Color(Color value)
		{
			if (color != value)
			{
				color = value;
				OnChanged();
			}
		}

		/// <summary>
		/// Color.Empty means the border has no color of its own, and CreatePen then uses the
		/// container's fore color.
		/// </summary>
		protected bool HasColor()
		{
			return (Color() != System.Drawing.Color.Empty);
		}

		protected void ResetColor()
		{
			Color(System.Drawing.Color.Empty);
		}

		internal IGaugeElement Owner()
		{
			return owner;
		}

		private void OnChanged()
		{
			if (owner != null) owner.NotifyChanged(true);
		}

		/// <summary>
		/// Returns null when the resolved style is None; otherwise it returns a new Pen that the
		/// caller must dispose. For example, thickness 0.1 with scale 200 gives a 20-unit pen,
		/// while thickness -2 gives a 2-unit pen whatever the scale.
		/// </summary>
		internal Pen CreatePen(double scale)
		{
			CommonBorder2 commonBorder = null;
			string name = CommonBorderName();
			if (name.Length > 0)
			{
				GaugeBase gauge = owner.GetOwner();
				if (gauge != null)
				{
					commonBorder = gauge.CommonBorders[name];
				}
				if (commonBorder == null)
				{
					commonBorder = owner.GetContainer().CommonBordersValue()[name];
				}
			}

			double width;
			C1GaugeBorderStyle style;
			Color penColor;

			// A resolved common border replaces all three local values, not only those left at
			// their defaults.
			if (commonBorder != null)
			{
				width = commonBorder.Thickness();
				style = commonBorder.LineStyle();
				penColor = commonBorder.BorderColor();
			}
			else
			{
				width = Thickness();
				style = LineStyle();
				penColor = Color();
			}

			if (style == C1GaugeBorderStyle.None) return null;

			if (penColor.IsEmpty)
			{
				penColor = owner.GetContainer().ForeColorValue();
			}
			if (width < 0)
			{
				width = -width;
			}
			else
			{
				width *= scale;
			}

			Pen pen = new Pen(penColor, (float)width);

			// Solid and any style not listed keep the pen's default solid dash style.
			switch (style)
			{
				case C1GaugeBorderStyle.Dash: pen.DashStyle = DashStyle.Dash; break;
				case C1GaugeBorderStyle.Dot: pen.DashStyle = DashStyle.Dot; break;
				case C1GaugeBorderStyle.DashDot: pen.DashStyle = DashStyle.DashDot; break;
				case C1GaugeBorderStyle.DashDotDot: pen.DashStyle = DashStyle.DashDotDot; break;
			}

			pen.LineJoin = LineJoin.Round;
			pen.StartCap = LineCap.Round;
			pen.EndCap = LineCap.Round;

			return pen;
		}
	}
}
