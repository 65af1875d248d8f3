using System;
using System.Collections.Generic;
using System.Xml;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Base of the marks and labels decorators: a value range (from <see cref="GaugeRange2"/>) divided
	/// into ticks by an interval in value units, by an interval width in pixels, or only at its
	/// irregular ends. Decorators that share a sequence number skip the values an earlier one of the
	/// sequence already took.
	/// </summary>
	public abstract class GaugeTickSettings : GaugeRange2
	{
		private double interval = double.NaN;
		private double intervalWidth = double.NaN;
		private int sequenceNo = -1;
		private bool showIrregularFrom = true;
		private bool showIrregularTo = true;

		internal override void ReadAttributes(XmlNode node)
		{
			base.ReadAttributes(node);
			this.SetInterval(XmlAttributeHelper.ReadDoubleAttribute(node, "interval", double.NaN));
			this.SetIntervalWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "intervalWidth", double.NaN));
			this.SetSequenceNo(XmlAttributeHelper.ReadIntAttribute(node, "sequenceNo", -1));
			this.SetShowIrregularFrom(XmlAttributeHelper.ReadBoolAttribute(node, "showIrregularFrom", true));
			this.SetShowIrregularTo(XmlAttributeHelper.ReadBoolAttribute(node, "showIrregularTo", true));
		}

		internal override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "interval", this.GetInterval(), double.NaN);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "intervalWidth", this.GetIntervalWidth(), double.NaN);
			XmlAttributeHelper.WriteIntAttribute(writer, "sequenceNo", this.GetSequenceNo(), -1);
			XmlAttributeHelper.WriteBoolAttribute(writer, "showIrregularFrom", this.GetShowIrregularFrom(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "showIrregularTo", this.GetShowIrregularTo(), true);
		}

		internal override void CopyFrom(GaugeElement2 source)
		{
			base.CopyFrom(source);
			GaugeTickSettings ticks = (GaugeTickSettings)source;
			this.interval = ticks.interval;
			this.intervalWidth = ticks.intervalWidth;
			this.sequenceNo = ticks.sequenceNo;
			this.showIrregularFrom = ticks.showIrregularFrom;
			this.showIrregularTo = ticks.showIrregularTo;
		}

		public double GetInterval()
		{
			return this.interval;
		}

		/// <summary>
		/// Sets the step between ticks in value units (powers of the logarithmic base on a
		/// logarithmic gauge); NaN or a value that is not positive means no interval.
		/// </summary>
		public void SetInterval(double value)
		{
			if (!this.interval.Equals(value) && (double.IsNaN(value) || value > 0))
			{
				this.interval = value;
				this.NotifyChanged();
			}
		}

		public double GetIntervalWidth()
		{
			return this.intervalWidth;
		}

		/// <summary>
		/// Sets the distance between ticks along the scale, relative to the pointer thickness; it is
		/// used only when no interval is set.
		/// </summary>
		public void SetIntervalWidth(double value)
		{
			if (!this.intervalWidth.Equals(value) && (double.IsNaN(value) || value > 0))
			{
				this.intervalWidth = value;
				this.NotifyChanged();
			}
		}

		public int GetSequenceNo()
		{
			return this.sequenceNo;
		}

		public void SetSequenceNo(int value)
		{
			if (this.sequenceNo != value)
			{
				this.sequenceNo = value;
				this.NotifyChanged();
			}
		}

		public bool GetShowIrregularFrom()
		{
			return this.showIrregularFrom;
		}

		public void SetShowIrregularFrom(bool value)
		{
			if (this.showIrregularFrom != value)
			{
				this.showIrregularFrom = value;
				this.NotifyChanged();
			}
		}

		public bool GetShowIrregularTo()
		{
			return this.showIrregularTo;
		}

		public void SetShowIrregularTo(bool value)
		{
			if (this.showIrregularTo != value)
			{
				this.showIrregularTo = value;
				this.NotifyChanged();
			}
		}

		/// <summary>
		/// Adds the values from <paramref name="from"/> to <paramref name="to"/> in steps of the
		/// interval, then the irregular ends. A value that an earlier decorator of the sequence took
		/// (kept in <paramref name="taken"/>, null without a sequence) is skipped.
		/// </summary>
		internal void GenerateTicks(List<double> taken, List<double> values, double from, double to, double scaleFrom, double scaleTo)
		{
			double step = this.interval;
			bool logarithmic = this.GetOwnerGauge().IsLogarithmic;
			double logBase = Math.Log(this.GetOwnerGauge().LogarithmicBase);
			double first = from;
			double last = to;
			if (logarithmic)
			{
				// On a logarithmic gauge the interval steps the exponent, so 1 gives 1, 10, 100...
				first = Math.Log(Math.Max(from, double.Epsilon)) / logBase;
				last = Math.Log(Math.Max(to, double.Epsilon)) / logBase;
			}
			double tolerance = Math.Abs(step) * 1e-9;
			double start = Math.Ceiling((first - tolerance) / step);
			for (double k = start; k * step <= last + tolerance; k++)
			{
				double value = k * step;
				if (logarithmic)
				{
					value = Math.Exp(value * logBase);
				}
				this.AddTick(taken, values, value);
			}
			this.AddIrregularTicks(taken, values, from, to, scaleFrom, scaleTo);
		}

		/// <summary>
		/// Adds the ends of the range that are shown as irregular ticks.
		/// </summary>
		internal void AddIrregularTicks(List<double> taken, List<double> values, double from, double to, double scaleFrom, double scaleTo)
		{
			if (this.showIrregularFrom)
			{
				this.AddTick(taken, values, from);
			}
			if (this.showIrregularTo)
			{
				this.AddTick(taken, values, to);
			}
		}

		/// <summary>
		/// Adds ticks spaced <paramref name="width"/> pixels apart along the arc between the two
		/// values, measured at the middle of the decorator's radial extent.
		/// </summary>
		internal void AddTicksInRange(List<double> values, double from, double to, double scaleFrom, double scaleTo, double location, double location2, double width, double sweepAngle)
		{
			GaugeBase gauge = this.GetOwnerGauge();
			double fraction = gauge.ValueToFraction(to) - gauge.ValueToFraction(from);
			double length = Math.Abs(sweepAngle * fraction) * GaugeDefaults.DegreesToRadians * Math.Abs(location + location2) * 0.5;
			this.AddEvenTicks(values, from, to, length, width);
		}

		/// <summary>
		/// Adds ticks spaced <paramref name="width"/> pixels apart along a linear axis of the given
		/// extent.
		/// </summary>
		internal void AddLinearTicksInRange(List<double> values, double from, double to, double scaleFrom, double scaleTo, double location, double location2, double width, double extent)
		{
			GaugeBase gauge = this.GetOwnerGauge();
			double fraction = gauge.ValueToFraction(to) - gauge.ValueToFraction(from);
			this.AddEvenTicks(values, from, to, Math.Abs(extent * fraction), width);
		}

		private void AddEvenTicks(List<double> values, double from, double to, double length, double width)
		{
			if (width <= 0 || length <= 0)
			{
				return;
			}
			GaugeBase gauge = this.GetOwnerGauge();
			double start = gauge.ValueToFraction(from);
			double end = gauge.ValueToFraction(to);
			int count = (int)Math.Floor(length / width + 1e-9);
			for (int i = 0; i <= count; i++)
			{
				values.Add(gauge.FractionToValue(start + (end - start) * i * width / length));
			}
		}

		private void AddTick(List<double> taken, List<double> values, double value)
		{
			if (!values.Contains(value) && (taken == null || this.TryAddValue(taken, value)))
			{
				values.Add(value);
			}
		}
	}
}
