/*
 * Describes the outline of a pointer or mark and builds a GraphicsPath from it. The outline is set
 * by a width, an end-face angle, a corner radius and a side "swell" at each end, or by a named
 * common shape that supplies the proportions while these settings supply the size. Every public
 * setter checks its value, goes through BeginChange and then notifies the owner, so the first edit
 * made while the owner is disabled enables it and resets every field before the new value lands.
 * LoadFromXml and SaveToXml use the same attribute names and defaults as ResetToDefaults.
 * ApplyPointerShape and ApplyMarkShape load presets and keep the previous size, and BuildPath
 * turns the resolved values into the path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Xml;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Drawing.Imaging;
namespace C1.Shared.Design.C1Gauge
{
	public class PointerSettings
	{
		/// <summary>
		/// Source of the enabled and visible flags, of change notifications and of container
		/// lookups. It stays null after the parameterless constructor; BeginChange and
		/// NotifyChanged then do nothing, but the Is*Modified methods, ResetToDefaults and
		/// BuildPath dereference it directly and expect it to be set.
		/// </summary>
		private IGaugeFlags owner;
		private double startAngle;
		private double startRadius;
		/// <summary>
		/// The default of 5.0 is repeated in ResetToDefaults, LoadFromXml, SaveToXml,
		/// IsStartWidthModified and ResetStartWidth, so changing it means changing all of them
		/// together.
		/// </summary>
		private double startWidth = 5.0;
		private double endAngle;
		private double endRadius;
		private double endWidth = 5.0;
		/// <summary>
		/// Swell angles, lengths and widths default to zero. A zero swell width makes BuildPath
		/// ignore the swell length as well.
		/// </summary>
		private double startSwellAngle;
		private double startSwellLength;
		private double startSwellWidth;
		private double endSwellAngle;
		private double endSwellLength;
		private double endSwellWidth;
		/// <summary>
		/// Empty means BuildPath uses this object's own fields. Any other value is looked up as a
		/// named shape, first on the gauge and then on the container.
		/// </summary>
		private string commonShapeName = string.Empty;
		/// <summary>
		/// These flags decide whether ScaleBy also multiplies the corner radii. With a flag
		/// cleared, a radius keeps its absolute size while the widths grow or shrink.
		/// </summary>
		private bool scaleStartRadius = true;
		private bool scaleEndRadius = true;

		/// <summary>
		/// Leaves owner null, so edits neither enable nor notify anything.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public PointerSettings()
		{
		}

		internal PointerSettings(IGaugeFlags owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Each value goes through its public setter, so out-of-range values in the XML are
		/// silently ignored and the current field is kept: an angle outside the open range -90..90,
		/// a negative width or length, or a NaN radius. The first setter call also triggers
		/// BeginChange, which can enable the owner and reset every field before loading.
		/// </summary>
		internal void LoadFromXml(XmlNode node)
		{
			this.SetCommonShapeName(XmlAttributeHelper.ReadStringAttribute(node, "commonShapeName", string.Empty));
			this.SetScaleStartRadius(XmlAttributeHelper.ReadBoolAttribute(node, "scaleStartRadius", true));
			this.SetScaleEndRadius(XmlAttributeHelper.ReadBoolAttribute(node, "scaleEndRadius", true));
			this.SetStartAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "startAngle", 0.0));
			this.SetStartRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "startRadius", 0.0));
			this.SetStartWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "startWidth", 5.0));
			this.SetEndAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "endAngle", 0.0));
			this.SetEndRadius(XmlAttributeHelper.ReadDoubleAttribute(node, "endRadius", 0.0));
			this.SetEndWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "endWidth", 5.0));
			this.SetStartSwellAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "startSwellAngle", 0.0));
			this.SetStartSwellLength(XmlAttributeHelper.ReadDoubleAttribute(node, "startSwellLength", 0.0));
			this.SetStartSwellWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "startSwellWidth", 0.0));
			this.SetEndSwellAngle(XmlAttributeHelper.ReadDoubleAttribute(node, "endSwellAngle", 0.0));
			this.SetEndSwellLength(XmlAttributeHelper.ReadDoubleAttribute(node, "endSwellLength", 0.0));
			this.SetEndSwellWidth(XmlAttributeHelper.ReadDoubleAttribute(node, "endSwellWidth", 0.0));
		}

		/// <summary>
		/// Each attribute is passed with the same default that LoadFromXml reads it back with. The
		/// two lists must stay in step, or a value equal to one side's default would come back as
		/// the other side's default.
		/// </summary>
		internal void SaveToXml(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			XmlAttributeHelper.WriteStringAttribute(writer, "commonShapeName", this.CommonShapeName(), string.Empty);
			XmlAttributeHelper.WriteBoolAttribute(writer, "scaleStartRadius", this.ScaleStartRadius(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "scaleEndRadius", this.ScaleEndRadius(), true);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startAngle", this.StartAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startRadius", this.StartRadius(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startWidth", this.StartWidth(), 5.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endAngle", this.EndAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endRadius", this.EndRadius(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endWidth", this.EndWidth(), 5.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startSwellAngle", this.StartSwellAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startSwellLength", this.StartSwellLength(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "startSwellWidth", this.StartSwellWidth(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endSwellAngle", this.EndSwellAngle(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endSwellLength", this.EndSwellLength(), 0.0);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "endSwellWidth", this.EndSwellWidth(), 0.0);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Copies the fields directly, skipping validation, BeginChange and NotifyChanged. The
		/// owner is not copied, so the caller must raise any change notification itself.
		/// </summary>
		internal void CopyFrom(PointerSettings source)
		{
			this.commonShapeName = source.commonShapeName;
			this.scaleStartRadius = source.scaleStartRadius;
			this.scaleEndRadius = source.scaleEndRadius;
			this.startAngle = source.startAngle;
			this.startRadius = source.startRadius;
			this.startWidth = source.startWidth;
			this.endAngle = source.endAngle;
			this.endRadius = source.endRadius;
			this.endWidth = source.endWidth;
			this.startSwellAngle = source.startSwellAngle;
			this.startSwellLength = source.startSwellLength;
			this.startSwellWidth = source.startSwellWidth;
			this.endSwellAngle = source.endSwellAngle;
			this.endSwellLength = source.endSwellLength;
			this.endSwellWidth = source.endSwellWidth;
		}

		internal double MaxWidth()
		{
			return Math.Max(this.startWidth, this.endWidth);
		}

		/// <summary>
		/// Resizes the shape so that its larger end width becomes value. For example, start 4 and
		/// end 2 with value 8 give factor 2: the widths become 8 and 4, and the swells and any
		/// scalable radii double. Negative or unchanged values do nothing, and unlike the setters
		/// this method does not call BeginChange.
		/// </summary>
		internal void SetMaxWidth(double value)
		{
			double current = this.MaxWidth();
			if (current != value && value >= 0.0)
			{
				// Scaling from zero has no finite factor, and scaling to zero would erase the
				// swells and radii. In both cases only the two widths are set, and everything else
				// is left as it was.
				if (current == 0.0 || value == 0.0)
				{
					this.startWidth = (this.endWidth = value);
				}
				else
				{
					this.ScaleBy(value / current);
				}
				this.NotifyChanged();
			}
		}

		public string CommonShapeName()
		{
			return this.commonShapeName;
		}

		/// <summary>
		/// A null name is stored as empty, so CommonShapeName never returns null and BuildPath can
		/// test its Length.
		/// </summary>
		public void SetCommonShapeName(string value)
		{
			this.BeginChange();
			if (value == null)
			{
				value = string.Empty;
			}
			if (this.commonShapeName != value)
			{
				this.commonShapeName = value;
				this.NotifyChanged();
			}
		}

		public bool ScaleStartRadius()
		{
			return this.scaleStartRadius;
		}

		/// <summary>
		/// Unlike the numeric setters, this one neither compares with the old value nor calls
		/// NotifyChanged. The flag only takes effect at the next ScaleBy or BuildPath.
		/// </summary>
		public void SetScaleStartRadius(bool value)
		{
			this.BeginChange();
			this.scaleStartRadius = value;
		}

		/// <summary>
		/// Each Is*Modified method reports a difference from the default only while the owner is
		/// enabled. Each Reset* method calls the matching setter with the default, so it goes
		/// through BeginChange and validation too.
		/// </summary>
		protected bool IsScaleStartModified()
		{
			return this.owner.GetEnabled() && !this.ScaleStartRadius();
		}

		protected void ResetScaleStart()
		{
			this.SetScaleStartRadius(true);
		}

		public bool ScaleEndRadius()
		{
			return this.scaleEndRadius;
		}

		public void SetScaleEndRadius(bool value)
		{
			this.BeginChange();
			this.scaleEndRadius = value;
		}

		protected bool IsScaleEndModified()
		{
			return this.owner.GetEnabled() && !this.ScaleEndRadius();
		}

		protected void ResetScaleEnd()
		{
			this.SetScaleEndRadius(true);
		}

		public double StartAngle()
		{
			return this.startAngle;
		}

		/// <summary>
		/// Angles are in degrees and must lie strictly inside -90..90, because BuildPath takes
		/// their tangent; tan(90°) has no finite value. An equal value is a no-op with no
		/// notification.
		/// </summary>
		public void SetStartAngle(double value)
		{
			this.BeginChange();
			if (this.startAngle != value && value > -90.0 && value < 90.0)
			{
				this.startAngle = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartAngleModified()
		{
			return this.owner.GetEnabled() && this.StartAngle() != 0.0;
		}

		protected void ResetStartAngle()
		{
			this.SetStartAngle(0.0);
		}

		public double StartRadius()
		{
			return this.startRadius;
		}

		/// <summary>
		/// Any value except NaN is accepted. In BuildPath a positive radius rounds the corners. A
		/// negative radius at least as large as the half width, on an end whose angle is zero, cuts
		/// the whole end face with one arc instead.
		/// </summary>
		public void SetStartRadius(double value)
		{
			this.BeginChange();
			if (this.startRadius != value && !double.IsNaN(value))
			{
				this.startRadius = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartRadiusModified()
		{
			return this.owner.GetEnabled() && this.StartRadius() != 0.0;
		}

		protected void ResetStartRadius()
		{
			this.SetStartRadius(0.0);
		}

		public double StartWidth()
		{
			return this.startWidth;
		}

		/// <summary>
		/// Widths may be zero but not negative. A zero width makes that end of the path a point,
		/// and its radius is then ignored.
		/// </summary>
		public void SetStartWidth(double value)
		{
			this.BeginChange();
			if (this.startWidth != value && value >= 0.0)
			{
				this.startWidth = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartWidthModified()
		{
			return this.owner.GetEnabled() && this.StartWidth() != 5.0;
		}

		protected void ResetStartWidth()
		{
			this.SetStartWidth(5.0);
		}

		public double EndAngle()
		{
			return this.endAngle;
		}

		public void SetEndAngle(double value)
		{
			this.BeginChange();
			if (this.endAngle != value && value > -90.0 && value < 90.0)
			{
				this.endAngle = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndAngleModified()
		{
			return this.owner.GetEnabled() && this.EndAngle() != 0.0;
		}

		protected void ResetEndAngle()
		{
			this.SetEndAngle(0.0);
		}

		public double EndRadius()
		{
			return this.endRadius;
		}

		public void SetEndRadius(double value)
		{
			this.BeginChange();
			if (this.endRadius != value && !double.IsNaN(value))
			{
				this.endRadius = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndRadiusModified()
		{
			return this.owner.GetEnabled() && this.EndRadius() != 0.0;
		}

		protected void ResetEndRadius()
		{
			this.SetEndRadius(0.0);
		}

		public double EndWidth()
		{
			return this.endWidth;
		}

		public void SetEndWidth(double value)
		{
			this.BeginChange();
			if (this.endWidth != value && value >= 0.0)
			{
				this.endWidth = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndWidthModified()
		{
			return this.owner.GetEnabled() && this.EndWidth() != 5.0;
		}

		protected void ResetEndWidth()
		{
			this.SetEndWidth(5.0);
		}

		public double StartSwellAngle()
		{
			return this.startSwellAngle;
		}

		public void SetStartSwellAngle(double value)
		{
			this.BeginChange();
			if (this.startSwellAngle != value && value > -90.0 && value < 90.0)
			{
				this.startSwellAngle = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartSwellAngleModified()
		{
			return this.owner.GetEnabled() && this.StartSwellAngle() != 0.0;
		}

		protected void ResetStartSwellAngle()
		{
			this.SetStartSwellAngle(0.0);
		}

		public double EndSwellAngle()
		{
			return this.endSwellAngle;
		}

		public void SetEndSwellAngle(double value)
		{
			this.BeginChange();
			if (this.endSwellAngle != value && value > -90.0 && value < 90.0)
			{
				this.endSwellAngle = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndSwellAngleModified()
		{
			return this.owner.GetEnabled() && this.EndSwellAngle() != 0.0;
		}

		protected void ResetEndSwellAngle()
		{
			this.SetEndSwellAngle(0.0);
		}

		/// <summary>
		/// Swell lengths must be non-negative. BuildPath later clamps them to the length left along
		/// the shaft, the end swell taking precedence over the start swell.
		/// </summary>
		public double StartSwellLength()
		{
			return this.startSwellLength;
		}

		public void SetStartSwellLength(double value)
		{
			this.BeginChange();
			if (this.startSwellLength != value && value >= 0.0)
			{
				this.startSwellLength = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartSwellLengthModified()
		{
			return this.owner.GetEnabled() && this.StartSwellLength() != 0.0;
		}

		protected void ResetStartSwellLength()
		{
			this.SetStartSwellLength(0.0);
		}

		public double EndSwellLength()
		{
			return this.endSwellLength;
		}

		public void SetEndSwellLength(double value)
		{
			this.BeginChange();
			if (this.endSwellLength != value && value >= 0.0)
			{
				this.endSwellLength = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndSwellLengthModified()
		{
			return this.owner.GetEnabled() && this.EndSwellLength() != 0.0;
		}

		protected void ResetEndSwellLength()
		{
			this.SetEndSwellLength(0.0);
		}

		public double StartSwellWidth()
		{
			return this.startSwellWidth;
		}

		public void SetStartSwellWidth(double value)
		{
			this.BeginChange();
			if (this.startSwellWidth != value && value >= 0.0)
			{
				this.startSwellWidth = value;
				this.NotifyChanged();
			}
		}

		protected bool IsStartSwellWidthModified()
		{
			return this.owner.GetEnabled() && this.StartSwellWidth() != 0.0;
		}

		protected void ResetStartSwellWidth()
		{
			this.SetStartSwellWidth(0.0);
		}

		public double EndSwellWidth()
		{
			return this.endSwellWidth;
		}

		public void SetEndSwellWidth(double value)
		{
			this.BeginChange();
			if (this.endSwellWidth != value && value >= 0.0)
			{
				this.endSwellWidth = value;
				this.NotifyChanged();
			}
		}

		protected bool IsEndSwellWidthModified()
		{
			return this.owner.GetEnabled() && this.EndSwellWidth() != 0.0;
		}

		protected void ResetEndSwellWidth()
		{
			this.SetEndSwellWidth(0.0);
		}

		internal IGaugeElement GetOwner()
		{
			return this.owner;
		}

		/// <summary>
		/// Runs before every setter's validation. When the owner exists but is disabled, it enables
		/// the owner and restores all defaults, so the value being set is the only one that differs
		/// from a fresh state.
		/// </summary>
		internal void BeginChange()
		{
			if (this.owner != null && !this.owner.GetEnabled())
			{
				this.owner.SetEnabled(true);
				this.ResetToDefaults();
			}
		}

		/// <summary>
		/// Passes true to the owner on every accepted change.
		/// </summary>
		private void NotifyChanged()
		{
			if (this.owner != null)
			{
				this.owner.NotifyChanged(true);
			}
		}

		/// <summary>
		/// The reset is skipped when a container exists and its PaintEnabledValue returns false;
		/// the fields then keep their current values even though BeginChange has already enabled
		/// the owner.
		/// </summary>
		internal void ResetToDefaults()
		{
			GaugeContainer container = this.owner.GetContainer();
			if (container == null || container.PaintEnabledValue())
			{
				this.scaleStartRadius = true;
				this.scaleEndRadius = true;
				this.startAngle = 0.0;
				this.startRadius = 0.0;
				this.startWidth = 5.0;
				this.endAngle = 0.0;
				this.endRadius = 0.0;
				this.endWidth = 5.0;
				this.startSwellAngle = 0.0;
				this.startSwellLength = 0.0;
				this.startSwellWidth = 0.0;
				this.endSwellAngle = 0.0;
				this.endSwellLength = 0.0;
				this.endSwellWidth = 0.0;
				this.commonShapeName = string.Empty;
			}
		}

		/// <summary>
		/// Clears every field to zero, not to the defaults, then writes the preset's values and
		/// rescales the result to the previous maximum width. Fields are written directly, so there
		/// is no validation, BeginChange or notification.
		/// </summary>
		internal void ApplyPointerShape(C1GaugePointerShape shape)
		{
			double previousWidth = this.MaxWidth();
			this.startAngle = 0.0;
			this.startRadius = 0.0;
			this.startWidth = 0.0;
			this.endAngle = 0.0;
			this.endRadius = 0.0;
			this.endWidth = 0.0;
			this.commonShapeName = string.Empty;
			this.scaleStartRadius = true;
			this.scaleEndRadius = true;
			this.startSwellAngle = 0.0;
			this.startSwellLength = 0.0;
			this.startSwellWidth = 0.0;
			this.endSwellAngle = 0.0;
			this.endSwellLength = 0.0;
			this.endSwellWidth = 0.0;
			// Presets are given at their own size. For example, Arrow1 has a maximum width of 4,
			// and angles are in degrees.
			switch (shape)
			{
			case C1GaugePointerShape.Arrow1:
				this.startWidth = 4.0;
				this.endAngle = 70.0;
				this.endWidth = 4.0;
				this.endSwellWidth = 2.0;
				break;
			case C1GaugePointerShape.Arrow2:
				this.startWidth = 4.0;
				this.endAngle = 70.0;
				this.endRadius = 4.0;
				this.endWidth = 4.0;
				this.endSwellAngle = -45.0;
				this.endSwellWidth = 2.0;
				break;
			case C1GaugePointerShape.Arrow3:
				this.startAngle = -55.0;
				this.startSwellAngle = -60.0;
				this.startSwellLength = 10.0;
				this.startSwellWidth = 3.0;
				this.startWidth = 4.0;
				this.endAngle = 70.0;
				this.endSwellAngle = 60.0;
				this.endSwellLength = 5.0;
				this.endSwellWidth = 3.0;
				this.endWidth = 4.0;
				break;
			case C1GaugePointerShape.Rectangle:
				this.startWidth = 6.0;
				this.endWidth = 6.0;
				break;
			case C1GaugePointerShape.Round:
				this.startRadius = 3.0;
				this.startWidth = 6.0;
				this.endRadius = 3.0;
				this.endWidth = 6.0;
				break;
			case C1GaugePointerShape.Thumb:
				this.startRadius = 2.0;
				this.startWidth = 9.0;
				this.endAngle = 60.0;
				this.endWidth = 9.0;
				break;
			case C1GaugePointerShape.Triangle:
				this.startWidth = 12.0;
				break;
			}
			// Keeps the earlier size. For example, a previous width of 10 with Arrow1 gives factor
			// 10 / 4 = 2.5, so both widths become 10 and the end swell width 5; angles are not
			// scaled. A previous width of 0 keeps the preset at its own size.
			if (previousWidth > 0.0 && previousWidth != this.MaxWidth())
			{
				this.ScaleBy(previousWidth / this.MaxWidth());
			}
		}

		/// <summary>
		/// Works the same way as ApplyPointerShape, using the smaller set of mark presets, which
		/// have no swells or angles.
		/// </summary>
		internal void ApplyMarkShape(C1GaugeMarkShape shape)
		{
			double previousWidth = this.MaxWidth();
			this.startAngle = 0.0;
			this.startRadius = 0.0;
			this.startWidth = 0.0;
			this.endAngle = 0.0;
			this.endRadius = 0.0;
			this.endWidth = 0.0;
			this.commonShapeName = string.Empty;
			this.scaleStartRadius = true;
			this.scaleEndRadius = true;
			this.startSwellAngle = 0.0;
			this.startSwellLength = 0.0;
			this.startSwellWidth = 0.0;
			this.endSwellAngle = 0.0;
			this.endSwellLength = 0.0;
			this.endSwellWidth = 0.0;
			switch (shape)
			{
			case C1GaugeMarkShape.Rectangle:
				this.startWidth = 5.0;
				this.endWidth = 5.0;
				break;
			case C1GaugeMarkShape.Round:
				this.startRadius = 2.5;
				this.startWidth = 5.0;
				this.endRadius = 2.5;
				this.endWidth = 5.0;
				break;
			case C1GaugeMarkShape.Triangle:
				this.startWidth = 5.0;
				break;
			}
			if (previousWidth > 0.0 && previousWidth != this.MaxWidth())
			{
				this.ScaleBy(previousWidth / this.MaxWidth());
			}
		}

		/// <summary>
		/// Multiplies every length-like value by factor but leaves the angles alone, so the outline
		/// keeps its proportions. Radii change only when their scale flag is set.
		/// </summary>
		private void ScaleBy(double factor)
		{
			// Rounding to 12 decimal places removes floating-point noise, so that, say, a result
			// of 0.30000000000000004 is stored as 0.3. This keeps later equality checks and the
			// saved XML stable.
			int digits = 12;
			this.startWidth = Math.Round(this.startWidth * factor, digits);
			this.startSwellLength = Math.Round(this.startSwellLength * factor, digits);
			this.startSwellWidth = Math.Round(this.startSwellWidth * factor, digits);
			if (this.ScaleStartRadius())
			{
				this.startRadius = Math.Round(this.startRadius * factor, digits);
			}
			this.endWidth = Math.Round(this.endWidth * factor, digits);
			this.endSwellLength = Math.Round(this.endSwellLength * factor, digits);
			this.endSwellWidth = Math.Round(this.endSwellWidth * factor, digits);
			if (this.ScaleEndRadius())
			{
				this.endRadius = Math.Round(this.endRadius * factor, digits);
			}
		}

		/// <summary>
		/// Builds the outline along the negative Y axis. The start end sits at y = -offset and the
		/// end end at y = -offset - length, both multiplied by scale. The left (negative X) side is
		/// built first, then the end face, then the mirrored right side back to the start and
		/// across the start face.
		/// </summary>
		internal GraphicsPath BuildPath(DoubleRectangle bounds, double offset, double length, double scale)
		{
			CommonShape2 commonShape = null;
			string name = this.CommonShapeName();
			GaugeBase gauge;
			// The gauge's CommonShapes are searched first and the container's second. If the name
			// is found in neither, the code falls back to this object's own fields.
			if (name.Length > 0)
			{
				gauge = this.owner.GetOwner();
				if (gauge != null)
				{
					commonShape = gauge.CommonShapes[name];
				}
				if (commonShape == null)
				{
					commonShape = this.owner.GetContainer().CommonShapesValue()[name];
				}
			}
			// Note the naming of the two width slots: radius receives the start width and width
			// receives the end width, and later steps read them in that sense.
			ShapeMetrics metrics = default(ShapeMetrics);
			if (commonShape != null)
			{
				metrics.radius = commonShape.GetStartWidth();
				metrics.width = commonShape.GetEndWidth();
				metrics.startAngle = commonShape.GetStartAngle();
				metrics.endAngle = commonShape.GetEndAngle();
				metrics.startRadius = commonShape.GetStartRadius();
				metrics.endRadius = commonShape.GetEndRadius();
				metrics.startSwellAngle = commonShape.GetStartSwellAngle();
				metrics.endSwellAngle = commonShape.GetEndSwellAngle();
				metrics.startSwellWidth = commonShape.GetStartSwellWidth();
				metrics.endSwellWidth = commonShape.GetEndSwellWidth();
				metrics.startSwellLength = commonShape.GetStartSwellLength();
				metrics.endSwellLength = commonShape.GetEndSwellLength();
				// A common shape gives only the proportions. Its values are rescaled so its larger
				// width matches this object's MaxWidth.
				metrics.Scale(this.MaxWidth(), commonShape);
			}
			else
			{
				metrics.radius = this.StartWidth();
				metrics.width = this.EndWidth();
				metrics.startAngle = this.StartAngle();
				metrics.endAngle = this.EndAngle();
				metrics.startRadius = this.StartRadius();
				metrics.endRadius = this.EndRadius();
				metrics.startSwellAngle = this.StartSwellAngle();
				metrics.endSwellAngle = this.EndSwellAngle();
				metrics.startSwellWidth = this.StartSwellWidth();
				metrics.endSwellWidth = this.EndSwellWidth();
				metrics.startSwellLength = this.StartSwellLength();
				metrics.endSwellLength = this.EndSwellLength();
			}
			// The widths are halved because the shaft is built symmetric about X = 0. Every other
			// length is only multiplied by scale.
			double startHalfWidth = metrics.radius * scale * 0.5;
			double endHalfWidth = metrics.width * scale * 0.5;
			// Converts the angles from degrees to radians for Math.Tan and Math.Atan. The arc code
			// later converts its results back to degrees for AddArc.
			double startAngle = metrics.startAngle * 0.017453292519943295;
			double endAngle = metrics.endAngle * 0.017453292519943295;
			double startRadius = metrics.startRadius * scale;
			double endRadius = metrics.endRadius * scale;
			double startSwellAngle = metrics.startSwellAngle * 0.017453292519943295;
			double endSwellAngle = metrics.endSwellAngle * 0.017453292519943295;
			double startSwellWidth = metrics.startSwellWidth * scale;
			double endSwellWidth = metrics.endSwellWidth * scale;
			double startSwellLength = metrics.startSwellLength * scale;
			double endSwellLength = metrics.endSwellLength * scale;
			// From here on, each half width reaches the outer edge of its swell, so the swell
			// widths become offsets inward from that edge.
			startHalfWidth += startSwellWidth;
			endHalfWidth += endSwellWidth;
			// When the owner's GetVisible returns true, every start/end pair is exchanged, so the
			// outline is built reversed along its length. The y positions and the offset are not
			// swapped.
			if (this.owner.GetVisible())
			{
				GaugeHelper.Swap(ref startHalfWidth, ref endHalfWidth);
				GaugeHelper.Swap(ref endAngle, ref startAngle);
				GaugeHelper.Swap(ref endRadius, ref startRadius);
				GaugeHelper.Swap(ref endSwellAngle, ref startSwellAngle);
				GaugeHelper.Swap(ref endSwellWidth, ref startSwellWidth);
				GaugeHelper.Swap(ref endSwellLength, ref startSwellLength);
			}
			// A swell can never be wider than its half width. Without this clamp, later steps
			// would place swell points across the centre line.
			if (endSwellWidth > endHalfWidth)
			{
				endSwellWidth = endHalfWidth;
			}
			if (startSwellWidth > startHalfWidth)
			{
				startSwellWidth = startHalfWidth;
			}
			// A swell with no width has no length either. A swell with zero length whose angle is
			// at least the end angle is dropped, and its width is taken back off the half width.
			if (endSwellWidth == 0.0)
			{
				endSwellLength = 0.0;
			}
			else if (endSwellLength == 0.0 && endSwellAngle >= endAngle)
			{
				endHalfWidth -= endSwellWidth;
				endSwellWidth = 0.0;
				endSwellAngle = 0.0;
			}
			if (startSwellWidth == 0.0)
			{
				startSwellLength = 0.0;
			}
			else if (startSwellLength == 0.0 && startSwellAngle >= startAngle)
			{
				startHalfWidth -= startSwellWidth;
				startSwellWidth = 0.0;
				startSwellAngle = 0.0;
			}
			// An end with zero half width is a point, so it cannot be rounded.
			if (endHalfWidth == 0.0)
			{
				endRadius = 0.0;
			}
			if (startHalfWidth == 0.0)
			{
				startRadius = 0.0;
			}
			// maxHalfWidth sizes the bounds, which cover both ends and their swells.
			double maxHalfWidth = (startHalfWidth < endHalfWidth) ? endHalfWidth : startHalfWidth;
			double endY = 0.0 - length - offset;
			double startY = 0.0 - offset;
			DoublePoint startPoint = new DoublePoint(0.0 - startHalfWidth, startY);
			DoublePoint endPoint = new DoublePoint(0.0 - endHalfWidth, endY);
			double delta;
			double cut;
			double available;
			double projection;
			double chord;
			// The face centres are captured before the adjustments below move endPoint and
			// startPoint. Each face's centre therefore stays at the nominal end while its corners
			// shift.
			DoublePoint endCenter = new DoublePoint(0.0, endPoint.Y);
			DoublePoint startCenter = new DoublePoint(0.0, startPoint.Y);
			// For a concave end face of radius |r| that spans the whole width, the corners are
			// pushed outward by the sagitta |r| - sqrt(r^2 - hw^2), so the deepest point of the
			// arc stays at the nominal end. For example, r = -5 and hw = 3 give 5 - 4 = 1.
			if (endAngle == 0.0 && endRadius < 0.0 && -endRadius >= endHalfWidth)
			{
				delta = 0.0 - endRadius - Math.Sqrt(endRadius * endRadius - endHalfWidth * endHalfWidth);
				length += delta;
				endPoint.Y -= delta;
				endY -= delta;
			}
			else if (endAngle < 0.0)
			{
				// A negative end angle moves the corners out beyond the centre by tan|angle| * hw,
				// giving a notched end. For example, -45° with hw 3 moves them out by 3.
				delta = Math.Abs(Math.Tan(endAngle) * endHalfWidth);
				length += delta;
				endPoint.Y -= delta;
				endY -= delta;
			}
			// This mirrors the two end-side cases above for the start. Here the corners move
			// toward positive Y, which is outward at the start end.
			if (startAngle == 0.0 && startRadius < 0.0 && -startRadius >= startHalfWidth)
			{
				delta = 0.0 - startRadius - Math.Sqrt(startRadius * startRadius - startHalfWidth * startHalfWidth);
				length += delta;
				startPoint.Y += delta;
				startY += delta;
			}
			else if (startAngle < 0.0)
			{
				delta = Math.Abs(Math.Tan(startAngle) * startHalfWidth);
				length += delta;
				startPoint.Y += delta;
				startY += delta;
			}
			// Positive swell angles tilt the swell edge outward, which lengthens the budget that
			// the inward steps below draw from.
			if (endSwellAngle > 0.0 && endSwellWidth > 0.0)
			{
				length += Math.Tan(endSwellAngle) * endSwellWidth;
			}
			if (startSwellAngle > 0.0 && startSwellWidth > 0.0)
			{
				length += Math.Tan(startSwellAngle) * startSwellWidth;
			}
			// The bounds use the nominal ends plus any outward shifts made above, and span the
			// full maximum width.
			bounds.X = 0.0 - maxHalfWidth;
			bounds.Width = maxHalfWidth + maxHalfWidth;
			bounds.Y = endY;
			bounds.Height = startY - endY;
			// A positive end angle slants the face inward, moving the corners back by hw *
			// tan(angle). If that exceeds the length left, the angle is reduced to atan(length /
			// hw). For example, hw 2 at 70° would need 5.49; with only 4 left, the angle becomes
			// atan(2), about 63.4°.
			if (endAngle > 0.0)
			{
				delta = endHalfWidth * Math.Tan(endAngle);
				if (delta > length)
				{
					delta = length;
					endAngle = Math.Atan(delta / endHalfWidth);
				}
				length -= delta;
				endPoint.Y += delta;
			}
			if (startAngle > 0.0)
			{
				delta = startHalfWidth * Math.Tan(startAngle);
				if (delta > length)
				{
					delta = length;
					startAngle = Math.Atan(delta / startHalfWidth);
				}
				length -= delta;
				startPoint.Y -= delta;
			}
			// Negative swell angles also use up length, and they are clamped the same way so the
			// swell cannot reach past the other end.
			if (endSwellAngle < 0.0 && endSwellWidth > 0.0)
			{
				delta = 0.0 - endSwellWidth * Math.Tan(endSwellAngle);
				if (delta > length)
				{
					delta = length;
					endSwellAngle = 0.0 - Math.Atan(delta / endSwellWidth);
				}
				length -= delta;
			}
			if (startSwellAngle < 0.0 && startSwellWidth > 0.0)
			{
				delta = 0.0 - startSwellWidth * Math.Tan(startSwellAngle);
				if (delta > length)
				{
					delta = length;
					startSwellAngle = 0.0 - Math.Atan(delta / startSwellWidth);
				}
				length -= delta;
			}
			// The end swell length is clamped first and subtracted before the start swell is
			// checked, so the end wins when both do not fit.
			if (endSwellLength > length)
			{
				endSwellLength = length;
			}
			length -= endSwellLength;
			if (startSwellLength > length)
			{
				startSwellLength = length;
			}
			// All eight working points start at their end's left corner. They are moved below, and
			// the start ones are later mirrored to the right side.
			DoublePoint endCorner = new DoublePoint(endPoint.X, endPoint.Y);
			DoublePoint endSide = new DoublePoint(endPoint.X, endPoint.Y);
			DoublePoint endSwellBase = new DoublePoint(endPoint.X, endPoint.Y);
			DoublePoint endSwellTip = new DoublePoint(endPoint.X, endPoint.Y);
			DoublePoint startCorner = new DoublePoint(startPoint.X, startPoint.Y);
			DoublePoint startSide = new DoublePoint(startPoint.X, startPoint.Y);
			DoublePoint startSwellBase = new DoublePoint(startPoint.X, startPoint.Y);
			DoublePoint startSwellTip = new DoublePoint(startPoint.X, startPoint.Y);
			// One swell point is moved back along the shaft by the swell length. The other is
			// moved inward to the shaft edge, offset along Y by swellWidth * tan(swellAngle), and
			// forms the slanted edge where the swell leaves the shaft.
			if (endSwellWidth > 0.0)
			{
				endSwellBase.Y += endSwellLength;
				endSwellTip.X += endSwellWidth;
				endSwellTip.Y = endSwellBase.Y - endSwellWidth * Math.Tan(endSwellAngle);
			}
			if (startSwellWidth > 0.0)
			{
				startSwellBase.Y -= startSwellLength;
				startSwellTip.X += startSwellWidth;
				startSwellTip.Y = startSwellBase.Y + startSwellWidth * Math.Tan(startSwellAngle);
			}
			// endArcAngle becomes the direction, in radians, of the side edge arriving at the end
			// corner, and length is reused as that edge's length. The edge is the slanted shaft
			// side, the slanted swell edge, or the straight swell side at π/2.
			double endArcAngle;
			if (endSwellWidth == 0.0)
			{
				length = endPoint.DistanceTo(startSwellTip);
				endArcAngle = Math.PI / 2.0 - Math.Asin((endPoint.X - startSwellTip.X) / length);
			}
			else if (endSwellLength == 0.0)
			{
				length = endSwellBase.DistanceTo(endSwellTip);
				endArcAngle = endSwellAngle + Math.PI;
			}
			else
			{
				length = endSwellLength;
				endArcAngle = Math.PI / 2.0;
			}
			DoublePoint endArcCenter = new DoublePoint();
			bool endClosed = false;
			// cut is the turn between that edge and the end face. If it is zero, or π or more,
			// there is no corner to round.
			cut = Math.Abs(endArcAngle - endAngle);
			// This handles the concave cap set up earlier. One arc of radius |r| spans the whole
			// face, centred beyond the end, and endClosed suppresses the face lines to the centre.
			if (endRadius < 0.0 && -endRadius >= endHalfWidth && endAngle == 0.0)
			{
				endRadius = 0.0 - endRadius;
				endArcAngle = Math.Asin(endHalfWidth / endRadius) * (180.0 / Math.PI);
				endAngle = endArcAngle * -2.0;
				endArcAngle += 90.0;
				endArcCenter.X = 0.0;
				endArcCenter.Y = endPoint.Y - Math.Sqrt(endRadius * endRadius - endHalfWidth * endHalfWidth);
				endClosed = true;
			}
			else if (length < 1E-11 || cut == 0.0 || cut >= Math.PI)
			{
				// Also covers an edge shorter than 1E-11, where a fillet would have no room.
				endRadius = 0.0;
			}
			else if (endRadius > 0.0)
			{
				// In a standard fillet, the arc touches each line at r * tan(turn / 2) from the
				// corner. available is the half length of the end face.
				delta = Math.Tan(cut * 0.5);
				available = endCenter.DistanceTo(endPoint);
				cut = delta * endRadius;
				// On a flat face, a radius whose tangent length exceeds the half face becomes a
				// single cap arc centred on the axis. For example, r 4 and hw 3 give projection 4
				// and chord 4 - sqrt(7) ≈ 1.354, so the sides end 1.354 short and the arc sweeps
				// about 97.2°.
				if (endAngle == 0.0 && cut > available)
				{
					projection = Math.Sin(endArcAngle) * endRadius - Math.Cos(endArcAngle) * endHalfWidth;
					chord = projection - Math.Sqrt(projection * projection - endHalfWidth * endHalfWidth);
					if (chord <= length)
					{
						endCorner.X -= Math.Cos(endArcAngle) * chord;
						chord *= Math.Sin(endArcAngle);
						endCorner.Y += chord;
						endArcAngle = Math.Acos((endRadius - chord) / endRadius) * (180.0 / Math.PI);
						endAngle = endArcAngle + endArcAngle;
						endArcAngle = 270.0 - endArcAngle;
						endArcCenter.X = 0.0;
						endArcCenter.Y = endPoint.Y + endRadius;
						endClosed = true;
					}
				}
				// Otherwise the tangent length is capped by both the edge length and the half
				// face, and the radius is shrunk to match. For example, the Round preset (radius
				// 3, hw 3, turn π/2) gives tangent 3, so two quarter arcs meet at the centre and
				// form a semicircle.
				if (!endClosed)
				{
					if (length < available)
					{
						available = length;
					}
					if (cut > available)
					{
						cut = available;
						endRadius = cut / delta;
					}
					// The corner point moves back along the edge and the side point moves along
					// the face, each by the tangent length. The arc centre is then set off
					// perpendicular to the edge, on the side the turn bends toward.
					endCorner.X -= cut * Math.Cos(endArcAngle);
					endCorner.Y += cut * Math.Sin(endArcAngle);
					endSide.X += cut * Math.Cos(endAngle);
					endSide.Y -= cut * Math.Sin(endAngle);
					delta = endArcAngle - endAngle;
					if (delta > 0.0)
					{
						endArcCenter.X = endCorner.X + endRadius * Math.Cos(Math.PI / 2.0 - endArcAngle);
						endArcCenter.Y = endCorner.Y + endRadius * Math.Sin(Math.PI / 2.0 - endArcAngle);
					}
					else
					{
						endArcCenter.X = endCorner.X - endRadius * Math.Cos(Math.PI / 2.0 - endArcAngle);
						endArcCenter.Y = endCorner.Y - endRadius * Math.Sin(Math.PI / 2.0 - endArcAngle);
					}
					// The sweep and start angle are converted to the degrees AddArc expects. A
					// negative turn flips the start angle by 180°.
					endAngle = delta * (180.0 / Math.PI);
					endArcAngle = 270.0 - endArcAngle * (180.0 / Math.PI);
					if (delta < 0.0)
					{
						endArcAngle -= 180.0;
					}
				}
			}
			// Same choice for the start edge, whose far end is the end corner or the end swell
			// point just computed.
			double startArcAngle;
			if (startSwellWidth == 0.0)
			{
				if (endSwellWidth == 0.0)
				{
					length = startPoint.DistanceTo(endCorner);
					startArcAngle = Math.PI / 2.0 - Math.Asin((startPoint.X - endCorner.X) / length);
				}
				else
				{
					length = startPoint.DistanceTo(endSwellTip);
					startArcAngle = Math.PI / 2.0 - Math.Asin((startPoint.X - endSwellTip.X) / length);
				}
			}
			else if (startSwellLength == 0.0)
			{
				length = startSwellBase.DistanceTo(startSwellTip);
				startArcAngle = startSwellAngle + Math.PI;
			}
			else
			{
				length = startSwellLength;
				startArcAngle = Math.PI / 2.0;
			}
			// The start points are mirrored to the right side, because the path returns to the
			// start along the positive X side.
			startCorner.X = 0.0 - startCorner.X;
			startSide.X = 0.0 - startSide.X;
			startSwellBase.X = 0.0 - startSwellBase.X;
			startSwellTip.X = 0.0 - startSwellTip.X;
			DoublePoint startArcCenter = new DoublePoint();
			bool startClosed = false;
			// The start side follows the same cases as the end side, with the Y directions
			// reversed.
			cut = Math.Abs(startArcAngle - startAngle);
			if (startRadius < 0.0 && -startRadius >= startHalfWidth && startAngle == 0.0)
			{
				startRadius = 0.0 - startRadius;
				startArcAngle = Math.Asin(startHalfWidth / startRadius) * (180.0 / Math.PI);
				startAngle = startArcAngle * -2.0;
				startArcAngle += 270.0;
				startArcCenter.X = 0.0;
				startArcCenter.Y = Math.Sqrt(startRadius * startRadius - startHalfWidth * startHalfWidth) + startPoint.Y;
				startClosed = true;
			}
			else if (length < 1E-11 || cut == 0.0 || cut >= Math.PI)
			{
				startRadius = 0.0;
			}
			else if (startRadius > 0.0)
			{
				delta = Math.Tan(cut * 0.5);
				available = startCenter.DistanceTo(startPoint);
				cut = delta * startRadius;
				if (startAngle == 0.0 && cut > available)
				{
					projection = Math.Sin(startArcAngle) * startRadius - Math.Cos(startArcAngle) * startHalfWidth;
					chord = projection - Math.Sqrt(projection * projection - startHalfWidth * startHalfWidth);
					if (chord <= length)
					{
						startCorner.X += chord * Math.Cos(startArcAngle);
						chord *= Math.Sin(startArcAngle);
						startCorner.Y -= chord;
						startArcAngle = Math.Acos((startRadius - chord) / startRadius) * (180.0 / Math.PI);
						startAngle = startArcAngle + startArcAngle;
						startArcAngle = 90.0 - startArcAngle;
						startArcCenter.X = 0.0;
						startArcCenter.Y = startPoint.Y - startRadius;
						startClosed = true;
					}
				}
				if (!startClosed)
				{
					if (length < available)
					{
						available = length;
					}
					if (cut > available)
					{
						cut = available;
						startRadius = cut / delta;
					}
					startCorner.X += cut * Math.Cos(startArcAngle);
					startCorner.Y -= cut * Math.Sin(startArcAngle);
					startSide.X -= cut * Math.Cos(startAngle);
					startSide.Y += cut * Math.Sin(startAngle);
					delta = startArcAngle - startAngle;
					if (delta > 0.0)
					{
						startArcCenter.X = startCorner.X - startRadius * Math.Cos(Math.PI / 2.0 - startArcAngle);
						startArcCenter.Y = startCorner.Y - startRadius * Math.Sin(Math.PI / 2.0 - startArcAngle);
					}
					else
					{
						startArcCenter.X = startCorner.X + startRadius * Math.Cos(Math.PI / 2.0 - startArcAngle);
						startArcCenter.Y = startCorner.Y + startRadius * Math.Sin(Math.PI / 2.0 - startArcAngle);
					}
					startAngle = delta * (180.0 / Math.PI);
					startArcAngle = 90.0 - startArcAngle * (180.0 / Math.PI);
					if (delta < 0.0)
					{
						startArcAngle += 180.0;
					}
				}
			}
			// The figure is added as a chain of lines and arcs, starting at the left point of the
			// start edge or its swell and running toward the end.
			GraphicsPath graphicsPath = new GraphicsPath();
			if (startSwellWidth == 0.0)
			{
				startPoint.X = 0.0 - startCorner.X;
				startPoint.Y = startCorner.Y;
			}
			else
			{
				startPoint.X = 0.0 - startSwellTip.X;
				startPoint.Y = startSwellTip.Y;
			}
			// The left side is drawn with or without the end swell, matching how its points were
			// built. The swell points are then mirrored for the return trip.
			if (endSwellWidth == 0.0)
			{
				graphicsPath.AddLine(startPoint.ToPointF(), endCorner.ToPointF());
			}
			else if (endSwellLength == 0.0)
			{
				graphicsPath.AddLine(startPoint.ToPointF(), endSwellTip.ToPointF());
				graphicsPath.AddLine(endSwellTip.ToPointF(), endCorner.ToPointF());
				endSwellTip.X = 0.0 - endSwellTip.X;
			}
			else
			{
				graphicsPath.AddLine(startPoint.ToPointF(), endSwellTip.ToPointF());
				graphicsPath.AddLine(endSwellTip.ToPointF(), endSwellBase.ToPointF());
				graphicsPath.AddLine(endSwellBase.ToPointF(), endCorner.ToPointF());
				endSwellTip.X = 0.0 - endSwellTip.X;
				endSwellBase.X = 0.0 - endSwellBase.X;
			}
			if (endHalfWidth > 0.0)
			{
				if (endRadius > 0.0)
				{
					// The left end corner arc is drawn first. The face then runs to the fixed
					// centre point and out to the mirrored side point.
					graphicsPath.AddArc((float)(endArcCenter.X - endRadius), (float)(endArcCenter.Y - endRadius), (float)(endRadius + endRadius), (float)(endRadius + endRadius), (float)endArcAngle, (float)endAngle);
				}
				if (!endClosed)
				{
					graphicsPath.AddLine(endSide.ToPointF(), endCenter.ToPointF());
					endSide.X = 0.0 - endSide.X;
					graphicsPath.AddLine(endCenter.ToPointF(), endSide.ToPointF());
					if (endRadius > 0.0)
					{
						// Mirroring an arc across the Y axis turns start angle a with sweep s into
						// start 180 - a - s with the same sweep, which keeps the path direction
						// continuous.
						endArcCenter.X = 0.0 - endArcCenter.X;
						endArcAngle = 180.0 - endArcAngle - endAngle;
						graphicsPath.AddArc((float)(endArcCenter.X - endRadius), (float)(endArcCenter.Y - endRadius), (float)(endRadius + endRadius), (float)(endRadius + endRadius), (float)endArcAngle, (float)endAngle);
					}
				}
				// The end corner is mirrored so that the right side runs from it back toward the
				// start.
				endCorner.X = 0.0 - endCorner.X;
			}
			// The right side ends at the mirror of the point where the path began.
			startPoint.X = 0.0 - startPoint.X;
			if (endSwellWidth == 0.0)
			{
				graphicsPath.AddLine(endCorner.ToPointF(), startPoint.ToPointF());
			}
			else if (endSwellLength == 0.0)
			{
				graphicsPath.AddLine(endCorner.ToPointF(), endSwellTip.ToPointF());
				graphicsPath.AddLine(endSwellTip.ToPointF(), startPoint.ToPointF());
			}
			else
			{
				graphicsPath.AddLine(endCorner.ToPointF(), endSwellBase.ToPointF());
				graphicsPath.AddLine(endSwellBase.ToPointF(), endSwellTip.ToPointF());
				graphicsPath.AddLine(endSwellTip.ToPointF(), startPoint.ToPointF());
			}
			// The start swell points were already mirrored to the right, so they are drawn before
			// the start corner arc. Afterwards they are flipped back to the left for the closing
			// segments.
			if (startSwellWidth > 0.0)
			{
				if (startSwellLength == 0.0)
				{
					graphicsPath.AddLine(startSwellTip.ToPointF(), startCorner.ToPointF());
					startSwellTip.X = 0.0 - startSwellTip.X;
				}
				else
				{
					graphicsPath.AddLine(startSwellTip.ToPointF(), startSwellBase.ToPointF());
					graphicsPath.AddLine(startSwellBase.ToPointF(), startCorner.ToPointF());
					startSwellTip.X = 0.0 - startSwellTip.X;
					startSwellBase.X = 0.0 - startSwellBase.X;
				}
			}
			// The start face is built like the end face. Its final left corner connects back
			// through the start swell, if there is one, to the first point of the path.
			if (startHalfWidth > 0.0)
			{
				if (startRadius > 0.0)
				{
					graphicsPath.AddArc((float)(startArcCenter.X - startRadius), (float)(startArcCenter.Y - startRadius), (float)(startRadius + startRadius), (float)(startRadius + startRadius), (float)startArcAngle, (float)startAngle);
				}
				if (!startClosed)
				{
					graphicsPath.AddLine(startSide.ToPointF(), startCenter.ToPointF());
					startSide.X = 0.0 - startSide.X;
					graphicsPath.AddLine(startCenter.ToPointF(), startSide.ToPointF());
					if (startRadius > 0.0)
					{
						startArcCenter.X = 0.0 - startArcCenter.X;
						startArcAngle = 180.0 - startArcAngle - startAngle;
						graphicsPath.AddArc((float)(startArcCenter.X - startRadius), (float)(startArcCenter.Y - startRadius), (float)(startRadius + startRadius), (float)(startRadius + startRadius), (float)startArcAngle, (float)startAngle);
					}
				}
				startCorner.X = 0.0 - startCorner.X;
			}
			if (startSwellWidth > 0.0)
			{
				if (startSwellLength == 0.0)
				{
					graphicsPath.AddLine(startCorner.ToPointF(), startSwellTip.ToPointF());
				}
				else
				{
					graphicsPath.AddLine(startCorner.ToPointF(), startSwellBase.ToPointF());
					graphicsPath.AddLine(startSwellBase.ToPointF(), startSwellTip.ToPointF());
				}
			}
			return graphicsPath;
		}

		/// <summary>
		/// Holds the resolved, unscaled values BuildPath works from, taken either from a common
		/// shape or from these settings.
		/// </summary>
		private struct ShapeMetrics
		{
			internal double radius;
			internal double width;
			internal double startAngle;
			internal double endAngle;
			internal double startRadius;
			internal double endRadius;
			internal double startSwellAngle;
			internal double endSwellAngle;
			internal double startSwellWidth;
			internal double endSwellWidth;
			internal double startSwellLength;
			internal double endSwellLength;

			/// <summary>
			/// Like SetMaxWidth but without rounding, and it takes the radius scale flags from the
			/// common shape rather than from this object. For example, shape widths 2 and 4 with
			/// maxWidth 8 give factor 2. If either width is zero, only the two widths are set and
			/// the method returns early.
			/// </summary>
			internal void Scale(double maxWidth, CommonShape2 shape)
			{
				double current = Math.Max(this.radius, this.width);
				if (current != maxWidth)
				{
					if (current == 0.0 || maxWidth == 0.0)
					{
						this.radius = maxWidth;
						this.width = maxWidth;
						return;
					}
					double factor = maxWidth / current;
					this.radius *= factor;
					this.startSwellLength *= factor;
					this.startSwellWidth *= factor;
					if (shape.GetScaleStartRadius())
					{
						this.startRadius *= factor;
					}
					this.width *= factor;
					this.endSwellLength *= factor;
					this.endSwellWidth *= factor;
					if (shape.GetScaleEndRadius())
					{
						this.endRadius *= factor;
					}
				}
			}
		}
	}
}
