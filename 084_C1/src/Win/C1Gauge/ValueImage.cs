/*
 * Binds a GaugeImage to a pointer value or a pointer index and reports changes to an owning
 * element. Setters for value, pointer index and image end in Invalidate, which forwards to the
 * owner when one is attached. GetOwner and GetContainer pass requests up the owner chain, so the
 * image reaches the gauge and container through this item. ReadXml and WriteXml persist the whole
 * item; ReadAppearance and WriteAppearance handle only the image under the same view tag.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using C1.Util.Localization;

namespace C1.Win.C1Gauge
{
    /// <summary>
    /// Image tied to a pointer value or a pointer index. Acts as the IGaugeElement owner of its own
    /// GaugeImage, so changes to the image flow up through NotifyChanged and then Invalidate.
    /// </summary>
    public class C1GaugeValueImage : ICloneable, IDisposable, IGaugeElement
    {
        #region ** fields

        private IGaugeElement owner;
        private long id;
        private double pointerValue = double.NaN;
        private int pointerIndex = -1;
        private GaugeImage image;
        /// <summary>
        /// Not saved or cloned; it is only read and written through RenderImage.
        /// </summary>
        private GaugeImage renderImage;
        private double layoutOffset;
        private int renderOrder;

        #endregion

        #region ** ctor

        public C1GaugeValueImage()
        {
            id = GaugeHelper.NextId();
            // The image is created once and never replaced; the Image setter copies settings into
            // it.
            image = new GaugeImage(this);
        }

        internal void ResetCustomImage()
        {
            image.ResetRendering();
        }

        #endregion

        #region ** XmlReader interface implementation

        internal void ReadXml(XmlNode node)
        {
            #region == read attributes

            Id = XmlAttributeHelper.ReadViewTag(node);
            Value = XmlAttributeHelper.ReadDoubleAttribute(node, "value", double.NaN);

            PointerIndex = XmlAttributeHelper.ReadIntAttribute(node, "pointerIndex", -1);

            // The image settings are loaded from the customImage child node.
            Image.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));

            #endregion
        }

        #endregion

        #region ** XmlWriter interface implementation

        internal void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("valueImage");

            #region == write attributes

            XmlAttributeHelper.WriteViewTag(writer, Id);

            XmlAttributeHelper.WriteDoubleAttribute(writer, "value", Value, double.NaN);

            XmlAttributeHelper.WriteIntAttribute(writer, "pointerIndex", PointerIndex, -1);

            // The customImage element is written only when HasImage reports settings to save.
            if (HasImage())
            {
                Image.SaveToXml(writer, "customImage");
            }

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
            Image.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
        }

        #endregion

        #region ** XmlWriter interface implementation (default: while using the collection editor)

        internal void WriteAppearance(XmlWriter writer)
        {
            writer.WriteStartElement("valueImageView");

            #region == write attributes

            XmlAttributeHelper.WriteViewTag(writer, Id);

            if (HasImage())
            {
                Image.SaveToXml(writer, "customImage");
            }

            #endregion

            writer.WriteEndElement();
        }

        #endregion

        #region ** ICloneable members

        /// <summary>
        /// The copy's value and index are set on its fields without notification, and the image
        /// settings are copied into the copy's own image. Owner, layout offset, render order and
        /// render image are not copied.
        /// </summary>
        object ICloneable.Clone()
        {
            ValueImage copy = new ValueImage();

            copy.pointerValue = pointerValue;
            copy.pointerIndex = pointerIndex;

            // copy image settings:
            copy.image.CopyFrom(image);

            return copy;
        }

        #endregion

        #region ** IDisposable memebers

        /// <summary>
        /// Only resets the image's rendering, through ResetCustomImage.
        /// </summary>
        void IDisposable.Dispose()
        {
            ResetCustomImage();
        }

        #endregion

        #region ** IGaugeElement members

        /// <summary>
        /// Returns null when the item is detached; otherwise it delegates to the owner.
        /// </summary>
        GaugeBase IGaugeElement.GetOwner()
        {
            if (owner != null)
            {
                return owner.GetOwner();
            }

            return null;
        }

        GaugeContainer IGaugeElement.GetContainer()
        {
            if (owner != null)
            {
                return owner.GetContainer();
            }

            return null;
        }

        /// <summary>
        /// The active flag is not passed on: every notification from the image reaches this item's
        /// owner with true.
        /// </summary>
        void IGaugeElement.NotifyChanged(bool active)
        {
            Invalidate();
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

        public GaugeImage Image
        {
            get
            {
                return image;
            }
            set
            {
                // Null is ignored. Settings are copied into the existing image, which keeps this
                // item as its owner. Invalidate then notifies even if the settings were already
                // equal.
                if (value != null)
                {
                    image.CopyFrom(value);

                    Invalidate();
                }
            }
        }

        protected bool HasImage()
        {
            return GaugeHelper.ShouldSerializeProperties(image);
        }

        /// <summary>
        /// Clears only the common image name; the other image settings stay.
        /// </summary>
        protected void ResetImage()
        {
            image.SetCommonImageName(string.Empty);
        }

        /// <summary>
        /// Example: with no common name but a source image, the text starts as the localized
        /// "Image"; a value of 50 then turns it into "[50]: " followed by that text.
        /// </summary>
        public override string ToString()
        {
            string text = image.GetCommonImageName();

            if (text.Length == 0)
            {
                if (image.GetSourceImage() != null)
                {
                    text = ControlLocalizer.GetText("Image");
                }
                else
                {
                    text = ControlLocalizer.GetText("Empty");
                }
            }

            if (! double.IsNaN(pointerValue))
            {
                text = string.Format("[{0}]: {1}", pointerValue, text);
            }
            else if (pointerIndex >= 0)
            {
                text = string.Format("<{0}>: {1}", pointerIndex, text);
            }
            else
            {
                text = string.Format("[NaN]: {0}", text);
            }

            return text;
        }

        #endregion

        #region ** interne methods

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

        internal GaugeImage RenderImage
        {
            get
            {
                return renderImage;
            }
            set
            {
                renderImage = value;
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

        #endregion

        #region ** private methods

        /// <summary>
        /// Does nothing when no owner is attached.
        /// </summary>
        internal void Invalidate()
        {
            if (owner != null)
            {
                owner.NotifyChanged(true);
            }
        }

        #endregion

        #endregion
    }
}
