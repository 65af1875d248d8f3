using System;
using System.Xml;
namespace C1.Shared.Design.C1Gauge
{
	public abstract class GaugeRange2 : GaugeElement2
	{
        internal override void ReadAttributes(XmlNode A_0)
        {
            base.ReadAttributes(A_0);
            // The defaults here (NaN, -1) match the field initializers and the write defaults. A
            // missing attribute therefore loads as "unset", and unset values are written back out
            // the same way.
            this.SetLocation2(XmlAttributeHelper.ReadDoubleAttribute(A_0, "location2", double.NaN));
            this.SetFrom(XmlAttributeHelper.ReadDoubleAttribute(A_0, "from", double.NaN));
            this.SetTo(XmlAttributeHelper.ReadDoubleAttribute(A_0, "to", double.NaN));
            this.SetFromPointerIndex(XmlAttributeHelper.ReadIntAttribute(A_0, "fromPointerIndex", -1));
            this.SetToPointerIndex(XmlAttributeHelper.ReadIntAttribute(A_0, "toPointerIndex", -1));
            this.SetScaleFrom(XmlAttributeHelper.ReadDoubleAttribute(A_0, "scaleFrom", double.NaN));
            this.SetScaleTo(XmlAttributeHelper.ReadDoubleAttribute(A_0, "scaleTo", double.NaN));
        }
        internal override void WriteAttributes(XmlWriter A_0)
        {
            // The attribute names and defaults must stay in step with ReadAttributes, or saved
            // files will not load back the same values.
            base.WriteAttributes(A_0);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "location2", this.GetLocation2(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "from", this.GetFrom(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "to", this.GetTo(), double.NaN);
            XmlAttributeHelper.WriteIntAttribute(A_0, "fromPointerIndex", this.GetFromPointerIndex(), -1);
            XmlAttributeHelper.WriteIntAttribute(A_0, "toPointerIndex", this.GetToPointerIndex(), -1);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "scaleFrom", this.GetScaleFrom(), double.NaN);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "scaleTo", this.GetScaleTo(), double.NaN);
        }
        internal override void ReadDecoratorAttributes(XmlNode A_0)
        {
            // Decorator data carries only location2. The range values are not part of it.
            base.ReadDecoratorAttributes(A_0);
            this.SetLocation2(XmlAttributeHelper.ReadDoubleAttribute(A_0, "location2", double.NaN));
        }
        internal override void WriteDecoratorAttributes(XmlWriter A_0)
        {
            base.WriteDecoratorAttributes(A_0);
            XmlAttributeHelper.WriteDoubleAttribute(A_0, "location2", this.GetLocation2(), double.NaN);
        }
        internal override void CopyFrom(GaugeElement2 A_0)
        {
            base.CopyFrom(A_0);
            // The source must be a GaugeRange2. Any other element type makes this cast throw
            // InvalidCastException.
            GaugeRange2 at_cast = (GaugeRange2)A_0;
            this.location2 = at_cast.location2;
            this.fromValue = at_cast.fromValue;
            this.toValue = at_cast.toValue;
            this.fromPointerIndex = at_cast.fromPointerIndex;
            this.toPointerIndex = at_cast.toPointerIndex;
            this.scaleFrom = at_cast.scaleFrom;
            this.scaleTo = at_cast.scaleTo;
        }
        public double GetFrom()
        {
            return fromValue;
        }
        public void SetFrom(double A_0)
        {
            if (this.fromValue != A_0)
            {
                this.fromValue = A_0;
                this.NotifyChanged();
            }
        }
        public double GetTo()
        {
            return toValue;
        }
        public void SetTo(double A_0)
        {
            if (this.toValue != A_0)
            {
                this.toValue = A_0;
                this.NotifyChanged();
            }
        }
        public int GetFromPointerIndex()
        {
            return this.fromPointerIndex;
        }
        public void SetFromPointerIndex(int A_0)
        {
            if (this.fromPointerIndex != A_0)
            {
                this.fromPointerIndex = A_0;
                this.NotifyChanged();
            }
        }
        public int GetToPointerIndex()
        {
            return this.toPointerIndex;
        }
        public void SetToPointerIndex(int A_0)
        {
            if (this.toPointerIndex != A_0)
            {
                this.toPointerIndex = A_0;
                this.NotifyChanged();
            }
        }
        public double GetScaleFrom()
        {
            return this.scaleFrom;
        }
        public void SetScaleFrom(double A_0)
        {
            if (this.scaleFrom != A_0)
            {
                this.scaleFrom = A_0;
                this.NotifyChanged();
            }
        }
        public double GetScaleTo()
        {
            return this.scaleTo;
        }
        public void SetScaleTo(double A_0)
        {
            if (this.scaleTo != A_0)
            {
                this.scaleTo = A_0;
                this.NotifyChanged();
            }
        }
        public double GetLocation2()
        {
            return this.location2;
        }
        public void SetLocation2(double A_0)
        {
            // Equals treats NaN as equal to NaN, so resetting an unset location2 to NaN raises no
            // change. The other setters use !=, which is always true for NaN. Setting them to NaN
            // therefore calls NotifyChanged even when they are already NaN.
            if (!this.location2.Equals(A_0))
            {
                this.location2 = A_0;
                this.NotifyChanged();
            }
        }
        internal override bool IsColorMapOverridden()
        {
            // A linked pointer only matters when the matching explicit value is NaN, because an
            // explicit value overrides the pointer in TryGetRange.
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
        /// <summary>
        /// Works out the drawn range. The outputs are from, to, scaleFrom and scaleTo, in that
        /// order. It returns false only when a linked pointer has no value yet (NaN), and the
        /// outputs are then incomplete. Example: gauge limits 0..100, from is NaN with no pointer,
        /// to is 150. The result is from 0 and to 100, and both scale bounds default to 0 and 100.
        /// </summary>
        internal bool TryGetRange(out double A_0, out double A_1, out double A_2, out double A_3)
        {
            double minimum = base.GetOwnerGauge().Minimum;
            double maximum = base.GetOwnerGauge().Maximum;
            // The limits are ordered first, so a gauge whose minimum is above its maximum still
            // clamps correctly below.
            if (minimum > maximum)
            {
                GaugeHelper.Swap(ref minimum, ref maximum);
            }
            A_0 = this.GetFrom();
            A_1 = this.GetTo();
            A_2 = this.GetScaleFrom();
            A_3 = this.GetScaleTo();
            // An explicit from value takes priority. The linked pointer is used only when from is
            // NaN, and the gauge minimum only when there is also no pointer (index below zero).
            if (double.IsNaN(A_0))
            {
                if (this.GetFromPointerIndex() < 0)
                {
                    A_0 = minimum;
                }
                else
                {
                    A_0 = base.GetOwnerGauge().GetPointerValue(this.GetFromPointerIndex(), false);
                    if (double.IsNaN(A_0))
                    {
                        return false;
                    }
                }
            }
            if (double.IsNaN(A_1))
            {
                if (this.GetToPointerIndex() < 0)
                {
                    A_1 = maximum;
                }
                else
                {
                    A_1 = base.GetOwnerGauge().GetPointerValue(this.GetToPointerIndex(), false);
                    if (double.IsNaN(A_1))
                    {
                        return false;
                    }
                }
            }
            // The ends are swapped before clamping, so a pointer-linked end can sit on either side
            // of the other end.
            if (A_0 > A_1)
            {
                GaugeHelper.Swap(ref A_0, ref A_1);
            }
            if (A_0 < minimum)
            {
                A_0 = minimum;
            }
            if (A_1 > maximum)
            {
                A_1 = maximum;
            }
            // Unset scale bounds follow the already clamped range, not the raw from and to values.
            if (double.IsNaN(A_2))
            {
                A_2 = A_0;
            }
            if (double.IsNaN(A_3))
            {
                A_3 = A_1;
            }
            if (A_2 > A_3)
            {
                GaugeHelper.Swap(ref A_2, ref A_3);
            }
            // On a logarithmic gauge, non-positive scale bounds are replaced by the gauge minimum.
            if (base.GetOwnerGauge().IsLogarithmic)
            {
                if (A_2 <= 0.0)
                {
                    A_2 = minimum;
                }
                if (A_3 <= 0.0)
                {
                    A_3 = minimum;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns both positions multiplied by the factor in A_2. When location2 is NaN, the
        /// second position follows the first. Example: location 0.5, location2 NaN and factor 200
        /// give 100 and 100.
        /// </summary>
        internal void GetScaledPointer(out double A_0, out double A_1, double A_2)
        {
            A_0 = this.GetLocation();
            if (double.IsNaN(A_0))
            {
                A_0 = this.IsVisible();
            }
            A_1 = this.GetLocation2();
            if (double.IsNaN(A_1))
            {
                A_1 = A_0;
            }
            A_0 *= A_2;
            A_1 *= A_2;
        }
		private double fromValue = double.NaN;
		private double toValue = double.NaN;
		private double scaleFrom = double.NaN;
		private double scaleTo = double.NaN;
		private double location2 = double.NaN;
		private int fromPointerIndex = -1;
		private int toPointerIndex = -1;
	}
}
