/*
 * Models one mark on a radial or linear gauge and draws it either as an image or as a filled,
 * outlined vector shape. The mark is placed by a fixed Angle or Position, by a fixed Value, or by
 * the current value of the pointer at PointerIndex. Property setters call NotifyChanged only when
 * a stored value changes, and the Has helpers decide which non-default settings the XML writers
 * emit. XML comes in two paired forms: the full element, and a decorator form that leaves the
 * value-binding settings alone and matches value images by view tag. Draw sets clipping,
 * dispatches to DrawRadial or DrawLinear by gauge type, collects the hit region the drawing
 * produced, then restores clipping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using C1.Shared.Design.C1Gauge;

namespace C1.Win.C1Gauge
{
    public class C1GaugeSingleMark : GaugeElement2, IGaugeFlags, IGaugeItem
    {
        /// <summary>
        /// NaN means no fixed angle, so DrawRadial derives the angle from the resolved value or
        /// from the pointer.
        /// </summary>
        private double angle = double.NaN;
        /// <summary>
        /// NaN means no fixed position, so DrawLinear derives the position along the axis from the
        /// resolved value or from the pointer.
        /// </summary>
        private double position = double.NaN;
        /// <summary>
        /// NaN means no fixed value; drawing then reads the value of the pointer at pointerIndex,
        /// if that index is 0 or more.
        /// </summary>
        private double markValue = double.NaN;
        /// <summary>
        /// -1 binds the mark to no pointer; 0 or more selects a pointer whose value is used while
        /// markValue is NaN.
        /// </summary>
        private int pointerIndex = -1;
        private bool immediateUpdate;
        /// <summary>
        /// -1 means the mark takes part in no secondary-value sequence; the setter rejects anything
        /// below -1.
        /// </summary>
        private int sequenceNo = -1;
        /// <summary>
        /// Multiplied by the pointer's Thickness (radial) or Length (linear) to get the mark's
        /// length; 14 must match the default used when reading and writing XML.
        /// </summary>
        private double length = 14d;
        private double shapeAngle;
        private C1GaugeAlignment orthogonalAlignment = C1GaugeAlignment.Center;
        private double orthogonalOffset;
        private bool isRotated = true;
        /// <summary>
        /// Empty means the mark uses its own value images; a name that matches an image map on the
        /// owner gauge makes that map's value images take over.
        /// </summary>
        private string imageMapName = string.Empty;
        private bool flipShape;
        private C1GaugeMarkShape shape = C1GaugeMarkShape.Rectangle;
        /// <summary>
        /// Created once in the constructor and never replaced; the CustomShape setter copies into
        /// this object, so other code can hold a reference to it.
        /// </summary>
        private PointerSettings customShape;
        /// <summary>
        /// Like the other owned settings objects below, created in the constructor with this mark
        /// as owner and only copied into afterwards.
        /// </summary>
        private BorderSettings border;
        private GaugeBrush filling;
        private GaugeGradient gradient;
        private GaugeImage customImage;
        private ValueImageCollection valueImages;
        
        #region Properties

        public double Angle
        {
            get { return angle; }
            set
            {
                if (angle != value)
                {
                    angle = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// True only on a radial owner, so an angle stored while the mark belongs to a linear gauge
        /// is not written to XML.
        /// </summary>
        protected bool HasAngle()
        {
            return !double.IsNaN(Angle) && (GetOwnerGauge() is RadialGauge);
        }

        protected void ClearAngle()
        {
            Angle = double.NaN;
        }

        public double Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Mirror of HasAngle: a stored position is written only when the owner is a linear gauge.
        /// </summary>
        protected bool HasPosition()
        {
            return !double.IsNaN(Position) && (GetOwnerGauge() is LinearGauge);
        }

        protected void ClearPosition()
        {
            Position = double.NaN;
        }

        /// <summary>
        /// The fixed value that drives placement, value images and value colors; NaN hands that
        /// role to the bound pointer.
        /// </summary>
        public double Value { get { return markValue; } set { if (markValue != value) { markValue = value; NotifyChanged(); } } }
        public int PointerIndex { get { return pointerIndex; } set { if (pointerIndex != value) { pointerIndex = value; NotifyChanged(); } } }
        /// <summary>
        /// Passed to GetPointerValue when reading the bound pointer's value, and also returned by
        /// IsDecoratorView.
        /// </summary>
        public bool ImmediateUpdate { get { return immediateUpdate; } set { if (immediateUpdate != value) { immediateUpdate = value; NotifyChanged(); } } }
        /// <summary>
        /// Drives registration of the resolved value through TryAddValue against
        /// GetSecondaryValues(SequenceNo) in OnLayoutReset and in both draw paths.
        /// </summary>
        public int SequenceNo
        {
            get { return sequenceNo; }
            set
            {
                // Values below -1 are silently ignored; for example, setting -5 keeps the previous
                // number and calls no NotifyChanged.
                if (sequenceNo != value && value >= -1)
                {
                    sequenceNo = value;
                    NotifyChanged();
                }
            }
        }

        public double Length
        {
            get { return length; }
            set
            {
                // Negative lengths are ignored and the old length stays; 0 is accepted, and an
                // image kept at its scaled size then gets zero height, so the size check in the
                // draw methods skips it.
                if (length != value && value >= 0d)
                {
                    length = value;
                    NotifyChanged();
                }
            }
        }

        public double ShapeAngle
        {
            get { return shapeAngle; }
            set
            {
                // NaN is rejected because this angle is added into rotations and trig in both draw
                // paths, where NaN would spread into every coordinate.
                if (shapeAngle != value && !double.IsNaN(value))
                {
                    shapeAngle = value;
                    NotifyChanged();
                }
            }
        }

        public C1GaugeAlignment OrthogonalAlignment
        {
            get { return orthogonalAlignment; }
            set
            {
                if (orthogonalAlignment != value)
                {
                    orthogonalAlignment = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// NaN is rejected for the same reason as ShapeAngle; the offset is scaled by the pointer
        /// and its sign flips on a negative sweep or a reversed axis.
        /// </summary>
        public double OrthogonalOffset { get { return orthogonalOffset; } set { if (orthogonalOffset != value && !double.IsNaN(value)) { orthogonalOffset = value; NotifyChanged(); } } }
        public bool IsRotated
        {
            get { return isRotated; }
            set { if (isRotated != value) { isRotated = value; NotifyChanged(); } }
        }
        /// <summary>
        /// Only the non-default false is worth writing, and only for radial owners, because linear
        /// drawing never reads IsRotated.
        /// </summary>
        protected bool HasUnrotated()
        {
            return !IsRotated && (GetOwnerGauge() is RadialGauge);
        }

        protected void ResetRotated()
        {
            IsRotated = true;
        }

        public bool FlipShape { get { return flipShape; } set { if (flipShape != value) { flipShape = value; NotifyChanged(); } } }
        public C1GaugeMarkShape Shape
        {
            get { return shape; }
            set
            {
                if (shape != value)
                {
                    shape = value;
                    // Switching to Custom resets the custom shape. Other shapes are copied into
                    // the custom shape's settings.
                    if (value == C1GaugeMarkShape.Custom)
                    {
                        // Custom starts from a fresh default shape rather than keeping whatever
                        // the previous built-in shape had set.
                        CustomShape.ResetToDefaults();
                        NotifyChanged();
                        return;
                    }
                    CustomShape.ApplyMarkShape(value);
                    NotifyChanged();
                }
            }
        }
        /// <summary>
        /// Has no backing field: it reads and writes the maximum width held by CustomShape, so
        /// choosing another Shape, which reconfigures CustomShape, can change the width.
        /// </summary>
        public double Width
        {
            get { return CustomShape.MaxWidth(); }
            set { CustomShape.SetMaxWidth(value); }
        }

        protected bool HasWidth()
        {
            // Width is written as an attribute only for built-in shapes and only when it differs
            // from 5, the default ReadAttributes falls back to; for Custom the width lives inside
            // the customShape child.
            return Shape != C1GaugeMarkShape.Custom && !(Width == 5d);
        }

        protected void ResetWidth()
        {
            Width = 5d;
        }

        /// <summary>
        /// Setting a non-null value copies it into the owned object; null is ignored.
        /// </summary>
        public PointerSettings CustomShape
        {
            get { return customShape; }
            set
            {
                if (value != null)
                {
                    ((IGaugeFlags)this).SetEnabled(true);
                    customShape.CopyFrom(value);
                    NotifyChanged();
                }
            }
        }

        protected bool HasCustomShape()
        {
            // The customShape child is written only for Custom marks; built-in shapes are rebuilt
            // from Shape when read back.
            return Shape == C1GaugeMarkShape.Custom && GaugeHelper.ShouldSerializeProperties(customShape);
        }

        protected void ClearCustomShape()
        {
            customShape.SetCommonShapeName(string.Empty);
        }

        /// <summary>
        /// Like Filling, Gradient and CustomImage below, null assignments are ignored and a
        /// non-null value is copied into the owned instance.
        /// </summary>
        public BorderSettings Border
        {
            get { return border; }
            set
            {
                if (value != null)
                {
                    border.CopyFrom(value);
                    NotifyChanged();
                }
            }
        }

        protected bool HasBorder()
        {
            return GaugeHelper.ShouldSerializeProperties(border);
        }

        protected void ClearBorder()
        {
            border.CommonBorderName(string.Empty);
        }

        public GaugeBrush Filling
        {
            get { return filling; }
            set
            {
                if (value != null)
                {
                    filling.CopyFrom(value);
                    NotifyChanged();
                }
            }
        }

        protected bool HasFilling()
        {
            return GaugeHelper.ShouldSerializeProperties(filling);
        }

        protected void ClearFilling()
        {
            filling.SetCommonFillingName(string.Empty);
        }

        public GaugeGradient Gradient
        {
            get { return gradient; }
            set
            {
                if (value != null)
                {
                    gradient.CopyFrom(value);
                    NotifyChanged();
                }
            }
        }

        protected bool HasGradient()
        {
            return GaugeHelper.ShouldSerializeProperties(gradient);
        }

        protected void ClearGradient()
        {
            gradient.SetCommonGradientName(string.Empty);
        }

        public GaugeImage CustomImage
        {
            get { return customImage; }
            set
            {
                if (value != null)
                {
                    customImage.CopyFrom(value);
                    NotifyChanged();
                }
            }
        }

        protected bool HasCustomImage()
        {
            return GaugeHelper.ShouldSerializeProperties(customImage);
        }

        protected void ClearCustomImage()
        {
            customImage.SetCommonImageName(string.Empty);
        }

        /// <summary>
        /// Null is stored as empty so the Length check in IsPropertyBrowsable and the ImageMaps
        /// lookups never see null.
        /// </summary>
        public string ImageMapName
        {
            get { return imageMapName; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (imageMapName != value)
                {
                    imageMapName = value;
                    NotifyChanged();
                }
            }
        }

        /// <summary>
        /// Read-only: the collection is owned by the mark and changed only through its own members.
        /// </summary>
        public ValueImageCollection ValueImages
        {
            get { return valueImages; }
        }

        protected bool HasValueImages()
        {
            return valueImages.Count > 0;
        }
        
        #endregion

        /// <summary>
        /// Every settings object gets this mark as owner; customShape is created last so
        /// ApplyMarkShape can size it to the default Rectangle shape, which gives Width a value
        /// from the start.
        /// </summary>
        public C1GaugeSingleMark()
        {
            border = new BorderSettings(this);
            filling = new GaugeBrush((IGaugeItem)this);
            gradient = new GaugeGradient((IGaugeItem)this);
            customImage = new GaugeImage(this);
            valueImages = new ValueImageCollection(this);
            customShape = new PointerSettings((IGaugeFlags)this);
            customShape.ApplyMarkShape(shape);
        }

        /// <summary>
        /// Releases the custom image's rendering and detaches the value images before base disposal
        /// runs.
        /// </summary>
        internal override void OnDispose()
        {
            customImage.ResetRendering();
            valueImages.DetachAll();
            base.OnDispose();
        }

        internal override string GetElementName()
        {
            return "singleMark";
        }

        /// <summary>
        /// Every attribute is assigned, with a default when missing, so reading a node overwrites
        /// all earlier state instead of merging with it.
        /// </summary>
        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);
            Angle = XmlAttributeHelper.ReadDoubleAttribute(node, "angle", double.NaN);
            Position = XmlAttributeHelper.ReadDoubleAttribute(node, "position", double.NaN);
            Value = XmlAttributeHelper.ReadDoubleAttribute(node, "value", double.NaN);
            PointerIndex = XmlAttributeHelper.ReadIntAttribute(node, "pointerIndex", -1);
            ImmediateUpdate = XmlAttributeHelper.ReadBoolAttribute(node, "immediateUpdate", false);
            SequenceNo = XmlAttributeHelper.ReadIntAttribute(node, "sequenceNo", -1);
            Length = XmlAttributeHelper.ReadDoubleAttribute(node, "length", 14d);
            ShapeAngle = XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0d);
            string text = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);
            if (text.Length > 0)
            {
                // Enum.Parse is case-sensitive here and throws for names that are not members of
                // the enum.
                OrthogonalAlignment = (C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), text);
            }
            else
            {
                OrthogonalAlignment = C1GaugeAlignment.Center;
            }
            OrthogonalOffset = XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0d);
            IsRotated = XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", true);
            ImageMapName = XmlAttributeHelper.ReadStringAttribute(node, "imageMapName", string.Empty);
            FlipShape = XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false);
            text = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
            if (text.Length > 0)
            {
                Shape = (C1GaugeMarkShape)Enum.Parse(typeof(C1GaugeMarkShape), text);
            }
            else
            {
                Shape = C1GaugeMarkShape.Rectangle;
            }
            // Shape is assigned before Width because the Shape setter reconfigures CustomShape,
            // which Width reads and writes; for Custom the width comes from the customShape child
            // read in ReadChildren.
            if (Shape != C1GaugeMarkShape.Custom)
            {
                Width = XmlAttributeHelper.ReadDoubleAttribute(node, "width", 5d);
            }
        }

        internal override void ReadChildren(XmlNode node)
        {
            base.ReadChildren(node);
            // The customShape child is read only when the attributes already set Shape to Custom,
            // which is why ReadAttributes must run before ReadChildren.
            if (Shape == C1GaugeMarkShape.Custom)
            {
                CustomShape.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));
            }
            Border.LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
            Filling.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
            Gradient.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
            CustomImage.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
            // Existing value images are detached first so the XML fully replaces the list instead
            // of adding to it.
            ValueImages.DetachAll();
            ValueImage image;
            foreach (XmlNode xmlNode in node.SelectNodes("valueImages/valueImage"))
            {
                image = new ValueImage();
                // The image is added to the collection before ReadXml so it is already attached to
                // this mark while its settings are read.
                ValueImages.AddImage(image);
                image.ReadXml(xmlNode);
            }
        }

        /// <summary>
        /// Each default passed to a write helper matches the default in ReadAttributes; for
        /// example, a Length of 14 is left out and read back as 14, so changing one side alone
        /// would change values on a round trip.
        /// </summary>
        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            if (HasAngle())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "angle", Angle, double.NaN);
            }
            if (HasPosition())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "position", Position, double.NaN);
            }
            XmlAttributeHelper.WriteDoubleAttribute(writer, "value", Value, double.NaN);
            XmlAttributeHelper.WriteIntAttribute(writer, "pointerIndex", PointerIndex, -1);
            XmlAttributeHelper.WriteBoolAttribute(writer, "immediateUpdate", ImmediateUpdate, false);
            XmlAttributeHelper.WriteIntAttribute(writer, "sequenceNo", SequenceNo, -1);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "length", Length, 14d);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", ShapeAngle, 0d);
            // Center is omitted because a missing orthogonalAlignment attribute is read back as
            // Center.
            if (OrthogonalAlignment != C1GaugeAlignment.Center)
            {
                writer.WriteAttributeString("orthogonalAlignment", OrthogonalAlignment.ToString());
            }
            XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset, 0d);
            if (HasUnrotated())
            {
                writer.WriteAttributeString("isRotated", IsRotated.ToString());
            }
            XmlAttributeHelper.WriteStringAttribute(writer, "imageMapName", ImageMapName, string.Empty);
            XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", FlipShape, false);
            // Rectangle is omitted because a missing shape attribute is read back as Rectangle.
            if (Shape != C1GaugeMarkShape.Rectangle)
            {
                writer.WriteAttributeString("shape", Shape.ToString());
            }
            if (HasWidth())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "width", Width, 5d);
            }
        }

        /// <summary>
        /// Each child is written only when its Has check passes; ReadChildren reads the same names.
        /// </summary>
        internal override void WriteChildren(XmlWriter writer)
        {
            base.WriteChildren(writer);
            if (HasCustomShape())
            {
                CustomShape.SaveToXml(writer, "customShape");
            }
            if (HasBorder())
            {
                Border.SaveTo(writer, "border");
            }
            if (HasFilling())
            {
                Filling.WriteXml(writer, "filling");
            }
            if (HasGradient())
            {
                Gradient.WriteXml(writer, "gradient");
            }
            if (HasCustomImage())
            {
                CustomImage.SaveToXml(writer, "customImage");
            }
            if (HasValueImages())
            {
                // The valueImages wrapper appears only when at least one image exists, and each
                // image writes its own element inside it.
                writer.WriteStartElement("valueImages");
                foreach (ValueImage image in ValueImages)
                {
                    image.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Same as ReadAttributes but without value, pointerIndex, immediateUpdate and sequenceNo,
        /// so the mark's binding to data keeps its current values.
        /// </summary>
        internal override void ReadDecoratorAttributes(XmlNode node)
        {
            base.ReadDecoratorAttributes(node);
            Angle = XmlAttributeHelper.ReadDoubleAttribute(node, "angle", double.NaN);
            Position = XmlAttributeHelper.ReadDoubleAttribute(node, "position", double.NaN);
            Length = XmlAttributeHelper.ReadDoubleAttribute(node, "length", 14d);
            ShapeAngle = XmlAttributeHelper.ReadDoubleAttribute(node, "shapeAngle", 0d);
            string text = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);
            if (text.Length > 0)
            {
                OrthogonalAlignment = (C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), text);
            }
            else
            {
                OrthogonalAlignment = C1GaugeAlignment.Center;
            }
            OrthogonalOffset = XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0d);
            IsRotated = XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", true);
            ImageMapName = XmlAttributeHelper.ReadStringAttribute(node, "imageMapName", string.Empty);
            FlipShape = XmlAttributeHelper.ReadBoolAttribute(node, "flipShape", false);
            text = XmlAttributeHelper.ReadStringAttribute(node, "shape", string.Empty);
            if (text.Length > 0)
            {
                Shape = (C1GaugeMarkShape)Enum.Parse(typeof(C1GaugeMarkShape), text);
            }
            else
            {
                Shape = C1GaugeMarkShape.Rectangle;
            }
            if (Shape != C1GaugeMarkShape.Custom)
            {
                Width = XmlAttributeHelper.ReadDoubleAttribute(node, "width", 5d);
            }
        }

        /// <summary>
        /// Value images are not recreated here: each valueImageView is matched by its view tag to
        /// an existing image, and only that image's appearance is read.
        /// </summary>
        internal override void ReadDecoratorChildren(XmlNode node)
        {
            base.ReadDecoratorChildren(node);
            if (Shape == C1GaugeMarkShape.Custom)
            {
                CustomShape.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customShape"));
            }
            Border.LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
            Filling.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
            Gradient.ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
            CustomImage.LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
            long id;
            ValueImage image;
            foreach (XmlNode xmlNode in node.SelectNodes("valueImages/valueImageView"))
            {
                id = XmlAttributeHelper.ReadViewTag(xmlNode);
                image = ValueImages.FindById(id);
                // A view whose tag matches no existing image is skipped.
                if (image != null)
                {
                    image.ReadAppearance(xmlNode);
                }
            }
        }

        /// <summary>
        /// Same as WriteAttributes minus the value-binding attributes that ReadDecoratorAttributes
        /// does not read.
        /// </summary>
        internal override void WriteDecoratorAttributes(XmlWriter writer)
        {
            base.WriteDecoratorAttributes(writer);
            if (HasAngle())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "angle", Angle, double.NaN);
            }
            if (HasPosition())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "position", Position, double.NaN);
            }
            XmlAttributeHelper.WriteDoubleAttribute(writer, "length", Length, 14d);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "shapeAngle", ShapeAngle, 0d);
            if (OrthogonalAlignment != C1GaugeAlignment.Center)
            {
                writer.WriteAttributeString("orthogonalAlignment", OrthogonalAlignment.ToString());
            }
            XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset, 0d);
            if (HasUnrotated())
            {
                writer.WriteAttributeString("isRotated", IsRotated.ToString());
            }
            XmlAttributeHelper.WriteStringAttribute(writer, "imageMapName", ImageMapName, string.Empty);
            XmlAttributeHelper.WriteBoolAttribute(writer, "flipShape", FlipShape, false);
            if (Shape != C1GaugeMarkShape.Rectangle)
            {
                writer.WriteAttributeString("shape", Shape.ToString());
            }
            if (HasWidth())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "width", Width, 5d);
            }
        }

        /// <summary>
        /// Matches ReadDecoratorChildren: value images write only their appearance, which is read
        /// back by view tag.
        /// </summary>
        internal override void WriteDecoratorChildren(XmlWriter writer)
        {
            base.WriteDecoratorChildren(writer);
            if (HasCustomShape())
            {
                CustomShape.SaveToXml(writer, "customShape");
            }
            if (HasBorder())
            {
                Border.SaveTo(writer, "border");
            }
            if (HasFilling())
            {
                Filling.WriteXml(writer, "filling");
            }
            if (HasGradient())
            {
                Gradient.WriteXml(writer, "gradient");
            }
            if (HasCustomImage())
            {
                CustomImage.SaveToXml(writer, "customImage");
            }
            if (HasValueImages())
            {
                writer.WriteStartElement("valueImages");
                foreach (ValueImage image in ValueImages)
                {
                    image.WriteAppearance(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns a new SingleMark; CopyFrom casts its source to that same type.
        /// </summary>
        internal override GaugeElement2 CreateInstance()
        {
            return new SingleMark();
        }

        /// <summary>
        /// Fields are assigned directly, so setters run no validation, call no NotifyChanged, and
        /// the Shape setter's reset of CustomShape is skipped; owned settings are copied into this
        /// mark's own instances.
        /// </summary>
        internal override void CopyFrom(GaugeElement2 source)
        {
            base.CopyFrom(source);
            SingleMark gaugeSingleMark = (SingleMark)source;
            angle = gaugeSingleMark.angle;
            position = gaugeSingleMark.position;
            markValue = gaugeSingleMark.markValue;
            pointerIndex = gaugeSingleMark.pointerIndex;
            immediateUpdate = gaugeSingleMark.immediateUpdate;
            sequenceNo = gaugeSingleMark.sequenceNo;
            length = gaugeSingleMark.length;
            shapeAngle = gaugeSingleMark.shapeAngle;
            orthogonalAlignment = gaugeSingleMark.orthogonalAlignment;
            orthogonalOffset = gaugeSingleMark.orthogonalOffset;
            isRotated = gaugeSingleMark.isRotated;
            imageMapName = gaugeSingleMark.imageMapName;
            flipShape = gaugeSingleMark.flipShape;
            shape = gaugeSingleMark.shape;
            customShape.CopyFrom(gaugeSingleMark.customShape);
            border.CopyFrom(gaugeSingleMark.border);
            filling.CopyFrom(gaugeSingleMark.filling);
            gradient.CopyFrom(gaugeSingleMark.gradient);
            customImage.CopyFrom(gaugeSingleMark.customImage);
            // Each source value image is cloned through ICloneable before it is added, so the two
            // marks never share ValueImage objects.
            foreach (ValueImage current in gaugeSingleMark.valueImages)
            {
                valueImages.AddImage((ValueImage)((ICloneable)current).Clone());
            }
        }

        /// <summary>
        /// Hides the settings the owner's gauge type does not use, and hides ValueImages while an
        /// image map name is set.
        /// </summary>
        internal override bool IsPropertyBrowsable(string propertyName)
        {
            if (propertyName == "Angle" || propertyName == "IsRotated")
            {
                if (GetOwnerGauge() is LinearGauge)
                {
                    return false;
                }
            }
            if (propertyName == "Position" && GetOwnerGauge() is RadialGauge)
            {
                return false;
            }
            if (imageMapName.Length > 0 && propertyName == "ValueImages")
            {
                return false;
            }
            return base.IsPropertyBrowsable(propertyName);
        }

        bool IGaugeFlags.GetEnabled()
        {
            // Reports the custom shape as enabled only while Shape is Custom.
            return Shape == C1GaugeMarkShape.Custom;
        }

        void IGaugeFlags.SetEnabled(bool value)
        {
            // Writes the field directly and does not read the argument, so NotifyChanged and the
            // Shape setter's ResetToDefaults are both skipped.
            shape = C1GaugeMarkShape.Custom;
        }

        bool IGaugeFlags.GetVisible()
        {
            // Answers the visible query of the IGaugeFlags interface that customShape was
            // constructed with by returning FlipShape.
            return FlipShape;
        }

        GaugeBrush IGaugeItem.GetFilling()
        {
            return Filling;
        }

        GaugeGradient IGaugeItem.GetGradient()
        {
            return Gradient;
        }

        internal override double GetDefaultLocation()
        {
            return 85d;
        }

        /// <summary>
        /// The color map counts as overridden when the mark follows a pointer without a fixed
        /// value, or when the value images in use report a pending value.
        /// </summary>
        internal override bool IsColorMapOverridden()
        {
            if (PointerIndex >= 0 && double.IsNaN(Value))
            {
                return true;
            }
            ImageMap imageMap = GetOwnerGauge().ImageMaps[imageMapName];
            // A map named by ImageMapName takes precedence over the mark's own value images, the
            // same choice the draw methods make.
            ValueImageCollection images = (imageMap != null) ? imageMap.GetValueImages() : valueImages;
            if (images.HasPendingValue())
            {
                return true;
            }
            return base.IsColorMapOverridden();
        }

        internal override bool IsDecoratorView()
        {
            return ImmediateUpdate;
        }

        /// <summary>
        /// True only with a sequence number and some value source; for example SequenceNo 0 with
        /// Value NaN and PointerIndex -1 gives false.
        /// </summary>
        internal override bool IsLocationOverridden()
        {
            return SequenceNo > -1 && (!double.IsNaN(Value) || PointerIndex >= 0);
        }

        /// <summary>
        /// Registers the resolved value with the sequence's secondary values, using the same rule
        /// as drawing: the fixed Value first, then the bound pointer's value.
        /// </summary>
        internal override void OnLayoutReset()
        {
            if (SequenceNo >= 0)
            {
                double currentValue = Value;
                if (PointerIndex >= 0 && double.IsNaN(currentValue))
                {
                    currentValue = GetOwnerGauge().GetPointerValue(PointerIndex, ImmediateUpdate);
                }
                if (!double.IsNaN(currentValue))
                {
                    TryAddValue(GetOwnerGauge().GetGeometry().GetSecondaryValues(SequenceNo), currentValue);
                }
            }
        }

        /// <summary>
        /// Clipping is applied before either draw path and restored afterwards; owners that are
        /// neither radial nor linear draw nothing.
        /// </summary>
        internal override void Draw(Graphics graphics, bool isShadow)
        {
            GaugeContainer uILayout = GetOwnerGauge().GetContainer();
            uILayout.ApplyClipping(graphics, GetOwnerGauge(), null, GetClippings());
            HitRegion hitRegion = null;
            if (GetOwnerGauge() is RadialGauge)
            {
                DrawRadial(graphics, (RadialPointer)GetOwnerGauge().GetGeometry(), isShadow, ref hitRegion);
            }
            else if (GetOwnerGauge() is LinearGauge)
            {
                DrawLinear(graphics, (LinearPointer)GetOwnerGauge().GetGeometry(), isShadow, ref hitRegion);
            }
            // hitRegion is set only by non-shadow drawing, so a shadow pass adds nothing to hit
            // testing.
            if (hitRegion != null)
            {
                // Trims the hit area to the current clip so parts of the mark clipped away are not
                // hit-testable.
                hitRegion.Intersect(graphics.Clip);
                uILayout.BitmapCacheValue().Add(hitRegion);
            }
            uILayout.RestoreClipping(graphics);
        }

        private void DrawRadial(Graphics graphics, RadialPointer pointer, bool isShadow, ref HitRegion hitRegion)
        {
            // Resolves the value: the fixed Value wins, and the bound pointer's value is read only
            // while Value is NaN.
            double currentValue = Value;
            if (PointerIndex >= 0 && double.IsNaN(currentValue))
            {
                currentValue = GetOwnerGauge().GetPointerValue(PointerIndex, ImmediateUpdate);
            }
            // When TryAddValue returns false for this sequence, the mark is not drawn at all.
            if (SequenceNo >= 0 && !double.IsNaN(currentValue) && !TryAddValue(GetOwnerGauge().GetGeometry().GetSecondaryValues(SequenceNo), currentValue))
            {
                return;
            }
            double pointerAngle = Angle;
            // An explicit Angle is shifted by 270 degrees before use; for example Angle 0 becomes
            // 270.
            if (!double.IsNaN(pointerAngle))
            {
                pointerAngle += 270d;
            }
            else
            {
                if (!double.IsNaN(currentValue))
                {
                    // With no explicit angle the value maps into the sweep; for example fraction
                    // 0.5, SweepAngle 270 and StartAngle 135 give 270.
                    pointerAngle = GetOwnerGauge().ValueToFraction(currentValue) * pointer.SweepAngle + pointer.StartAngle;
                }
                else
                {
                    // With neither angle nor value the pointer's own ValueAngle is used, and a NaN
                    // there means nothing is drawn.
                    pointerAngle = pointer.ValueAngle;
                    if (double.IsNaN(pointerAngle))
                    {
                        return;
                    }
                }
            }
            // Radial distance of the mark's center: location scaled by pointer thickness, plus the
            // alignment offset.
            double radius = GetLocation() * pointer.Thickness + GetAlignmentOffset();
            double markLength = Length * pointer.Thickness;
            GaugeImage image = null;
            if (!double.IsNaN(currentValue))
            {
                ImageMap imageMap = GetOwnerGauge().ImageMaps[ImageMapName];
                List<ValueImage> images;
                if (imageMap != null)
                {
                    images = imageMap.GetValueImages().GetSortedImages(this);
                }
                else
                {
                    images = ValueImages.GetSortedImages(this);
                }
                // Picks the last image whose LayoutOffset the value reaches, walking the list in
                // the order GetSortedImages returns; the first image is the fallback whatever its
                // offset.
                if (images.Count > 0)
                {
                    image = images[0].RenderImage;
                    if (images.Count > 1)
                    {
                        int index = 1;
                        // For example, offsets 0, 50 and 80 with value 60: 60 reaches 50, so
                        // images[1] is chosen, then 60 is below 80 and the loop stops; with value
                        // 90 the loop chooses images[2] and breaks at the end of the list.
                        for (ValueImage next = images[1]; currentValue >= next.LayoutOffset; next = images[index])
                        {
                            index++;
                            image = next.RenderImage;
                            if (index >= images.Count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            // With no value image, the CustomImage is used, replaced by the owner's common image
            // of the same name when one is found.
            if (image == null)
            {
                image = CustomImage;
                CommonImage2 commonImage = GetOwnerGauge().FindCommonImage(image.GetCommonImageName());
                if (commonImage != null)
                {
                    image = commonImage.GetGaugeImage();
                }
            }
            double imageWidth;
            double imageHeight;
            // TryGetSize reports whether there is an image to draw; an image reporting zero width
            // or height draws nothing.
            bool hasImage = image.TryGetSize(pointer.Thickness, out imageWidth, out imageHeight);
            if (hasImage)
            {
                if (imageWidth == 0d || imageHeight == 0d)
                {
                    return;
                }
            }
            double rotation = GaugeHelper.NormalizeAngle(ShapeAngle);
            // When rotated, the mark turns with the pointer: for example pointerAngle 270 and
            // ShapeAngle 0 give 270 + 0 + 90 = 360 before normalizing; unrotated marks use
            // ShapeAngle alone.
            double gamma = (!IsRotated) ? rotation : GaugeHelper.NormalizeAngle(pointerAngle + rotation + 90d);
            // Converts degrees to radians because the angle is passed to Math.Cos, Math.Sin and
            // Math.Atan2 below.
            pointerAngle *= 0.017453292519943295;
            C1GaugeAlignment orientation = GetAlignment();
            C1GaugeAlignment orthogonal = OrthogonalAlignment;
            double offset = OrthogonalOffset * pointer.Thickness;
            bool negative = false;
            // A negative sweep runs the gauge the other way, so the sideways offset and the In and
            // Out sides are mirrored.
            if (pointer.SweepAngle < 0d)
            {
                offset = -offset;
                negative = true;
            }
            double centerX = pointer.PointerX;
            double centerY = pointer.PointerY;
            // Shadows reuse the whole layout, only moved by the shadow offset.
            if (isShadow)
            {
                centerX += GetShadow().ComputedOffsetX;
                centerY += GetShadow().ComputedOffsetY;
            }
            GraphicsPath graphicsPath = null;
            DoubleRectangle bounds = new DoubleRectangle();
            if (hasImage)
            {
                // KeepSize uses the image's own size as the mark's size; otherwise the height
                // follows Length and the width follows either the image's aspect ratio or Width.
                if (image.GetKeepSize())
                {
                    markLength = imageHeight;
                    bounds.Width = imageWidth;
                }
                else
                {
                    if (image.GetKeepAspectRatio())
                    {
                        // For example a markLength of 20 with a 10 by 40 image gives a width of 20
                        // * 10 / 40 = 5.
                        bounds.Width = markLength * imageWidth / imageHeight;
                    }
                    else
                    {
                        bounds.Width = Width * pointer.Thickness;
                    }
                }
                bounds.Height = markLength;
                // The bounds are centered on the origin so that translating and rotating the
                // graphics places the mark's center at the computed point.
                bounds.X = -bounds.Width * 0.5;
                bounds.Y = -markLength * 0.5;
            }
            else
            {
                // Without an image, CustomShape builds the path centered on the origin; the size
                // check further down reads bounds after this call.
                graphicsPath = CustomShape.BuildPath(bounds, -markLength * 0.5, markLength, pointer.Thickness);
            }
            // Alignment shifts the mark by half its extent; when the total rotation is a multiple
            // of 90 degrees the half extents map straight onto radius and sideways offset.
            if (orientation != C1GaugeAlignment.Center || orthogonal != C1GaugeAlignment.Center)
            {
                bool rotateOffset = false;
                if (IsRotated)
                {
                    if (rotation == 0d || rotation == 180d)
                    {
                        if (orthogonal == C1GaugeAlignment.Out)
                        {
                            offset += (negative ? bounds.X : (-bounds.X));
                        }
                        else
                        {
                            if (orthogonal == C1GaugeAlignment.In)
                            {
                                offset += (negative ? (-bounds.X) : bounds.X);
                            }
                        }
                        if (orientation == C1GaugeAlignment.Out)
                        {
                            // bounds.Y is minus half the length, so Out increases the radius by
                            // half the length; for example a length of 20 moves the center out by
                            // 10.
                            radius -= bounds.Y;
                        }
                        else
                        {
                            if (orientation == C1GaugeAlignment.In)
                            {
                                radius += bounds.Y;
                            }
                        }
                    }
                    else
                    {
                        // A quarter turn swaps the box's axes, so the roles of bounds.X and
                        // bounds.Y are exchanged.
                        if (rotation == 270d || rotation == 90d)
                        {
                            if (orthogonal == C1GaugeAlignment.Out)
                            {
                                offset += (negative ? bounds.Y : (-bounds.Y));
                            }
                            else
                            {
                                if (orthogonal == C1GaugeAlignment.In)
                                {
                                    offset += (negative ? (-bounds.Y) : bounds.Y);
                                }
                            }
                            if (orientation == C1GaugeAlignment.Out)
                            {
                                radius -= bounds.X;
                            }
                            else
                            {
                                if (orientation == C1GaugeAlignment.In)
                                {
                                    radius += bounds.X;
                                }
                            }
                        }
                        else
                        {
                            rotateOffset = true;
                        }
                    }
                }
                else
                {
                    rotateOffset = true;
                }
                // For any other angle, or an unrotated mark, the shift is built as a vector and
                // turned by the shape angle.
                if (rotateOffset)
                {
                    double dx = 0d;
                    double dy = 0d;
                    if (orthogonal == C1GaugeAlignment.Out)
                    {
                        dx = (negative ? bounds.X : (-bounds.X));
                    }
                    else
                    {
                        if (orthogonal == C1GaugeAlignment.In)
                        {
                            dx = (negative ? (-bounds.X) : bounds.X);
                        }
                    }
                    if (orientation == C1GaugeAlignment.Out)
                    {
                        dy = bounds.Y;
                    }
                    else
                    {
                        if (orientation == C1GaugeAlignment.In)
                        {
                            dy = -bounds.Y;
                        }
                    }
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (rotation != 0d && distance > 0d)
                    {
                        // Recovers the vector's direction over the full circle: Asin alone covers
                        // only -90 to 90 degrees, so a negative dx mirrors the angle.
                        double theta = Math.Asin(dy / distance);
                        if (dx < 0d)
                        {
                            theta = 3.141592653589793 - theta;
                        }
                        // For example dx 3 and dy 4 give a distance of 5 and about 53.13 degrees;
                        // adding a rotation of 90 gives 143.13 degrees, so dx becomes -4 and dy
                        // becomes 3.
                        theta = (theta * 57.29577951308232 + rotation) * 0.017453292519943295;
                        dx = Math.Cos(theta) * distance;
                        dy = Math.Sin(theta) * distance;
                    }
                    // A rotated mark takes the shift in the pointer's radial frame, while an
                    // unrotated mark is moved directly on screen.
                    if (IsRotated)
                    {
                        offset += dx;
                        radius -= dy;
                    }
                    else
                    {
                        centerX += dx;
                        centerY += dy;
                    }
                }
            }
            // A mark whose box has no positive width or height is skipped entirely, including the
            // transform changes.
            if (bounds.Width > 0d && bounds.Height > 0d)
            {
                if (offset != 0d)
                {
                    // Turns the sideways offset into polar form: for example a radius of 4 and an
                    // offset of 3 add Atan2(3, 4), about 0.6435 radians, and give a radius of 5.
                    pointerAngle += Math.Atan2(offset, radius);
                    radius = Math.Sqrt(radius * radius + offset * offset);
                }
                centerX += Math.Cos(pointerAngle) * radius;
                centerY += Math.Sin(pointerAngle) * radius;
                // Translation then rotation lets the origin-centered bounds or path be drawn as
                // is.
                graphics.TranslateTransform((float)centerX, (float)centerY);
                graphics.RotateTransform((float)gamma);
                if (hasImage)
                {
                    if (isShadow)
                    {
                        GaugeHelper.DrawWithOpacity(graphics, image, bounds, GetShadow().ComputedOpacity);
                    }
                    else
                    {
                        graphics.DrawImage(image.GetRenderedImage(), bounds.ToRectangleF());
                        // The hit region is built with the same translation and rotation so it
                        // covers the pixels just drawn.
                        Matrix matrix = new Matrix();
                        matrix.Translate((float)centerX, (float)centerY);
                        matrix.Rotate((float)gamma);
                        Region region = new Region(bounds.ToRectangleF());
                        region.Transform(matrix);
                        matrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(region);
                        region.Dispose();
                    }
                }
                else
                {
                    Brush brush = null;
                    if (isShadow)
                    {
                        // Shadows of vector shapes are one solid shadow color with no border.
                        brush = new SolidBrush(GetShadow().ComputedColor);
                        graphics.FillPath(brush, graphicsPath);
                        brush.Dispose();
                    }
                    else
                    {
                        ValueColor color = null;
                        if (!double.IsNaN(currentValue))
                        {
                            // Value colors apply only to solid, gradient and hatch fillings; other
                            // brush types keep their own filling.
                            C1GaugeBrushType brushType = Filling.GetBrushType();
                            if (brushType == C1GaugeBrushType.SolidColor || brushType == C1GaugeBrushType.Gradient || brushType == C1GaugeBrushType.Hatch)
                            {
                                ValueColorCollection colors;
                                C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out colors);
                                List<ValueColor> colorList;
                                colorList = colors.GetSortedColors(this);
                                if (colorList.Count > 0)
                                {
                                    int colorIndex = 0;
                                    color = colorList[0];
                                    ValueColor nextColor = color;
                                    ColorInterpolator blend = new ColorInterpolator(color.ResolvedColor, 0f);
                                    ColorInterpolator nextBlend = blend;
                                    double factor = 0d;
                                    // Finds the last color whose offset the value reaches and the
                                    // color after it; a value below the first offset keeps factor
                                    // 0 and so the first color.
                                    if (currentValue >= nextColor.LayoutOffset)
                                    {
                                        do
                                        {
                                            colorIndex++;
                                            color = nextColor;
                                            blend = nextBlend;
                                            if (colorIndex >= colorList.Count)
                                            {
                                                break;
                                            }
                                            nextColor = colorList[colorIndex];
                                            nextBlend = new ColorInterpolator(nextColor.ResolvedColor, 0f);
                                        }
                                        while (currentValue >= nextColor.LayoutOffset);
                                        // For example offsets 0 and 100 with value 25 give factor
                                        // 1/100, so the blend runs at 0.25; with value 150 both
                                        // ends are the last color, factor is 0, and that color is
                                        // used as is.
                                        factor = nextColor.LayoutOffset - color.LayoutOffset;
                                        if (factor != 0d)
                                        {
                                            factor = 1d / factor;
                                        }
                                    }
                                    int argb;
                                    // No falloff, or no gap to blend across, gives the exact color
                                    // of the color reached.
                                    if (falloff == C1GaugeValueColorFalloff.None || factor == 0d)
                                    {
                                        argb = color.ResolvedColor.ToArgb();
                                    }
                                    else
                                    {
                                        argb = blend.BlendPremultiplied((float)((currentValue - color.LayoutOffset) * factor), nextBlend, falloff);
                                    }
                                    brush = Filling.CreateBrushForArgb(bounds, argb);
                                }
                            }
                        }
                        // color stays null when there is no value, the brush type does not
                        // qualify, or no colors exist; the plain filling brush is used then.
                        if (color == null)
                        {
                            brush = Filling.CreateBrush(bounds);
                        }
                        if (brush != null)
                        {
                            graphics.FillPath(brush, graphicsPath);
                            brush.Dispose();
                        }
                        // Border width scales with pointer thickness; a null pen means no outline
                        // is drawn.
                        Pen pen = Border.CreatePen(pointer.Thickness);
                        if (pen != null)
                        {
                            graphics.DrawPath(pen, graphicsPath);
                            pen.Dispose();
                        }
                        Matrix hitMatrix = new Matrix();
                        hitMatrix.Translate((float)centerX, (float)centerY);
                        hitMatrix.Rotate((float)gamma);
                        Region pathRegion = new Region(graphicsPath);
                        pathRegion.Transform(hitMatrix);
                        hitMatrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(pathRegion);
                        pathRegion.Dispose();
                    }
                    // The path is disposed on both the shadow and the normal branch, once it has
                    // been used.
                    graphicsPath.Dispose();
                }
                // Clears the translation and rotation applied above, returning the graphics to the
                // identity transform for the next element.
                graphics.ResetTransform();
            }
        }

        /// <summary>
        /// Same flow as DrawRadial, but the mark is placed by an offset along the axis and a cross
        /// position instead of angle and radius.
        /// </summary>
        private void DrawLinear(Graphics graphics, LinearPointer pointer, bool isShadow, ref HitRegion hitRegion)
        {
            double currentValue = Value;
            if (PointerIndex >= 0 && double.IsNaN(currentValue))
            {
                currentValue = GetOwnerGauge().GetPointerValue(PointerIndex, ImmediateUpdate);
            }
            if (SequenceNo >= 0 && !double.IsNaN(currentValue) && !TryAddValue(GetOwnerGauge().GetGeometry().GetSecondaryValues(SequenceNo), currentValue))
            {
                return;
            }
            double axisPosition = Position;
            if (!double.IsNaN(axisPosition))
            {
                // Position is a fraction of the axis extent; for example 0.25 with Extent 200 and
                // StartY 10 gives 60.
                axisPosition = axisPosition * pointer.Extent + pointer.StartY;
            }
            else
            {
                if (!double.IsNaN(currentValue))
                {
                    axisPosition = GetOwnerGauge().ValueToFraction(currentValue) * pointer.Extent + pointer.StartY;
                }
                else
                {
                    // With neither position nor value the pointer's own ValuePosition is used, and
                    // a NaN there means nothing is drawn.
                    axisPosition = pointer.ValuePosition;
                    if (double.IsNaN(axisPosition))
                    {
                        return;
                    }
                }
            }
            double imageWidth;
            double imageHeight;
            GaugeImage image = null;
            if (!double.IsNaN(currentValue))
            {
                ImageMap imageMap = GetOwnerGauge().ImageMaps[ImageMapName];
                List<ValueImage> images;
                if (imageMap != null)
                {
                    images = imageMap.GetValueImages().GetSortedImages(this);
                }
                else
                {
                    images = ValueImages.GetSortedImages(this);
                }
                if (images.Count > 0)
                {
                    image = images[0].RenderImage;
                    if (images.Count > 1)
                    {
                        int index = 1;
                        for (ValueImage next = images[1]; currentValue >= next.LayoutOffset; next = images[index])
                        {
                            index++;
                            image = next.RenderImage;
                            if (index >= images.Count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            if (image == null)
            {
                image = CustomImage;
                CommonImage2 commonImage = GetOwnerGauge().FindCommonImage(image.GetCommonImageName());
                if (commonImage != null)
                {
                    image = commonImage.GetGaugeImage();
                }
            }
            // Image sizes scale with pointer Length here, where the radial path uses Thickness.
            bool hasImage = image.TryGetSize(pointer.Length, out imageWidth, out imageHeight);
            if (hasImage)
            {
                if (imageWidth == 0d || imageHeight == 0d)
                {
                    return;
                }
            }
            double rotation = ShapeAngle;
            // The base rotation depends on the axis direction: vertical adds 270 or 90, horizontal
            // adds 0 or 180, depending on IsNegative.
            if (pointer.IsVertical)
            {
                if (pointer.IsNegative)
                {
                    rotation += 270d;
                }
                else
                {
                    rotation += 90d;
                }
            }
            else
            {
                if (pointer.IsNegative)
                {
                    rotation += 0d;
                }
                else
                {
                    rotation += 180d;
                }
            }
            rotation = GaugeHelper.NormalizeAngle(rotation);
            C1GaugeAlignment orientation = GetAlignment();
            C1GaugeAlignment orthogonal = OrthogonalAlignment;
            double offset = OrthogonalOffset * pointer.Length;
            bool reversed = false;
            // A reversed axis flips the offset along the axis, and the flag mirrors the In and Out
            // sides below.
            if (pointer.IsReversed)
            {
                offset = -offset;
                reversed = true;
            }
            // On a straight axis the orthogonal offset is simply added to the axis position, with
            // no polar conversion.
            axisPosition += offset;
            bool negative = false;
            double crossPosition = GetAlignmentOffset();
            if (pointer.IsNegative)
            {
                // IsNegative flips which side of the axis the alignment offset goes to.
                crossPosition = -crossPosition;
                negative = true;
            }
            // For example location 0.5, Thickness 40, StartX 5 and an alignment offset of 0 give a
            // cross position of 25.
            crossPosition += GetLocation() * pointer.Thickness + pointer.StartX;
            double markLength = Length * pointer.Length;
            double dx = 0d;
            double dy = 0d;
            DoubleRectangle bounds = new DoubleRectangle();
            double pointX;
            double pointY;
            if (pointer.IsVertical)
            {
                pointY = axisPosition;
                pointX = crossPosition;
            }
            else
            {
                pointX = axisPosition;
                pointY = crossPosition;
            }
            if (isShadow)
            {
                pointX += GetShadow().ComputedOffsetX;
                pointY += GetShadow().ComputedOffsetY;
            }
            GraphicsPath graphicsPath = null;
            if (hasImage)
            {
                if (image.GetKeepSize())
                {
                    markLength = imageHeight;
                    bounds.Width = imageWidth;
                }
                else
                {
                    if (image.GetKeepAspectRatio())
                    {
                        bounds.Width = markLength * imageWidth / imageHeight;
                    }
                    else
                    {
                        bounds.Width = Width * pointer.Length;
                    }
                }
                bounds.Height = markLength;
                bounds.X = -bounds.Width * 0.5;
                bounds.Y = -markLength * 0.5;
            }
            else
            {
                graphicsPath = CustomShape.BuildPath(bounds, -markLength * 0.5, markLength, pointer.Length);
            }
            // Builds an on-screen shift (dx, dy) of half the mark's extent for In and Out; which
            // box side counts as length or width depends on the axis and whether the rotation is a
            // quarter turn.
            if (orientation != C1GaugeAlignment.Center || orthogonal != C1GaugeAlignment.Center)
            {
                bool rotateOffset = false;
                if (pointer.IsVertical)
                {
                    if (rotation == 0d || rotation == 180d)
                    {
                        if (orthogonal == C1GaugeAlignment.Out)
                        {
                            dy = (reversed ? bounds.Y : (-bounds.Y));
                        }
                        else
                        {
                            if (orthogonal == C1GaugeAlignment.In)
                            {
                                dy = (reversed ? (-bounds.Y) : bounds.Y);
                            }
                        }
                        if (orientation == C1GaugeAlignment.Out)
                        {
                            dx = (negative ? bounds.X : (-bounds.X));
                        }
                        else
                        {
                            if (orientation == C1GaugeAlignment.In)
                            {
                                dx = (negative ? (-bounds.X) : bounds.X);
                            }
                        }
                    }
                    else
                    {
                        if (orthogonal == C1GaugeAlignment.Out)
                        {
                            dy = (reversed ? bounds.X : (-bounds.X));
                        }
                        else
                        {
                            if (orthogonal == C1GaugeAlignment.In)
                            {
                                dy = (reversed ? (-bounds.X) : bounds.X);
                            }
                        }
                        if (orientation == C1GaugeAlignment.Out)
                        {
                            dx = (negative ? bounds.Y : (-bounds.Y));
                        }
                        else
                        {
                            if (orientation == C1GaugeAlignment.In)
                            {
                                dx = (negative ? (-bounds.Y) : bounds.Y);
                            }
                        }
                        // The vector is turned by the shape angle only when the total rotation is
                        // not a multiple of 90 degrees; for example a vertical axis with
                        // ShapeAngle 0 has rotation 90 and needs no turn.
                        if (rotation != 90d && rotation != 270d)
                        {
                            rotateOffset = true;
                        }
                    }
                }
                else
                {
                    if (rotation == 90d || rotation == 270d)
                    {
                        if (orthogonal == C1GaugeAlignment.Out)
                        {
                            dx = (reversed ? bounds.Y : (-bounds.Y));
                        }
                        else
                        {
                            if (orthogonal == C1GaugeAlignment.In)
                            {
                                dx = (reversed ? (-bounds.Y) : bounds.Y);
                            }
                        }
                        if (orientation == C1GaugeAlignment.Out)
                        {
                            dy = (negative ? bounds.X : (-bounds.X));
                        }
                        else
                        {
                            if (orientation == C1GaugeAlignment.In)
                            {
                                dy = (negative ? (-bounds.X) : bounds.X);
                            }
                        }
                    }
                    else
                    {
                        if (orthogonal == C1GaugeAlignment.Out)
                        {
                            dx = (reversed ? bounds.X : (-bounds.X));
                        }
                        else
                        {
                            if (orthogonal == C1GaugeAlignment.In)
                            {
                                dx = (reversed ? (-bounds.X) : bounds.X);
                            }
                        }
                        if (orientation == C1GaugeAlignment.Out)
                        {
                            dy = (negative ? bounds.Y : (-bounds.Y));
                        }
                        else
                        {
                            if (orientation == C1GaugeAlignment.In)
                            {
                                dy = (negative ? (-bounds.Y) : bounds.Y);
                            }
                        }
                        if (rotation != 0d && rotation != 180d)
                        {
                            rotateOffset = true;
                        }
                    }
                }
                if (rotateOffset)
                {
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance > 0d)
                    {
                        double theta = Math.Asin(dy / distance);
                        if (dx < 0d)
                        {
                            theta = 3.141592653589793 - theta;
                        }
                        // Same full-circle angle recovery as in DrawRadial, but the vector is
                        // turned by ShapeAngle rather than by the total rotation.
                        theta = (theta * 57.29577951308232 + ShapeAngle) * 0.017453292519943295;
                        dx = Math.Cos(theta) * distance;
                        dy = Math.Sin(theta) * distance;
                    }
                }
            }
            if (bounds.Width > 0d && bounds.Height > 0d)
            {
                // The shift is applied straight to the screen point; it is not folded into
                // position along the axis.
                float drawX = (float)(pointX + dx);
                float drawY = (float)(pointY + dy);
                graphics.TranslateTransform(drawX, drawY);
                graphics.RotateTransform((float)rotation);
                if (hasImage)
                {
                    if (isShadow)
                    {
                        GaugeHelper.DrawWithOpacity(graphics, image, bounds, GetShadow().ComputedOpacity);
                    }
                    else
                    {
                        graphics.DrawImage(image.GetRenderedImage(), bounds.ToRectangleF());
                        Matrix matrix = new Matrix();
                        matrix.Translate(drawX, drawY);
                        matrix.Rotate((float)rotation);
                        Region region = new Region(bounds.ToRectangleF());
                        region.Transform(matrix);
                        matrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(region);
                        region.Dispose();
                    }
                }
                else
                {
                    Brush brush = null;
                    if (isShadow)
                    {
                        brush = new SolidBrush(GetShadow().ComputedColor);
                        graphics.FillPath(brush, graphicsPath);
                        brush.Dispose();
                    }
                    else
                    {
                        // Same value-color selection as DrawRadial: last color reached, blended
                        // toward the next one unless falloff is None or the gap is zero.
                        ValueColor color = null;
                        if (!double.IsNaN(currentValue))
                        {
                            C1GaugeBrushType brushType = Filling.GetBrushType();
                            if (brushType == C1GaugeBrushType.SolidColor || brushType == C1GaugeBrushType.Gradient || brushType == C1GaugeBrushType.Hatch)
                            {
                                ValueColorCollection colors;
                                C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out colors);
                                List<ValueColor> colorList;
                                colorList = colors.GetSortedColors(this);
                                if (colorList.Count > 0)
                                {
                                    int colorIndex = 0;
                                    color = colorList[0];
                                    ValueColor nextColor = color;
                                    ColorInterpolator blend = new ColorInterpolator(color.ResolvedColor, 0f);
                                    ColorInterpolator nextBlend = blend;
                                    double factor = 0d;
                                    if (currentValue >= nextColor.LayoutOffset)
                                    {
                                        do
                                        {
                                            colorIndex++;
                                            color = nextColor;
                                            blend = nextBlend;
                                            if (colorIndex >= colorList.Count)
                                            {
                                                break;
                                            }
                                            nextColor = colorList[colorIndex];
                                            nextBlend = new ColorInterpolator(nextColor.ResolvedColor, 0f);
                                        }
                                        while (currentValue >= nextColor.LayoutOffset);
                                        factor = nextColor.LayoutOffset - color.LayoutOffset;
                                        if (factor != 0d)
                                        {
                                            factor = 1d / factor;
                                        }
                                    }
                                    int argb;
                                    if (falloff == C1GaugeValueColorFalloff.None || factor == 0d)
                                    {
                                        argb = color.ResolvedColor.ToArgb();
                                    }
                                    else
                                    {
                                        argb = blend.BlendPremultiplied((float)((currentValue - color.LayoutOffset) * factor), nextBlend, falloff);
                                    }
                                    brush = Filling.CreateBrushForArgb(bounds, argb);
                                }
                            }
                        }
                        if (color == null)
                        {
                            brush = Filling.CreateBrush(bounds);
                        }
                        if (brush != null)
                        {
                            graphics.FillPath(brush, graphicsPath);
                            brush.Dispose();
                        }
                        // Border width scales with pointer Length, matching the other sizes on a
                        // linear gauge.
                        Pen pen = Border.CreatePen(pointer.Length);
                        if (pen != null)
                        {
                            graphics.DrawPath(pen, graphicsPath);
                            pen.Dispose();
                        }
                        Matrix hitMatrix = new Matrix();
                        hitMatrix.Translate(drawX, drawY);
                        hitMatrix.Rotate((float)rotation);
                        Region pathRegion = new Region(graphicsPath);
                        pathRegion.Transform(hitMatrix);
                        hitMatrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(pathRegion);
                        pathRegion.Dispose();
                    }
                    graphicsPath.Dispose();
                }
                // Clears the translation and rotation so the next element starts from the identity
                // transform.
                graphics.ResetTransform();
            }
        }
    }
}
