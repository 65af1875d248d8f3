/*
 * Defines a gauge element covering a span of values whose lower and upper bounds are either fixed
 * numbers or tied to a pointer by index, plus an optional separate scale span and a second
 * location. Unset doubles are held as NaN and unset pointer indexes as -1, and the XML read and
 * write calls pass these same sentinels as their defaults. Each setter calls NotifyChanged only
 * when its comparison finds a difference. TryGetRange resolves the stored settings against the
 * owner gauge's minimum, maximum and current pointer values into concrete bounds, and
 * GetScaledPointer turns the two locations into scaled positions.
 */
using System;
using System.Xml;
namespace C1.Shared.Design.C1Gauge
{
	public abstract class GaugeRange2 : GaugeElement2
	{
        internal override void ReadAttributes(XmlNode node)
        {
            base.ReadAttributes(node);
            // Each attribute goes through its setter, so every changed value raises NotifyChanged.
            // An attribute missing from the node resets its member to the sentinel default.
            this.SetLocation2(XmlAttributeHelper.ReadDoubleAttribute(node, "location2", double.NaN));
            this.SetFrom(XmlAttributeHelper.ReadDoubleAttribute(node, "from", double.NaN));
            this.SetTo(XmlAttributeHelper.ReadDoubleAttribute(node, "to", double.NaN));
            this.SetFromPointerIndex(XmlAttributeHelper.ReadIntAttribute(node, "fromPointerIndex", -1));
            this.SetToPointerIndex(XmlAttributeHelper.ReadIntAttribute(node, "toPointerIndex", -1));
            this.SetScaleFrom(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleFrom", double.NaN));
            this.SetScaleTo(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleTo", double.NaN));
        }
        internal override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "location2", this.GetLocation2(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "from", this.GetFrom(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "to", this.GetTo(), double.NaN);
            XmlAttributeHelper.WriteIntAttribute(writer, "fromPointerIndex", this.GetFromPointerIndex(), -1);
            XmlAttributeHelper.WriteIntAttribute(writer, "toPointerIndex", this.GetToPointerIndex(), -1);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleFrom", this.GetScaleFrom(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleTo", this.GetScaleTo(), double.NaN);
        }
        /// <summary>
        /// The decorator variant carries only location2; the range bounds and pointer indexes are
        /// left untouched.
        /// </summary>
        internal override void ReadDecoratorAttributes(XmlNode node)
        {
            base.ReadDecoratorAttributes(node);
            this.SetLocation2(XmlAttributeHelper.ReadDoubleAttribute(node, "location2", double.NaN));
        }
        internal override void WriteDecoratorAttributes(XmlWriter writer)
        {
            base.WriteDecoratorAttributes(writer);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "location2", this.GetLocation2(), double.NaN);
        }
        internal override void CopyFrom(GaugeElement2 source)
        {
            base.CopyFrom(source);
            // The cast throws InvalidCastException when source is not a GaugeRange2. The fields
            // are assigned directly rather than through the setters, so this method raises no
            // NotifyChanged for them.
            GaugeRange2 sourceRange = (GaugeRange2)source;
            this.location2 = sourceRange.location2;
            this.fromValue = sourceRange.fromValue;
            this.toValue = sourceRange.toValue;
            this.fromPointerIndex = sourceRange.fromPointerIndex;
            this.toPointerIndex = sourceRange.toPointerIndex;
            this.scaleFrom = sourceRange.scaleFrom;
            this.scaleTo = sourceRange.scaleTo;
        }
        public double GetFrom()
        {
            return fromValue;
        }
        public void SetFrom(double value)
        {
            // Because NaN != NaN is true, assigning NaN over an already-NaN value still calls
            // NotifyChanged. SetTo, SetScaleFrom and SetScaleTo compare the same way.
            if (this.fromValue != value)
            {
                this.fromValue = value;
                this.NotifyChanged();
            }
        }
        public double GetTo()
        {
            return toValue;
        }
        public void SetTo(double value)
        {
            if (this.toValue != value)
            {
                this.toValue = value;
                this.NotifyChanged();
            }
        }
        public int GetFromPointerIndex()
        {
            return this.fromPointerIndex;
        }
        public void SetFromPointerIndex(int value)
        {
            if (this.fromPointerIndex != value)
            {
                this.fromPointerIndex = value;
                this.NotifyChanged();
            }
        }
        public int GetToPointerIndex()
        {
            return this.toPointerIndex;
        }
        public void SetToPointerIndex(int value)
        {
            if (this.toPointerIndex != value)
            {
                this.toPointerIndex = value;
                this.NotifyChanged();
            }
        }
        public double GetScaleFrom()
        {
            return this.scaleFrom;
        }
        public void SetScaleFrom(double value)
        {
            if (this.scaleFrom != value)
            {
                this.scaleFrom = value;
                this.NotifyChanged();
            }
        }
        public double GetScaleTo()
        {
            return this.scaleTo;
        }
        public void SetScaleTo(double value)
        {
            if (this.scaleTo != value)
            {
                this.scaleTo = value;
                this.NotifyChanged();
            }
        }
        public double GetLocation2()
        {
            return this.location2;
        }
        public void SetLocation2(double value)
        {
            // Equals treats NaN as equal to NaN, so setting NaN over an unset location2 raises no
            // notification, unlike the != checks in the other double setters.
            if (!this.location2.Equals(value))
            {
                this.location2 = value;
                this.NotifyChanged();
            }
        }
        internal override bool IsColorMapOverridden()
        {
            // A bound follows a pointer only when its index is set and no fixed value overrides
            // it. In that case this returns true regardless of the base result.
            if (this.GetFromPointerIndex() >= 0 && double.IsNaN(this.GetFrom()))
            {
                return true;
            }
            if (this.GetToPointerIndex() >= 0 && double.IsNaN(this.GetTo()))
            {
                return true;
            }
            return base.IsColorMapOverridden();
        }
        internal bool TryGetRange(out double from, out double to, out double scaleFrom, out double scaleTo)
        {
            // The gauge limits are ordered first so the clamping below works even when Minimum is
            // greater than Maximum.
            double minimum = base.GetOwnerGauge().Minimum;
            double maximum = base.GetOwnerGauge().Maximum;
            if (minimum > maximum)
            {
                GaugeHelper.Swap(ref minimum, ref maximum);
            }
            from = this.GetFrom();
            to = this.GetTo();
            scaleFrom = this.GetScaleFrom();
            scaleTo = this.GetScaleTo();
            // A fixed value takes precedence over a pointer index. With no index, the bound falls
            // back to the gauge limit. With an index whose pointer yields NaN, the method returns
            // false, and the out values may already be partly assigned.
            if (double.IsNaN(from))
            {
                if (this.GetFromPointerIndex() < 0)
                {
                    from = minimum;
                }
                else
                {
                    from = base.GetOwnerGauge().GetPointerValue(this.GetFromPointerIndex(), false);
                    if (double.IsNaN(from))
                    {
                        return false;
                    }
                }
            }
            if (double.IsNaN(to))
            {
                if (this.GetToPointerIndex() < 0)
                {
                    to = maximum;
                }
                else
                {
                    to = base.GetOwnerGauge().GetPointerValue(this.GetToPointerIndex(), false);
                    if (double.IsNaN(to))
                    {
                        return false;
                    }
                }
            }
            // Bounds are ordered and then clamped to the gauge. Example: with limits 0 and 100,
            // from 120 and to 30 swap to 30 and 120, then clamp to 30 and 100.
            if (from > to)
            {
                GaugeHelper.Swap(ref from, ref to);
            }
            if (from < minimum)
            {
                from = minimum;
            }
            if (to > maximum)
            {
                to = maximum;
            }
            // Unset scale bounds copy the clamped value bounds. Explicit scale bounds are only
            // ordered and are not clamped to the gauge limits.
            if (double.IsNaN(scaleFrom))
            {
                scaleFrom = from;
            }
            if (double.IsNaN(scaleTo))
            {
                scaleTo = to;
            }
            if (scaleFrom > scaleTo)
            {
                GaugeHelper.Swap(ref scaleFrom, ref scaleTo);
            }
            // On a logarithmic gauge, any scale bound at or below zero is replaced with the gauge
            // minimum. If both are replaced, the scale span collapses to a single point.
            if (base.GetOwnerGauge().IsLogarithmic)
            {
                if (scaleFrom <= 0.0)
                {
                    scaleFrom = minimum;
                }
                if (scaleTo <= 0.0)
                {
                    scaleTo = minimum;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns both positions multiplied by factor. When location2 is NaN, the
        /// second position follows the first. Example: location 0.5, location2 NaN and factor 200
        /// give 100 and 100.
        /// </summary>
        internal void GetScaledPointer(out double location, out double location2, double factor)
        {
            location = this.GetLocation();
            if (double.IsNaN(location))
            {
                // A location left unset falls back to the element's default location before
                // location2 copies it.
                location = this.GetDefaultLocation();
            }
            location2 = this.GetLocation2();
            if (double.IsNaN(location2))
            {
                location2 = location;
            }
            location *= factor;
            location2 *= factor;
        }
		/// <summary>
		/// NaN marks each double as unset, so TryGetRange substitutes gauge limits, pointer values
		/// or the value bounds for it.
		/// </summary>
		private double fromValue = double.NaN;
		private double toValue = double.NaN;
		private double scaleFrom = double.NaN;
		private double scaleTo = double.NaN;
		private double location2 = double.NaN;
		/// <summary>
		/// -1 means no pointer is linked. TryGetRange and IsColorMapOverridden treat any negative
		/// index the same way.
		/// </summary>
		private int fromPointerIndex = -1;
		private int toPointerIndex = -1;
	}
}
