/*
 * Describes a color with opacity, tied either to a pointer value or to a pointer index of a gauge
 * element. Setters for value, pointer index, color and opacity notify the owner element on each
 * real change when an owner is attached. ReadXml and WriteXml persist the whole item, while
 * ReadAppearance and WriteAppearance handle only color and opacity under the same view tag.
 * ThemeColor and ResolvedColor turn the stored color into the color to draw: an empty color is
 * filled from the container and opacity is folded into alpha.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;

namespace C1.Win.C1Gauge
{
    public class C1GaugeValueColor : ICloneable
    {
        #region ** fields

        private IGaugeElement owner;
        /// <summary>
        /// Identifies the item in XML through the view tag; changing it never notifies the owner.
        /// </summary>
        private long id = 0;
        /// <summary>
        /// A NaN value and an index of -1 mean not set. ToString checks the value before the index.
        /// </summary>
        private double pointerValue = double.NaN;
        private int pointerIndex = -1;
        private Color color = Color.Empty;
        private double opacity = 1.0;
        /// <summary>
        /// Not written to XML and not passed on by Clone.
        /// </summary>
        private double layoutOffset;
        private int renderOrder;

        #endregion

        #region ** ctor

        public C1GaugeValueColor()
            : this(double.NaN, - 1, Color.Empty, 1.0)
        {
        }

        public C1GaugeValueColor(double value, Color color, double opacity)
            : this(value, -1, color, opacity)
        {
        }

        /// <summary>
        /// Fields are assigned directly, so the 0..1 check of Opacity does not apply and no owner
        /// is notified. A new id is taken from GaugeHelper.NextId.
        /// </summary>
        public C1GaugeValueColor(double value, int pointerIndex, Color color, double opacity)
        {
            id = GaugeHelper.NextId();

            this.pointerValue = value;
            this.pointerIndex = pointerIndex;

            this.color = color;
            this.opacity = opacity;
        }

        /// <summary>
        /// Keeps the given id instead of taking a new one.
        /// </summary>
        public C1GaugeValueColor(double value, int pointerIndex, Color color, double opacity, long id)
        {
            this.id = id;

            this.pointerValue = value;
            this.pointerIndex = pointerIndex;

            this.color = color;
            this.opacity = opacity;
        }

        #endregion

        #region ** XmlReader interface implementation

        /// <summary>
        /// Values go through the setters. An opacity outside 0..1 in the XML is ignored and the
        /// previous opacity stays. An absent color attribute resets the color to empty.
        /// </summary>
        internal void ReadXml(XmlNode node)
        {
            #region == read attributes

            Id = XmlAttributeHelper.ReadViewTag(node);
            Value = XmlAttributeHelper.ReadDoubleAttribute(node, "value", double.NaN);

            PointerIndex = XmlAttributeHelper.ReadIntAttribute(node, "pointerIndex", -1);

            string colorText = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
            if (colorText.Length > 0)
            {
                Color = GaugeHelper.ParseColor(colorText);
            }
            else
            {
                ResetColor();
            }

            Opacity = XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0);

            #endregion
        }

        #endregion

        #region ** XmlWriter interface implementation

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("valueColor");

            #region == write attributes

            XmlAttributeHelper.WriteViewTag(writer, Id);

            XmlAttributeHelper.WriteDoubleAttribute(writer, "value", Value, double.NaN);

            XmlAttributeHelper.WriteIntAttribute(writer, "pointerIndex", PointerIndex, -1);

            if (HasColor())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(Color));
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", Opacity, 1.0);

            #endregion

            writer.WriteEndElement();
        }

        #endregion

        #region ** XmlReader interface implementation (default: while using the collection editor)

        /// <summary>
        /// Leaves value, pointer index and id unchanged.
        /// </summary>
        internal void ReadAppearance(XmlNode node)
        {
            #region == read attributes

            string colorText = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);
            if (colorText.Length > 0)
            {
                Color = GaugeHelper.ParseColor(colorText);
            }
            else
            {
                ResetColor();
            }

            Opacity = XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", 1.0);

            #endregion
        }

        #endregion

        #region ** XmlWriter interface implementation (default: while using the collection editor)

        internal void WriteAppearance(XmlWriter writer)
        {
            writer.WriteStartElement("valueColorView");

            #region == write attributes

            XmlAttributeHelper.WriteViewTag(writer, Id);

            if (HasColor())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(Color));
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "opacity", Opacity, 1.0);

            #endregion

            writer.WriteEndElement();
        }

        #endregion

        #region ** ICloneable members

        /// <summary>
        /// Only value, pointer index, color and opacity are passed to the copy; owner, id, layout
        /// offset and render order are not.
        /// </summary>
        object ICloneable.Clone()
        {
            return new ValueColor(pointerValue, pointerIndex, color, opacity);
        }

        #endregion

        #region ** public properties

        public object OwnerObject
        {
            get
            {
                return owner;
            }
        }

        public long Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public double Value
        {
            get
            {
                return pointerValue;
            }
            set
            {
                if (! pointerValue.Equals(value))
                {
                    pointerValue = value;

                    Invalidate();
                }
            }
        }

        public int PointerIndex
        {
            get
            {
                return pointerIndex;
            }
            set
            {
                if (pointerIndex != value)
                {
                    pointerIndex = value;

                    Invalidate();
                }
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;

                    Invalidate();
                }
            }
        }

        protected bool HasColor()
        {
            return (Color != Color.Empty);
        }

        protected void ResetColor()
        {
            Color = Color.Empty;
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                // Out-of-range values and NaN are ignored without an error.
                if (opacity != value && value >= 0.0 && value <= 1.0)
                {
                    opacity = value;

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Example: value 50 with opacity 0.5 gives "[50]: ", then the color text, then " (*0.5)".
        /// Pointer index 2 with a NaN value gives "&lt;2&gt;: " followed by the color text. Numbers
        /// are formatted with the current culture.
        /// </summary>
        public override string ToString()
        {
            string text = GaugeHelper.ColorToString(color);

            if (! double.IsNaN(pointerValue))
            {
                // "[value]: color"
                text = string.Format("[{0}]: {1}", pointerValue, text);
            }
            else if (pointerIndex >= 0)
            {
                // "<marker-pointer-index>: color"
                text = string.Format("<{0}>: {1}", pointerIndex, text);
            }
            else
            {
                text = string.Format("[NaN]: {0}", text);
            }

            if (opacity != 1.0)
            {
                // "<text> (*opacity)"
                text = string.Format("{0} (*{1})", text, opacity);
            }

            return text;
        }

        #endregion

        #region ** internal properties

        internal double LayoutOffset
        {
            get
            {
                return layoutOffset;
            }
            set
            {
                layoutOffset = value;
            }
        }

        internal int RenderOrder
        {
            get
            {
                return renderOrder;
            }
            set
            {
                renderOrder = value;
            }
        }

        /// <summary>
        /// An empty color takes the container's foreground color, so an owner must be set in that
        /// case. Example: opacity 0.5 gives alpha (int)(127.5 + 0.5) = 128.
        /// </summary>
        internal Color ThemeColor
        {
            get
            {
                Color result = color;
                if (result.IsEmpty)
                {
                    result = owner.GetContainer().ForeColorValue();
                }

                if (opacity < 1.0)
                {
                    result = Color.FromArgb((int)(opacity * 255.0 + 0.5), result);
                }

                return result;
            }
        }

        /// <summary>
        /// Works like ThemeColor, except that an empty color takes the container's background
        /// color.
        /// </summary>
        internal Color ResolvedColor
        {
            get
            {
                Color result = color;
                if (result.IsEmpty)
                {
                    result = owner.GetContainer().BackColorValue();
                }

                if (opacity < 1.0)
                {
                    result = Color.FromArgb((int)(opacity * 255.0 + 0.5), result);
                }

                return result;
            }
        }

        #endregion

        #region ** interne methods

        internal IGaugeElement Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// Without an owner, changes are stored but nobody is notified, so an item edited before it
        /// is attached sends nothing.
        /// </summary>
        internal void Invalidate()
        {
            if (owner != null)
            {
                owner.NotifyChanged(true);
            }
        }

        #endregion
    }
}
