/*
 * Stores the placement of a gauge element relative to an area and turns it into a pixel rectangle.
 * Setters keep values in their accepted ranges and notify the owner on each real change. ReadXml
 * and WriteXml persist the values as attributes with matching defaults, and CopyFrom copies them
 * without notifying. ComputeLayout takes the source area and applies translation and scale, then
 * margins, position and size on each axis, then optional aspect-ratio fitting. It writes the
 * result into target and keeps a rounded copy in Bounds.
 */
using System;
using System.Xml;
using System.Drawing;
using C1.Util.Localization;

namespace C1.Shared.Design.C1Gauge
{
    /// <summary>
    /// Placement rules for a gauge element inside its parent area. Every setter calls
    /// owner.NotifyChanged, so owner must not be null.
    /// </summary>
    public class ElementLayout
    {
        #region ** fields

        private IGaugeElement owner;
        /// <summary>
        /// Only ComputeLayout updates this. It is a field rather than a property, so ComputeLayout
        /// can set its X, Y, Width and Height members one by one.
        /// </summary>
        private Rectangle bounds = Rectangle.Empty;
        private double translateX;
        private double translateY;
        private double scaleX = 1.0;
        private double scaleY = 1.0;
        private int marginX;
        private int marginY;
        private int positionX;
        private int positionY;
        private int width;
        private int height;
        /// <summary>
        /// NaN here means no aspect ratio is enforced. NaN pins mean the pin values passed to
        /// ComputeLayout are used.
        /// </summary>
        private double aspectRatio = double.NaN;
        private double aspectPinX = double.NaN;
        private double aspectPinY = double.NaN;

        #endregion

        #region ** ctor

        internal ElementLayout(IGaugeElement owner)
        {
            this.owner = owner;
        }

        #endregion

        #region ** XmlReader interface implementation

        /// <summary>
        /// Every value goes through its setter, so each changed value notifies the owner. An absent
        /// attribute resets the value to its default rather than keeping the current one.
        /// </summary>
        internal void ReadXml(XmlNode node)
        {
            #region == read attributes

            MarginX = XmlAttributeHelper.ReadIntAttribute(node, "marginX", 0);
            MarginY = XmlAttributeHelper.ReadIntAttribute(node, "marginY", 0);

            PositionX = XmlAttributeHelper.ReadIntAttribute(node, "x", 0);
            PositionY = XmlAttributeHelper.ReadIntAttribute(node, "y", 0);
            Width = XmlAttributeHelper.ReadIntAttribute(node, "width", 0);
            Height = XmlAttributeHelper.ReadIntAttribute(node, "height", 0);

            TranslateX = XmlAttributeHelper.ReadDoubleAttribute(node, "translateX", 0.0);
            TranslateY = XmlAttributeHelper.ReadDoubleAttribute(node, "translateY", 0.0);

            ScaleX = XmlAttributeHelper.ReadDoubleAttribute(node, "scaleX", 1.0);
            ScaleY = XmlAttributeHelper.ReadDoubleAttribute(node, "scaleY", 1.0);

            AspectRatio = XmlAttributeHelper.ReadDoubleAttribute(node, "aspectRatio", double.NaN);
            AspectPinX = XmlAttributeHelper.ReadDoubleAttribute(node, "aspectPinX", double.NaN);
            AspectPinY = XmlAttributeHelper.ReadDoubleAttribute(node, "aspectPinY", double.NaN);

            #endregion
        }

        #endregion

        #region ** XmlWriter interface implementation

        /// <summary>
        /// The default passed for each attribute matches the default ReadXml uses for it.
        /// </summary>
        internal void WriteXml(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);

            #region == write attributes

            XmlAttributeHelper.WriteIntAttribute(writer, "marginX", MarginX, 0);
            XmlAttributeHelper.WriteIntAttribute(writer, "marginY", MarginY, 0);

            XmlAttributeHelper.WriteIntAttribute(writer, "x", PositionX, 0);
            XmlAttributeHelper.WriteIntAttribute(writer, "y", PositionY, 0);
            XmlAttributeHelper.WriteIntAttribute(writer, "width", Width, 0);
            XmlAttributeHelper.WriteIntAttribute(writer, "height", Height, 0);

            XmlAttributeHelper.WriteDoubleAttribute(writer, "translateX", TranslateX, 0.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "translateY", TranslateY, 0.0);

            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleX", ScaleX, 1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleY", ScaleY, 1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "aspectRatio", AspectRatio, double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "aspectPinX", AspectPinX, double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "aspectPinY", AspectPinY, double.NaN);

            #endregion

            writer.WriteEndElement();
        }

        #endregion

        #region ** internal methods

        /// <summary>
        /// Fields are assigned directly, so no notification is sent and no range check is applied.
        /// The computed bounds are copied as well.
        /// </summary>
        internal void CopyFrom(ElementLayout source)
        {
            // origin properties:
            bounds = source.bounds;

            marginX = source.marginX;
            marginY = source.marginY;
            positionX = source.positionX;
            positionY = source.positionY;
            width = source.width;

            height = source.height;

            // translation:
            translateX = source.translateX;
            translateY = source.translateY;

            // scale:
            scaleX = source.scaleX;
            scaleY = source.scaleY;

            // aspect ratio:
            aspectRatio = source.aspectRatio;
            aspectPinX = source.aspectPinX;
            aspectPinY = source.aspectPinY;
        }

        #endregion

        #region ** public properties

        #region ** origin properties

        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
        }

        public int MarginX
        {
            get
            {
                return marginX;
            }
            set
            {
                if (marginX != value)
                {
                    marginX = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public int MarginY
        {
            get
            {
                return marginY;
            }
            set
            {
                if (marginY != value)
                {
                    marginY = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public int PositionX
        {
            get
            {
                return positionX;
            }
            set
            {
                if (positionX != value)
                {
                    positionX = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public int PositionY
        {
            get
            {
                return positionY;
            }
            set
            {
                if (positionY != value)
                {
                    positionY = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                if (width != value)
                {
                    width = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                if (height != value)
                {
                    height = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        #endregion

        #region ** translation:

        public double TranslateX
        {
            get
            {
                return translateX;
            }
            set
            {
                // out-of-range values are ignored:
                if (translateX != value && value > -100000.0 && value < +100000.0)
                {
                    // NaN fails both range comparisons as well, so it is ignored too.
                    translateX = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public double TranslateY
        {
            get
            {
                return translateY;
            }
            set
            {
                // out-of-range values are ignored:
                if (translateY != value && value > -100000.0 && value < +100000.0)
                {
                    translateY = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        #endregion

        #region ** scale:

        public double ScaleX
        {
            get
            {
                return scaleX;
            }
            set
            {
                // Negative values and NaN are ignored. Zero is accepted and collapses the area to
                // its start.
                if (scaleX != value && value >= 0.0)
                {
                    scaleX = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public double ScaleY
        {
            get
            {
                return scaleY;
            }
            set
            {
                if (scaleY != value && value >= 0.0)
                {
                    scaleY = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        #endregion

        #region ** aspect ratio
        public double AspectRatio
        {
            get
            {
                return aspectRatio;
            }
            set
            {
                // Equals treats NaN as equal to NaN, so assigning NaN when the value is already
                // NaN does not notify, whereas != would report every NaN assignment as a change.
                if (!aspectRatio.Equals(value))
                {
                    // Zero and negative ratios are ignored. NaN is accepted and turns the ratio
                    // off.
                    if (value > 0.0 || double.IsNaN(value))
                    {
                        aspectRatio = value;

                        owner.NotifyChanged(true);
                    }
                }
            }
        }

        public double AspectPinX
        {
            get
            {
                return aspectPinX;
            }
            set
            {
                // Any value is accepted. ComputeLayout multiplies the spare length by it, so 0
                // keeps the start, 0.5 centers and 1 aligns to the end.
                if (!aspectPinX.Equals(value))
                {
                    aspectPinX = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        public double AspectPinY
        {
            get
            {
                return aspectPinY;
            }
            set
            {
                if (!aspectPinY.Equals(value))
                {
                    aspectPinY = value;

                    owner.NotifyChanged(true);
                }
            }
        }

        #endregion

        #endregion

        #region ** private methods

        /// <summary>
        /// Computes X and Y independently with the same steps, then writes origin and size to
        /// target before the aspect step may shrink one side. pinX and pinY are used only when
        /// AspectPinX or AspectPinY is NaN.
        /// </summary>
        internal void ComputeLayout(LayoutBounds source, LayoutBounds target, double pinX, double pinY)
        {
            #region ** offsets:

            double start, end;
            double areaEnd = source.Width;
            // Translation and scale are fractions of the source size. Example: width 200, OriginX
            // 10, TranslateX 0.1 and ScaleX 0.5 give an area from 30 to 130.
            double areaStart = (areaEnd * TranslateX) + source.OriginX;
            areaEnd = (areaEnd * ScaleX) + areaStart;

            // If no positive width results below, target keeps this start (before margins) with
            // zero width.
            target.OriginX = areaStart;
            target.Width = 0.0;

            areaStart += MarginX;
            areaEnd -= MarginX;

            // Example: an area of 10..210 with MarginX 120 gives 130..90, so both ends become 110.
            if (areaStart > areaEnd)
            {
                // margins too large, use center:
                areaStart = (areaStart + areaEnd) * 0.5;

                areaEnd = areaStart;
            }

            // A non-negative position counts from the area start, and a negative one counts back
            // from the area end. Width 0 stretches to the opposite area edge, a positive width
            // extends away from that anchor, and a negative width extends back past it. Example:
            // in area 15..205, PositionX 20 with Width 0 gives 35..205, PositionX -20 with Width
            // 50 gives 135..185, and PositionX 20 with Width -30 gives 5..35.
            if (PositionX >= 0)
            {
                // relative to left:
                start = areaStart + PositionX;

                if (Width == 0)
                {
                    end = areaEnd;
                }
                else if (Width > 0)
                {
                    end = start + Width;
                }
                else
                {
                    end = start;
                    start += Width;
                }
            }
            else
            {
                // relative to right ..:
                end = areaEnd + PositionX;

                if (Width == 0)
                {
                    start = areaStart;
                }
                else if (Width > 0)
                {
                    start = end - Width;
                }
                else
                {
                    start = end;
                    end -= Width;
                }
            }

            // An empty or inverted range leaves the zero width set above.
            if (start < end)
            {
                target.OriginX = start;

                target.Width = end - start;
            }

            // Same steps as for X, using the source height, TranslateY, ScaleY, MarginY, PositionY
            // and Height.
            areaEnd = source.Height;
            areaStart = (areaEnd * TranslateY) + source.OriginY;
            areaEnd = (areaEnd * ScaleY) + areaStart;

            target.OriginY = areaStart;
            target.Height = 0.0;

            areaStart += MarginY;
            areaEnd -= MarginY;

            if (areaStart > areaEnd)
            {
                // margins too large, use center:
                areaStart = (areaStart + areaEnd) * 0.5;

                areaEnd = areaStart;
            }

            if (PositionY >= 0)
            {
                // relative to top:
                start = areaStart + PositionY;

                if (Height == 0)
                {
                    end = areaEnd;
                }
                else if (Height > 0)
                {
                    end = start + Height;
                }
                else
                {
                    end = start;
                    start += Height;
                }
            }
            else
            {
                // relative to bottom ..:
                end = areaEnd + PositionY;

                if (Height == 0)
                {
                    start = areaStart;
                }
                else if (Height > 0)
                {
                    start = end - Height;
                }
                else
                {
                    start = end;
                    end -= Height;
                }
            }

            if (start < end)
            {
                target.OriginY = start;

                target.Height = end - start;
            }

            #endregion

            #region ** aspect ratio:

            double ratio = AspectRatio;

            if (!double.IsNaN(ratio))
            {
                #region == adjust area
                double currentWidth = target.Width;
                double currentHeight = target.Height;

                // The threshold skips fitting for zero or near-zero sizes, where the
                // width-to-height division would be by zero or meaningless.
                if (currentWidth > 0.00000000001 && currentHeight > 0.00000000001)
                {
                    // portrait or landscape ?
                    if (currentWidth / currentHeight < ratio)
                    {
                        // The area is narrower than the ratio (width divided by height): keep the
                        // width, reduce the height and shift the origin by the unused height times
                        // pinY.
                        double newHeight = currentWidth / ratio;

                        if (!double.IsNaN(AspectPinY))
                        {
                            pinY = AspectPinY;
                        }

                        target.OriginY = target.OriginY + ((currentHeight - newHeight) * pinY);
                        target.Height = newHeight;
                    }
                    else
                    {
                        // Example: 170 by 100 with ratio 1 lands here, so the width becomes 100
                        // and OriginX moves by 70 times pinX, which is 35 for a pin of 0.5.
                        double newWidth = currentHeight * ratio;

                        if (!double.IsNaN(AspectPinX))
                        {
                            pinX = AspectPinX;
                        }

                        target.OriginX = target.OriginX + ((currentWidth - newWidth) * pinX);
                        target.Width = newWidth;
                    }
                }
                #endregion
            }

            #endregion

            #region ** build relative Rectangle
            // Example: an origin of 35.4 and a width of 99.6 round to 35 and 100, then become X 36
            // and Width 99. A zero size keeps its rounded origin unchanged.
            bounds.X = (int)Math.Round(target.OriginX);
            bounds.Y = (int)Math.Round(target.OriginY);

            bounds.Width = (int)Math.Round(target.Width);
            bounds.Height = (int)Math.Round(target.Height);
            if (bounds.Width > 0)
            {
                bounds.X += 1;
                bounds.Width -= 1;
            }

            if (bounds.Height > 0)
            {
                bounds.Y += 1;
                bounds.Height -= 1;
            }
            #endregion
        }

        #endregion
    }
}
