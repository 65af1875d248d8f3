/*
 * Draws one text label on a radial or a linear gauge, and saves and loads its settings as XML
 * attributes. The text is either fixed or a number taken from the label's own value or from a
 * pointer's value, then scaled and formatted. Each setter stores a value and calls NotifyChanged
 * only when it differs, and some setters ignore NaN or out-of-range input. Draw picks DrawRadial
 * or DrawLinear from the owner gauge's type; each resolves the value, text, font, brush and
 * placement, then draws and builds a hit region. When the sequence number is set, the label is
 * drawn only if TryAddValue accepts its value into that sequence's primary value list;
 * OnLayoutReset adds the same value there.
 */
namespace C1.Win.C1Gauge
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Xml;

    /// <summary>
    /// A gauge label whose "unset" states are NaN for numbers, -1 for indexes and the empty string
    /// for names, so no extra flags are needed.
    /// </summary>
    public class C1GaugeSingleLabel : GaugeElement2
    {
        /// <summary>
        /// Fixed direction in degrees for radial gauges; when NaN, DrawRadial works out the
        /// direction from the value or from the pointer's current angle.
        /// </summary>
        private double angle = double.NaN;
        /// <summary>
        /// Fixed fraction along a linear gauge's axis; when NaN, DrawLinear works out the axis
        /// position from the value or from the pointer.
        /// </summary>
        private double position = double.NaN;
        /// <summary>
        /// The label's own value; when NaN and pointerIndex is 0 or more, the drawing code asks the
        /// owner gauge for that pointer's value instead.
        /// </summary>
        private double labelValue = double.NaN;
        private int pointerIndex = -1;
        /// <summary>
        /// Index into the geometry's primary value lists; -1 means the label joins no list and is
        /// always drawn.
        /// </summary>
        private int sequenceNo = -1;
        /// <summary>
        /// The displayed number is value * valueFactor + valueOffset; for example value 0.25,
        /// factor 100 and offset 0 give 25.
        /// </summary>
        private double valueFactor = 1.0;
        private double valueOffset;
        private string labelText = string.Empty;
        /// <summary>
        /// Font size as a fraction of the pointer's thickness (radial) or length (linear); NaN
        /// keeps the chosen font's own size.
        /// </summary>
        private double fontSize = double.NaN;
        private double textAngle;
        private C1GaugeAlignment orthogonalAlignment = C1GaugeAlignment.Center;
        private double orthogonalOffset;
        /// <summary>
        /// When not empty, names a shared font whose color, font and size replace labelColor,
        /// labelFont and fontSize when drawing.
        /// </summary>
        private string commonFontName = string.Empty;
        private Color labelColor = Color.Empty;
        private Font labelFont;
        /// <summary>
        /// Passed to GetPointerValue when the label follows a pointer, and returned by
        /// IsDecoratorView.
        /// </summary>
        private bool immediateUpdate;
        private bool isRotated;
        private bool allowFlip;
        private string labelFormat = string.Empty;

        public C1GaugeSingleLabel()
        {
        }

        internal override string GetElementName()
        {
            return "singleLabel";
        }

        /// <summary>
        /// Sets every property, falling back to its default when the attribute is absent, so
        /// loading replaces the whole state rather than merging it. Each setter can raise
        /// NotifyChanged on its own.
        /// </summary>
        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);
            SetAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "angle", double.NaN));
            SetPosition(XmlAttributeHelper.ReadDoubleAttribute(node, "position", double.NaN));
            SetValue(XmlAttributeHelper.ReadDoubleAttribute(node, "value", double.NaN));
            SetPointerIndex(XmlAttributeHelper.ReadIntAttribute(node, "pointerIndex", -1));
            // The immediateUpdate attribute is stored through SetActive, which writes the
            // immediateUpdate field.
            SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "immediateUpdate", false));
            SetValueFactor(XmlAttributeHelper.ReadDoubleAttribute(node, "valueFactor", 1.0));
            SetValueOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "valueOffset", 0.0));
            SetSequenceNo(XmlAttributeHelper.ReadIntAttribute(node, "sequenceNo", -1));
            SetFormat(XmlAttributeHelper.ReadStringAttribute(node, "format", string.Empty));
            SetText(XmlAttributeHelper.ReadStringAttribute(node, "text", string.Empty));
            SetFontName(XmlAttributeHelper.ReadStringAttribute(node, "commonFontName", string.Empty));
            // An empty color attribute resets the color to Color.Empty, which the drawing code
            // treats as "use the container's fore color".
            string value = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);

            if (value.Length > 0)
            {
                SetColor(GaugeHelper.ParseColor(value));
            }
            else
            {
                ResetColor();
            }

            value = XmlAttributeHelper.ReadStringAttribute(node, "font", string.Empty);

            if (value.Length > 0)
            {
                // The font string is parsed with the invariant culture, the same culture
                // WriteAttributes uses, so saved files load the same way under any current
                // culture.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                SetFont((Font)converter.ConvertFromString(null,
                  CultureInfo.InvariantCulture, value));
            }
            else
            {
                SetFont(null);
            }

            SetFontSize(XmlAttributeHelper.ReadDoubleAttribute(node, "fontSize", double.NaN));
            SetTextAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "textAngle", 0.0));
            value = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);

            if (value.Length > 0)
            {
                // Enum.Parse with no ignoreCase argument is case-sensitive and throws on a name
                // that is not a C1GaugeAlignment member.
                SetOrthogonalAlignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), value));
            }
            else
            {
                SetOrthogonalAlignment(C1GaugeAlignment.Center);
            }

            SetOrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0.0));
            SetIsRotated(XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", false));
            SetAllowFlip(XmlAttributeHelper.ReadBoolAttribute(node, "allowFlip", false));
        }

        /// <summary>
        /// Each helper call passes the same default that ReadAttributes falls back to. Angle is
        /// written only for radial owners and position only for linear owners, so a value stored
        /// for the other gauge kind is not saved.
        /// </summary>
        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);

            if (HasAngle())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "angle", GetAngle(), double.NaN);
            }

            if (HasPosition())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "position", GetPosition(), double.NaN);
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "value", GetValue(), double.NaN);
            XmlAttributeHelper.WriteIntAttribute(writer, "pointerIndex", GetPointerIndex(), -1);
            XmlAttributeHelper.WriteBoolAttribute(writer, "immediateUpdate", GetImmediateUpdate(), false);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "valueFactor", GetValueFactor(), 1.0);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "valueOffset", GetValueOffset(), 0.0);
            XmlAttributeHelper.WriteIntAttribute(writer, "sequenceNo", GetSequenceNo(), -1);
            XmlAttributeHelper.WriteStringAttribute(writer, "format", GetFormat(), string.Empty);
            XmlAttributeHelper.WriteStringAttribute(writer, "text", GetText(), string.Empty);
            XmlAttributeHelper.WriteStringAttribute(writer, "commonFontName", GetFontName(), string.Empty);

            // Color is written only when it is not Color.Empty; on reading, a missing color resets
            // to Empty, so the round trip keeps the value.
            if (HasColor())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(GetColor()));
            }

            if (GetFont() != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                string fontText = converter.ConvertToString(
                  null, CultureInfo.InvariantCulture, GetFont());
                writer.WriteAttributeString("font", fontText);
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", GetFontSize(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "textAngle", GetTextAngle(), 0.0);

            // Center is the read default, so it is written only when the alignment differs from
            // Center.
            if (GetOrthogonalAlignment() != C1GaugeAlignment.Center)
            {
                writer.WriteAttributeString("orthogonalAlignment", GetOrthogonalAlignment().ToString());
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", GetOrthogonalOffset(), 0.0);

            // isRotated and allowFlip are written only when true on a radial owner; reading a
            // missing attribute gives false, which matches.
            if (HasRotation())
            {
                writer.WriteAttributeString("isRotated", GetIsRotated().ToString());
            }

            if (HasAllowFlip())
            {
                writer.WriteAttributeString("allowFlip", GetAllowFlip().ToString());
            }
        }

        /// <summary>
        /// The decorator variant handles only the appearance and placement attributes. Value,
        /// pointerIndex, immediateUpdate, valueFactor, valueOffset and sequenceNo are not touched
        /// and keep their current values.
        /// </summary>
        internal override void ReadDecoratorAttributes(XmlNode node)
        {
            base.ReadDecoratorAttributes(node);
            SetAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "angle", double.NaN));
            SetPosition(XmlAttributeHelper.ReadDoubleAttribute(node, "position", double.NaN));
            SetFormat(XmlAttributeHelper.ReadStringAttribute(node, "format", string.Empty));
            SetText(XmlAttributeHelper.ReadStringAttribute(node, "text", string.Empty));
            SetFontName(XmlAttributeHelper.ReadStringAttribute(node, "commonFontName", string.Empty));
            string value = XmlAttributeHelper.ReadStringAttribute(node, "color", string.Empty);

            if (value.Length > 0)
            {
                SetColor(GaugeHelper.ParseColor(value));
            }
            else
            {
                ResetColor();
            }

            value = XmlAttributeHelper.ReadStringAttribute(node, "font", string.Empty);

            if (value.Length > 0)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                SetFont((Font)converter.ConvertFromString(null,
                  CultureInfo.InvariantCulture, value));
            }
            else
            {
                SetFont(null);
            }

            SetFontSize(XmlAttributeHelper.ReadDoubleAttribute(node, "fontSize", double.NaN));
            SetTextAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "textAngle", 0.0));
            value = XmlAttributeHelper.ReadStringAttribute(node, "orthogonalAlignment", string.Empty);

            if (value.Length > 0)
            {
                SetOrthogonalAlignment((C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), value));
            }
            else
            {
                SetOrthogonalAlignment(C1GaugeAlignment.Center);
            }

            SetOrthogonalOffset(XmlAttributeHelper.ReadDoubleAttribute(node, "orthogonalOffset", 0.0));
            SetIsRotated(XmlAttributeHelper.ReadBoolAttribute(node, "isRotated", false));
            SetAllowFlip(XmlAttributeHelper.ReadBoolAttribute(node, "allowFlip", false));
        }

        /// <summary>
        /// Mirrors ReadDecoratorAttributes: it writes the same subset with the same defaults and
        /// the same conditions as WriteAttributes.
        /// </summary>
        internal override void WriteDecoratorAttributes(XmlWriter writer)
        {
            base.WriteDecoratorAttributes(writer);

            if (HasAngle())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "angle", GetAngle(), double.NaN);
            }

            if (HasPosition())
            {
                XmlAttributeHelper.WriteDoubleAttribute(writer, "position", GetPosition(), double.NaN);
            }

            XmlAttributeHelper.WriteStringAttribute(writer, "format", GetFormat(), string.Empty);
            XmlAttributeHelper.WriteStringAttribute(writer, "text", GetText(), string.Empty);
            XmlAttributeHelper.WriteStringAttribute(writer, "commonFontName", GetFontName(), string.Empty);

            if (HasColor())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(GetColor()));
            }

            if (GetFont() != null)
            {
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
                string fontText = converter.ConvertToString(
                  null, CultureInfo.InvariantCulture, GetFont());
                writer.WriteAttributeString("font", fontText);
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", GetFontSize(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "textAngle", GetTextAngle(), 0.0);

            if (GetOrthogonalAlignment() != C1GaugeAlignment.Center)
            {
                writer.WriteAttributeString("orthogonalAlignment", GetOrthogonalAlignment().ToString());
            }

            XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", GetOrthogonalOffset(), 0.0);

            if (HasRotation())
            {
                writer.WriteAttributeString("isRotated", GetIsRotated().ToString());
            }

            if (HasAllowFlip())
            {
                writer.WriteAttributeString("allowFlip", GetAllowFlip().ToString());
            }
        }

        internal override GaugeElement2 CreateInstance()
        {
            return new SingleLabelPointer();
        }

        /// <summary>
        /// Copies fields directly rather than through the setters, so no NotifyChanged is raised
        /// per field. The Font reference is shared with the source, not cloned. The cast requires
        /// the source to be a SingleLabelPointer.
        /// </summary>
        internal override void CopyFrom(GaugeElement2 source)
        {
            base.CopyFrom(source);

            SingleLabelPointer label = (SingleLabelPointer)source;
            angle = label.angle;
            position = label.position;
            labelValue = label.labelValue;
            pointerIndex = label.pointerIndex;
            immediateUpdate = label.immediateUpdate;
            valueFactor = label.valueFactor;
            valueOffset = label.valueOffset;
            sequenceNo = label.sequenceNo;
            labelFormat = label.labelFormat;
            labelText = label.labelText;
            commonFontName = label.commonFontName;
            labelColor = label.labelColor;
            labelFont = label.labelFont;
            fontSize = label.fontSize;
            textAngle = label.textAngle;
            orthogonalAlignment = label.orthogonalAlignment;
            orthogonalOffset = label.orthogonalOffset;
            isRotated = label.isRotated;
            allowFlip = label.allowFlip;
        }

        /// <summary>
        /// Hides Color, Font and FontSize while a common font name is set, because drawing then
        /// takes those values from the common font. It also hides the radial-only properties on
        /// linear gauges and Position on radial gauges.
        /// </summary>
        internal override bool IsPropertyBrowsable(string propertyName)
        {
            if (commonFontName.Length > 0 && (propertyName == "Color" || propertyName == "Font" || propertyName == "FontSize"))
            {
                return false;
            }

            if ((propertyName == "Angle" || propertyName == "AllowFlip" || propertyName == "IsRotated") && this.GetOwnerGauge() is LinearGauge)
            {
                return false;
            }

            if (propertyName == "Position" && this.GetOwnerGauge() is RadialGauge)
            {
                return false;
            }

            return base.IsPropertyBrowsable(propertyName);
        }

        [SpecialName]
        public double GetAngle()
        {
            return angle;
        }

        [SpecialName]
        public void SetAngle(double value)
        {
            // NaN never equals itself, so setting NaN while the angle is already NaN still assigns
            // it and raises NotifyChanged; the same holds for the other double setters that accept
            // NaN.
            if (angle != value)
            {
                angle = value;
                NotifyChanged();
            }
        }

        protected bool HasAngle()
        {
            // True only when an angle is set and the owner is radial; WriteAttributes uses it to
            // decide whether to save the angle.
            return !double.IsNaN(GetAngle()) && this.GetOwnerGauge() is RadialGauge;
        }

        protected void ResetAngle()
        {
            SetAngle(double.NaN);
        }

        [SpecialName]
        public double GetPosition()
        {
            return position;
        }

        [SpecialName]
        public void SetPosition(double value)
        {
            if (position != value)
            {
                position = value;
                NotifyChanged();
            }
        }

        protected bool HasPosition()
        {
            // The linear counterpart of HasAngle: a position is saved only when it is set and the
            // owner is a LinearGauge.
            return !double.IsNaN(GetPosition()) && this.GetOwnerGauge() is LinearGauge;
        }

        protected void ResetPosition()
        {
            SetPosition(double.NaN);
        }

        [SpecialName]
        public double GetValue()
        {
            return labelValue;
        }

        [SpecialName]
        public void SetValue(double value)
        {
            if (labelValue != value)
            {
                labelValue = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public int GetPointerIndex()
        {
            return pointerIndex;
        }

        [SpecialName]
        public void SetPointerIndex(int value)
        {
            if (pointerIndex != value)
            {
                pointerIndex = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public bool GetImmediateUpdate()
        {
            return immediateUpdate;
        }

        [SpecialName]
        public void SetActive(bool value)
        {
            if (immediateUpdate != value)
            {
                immediateUpdate = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public double GetValueFactor()
        {
            return valueFactor;
        }

        [SpecialName]
        public void SetValueFactor(double value)
        {
            // A NaN factor is ignored and the previous factor is kept, so the scaled number can
            // only be NaN when the value itself is NaN.
            if (valueFactor != value && !double.IsNaN(value))
            {
                valueFactor = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public double GetValueOffset()
        {
            return valueOffset;
        }

        [SpecialName]
        public void SetValueOffset(double value)
        {
            if (valueOffset != value && !double.IsNaN(value))
            {
                valueOffset = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public int GetSequenceNo()
        {
            return sequenceNo;
        }

        [SpecialName]
        public void SetSequenceNo(int value)
        {
            // Values below -1 are ignored; -1 turns the sequence off, and 0 or more selects a
            // primary value list.
            if (sequenceNo != value && value >= -1)
            {
                sequenceNo = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public string GetFormat()
        {
            return labelFormat;
        }

        [SpecialName]
        public void SetFormat(string value)
        {
            // A null input becomes the empty string, so GetFormat never returns null and callers
            // can test Length directly; SetText and SetFontName do the same.
            if (value == null)
            {
                value = string.Empty;
            }

            if (labelFormat != value)
            {
                labelFormat = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public string GetText()
        {
            return labelText;
        }

        [SpecialName]
        public void SetText(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (labelText != value)
            {
                labelText = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public string GetFontName()
        {
            return commonFontName;
        }

        [SpecialName]
        public void SetFontName(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (commonFontName != value)
            {
                commonFontName = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public Color GetColor()
        {
            return labelColor;
        }

        [SpecialName]
        public void SetColor(Color value)
        {
            if (labelColor != value)
            {
                labelColor = value;
                NotifyChanged();
            }
        }

        protected bool HasColor()
        {
            // Color.Empty means "no own color", which drawing replaces with the container's fore
            // color.
            return GetColor() != Color.Empty;
        }

        protected void ResetColor()
        {
            SetColor(Color.Empty);
        }

        [SpecialName]
        public Font GetFont()
        {
            return labelFont;
        }

        [SpecialName]
        public void SetFont(Font value)
        {
            if (labelFont != value)
            {
                labelFont = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public double GetFontSize()
        {
            return fontSize;
        }

        [SpecialName]
        public void SetFontSize(double value)
        {
            // Accepts NaN (use the font's own size) or a positive fraction; zero and negative
            // values are ignored.
            if (fontSize != value && (double.IsNaN(value) || value > 0.0))
            {
                fontSize = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public double GetTextAngle()
        {
            return textAngle;
        }

        [SpecialName]
        public void SetTextAngle(double value)
        {
            // A NaN text angle is ignored, so the drawing code can normalize and compare it
            // without checking for NaN.
            if (textAngle != value && !double.IsNaN(value))
            {
                textAngle = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public C1GaugeAlignment GetOrthogonalAlignment()
        {
            return orthogonalAlignment;
        }

        [SpecialName]
        public void SetOrthogonalAlignment(C1GaugeAlignment value)
        {
            if (orthogonalAlignment != value)
            {
                orthogonalAlignment = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public double GetOrthogonalOffset()
        {
            return orthogonalOffset;
        }

        [SpecialName]
        public void SetOrthogonalOffset(double value)
        {
            if (orthogonalOffset != value && !double.IsNaN(value))
            {
                orthogonalOffset = value;
                NotifyChanged();
            }
        }

        [SpecialName]
        public bool GetIsRotated()
        {
            return isRotated;
        }

        [SpecialName]
        public void SetIsRotated(bool value)
        {
            if (isRotated != value)
            {
                isRotated = value;
                NotifyChanged();
            }
        }

        protected bool HasRotation()
        {
            // isRotated only affects saving on radial gauges, matching IsPropertyBrowsable, which
            // hides it on linear gauges.
            return GetIsRotated() && this.GetOwnerGauge() is RadialGauge;
        }

        protected void ResetIsRotated()
        {
            SetIsRotated(false);
        }

        [SpecialName]
        public bool GetAllowFlip()
        {
            return allowFlip;
        }

        [SpecialName]
        public void SetAllowFlip(bool value)
        {
            if (allowFlip != value)
            {
                allowFlip = value;
                NotifyChanged();
            }
        }

        protected bool HasAllowFlip()
        {
            return GetAllowFlip() && this.GetOwnerGauge() is RadialGauge;
        }

        protected void ResetAllowFlip()
        {
            SetAllowFlip(false);
        }

        [SpecialName]
        internal override double GetDefaultLocation()
        {
            return 65.0;
        }

        /// <summary>
        /// Clipping is set before drawing and restored afterwards. Owners that are neither radial
        /// nor linear draw nothing. Only the non-shadow pass produces a hit region, which is
        /// intersected with the current clip so that only the visible part is added to the
        /// container's cache.
        /// </summary>
        internal override void Draw(Graphics g, bool shadow)
        {
            GaugeContainer container = GetOwnerGauge().GetContainer();
            container.ApplyClipping(g, GetOwnerGauge(), (FillableShape)null, this.GetClippings());
            HitRegion hitRegion = null;

            if (this.GetOwnerGauge() is RadialGauge)
            {
                this.DrawRadial(g, (RadialPointer)GetOwnerGauge().GetGeometry(), shadow, ref hitRegion);
            }
            else if (this.GetOwnerGauge() is LinearGauge)
            {
                this.DrawLinear(g, (LinearPointer)GetOwnerGauge().GetGeometry(), shadow, ref hitRegion);
            }

            if (hitRegion != null)
            {
                hitRegion.Intersect(g.Clip);
                container.BitmapCacheValue().Add(hitRegion);
            }

            container.RestoreClipping(g);
        }

        internal override bool IsColorMapOverridden()
        {
            // A label that follows a pointer (index set and no own value) reports the color map as
            // overridden.
            if (GetPointerIndex() >= 0 && double.IsNaN(GetValue()))
            {
                return true;
            }

            return base.IsColorMapOverridden();
        }

        internal override bool IsDecoratorView()
        {
            return GetImmediateUpdate();
        }

        internal override bool IsLocationOverridden()
        {
            // The location counts as overridden only when a sequence is set and there is a value
            // to place, either the label's own or a pointer's.
            return GetSequenceNo() >= 0 && (!double.IsNaN(GetValue()) || !(GetPointerIndex() < 0));
        }

        /// <summary>
        /// Resolves the value the same way the draw methods do and, if it is not NaN, adds it to
        /// the sequence's primary value list. The TryAddValue result is not used here.
        /// </summary>
        internal override void OnLayoutReset()
        {
            if (GetSequenceNo() >= 0)
            {
                double d = GetValue();

                if (GetPointerIndex() >= 0 && double.IsNaN(d))
                {
                    d = this.GetOwnerGauge().GetPointerValue(GetPointerIndex(), GetImmediateUpdate());
                }

                if (!double.IsNaN(d))
                {
                    TryAddValue(GetOwnerGauge().GetGeometry().GetPrimaryValues(GetSequenceNo()), d);
                }
            }
        }

        /// <summary>
        /// Runs in order: resolve the value, accept it into the sequence, build the text, pick the
        /// direction, radius, font and brush, then place the text in one of four ways depending on
        /// isRotated and the text angle.
        /// </summary>
        private void DrawRadial(Graphics g, RadialPointer pointer, bool shadow, ref HitRegion hitRegion)
        {
            double value = GetValue();

            // The label's own value wins; a pointer's value is used only when the own value is NaN
            // and a pointer index is set.
            if (GetPointerIndex() >= 0 && double.IsNaN(value))
            {
                value = this.GetOwnerGauge().GetPointerValue(GetPointerIndex(), GetImmediateUpdate());
            }

            // If the sequence's value list rejects the value, the label is not drawn at all.
            if (GetSequenceNo() >= 0 && !double.IsNaN(value) && !TryAddValue(this.GetOwnerGauge().GetGeometry().GetPrimaryValues(GetSequenceNo()), value))
            {
                return;
            }

            string text = GetText();

            // Fixed text skips formatting and the FormatLabel event. Otherwise a NaN value leaves
            // the text empty but still raises the event, so a handler can supply text; if the text
            // is still empty afterwards, nothing is drawn.
            if (text.Length == 0)
            {
                double scaledValue;

                if (double.IsNaN(value))
                {
                    scaledValue = value;
                }
                else
                {
                    // For example value 0.25, factor 100 and offset 0 give 25, which is then
                    // formatted with the current culture.
                    scaledValue = (value * GetValueFactor()) + GetValueOffset();
                    string format = GetFormat();

                    if (format.Length == 0)
                    {
                        format = GaugeDefaults.DefaultGaugeText;
                    }

                    text = scaledValue.ToString(format, CultureInfo.CurrentCulture);
                }

                GaugeValueEventArgs args = new GaugeValueEventArgs(this);
                args.SetValues(value, scaledValue, text);
                this.GetOwnerGauge().OnFormatLabel(args);
                text = args.Label;

                if (text.Length == 0)
                {
                    return;
                }
            }

            double direction = GetAngle();

            // Adding 270 makes angle 0 point straight up: on a y-down surface cos 270° = 0 and sin
            // 270° = -1.
            if (!double.IsNaN(direction))
            {
                direction += 270.0;
            }
            else if (!double.IsNaN(value))
            {
                // For example fraction 0.5, sweep 270 and start 135 give 270, straight up.
                direction = GetOwnerGauge().ValueToFraction(value) * pointer.SweepAngle + pointer.StartAngle;
            }
            else
            {
                // Without an angle or a value, the pointer's current angle is used; if that is NaN
                // too, nothing is drawn.
                direction = pointer.ValueAngle;

                if (double.IsNaN(direction))
                {
                    return;
                }
            }

            // Distance from the pointer's center. For example location 0.8 with thickness 100
            // gives 80, plus the alignment offset.
            double radius = GetLocation() * ((LayoutBounds)pointer).Thickness + GetAlignmentOffset();
            CommonFont2 commonFont = GetCommonFont();
            Color color;
            double emSize;
            Font font;

            if (commonFont != null)
            {
                color = commonFont.GetColor();
                emSize = commonFont.GetFontSize();
                font = commonFont.GetFont();
            }
            else
            {
                color = GetColor();
                emSize = GetFontSize();
                font = GetFont();
            }

            // The container font is only a fallback here and is never disposed in this method.
            if (font == null)
            {
                font = GetOwnerGauge().GetContainer().FontValue();
            }

            if (!double.IsNaN(emSize))
            {
                // The relative size becomes pixels: for example 0.1 * 200 thickness gives a 20 px
                // font. This font is created here, so it is disposed at the end, or right away if
                // it is too small.
                font = new Font(font.FontFamily, (float)(emSize * ((LayoutBounds)pointer).Thickness), font.Style, GraphicsUnit.Pixel, font.GdiCharSet, font.GdiVerticalFont);
            }

            // Fonts under 0.1 units are skipped, and a font created from emSize is disposed first.
            if (font.Size < 0.1f)
            {
                if (!double.IsNaN(emSize))
                {
                    font.Dispose();
                }

                return;
            }

            SolidBrush brush = null;

            if (shadow)
            {
                // The shadow pass uses only the shadow's color and ignores value-based colors.
                brush = new SolidBrush(GetShadow().ComputedColor);
            }
            else
            {
                ValueColorCollection valueColors;
                C1GaugeValueColorFalloff falloff;
                List<ValueColor> colors;
                int index;
                ValueColor lower;
                ValueColor upper;
                ColorInterpolator lowerColor;
                ColorInterpolator upperColor;
                double range;

                // Finds the color band holding the value: lower is the last color whose offset is
                // not above the value and upper is the next one. For example colors at 0, 50 and
                // 100 with value 75 give lower 50, upper 100, range 1/50 and a blend fraction of
                // 0.5.
                if (!double.IsNaN(value))
                {
                    falloff = GetEffectiveColorFalloff(out valueColors);
                    colors = valueColors.GetSortedColors(this);

                    if (colors.Count > 0)
                    {
                        index = 0;
                        lower = colors[0];
                        upper = lower;
                        lowerColor = new ColorInterpolator(lower.ThemeColor, 0f);
                        upperColor = lowerColor;
                        range = 0.0;

                        // A value below the first offset skips the loop and keeps range 0, so the
                        // first color is used as a solid color.
                        if (value >= upper.LayoutOffset)
                        {
                            do
                            {
                                index++;
                                lower = upper;
                                lowerColor = upperColor;

                                // Past the last color, lower and upper are both the last color, so
                                // range becomes 0 and that color is used as a solid color.
                                if (index >= colors.Count)
                                {
                                    break;
                                }

                                upper = colors[index];
                                upperColor = new ColorInterpolator(upper.ThemeColor, 0f);
                            }
                            while (value >= upper.LayoutOffset);

                            range = upper.LayoutOffset - lower.LayoutOffset;

                            if (range != 0.0)
                            {
                                // range holds the reciprocal so the blend fraction is a
                                // multiplication; an equal pair of offsets leaves it at 0 to avoid
                                // dividing by zero.
                                range = 1.0 / range;
                            }
                        }

                        if (falloff == C1GaugeValueColorFalloff.None || range == 0.0)
                        {
                            brush = new SolidBrush(lower.ThemeColor);
                        }
                        else
                        {
                            // BlendPremultiplied returns an ARGB integer, kept in index, and
                            // Color.FromArgb turns it into the brush color.
                            index = lowerColor.BlendPremultiplied((float)((value - lower.LayoutOffset) * range), upperColor, falloff);
                            brush = new SolidBrush(Color.FromArgb(index));
                        }
                    }
                }

                // When no value color applies (NaN value or empty list), the own or common color
                // is used, and an empty color falls back to the container's fore color.
                if (brush == null)
                {
                    if (color.IsEmpty)
                    {
                        color = GetOwnerGauge().GetContainer().ForeColorValue();
                    }

                    brush = new SolidBrush(color);
                }
            }

            C1GaugeAlignment alignment = GetAlignment();
            C1GaugeAlignment orthoAlignment = GetOrthogonalAlignment();
            // The orthogonal offset is scaled by thickness. A negative sweep flips its sign and
            // mirrors the In/Out anchors, so "out" keeps the same meaning on a counterclockwise
            // scale.
            double offset = GetOrthogonalOffset() * ((LayoutBounds)pointer).Thickness;
            bool reversed = false;

            if (pointer.SweepAngle < 0.0)
            {
                offset = -offset;
                reversed = true;
            }

            // The normalized angle is compared below against exactly 0, 90, 180 and 270, so only
            // those values take the axis-aligned branches.
            double rotation = GaugeHelper.NormalizeAngle(GetTextAngle());
            double x;
            double y;
            double centerX = pointer.PointerX;
            double centerY = pointer.PointerY;

            if (shadow)
            {
                centerX += GetShadow().ComputedOffsetX;
                centerY += GetShadow().ComputedOffsetY;
            }

            SizeF size = g.MeasureString(text, font);
            // By default the text box is centered on the anchor point; the alignment cases below
            // move it to an edge instead.
            float dx = -size.Width * 0.5f;
            float dy = -size.Height * 0.5f;

            if (!GetIsRotated())
            {
                // Converts degrees to radians (π / 180) for Math.Cos and Math.Sin.
                direction *= 0.017453292519943295;

                if (offset != 0.0)
                {
                    // Moves the anchor sideways by offset at right angles to the ray. For example
                    // radius 80 and offset 60 give radius 100 and add atan2(60, 80), about 36.87°,
                    // to the angle.
                    direction += Math.Atan2(offset, radius);
                    radius = Math.Sqrt((radius * radius) + (offset * offset));
                }

                x = (Math.Cos(direction) * radius) + centerX;
                y = (Math.Sin(direction) * radius) + centerY;

                // The orthogonal alignment picks the horizontal anchor: Out puts the text's left
                // edge at the point and In puts its right edge there, mirrored when the scale is
                // reversed.
                if (orthoAlignment == C1GaugeAlignment.Out)
                {
                    dx = reversed ? -size.Width : 0;
                }
                else if (orthoAlignment == C1GaugeAlignment.In)
                {
                    dx = reversed ? 0 : -size.Width;
                }

                // The alignment picks the vertical anchor: Out puts the bottom edge at the point
                // and In puts the top edge there.
                if (alignment == C1GaugeAlignment.Out)
                {
                    dy = -size.Height;
                }
                else if (alignment == C1GaugeAlignment.In)
                {
                    dy = 0;
                }

                // With no text angle the text is drawn directly; otherwise the frame is moved to
                // the anchor and turned about it, then reset.
                if (rotation == 0.0)
                {
                    g.DrawString(text, font, brush, (float)((double)dx + x), (float)((double)dy + y));
                }
                else
                {
                    g.TranslateTransform((float)x, (float)y);
                    g.RotateTransform((float)rotation);
                    g.DrawString(text, font, brush, dx, dy);
                    g.ResetTransform();
                }

                // The hit rectangle uses the same offsets and the same transform as the drawn
                // text, so hit testing matches what is shown.
                if (!shadow)
                {
                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                    matrix.Translate((float)x, (float)y);
                    matrix.Rotate((float)rotation);
                    Region bounds = new Region(new RectangleF(dx, dy, size.Width, size.Height));
                    bounds.Transform(matrix);
                    matrix.Dispose();
                    hitRegion = new HitRegion(this);
                    hitRegion.Union(bounds);
                    bounds.Dispose();
                }
            }
            else
            {
                // Rotated text follows the circle. The frame is turned by direction + 90, so the
                // local x axis is tangent to the circle and local -y points outward, and y =
                // -radius places the text on the circle.
                if (rotation == 0.0 || rotation == 180.0)
                {
                    x = dx;
                    direction = GaugeHelper.NormalizeAngle(direction + 90.0);

                    // Turning the frame another 180° turns local +y outward, which is why the
                    // flipped branch uses +radius. For example angle 0 gives 270 + 90, normalized
                    // to 0, and stays unflipped at the top. At the bottom the direction is 180, so
                    // AllowFlip turns it to keep the text upright. A text angle of 180 flips
                    // unless AllowFlip finds the text already in the lower half.
                    if ((rotation == 0.0 && GetAllowFlip() && direction > 90.0 && direction < 270.0) || (rotation == 180.0 && (!GetAllowFlip() || direction <= 90.0 || direction >= 270.0)))
                    {
                        direction = GaugeHelper.NormalizeAngle(direction - 180.0);

                        if (alignment == C1GaugeAlignment.Out)
                        {
                            y = radius;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            y = radius - size.Height;
                        }
                        else
                        {
                            y = radius + dy;
                        }

                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            x = reversed ? 0.0 : -size.Width;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            x = reversed ? -size.Width : 0.0;
                        }

                        // In the flipped frame the local x axis points the other way, so the
                        // tangential offset is subtracted.
                        x -= offset;
                    }
                    else
                    {
                        if (alignment == C1GaugeAlignment.Out)
                        {
                            y = -radius - size.Height;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            y = -radius;
                        }
                        else
                        {
                            y = -radius + dy;
                        }

                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            x = reversed ? -size.Width : 0.0;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            x = reversed ? 0.0 : -size.Width;
                        }

                        x += offset;
                    }

                    g.TranslateTransform((float)centerX, (float)centerY);
                    g.RotateTransform((float)direction);
                    g.DrawString(text, font, brush, (float)x, (float)y);
                    g.ResetTransform();

                    if (!shadow)
                    {
                        System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                        matrix.Translate((float)centerX, (float)centerY);
                        matrix.Rotate((float)direction);
                        Region bounds = new Region(new RectangleF((float)x, (float)y, size.Width, size.Height));
                        bounds.Transform(matrix);
                        matrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(bounds);
                        bounds.Dispose();
                    }
                }
                else if (rotation == 90.0 || rotation == 270.0)
                {
                    // For quarter-turn text the frame is turned by direction + 180, so local -x
                    // points outward and the text's width, not its height, runs along the radius.
                    y = dy;
                    direction = GaugeHelper.NormalizeAngle(direction + 180.0);

                    // The flip rule mirrors the 0/180 case, with 90 and 270 taking those roles.
                    // After flipping, local +x points outward, so the radius is added.
                    if ((rotation == 90.0 && GetAllowFlip() && direction > 90.0 && direction < 270.0) || (rotation == 270.0 && (!GetAllowFlip() || direction >= 90.0 && direction <= 270.0)))
                    {
                        direction = GaugeHelper.NormalizeAngle(direction - 180.0);

                        if (alignment == C1GaugeAlignment.Out)
                        {
                            x = radius;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            x = radius - size.Width;
                        }
                        else
                        {
                            x = radius + dx;
                        }

                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            y = reversed ? -size.Height : 0.0;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            y = reversed ? 0.0 : -size.Height;
                        }

                        // Local y is tangent here, so the offset is applied to y, with the sign
                        // depending on which way the frame faces.
                        y += offset;
                    }
                    else
                    {
                        if (alignment == C1GaugeAlignment.Out)
                        {
                            x = -radius - size.Width;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            x = -radius;
                        }
                        else
                        {
                            x = -radius + dx;
                        }

                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            y = reversed ? 0.0 : -size.Height;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            y = reversed ? -size.Height : 0.0;
                        }

                        y -= offset;
                    }

                    g.TranslateTransform((float)centerX, (float)centerY);
                    g.RotateTransform((float)direction);
                    g.DrawString(text, font, brush, (float)x, (float)y);
                    g.ResetTransform();

                    if (!shadow)
                    {
                        System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                        matrix.Translate((float)centerX, (float)centerY);
                        matrix.Rotate((float)direction);
                        Region bounds = new Region(new RectangleF((float)x, (float)y, size.Width, size.Height));
                        bounds.Transform(matrix);
                        matrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(bounds);
                        bounds.Dispose();
                    }
                }
                else
                {
                    // Other angles turn the text by the radial direction plus the text angle plus
                    // 90. With AllowFlip, text that would be upside down is turned 180° and its
                    // In/Out anchors are swapped, so the box stays on the same side of the anchor
                    // point.
                    double textRotation = GaugeHelper.NormalizeAngle(direction + rotation + 90.0);

                    if (GetAllowFlip() && textRotation > 90.0 && textRotation < 270.0)
                    {
                        textRotation = GaugeHelper.NormalizeAngle(textRotation + 180.0);

                        if (alignment == C1GaugeAlignment.Out)
                        {
                            alignment = C1GaugeAlignment.In;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            alignment = C1GaugeAlignment.Out;
                        }

                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            orthoAlignment = C1GaugeAlignment.In;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            orthoAlignment = C1GaugeAlignment.Out;
                        }
                    }

                    // From here the anchor is placed exactly as in the non-rotated path, and only
                    // the text's turn differs.
                    direction *= 0.017453292519943295;

                    if (offset != 0.0)
                    {
                        direction += Math.Atan2(offset, radius);
                        radius = Math.Sqrt((radius * radius) + (offset * offset));
                    }

                    x = (Math.Cos(direction) * radius) + centerX;
                    y = (Math.Sin(direction) * radius) + centerY;

                    if (orthoAlignment == C1GaugeAlignment.Out)
                    {
                        dx = reversed ? -size.Width : 0;
                    }
                    else if (orthoAlignment == C1GaugeAlignment.In)
                    {
                        dx = reversed ? 0 : -size.Width;
                    }

                    if (alignment == C1GaugeAlignment.Out)
                    {
                        dy = -size.Height;
                    }
                    else if (alignment == C1GaugeAlignment.In)
                    {
                        dy = 0;
                    }

                    g.TranslateTransform((float)x, (float)y);
                    g.RotateTransform((float)textRotation);
                    g.DrawString(text, font, brush, dx, dy);
                    g.ResetTransform();

                    if (!shadow)
                    {
                        System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                        matrix.Translate((float)x, (float)y);
                        matrix.Rotate((float)textRotation);
                        Region bounds = new Region(new RectangleF(dx, dy, size.Width, size.Height));
                        bounds.Transform(matrix);
                        matrix.Dispose();
                        hitRegion = new HitRegion(this);
                        hitRegion.Union(bounds);
                        bounds.Dispose();
                    }
                }
            }

            // The brush is always created above and is disposed here; the font is disposed only
            // when this method created it from emSize.
            brush.Dispose();

            if (!double.IsNaN(emSize))
            {
                font.Dispose();
            }
        }

        /// <summary>
        /// Same flow as DrawRadial, except that placement uses a coordinate along the axis (value,
        /// position, offset) and one across it (location, alignment offset), and the font is scaled
        /// by the pointer's length instead of its thickness.
        /// </summary>
        private void DrawLinear(Graphics g, LinearPointer pointer, bool shadow, ref HitRegion hitRegion)
        {
            double value = GetValue();

            if (GetPointerIndex() >= 0 && double.IsNaN(value))
            {
                value = this.GetOwnerGauge().GetPointerValue(GetPointerIndex(), GetImmediateUpdate());
            }

            // As in DrawRadial, a value rejected by the sequence's value list means nothing is
            // drawn.
            if (GetSequenceNo() >= 0 && !double.IsNaN(value) && !TryAddValue(this.GetOwnerGauge().GetGeometry().GetPrimaryValues(GetSequenceNo()), value))
            {
                return;
            }

            string text = GetText();

            // Same text rule as DrawRadial: fixed text skips formatting and the event, and text
            // that is still empty after FormatLabel means nothing is drawn.
            if (text.Length == 0)
            {
                double scaledValue;

                if (double.IsNaN(value))
                {
                    scaledValue = value;
                }
                else
                {
                    scaledValue = (value * GetValueFactor()) + GetValueOffset();
                    string format = GetFormat();

                    if (format.Length == 0)
                    {
                        format = GaugeDefaults.DefaultGaugeText;
                    }

                    text = scaledValue.ToString(format, CultureInfo.CurrentCulture);
                }

                GaugeValueEventArgs args = new GaugeValueEventArgs(this);
                args.SetValues(value, scaledValue, text);
                this.GetOwnerGauge().OnFormatLabel(args);
                text = args.Label;

                if (text.Length == 0)
                {
                    return;
                }
            }

            double axisPosition = GetPosition();

            if (!double.IsNaN(axisPosition))
            {
                // The position is a fraction of the axis. For example 0.5 with extent 200 and
                // StartY 10 gives 110.
                axisPosition = (axisPosition * pointer.Extent) + pointer.StartY;
            }
            else if (!double.IsNaN(value))
            {
                axisPosition = (GetOwnerGauge().ValueToFraction(value) * pointer.Extent) + pointer.StartY;
            }
            else
            {
                // Without a position or a value, the pointer's current position is used; if that
                // is NaN, nothing is drawn.
                axisPosition = pointer.ValuePosition;

                if (double.IsNaN(axisPosition))
                {
                    return;
                }
            }

            // Unlike the radial case, the orthogonal offset moves the label along the axis. It is
            // scaled by the pointer's length and flipped on a reversed pointer, which also mirrors
            // the In/Out anchors along the axis.
            double offset = GetOrthogonalOffset() * pointer.Length;
            bool reversed = false;

            if (pointer.IsReversed)
            {
                offset = -offset;
                reversed = true;
            }

            axisPosition += offset;
            CommonFont2 commonFont = GetCommonFont();
            Color color;
            double emSize;
            Font font;

            if (commonFont != null)
            {
                color = commonFont.GetColor();
                emSize = commonFont.GetFontSize();
                font = commonFont.GetFont();
            }
            else
            {
                color = GetColor();
                emSize = GetFontSize();
                font = GetFont();
            }

            if (font == null)
            {
                font = GetOwnerGauge().GetContainer().FontValue();
            }

            if (!double.IsNaN(emSize))
            {
                // A relative size is converted using the pointer's length. For example 0.05 * 400
                // gives a 20 px font, which is disposed at the end.
                font = new Font(font.FontFamily, (float)(emSize * pointer.Length), font.Style, GraphicsUnit.Pixel, font.GdiCharSet, font.GdiVerticalFont);
            }

            if (font.Size < 0.1f)
            {
                if (!double.IsNaN(emSize))
                {
                    font.Dispose();
                }

                return;
            }

            SolidBrush brush = null;

            if (shadow)
            {
                brush = new SolidBrush(GetShadow().ComputedColor);
            }
            else
            {
                ValueColorCollection valueColors;
                C1GaugeValueColorFalloff falloff;
                List<ValueColor> colors;
                int index;
                ValueColor lower;
                ValueColor upper;
                ColorInterpolator lowerColor;
                ColorInterpolator upperColor;
                double range;

                if (!double.IsNaN(value))
                {
                    falloff = GetEffectiveColorFalloff(out valueColors);
                    colors = valueColors.GetSortedColors(this);

                    if (colors.Count > 0)
                    {
                        index = 0;
                        lower = colors[0];
                        upper = lower;
                        lowerColor = new ColorInterpolator(lower.ThemeColor, 0f);
                        upperColor = lowerColor;
                        range = 0.0;

                        if (value >= upper.LayoutOffset)
                        {
                            do
                            {
                                index++;
                                lower = upper;
                                lowerColor = upperColor;

                                if (index >= colors.Count)
                                {
                                    break;
                                }

                                upper = colors[index];
                                upperColor = new ColorInterpolator(upper.ThemeColor, 0f);
                            }
                            while (value >= upper.LayoutOffset);

                            range = upper.LayoutOffset - lower.LayoutOffset;

                            if (range != 0.0)
                            {
                                range = 1.0 / range;
                            }
                        }

                        if (falloff == C1GaugeValueColorFalloff.None || range == 0.0)
                        {
                            brush = new SolidBrush(lower.ThemeColor);
                        }
                        else
                        {
                            index = lowerColor.BlendPremultiplied((float)((value - lower.LayoutOffset) * range), upperColor, falloff);
                            brush = new SolidBrush(Color.FromArgb(index));
                        }
                    }
                }

                if (brush == null)
                {
                    if (color.IsEmpty)
                    {
                        color = GetOwnerGauge().GetContainer().ForeColorValue();
                    }

                    brush = new SolidBrush(color);
                }
            }

            double rotation = GaugeHelper.NormalizeAngle(GetTextAngle());
            bool negative = false;
            // Coordinate across the axis: the alignment offset, negated on a negative pointer,
            // plus location * thickness plus StartX. Being negative also mirrors the cross-axis
            // In/Out anchors.
            double distance = GetAlignmentOffset();

            if (pointer.IsNegative)
            {
                distance = -distance;
                negative = true;
            }

            distance += GetLocation() * ((LayoutBounds)pointer).Thickness + pointer.StartX;

            C1GaugeAlignment alignment = GetAlignment();
            C1GaugeAlignment orthoAlignment = GetOrthogonalAlignment();
            double shadowX = 0.0;
            double shadowY = 0.0;

            // Shadow offsets are added when the final drawing point is computed, not to the
            // pointer geometry.
            if (shadow)
            {
                shadowX = GetShadow().ComputedOffsetX;
                shadowY = GetShadow().ComputedOffsetY;
            }

            double x;
            double y;

            // A vertical pointer runs its axis along y with the cross coordinate on x; a
            // horizontal pointer swaps them.
            if (pointer.IsVertical)
            {
                y = axisPosition;
                x = distance;
            }
            else
            {
                x = axisPosition;
                y = distance;
            }

            SizeF size = g.MeasureString(text, font);
            float dx = -size.Width * 0.5f;
            float dy = -size.Height * 0.5f;

            // For upright or upside-down text the anchor point itself is moved by half the text
            // size, and the box is still drawn centered. For example width 40 gives dx -20: Out
            // moves x by +20, so the box starts at the original x, while In moves x by -20, so the
            // box ends there.
            if (rotation == 0.0 || rotation == 180.0)
            {
                if (pointer.IsVertical)
                {
                    if (orthoAlignment == C1GaugeAlignment.Out)
                    {
                        y = reversed ? y + (double)dy : y - (double)dy;
                    }
                    else if (orthoAlignment == C1GaugeAlignment.In)
                    {
                        y = reversed ? y - (double)dy : y + (double)dy;
                    }

                    if (alignment == C1GaugeAlignment.Out)
                    {
                        x = negative ? x + dx : x - dx;
                    }
                    else if (alignment == C1GaugeAlignment.In)
                    {
                        x = negative ? x - (double)dx : x + dx;
                    }
                }
                else
                {
                    if (orthoAlignment == C1GaugeAlignment.Out)
                    {
                        x = reversed ? x + dx : x - dx;
                    }
                    else if (orthoAlignment == C1GaugeAlignment.In)
                    {
                        x = reversed ? x - (double)dx : x + dx;
                    }

                    if (alignment == C1GaugeAlignment.Out)
                    {
                        y = negative ? y + (double)dy : y - (double)dy;
                    }
                    else if (alignment == C1GaugeAlignment.In)
                    {
                        y = negative ? y - (double)dy : y + (double)dy;
                    }
                }

                float left;
                float top;

                left = (float)((double)shadowX + x);
                top = (float)((double)shadowY + y);

                // A text angle of 180 turns the frame about the anchor, so the centered box turns
                // in place.
                if (rotation == 0.0)
                {
                    g.DrawString(text, font, brush, left + dx, top + dy);
                }
                else
                {
                    g.TranslateTransform(left, top);
                    g.RotateTransform(180f);
                    g.DrawString(text, font, brush, dx, dy);
                    g.ResetTransform();
                }

                // The hit rectangle rotates by the same normalized angle (0 or 180) about the same
                // point as the drawn text.
                if (!shadow)
                {
                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                    matrix.Translate(left, top);
                    matrix.Rotate((float)rotation);
                    Region bounds = new Region(new RectangleF(dx, dy, size.Width, size.Height));
                    bounds.Transform(matrix);
                    matrix.Dispose();
                    hitRegion = new HitRegion(this);
                    hitRegion.Union(bounds);
                    bounds.Dispose();
                }
            }
            else
            {
                // For quarter-turn text the width lies across the screen's other axis, so
                // half-width shifts (dx) move along the axis the height would use and half-height
                // shifts (dy) move across it. The text is then drawn centered by the shared code
                // below.
                if (rotation == 90.0 || rotation == 270.0)
                {
                    if (pointer.IsVertical)
                    {
                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            y = reversed ? y + dx : y - dx;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            y = reversed ? y - (double)dx : y + dx;
                        }

                        if (alignment == C1GaugeAlignment.Out)
                        {
                            x = negative ? x + (double)dy : x - (double)dy;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            x = negative ? x - (double)dy : x + (double)dy;
                        }
                    }
                    else
                    {
                        if (orthoAlignment == C1GaugeAlignment.Out)
                        {
                            x = reversed ? x + (double)dy : x - (double)dy;
                        }
                        else if (orthoAlignment == C1GaugeAlignment.In)
                        {
                            x = reversed ? x - (double)dy : x + (double)dy;
                        }

                        if (alignment == C1GaugeAlignment.Out)
                        {
                            y = negative ? y + dx : y - dx;
                        }
                        else if (alignment == C1GaugeAlignment.In)
                        {
                            y = negative ? y - (double)dx : y + dx;
                        }
                    }
                }
                else if (pointer.IsVertical)
                {
                    // For any other text angle the anchor point stays put, and dx and dy move the
                    // box's corner to the chosen edge in the turned frame.
                    if (orthoAlignment == C1GaugeAlignment.Out)
                    {
                        dy = reversed ? -size.Height : 0;
                    }
                    else if (orthoAlignment == C1GaugeAlignment.In)
                    {
                        dy = reversed ? 0 : -size.Height;
                    }

                    if (alignment == C1GaugeAlignment.Out)
                    {
                        dx = negative ? -size.Width : 0;
                    }
                    else if (alignment == C1GaugeAlignment.In)
                    {
                        dx = negative ? 0 : -size.Width;
                    }
                }
                else
                {
                    if (orthoAlignment == C1GaugeAlignment.Out)
                    {
                        dx = reversed ? -size.Width : 0;
                    }
                    else if (orthoAlignment == C1GaugeAlignment.In)
                    {
                        dx = reversed ? 0 : -size.Width;
                    }

                    if (alignment == C1GaugeAlignment.Out)
                    {
                        dy = negative ? -size.Height : 0;
                    }
                    else if (alignment == C1GaugeAlignment.In)
                    {
                        dy = negative ? 0 : -size.Height;
                    }
                }

                // Every rotated case is drawn and hit-tested with the same transform: move to the
                // shifted anchor plus shadow offset, then turn by the text angle.
                float left;
                float top;

                left = (float)((double)shadowX + x);
                top = (float)((double)shadowY + y);
                g.TranslateTransform(left, top);
                g.RotateTransform((float)rotation);
                g.DrawString(text, font, brush, dx, dy);
                g.ResetTransform();

                if (!shadow)
                {
                    System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
                    matrix.Translate(left, top);
                    matrix.Rotate((float)rotation);
                    Region bounds = new Region(new RectangleF(dx, dy, size.Width, size.Height));
                    bounds.Transform(matrix);
                    matrix.Dispose();
                    hitRegion = new HitRegion(this);
                    hitRegion.Union(bounds);
                    bounds.Dispose();
                }
            }

            brush.Dispose();

            // The font is disposed only when this method built it from emSize; a common, own or
            // container font is not disposed.
            if (!double.IsNaN(emSize))
            {
                font.Dispose();
            }
        }

        /// <summary>
        /// Looks the name up in the owner gauge's common fonts first and then, if that gives null,
        /// in the container's. A null result, including for an empty name, makes drawing use the
        /// label's own color, font and size.
        /// </summary>
        private CommonFont2 GetCommonFont()
        {
            CommonFont2 commonFont = null;
            string name = GetFontName();

            if (name.Length > 0)
            {
                commonFont = GetOwnerGauge().CommonFonts[name];

                if (commonFont == null)
                {
                    commonFont = GetOwnerGauge().GetContainer().CommonFontsValue()[name];
                }
            }

            return commonFont;
        }
    }
}
