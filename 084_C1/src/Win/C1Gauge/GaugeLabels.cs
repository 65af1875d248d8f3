/*
 * Loads, saves, copies and draws the numeric labels of a gauge scale. The XML read and write pairs
 * map each label property to an attribute and restore defaults when an attribute is absent, so a
 * read fully replaces the label state. Draw sets clipping, then hands off to a radial or a linear
 * routine depending on the owner gauge. Both routines follow one path: pick the values to label,
 * resolve font and colour, format each value, let the owner's OnFormatLabel change or blank the
 * text, then place, draw and record a hit region. Property setters ignore unchanged input, and
 * most also ignore NaN, before calling NotifyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.C1Gauge;
using C1.Shared.Design.C1Gauge;
using System.Drawing.Drawing2D;

namespace C1.Win.C1Gauge {
	/// <summary>
	/// Label settings layered on GaugeTickSettings: the values to label come from inherited helpers
	/// such as GetInterval, GetIntervalWidth and TryGetRange, while this class adds text content,
	/// font, colour and placement.
	/// </summary>
	public class C1GaugeLabels : GaugeTickSettings {
		
    /// <summary>
    /// Gets component element name.
    /// </summary>
		internal override string GetElementName() {
      return "labels";
    }

		/// <summary>
		/// Base attributes are read first. Every property here is then assigned, using its default
		/// when the attribute is missing, so no earlier state survives a read.
		/// </summary>
		internal override void ReadAttributes(XmlNode element) {
      base.ReadAttributes(element);

      ValueFactor = XmlAttributeHelper.ReadDoubleAttribute(element, "valueFactor", 1d);
      ValueOffset = XmlAttributeHelper.ReadDoubleAttribute(element, "valueOffset", 0d);
			CommonFontName = XmlAttributeHelper.ReadStringAttribute(element, "commonFontName", String.Empty);

      // An absent or empty colour attribute resets to Color.Empty, which means unset; drawing then
      // falls back to the container's fore colour.
      string str = XmlAttributeHelper.ReadStringAttribute(element, "color", String.Empty);
      if (str.Length > 0)
				LabelColor = GaugeHelper.ParseColor(str);
			else 
				ResetColor();

      str = XmlAttributeHelper.ReadStringAttribute(element, "font", String.Empty);
      if (str.Length > 0) {
				// The invariant culture keeps the font string culture-independent, so it
				// round-trips with the identical conversion in WriteAttributes.
				TypeConverter cv = TypeDescriptor.GetConverter(typeof(Font));
				LabelFont = (Font)cv.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, str);
			} else
				LabelFont = null;
			// NaN is the unset marker: drawing then uses the resolved font at its own size instead
			// of scaling it.
			FontSize = XmlAttributeHelper.ReadDoubleAttribute(element, "fontSize", Double.NaN);
      FontSize2 = XmlAttributeHelper.ReadDoubleAttribute(element, "fontSize2", Double.NaN);
      Format = XmlAttributeHelper.ReadStringAttribute(element, "format", String.Empty);
      TextAngle = XmlAttributeHelper.ReadDoubleAttribute(element, "textAngle", 0d);
      // Enum.Parse needs the exact enum name, as written by WriteAttributes; Center is the default
      // because the writer omits Center.
      str = XmlAttributeHelper.ReadStringAttribute(element, "orthogonalAlignment", String.Empty);
			if (str.Length > 0)
				OrthogonalAlignment = (C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), str);
			else
				OrthogonalAlignment = C1GaugeAlignment.Center;
			OrthogonalOffset = XmlAttributeHelper.ReadDoubleAttribute(element, "orthogonalOffset", 0d);
      // Both flags are read for any gauge type, but they are written only when true on a radial
      // gauge, so a linear gauge loses them on save.
      IsRotated = XmlAttributeHelper.ReadBoolAttribute(element, "isRotated", false);
      AllowFlip = XmlAttributeHelper.ReadBoolAttribute(element, "allowFlip", false);
		}

		/// <summary>
		/// Passes the same defaults the reader uses, and writes colour, font and orthogonal
		/// alignment only when they differ from the values ReadAttributes falls back to.
		/// </summary>
		internal override void WriteAttributes(XmlWriter writer) {
      base.WriteAttributes(writer);

      XmlAttributeHelper.WriteDoubleAttribute(writer, "valueFactor", ValueFactor, 1d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "valueOffset", ValueOffset, 0d);
			XmlAttributeHelper.WriteStringAttribute(writer, "commonFontName", CommonFontName, String.Empty);

			if (HasColor())
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(LabelColor));
			if (LabelFont != null) {
				TypeConverter cv = TypeDescriptor.GetConverter(typeof(Font));
				string str = cv.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, LabelFont);
				writer.WriteAttributeString("font", str);
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", FontSize, Double.NaN);
      XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize2", FontSize2, Double.NaN);
      XmlAttributeHelper.WriteStringAttribute(writer, "format", Format, String.Empty);
      XmlAttributeHelper.WriteDoubleAttribute(writer, "textAngle", TextAngle, 0d);
			if (OrthogonalAlignment != C1GaugeAlignment.Center)
				writer.WriteAttributeString("orthogonalAlignment", OrthogonalAlignment.ToString());
			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset, 0d);
      // A false value is never written; reading a missing flag gives false, so the pair
      // round-trips.
      if (IsRotationApplicable()) writer.WriteAttributeString("isRotated", IsRotated.ToString());
      if (IsFlipApplicable()) writer.WriteAttributeString("allowFlip", AllowFlip.ToString());
		}

		/// <summary>
		/// Mirrors ReadAttributes but leaves ValueFactor and ValueOffset untouched, so those keep
		/// their current values; keep the two readers in step when adding attributes.
		/// </summary>
		internal override void ReadDecoratorAttributes(XmlNode element) {
			base.ReadDecoratorAttributes(element);

			CommonFontName = XmlAttributeHelper.ReadStringAttribute(element, "commonFontName", String.Empty);

			string str = XmlAttributeHelper.ReadStringAttribute(element, "color", String.Empty);
			if (str.Length > 0)
				LabelColor = GaugeHelper.ParseColor(str);
			else 
				ResetColor();

			str = XmlAttributeHelper.ReadStringAttribute(element, "font", String.Empty);
			if (str.Length > 0) {
				TypeConverter cv = TypeDescriptor.GetConverter(typeof(Font));
				LabelFont = (Font)cv.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, str);
			} else
				LabelFont = null;
			FontSize = XmlAttributeHelper.ReadDoubleAttribute(element, "fontSize", Double.NaN);
      FontSize2 = XmlAttributeHelper.ReadDoubleAttribute(element, "fontSize2", Double.NaN);
      Format = XmlAttributeHelper.ReadStringAttribute(element, "format", String.Empty);
			TextAngle = XmlAttributeHelper.ReadDoubleAttribute(element, "textAngle", 0d);
			str = XmlAttributeHelper.ReadStringAttribute(element, "orthogonalAlignment", String.Empty);
			if (str.Length > 0)
				OrthogonalAlignment = (C1GaugeAlignment)Enum.Parse(typeof(C1GaugeAlignment), str);
			else
				OrthogonalAlignment = C1GaugeAlignment.Center;
			OrthogonalOffset = XmlAttributeHelper.ReadDoubleAttribute(element, "orthogonalOffset", 0d);
      IsRotated = XmlAttributeHelper.ReadBoolAttribute(element, "isRotated", false);
      AllowFlip = XmlAttributeHelper.ReadBoolAttribute(element, "allowFlip", false);
		}

		/// <summary>
		/// Mirrors WriteAttributes without valueFactor and valueOffset, matching
		/// ReadDecoratorAttributes.
		/// </summary>
		internal override void WriteDecoratorAttributes(XmlWriter writer) {
			base.WriteDecoratorAttributes(writer);

			XmlAttributeHelper.WriteStringAttribute(writer, "commonFontName", CommonFontName, String.Empty);
			if (HasColor())
				writer.WriteAttributeString("color", GaugeHelper.ColorToString(LabelColor));
			if (LabelFont != null) {
				TypeConverter cv = TypeDescriptor.GetConverter(typeof(Font));
				string str = cv.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, LabelFont);
				writer.WriteAttributeString("font", str);
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize", FontSize, Double.NaN);
      XmlAttributeHelper.WriteDoubleAttribute(writer, "fontSize2", FontSize2, Double.NaN);
      XmlAttributeHelper.WriteStringAttribute(writer, "format", Format, String.Empty);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "textAngle", TextAngle, 0d);

			if (OrthogonalAlignment != C1GaugeAlignment.Center)
				writer.WriteAttributeString("orthogonalAlignment", OrthogonalAlignment.ToString());
			XmlAttributeHelper.WriteDoubleAttribute(writer, "orthogonalOffset", OrthogonalOffset, 0d);
      if (IsRotationApplicable()) writer.WriteAttributeString("isRotated", IsRotated.ToString());
      if (IsFlipApplicable()) writer.WriteAttributeString("allowFlip", AllowFlip.ToString());
		}

		internal override GaugeElement2 CreateInstance() {
			return new GaugeLabels();
		}

		/// <summary>
		/// Assigns backing fields directly, so setter checks are skipped and no NotifyChanged fires
		/// per field. The Font reference is shared, not cloned. The cast throws
		/// InvalidCastException if the source is not GaugeLabels.
		/// </summary>
		internal override void CopyFrom(GaugeElement2 component) {
			base.CopyFrom(component);
			GaugeLabels comp = (GaugeLabels)component;
			this._valueFactor = comp._valueFactor;
			this._valueOffset = comp._valueOffset;
			this._commonFontName = comp._commonFontName;
			this._valueColor = comp._valueColor;
			this._font = comp._font;
			this._fontSize = comp._fontSize;
      this._fontSize2 = comp._fontSize2;
      this._labelFormat = comp._labelFormat;
			this._textAngle = comp._textAngle;
			this._alignOrthogonal = comp._alignOrthogonal;
			this._orthogonalOffset = comp._orthogonalOffset;
      this._isRotated = comp._isRotated;
      this._allowFlip = comp._allowFlip;
    }

    /// <summary>
    /// While a common font name is set, drawing takes colour, font and size from that common font
    /// when it is found, so the element's own Color, Font and FontSize are hidden from the property
    /// grid.
    /// </summary>
    internal override bool IsPropertyBrowsable(string propertyName) {
			if (_commonFontName.Length > 0)
				if (propertyName == "Color" || propertyName == "Font" || propertyName == "FontSize")
					return false;
      // Only the radial drawing routine reads AllowFlip and IsRotated, so they are hidden for
      // linear gauges.
      if (propertyName == "AllowFlip" || propertyName == "IsRotated") {
        if (GetOwnerGauge() is LinearGauge)
          return false;
      }
      return base.IsPropertyBrowsable(propertyName);
    }

    #region Properties
    #region shared properties

    /// <summary>
    /// Text shows val * ValueFactor + ValueOffset; for example, factor 0.001 and offset 0 turn 2500
    /// into 2.5. NaN is ignored silently.
    /// </summary>
    double _valueFactor = 1;
    public double ValueFactor {
      get { return _valueFactor; }
      set {
        if (_valueFactor != value && !double.IsNaN(value)) {
          _valueFactor = value;
          NotifyChanged();
        }
      }
    }

    double _valueOffset;
    public double ValueOffset {
			get { return _valueOffset; }
			set {
				if (_valueOffset != value && !double.IsNaN(value)) {
					_valueOffset = value;
					NotifyChanged();
				}
			}
		}

		/// <summary>
		/// Null is stored as empty, and empty means use the element's own colour and font settings.
		/// </summary>
		string _commonFontName = String.Empty;
		public string CommonFontName {
			get {
				return _commonFontName;
			}
			set {
				if (value == null)
					value = String.Empty;
				if (_commonFontName != value) {
					_commonFontName = value;
					NotifyChanged();
				}
			}
		}

		/// <summary>
		/// Color.Empty marks no explicit colour; see HasColor and ResetColor below, used by the XML
		/// code.
		/// </summary>
		Color _valueColor = Color.Empty;
		public Color LabelColor {
			get { return _valueColor; }
			set {
				if (_valueColor != value) {
					_valueColor = value;
					NotifyChanged();
				}
			}
		}

		protected bool HasColor() {
			return LabelColor != Color.Empty;
		}

		protected void ResetColor() {
			LabelColor = Color.Empty;
		}

		/// <summary>
		/// A null font means the container's FontValue is used when drawing.
		/// </summary>
		Font _font;
		public Font LabelFont {
			get { return _font; }
			set {
				if (_font != value) {
					_font = value;
					NotifyChanged();
				}
			}
		}

		/// <summary>
		/// NaN means draw the resolved font unscaled. Otherwise this is a positive factor of
		/// pointer Thickness (radial) or Length (linear) in pixels; zero and negative values are
		/// ignored. Equals is used because NaN != NaN would report a change on every NaN
		/// assignment.
		/// </summary>
		double _fontSize = Double.NaN;
		public double FontSize {
			get { return _fontSize; }
			set {
				if (!_fontSize.Equals(value)) {
					if (Double.IsNaN(value) || value > 0d) {
						_fontSize = value;
						NotifyChanged();
					}
				}
			}
		}

    /// <summary>
    /// Size at the element's maximum value. When it differs from FontSize, size is interpolated per
    /// label: FontSize 0.05, FontSize2 0.1, thickness 200 and fraction 0.5 give (0.05 * 0.5 + 0.05)
    /// * 200 = 15 px.
    /// </summary>
    double _fontSize2 = Double.NaN;
    public double FontSize2 {
      get { return _fontSize2; }
      set {
        if (!_fontSize2.Equals(value)) {
          if (Double.IsNaN(value) || value > 0d) {
            _fontSize2 = value;
            NotifyChanged();
          }
        }
      }
    }

    /// <summary>
    /// Numeric format passed to double.ToString with the current culture; empty falls back to
    /// GaugeDefaults.DefaultGaugeText.
    /// </summary>
    string _labelFormat = String.Empty;
    public string Format {
      get { return _labelFormat; }
      set {
        if (value == null)
          value = String.Empty;
        if (_labelFormat != value) {
          _labelFormat = value;
          NotifyChanged();
        }
      }
    }

    /// <summary>
    /// Normalized before drawing. The radial routine treats 0, 180, 90 and 270 as special cases,
    /// and the linear one treats 0/180 and 90/270.
    /// </summary>
    double _textAngle;
    public double TextAngle {
			get { return _textAngle; }
			set {
				if (_textAngle != value && !Double.IsNaN(value)) {
					_textAngle = value;
					NotifyChanged();
				}
			}
		}

		/// <summary>
		/// Chooses which edge of the text meets the anchor along the second axis; Center keeps the
		/// text centred.
		/// </summary>
		C1GaugeAlignment _alignOrthogonal = C1GaugeAlignment.Center;
		public C1GaugeAlignment OrthogonalAlignment {
			get { return _alignOrthogonal; }
			set {
				if (_alignOrthogonal != value) {
					_alignOrthogonal = value;
					NotifyChanged();
				}
			}
		}

		/// <summary>
		/// Scaled by pointer Thickness on radial gauges and by Length on linear ones, and negated
		/// for a negative sweep or a reversed pointer.
		/// </summary>
		double _orthogonalOffset;
		public double OrthogonalOffset {
			get { return _orthogonalOffset; }
			set {
				if (_orthogonalOffset != value && !Double.IsNaN(value)) {
					_orthogonalOffset = value;
					NotifyChanged();
				}
			}
		}

    /// <summary>
    /// Only radial drawing reads this; it switches from anchor-and-angle placement to a frame
    /// turned with the scale.
    /// </summary>
    bool _isRotated;
    public bool IsRotated {
      get { return _isRotated; }
      set {
        if (_isRotated != value) {
          _isRotated = value;
          NotifyChanged();
        }
      }
    }
    /// <summary>
    /// Gates serialization: true only for a rotated label on a radial gauge.
    /// </summary>
    protected bool IsRotationApplicable()
    {
      return IsRotated && (GetOwnerGauge() is RadialGauge);
    }
    protected void ResetRotation()
    {
      IsRotated = false;
    }

    /// <summary>
    /// Lets radial labels turn 180 degrees where they would otherwise read upside down.
    /// </summary>
    bool _allowFlip;
    public bool AllowFlip
    {
      get { return _allowFlip; }
      set
      {
        if (_allowFlip != value)
        {
          _allowFlip = value;
          NotifyChanged();
        }
      }
    }
    protected bool IsFlipApplicable()
    {
      return AllowFlip && (GetOwnerGauge() is RadialGauge);
    }
    protected void ResetFlip()
    {
      AllowFlip = false;
    }


		#endregion
		#endregion

    #region Methods
    #region overrides

    internal override double GetDefaultLocation() {
			return 65d;
		}

		/// <summary>
		/// Clipping is applied before drawing and restored after it. Owner gauges that are neither
		/// radial nor linear draw nothing.
		/// </summary>
		internal override void Draw(Graphics g, bool hot) {
			// initialize properties
			GaugeContainer container = GetOwnerGauge().GetContainer();
			container.ApplyClipping(g, (IGaugeRenderer)GetOwnerGauge(), (FillableShape)null, GetClippings());

			// draw labels
			HitRegion hitObj = null;
			if (GetOwnerGauge() is RadialGauge)
				DrawLabelsForRadialGauge(g, (RadialPointer)GetOwnerGauge().GetGeometry(), hot, ref hitObj);
			else if (GetOwnerGauge() is LinearGauge)
				DrawLabelsForLinearGauge(g, (LinearPointer)GetOwnerGauge().GetGeometry(), hot, ref hitObj);

			// The hit region is cut to the current clip so hit testing matches only the visible
			// part before it joins the container's bitmap cache.
			if (hitObj != null) {
				hitObj.Intersect(g.Clip);
				container.BitmapCacheValue().Add(hitObj);
			}

			container.RestoreClipping(g);
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so the test is: sequence &gt;= 0 and (interval set, or
		/// irregular ends shown with no interval width).
		/// </summary>
		internal override bool IsLocationOverridden() {
			// Check whether custom points or custom value list are given.
			return GetSequenceNo() >= 0 && (!Double.IsNaN(GetInterval()) || (GetShowIrregularFrom() || GetShowIrregularTo()) && Double.IsNaN(GetIntervalWidth()));
		}

		/// <summary>
		/// Uses the same condition as IsLocationOverridden, then runs GenerateTicks or
		/// AddIrregularTicks over the primary values of the sequence.
		/// </summary>
		internal override void OnLayoutReset() {
			if (GetSequenceNo() >= 0) {
				bool hasInterval = !Double.IsNaN(GetInterval());
				if (hasInterval || (GetShowIrregularFrom() || GetShowIrregularTo()) && Double.IsNaN(GetIntervalWidth())) {
					double minValueAngle, maxValueAngle, minValue, maxValue;
					if (TryGetRange(out minValueAngle, out maxValueAngle, out minValue, out maxValue)) {
						List<double> valueList = GetOwnerGauge().GetGeometry().GetPrimaryValues(GetSequenceNo());
						List<double> values = new List<double>();
						// The early return keeps irregular ticks from being added when an interval
						// is set.
						if (hasInterval) {
							GenerateTicks(valueList, values, minValueAngle, maxValueAngle, minValue, maxValue);
							return;
						}
						AddIrregularTicks(valueList, values, minValueAngle, maxValueAngle, minValue, maxValue);
					}
				}
			}
		}

		#endregion

		#region protected

		/// <summary>
		/// Per label: value fraction over the full gauge sets the angle, fraction over the
		/// element's own range sets radius and font size, then one of four placement modes draws
		/// the text and unions its rotated box into hitObj. Skipped for the shadow pass.
		/// </summary>
		void DrawLabelsForRadialGauge(Graphics g, RadialPointer pointer, bool hot, ref HitRegion hitObj) {
			// obtain parameters of the rotation direction
			double minValueAngle, maxValueAngle, minValue, maxValue;
			if (!TryGetRange(out minValueAngle, out maxValueAngle, out minValue, out maxValue))
				return;

			// obtain parameters of the scale inner width
			double startAngle = pointer.StartAngle;
			double sweepAngle = pointer.SweepAngle;
			double orthogPivot, lenPivot;
			// The two pivots are label radii at the element's minimum and maximum values, scaled
			// by thickness; the alignment offset shifts both equally.
			GetScaledPointer(out orthogPivot, out lenPivot, pointer.Thickness);
			orthogPivot += GetAlignmentOffset();
			lenPivot += GetAlignmentOffset();

			// obtain a list custom values or data values
			List<double> values = new List<double>();
			// Value source priority: fixed interval, then interval width along the arc, then
			// irregular values.
			if (!Double.IsNaN(GetInterval())) {
				GenerateTicks(pointer.GetPrimaryValues(GetSequenceNo()), values, minValueAngle, maxValueAngle, minValue, maxValue);
			} else if (!Double.IsNaN(GetIntervalWidth())) {
				AddTicksInRange(values, minValueAngle, maxValueAngle, minValue, maxValue, orthogPivot, lenPivot, GetIntervalWidth() * pointer.Thickness, sweepAngle);
			} else {
				AddIrregularTicks(pointer.GetPrimaryValues(GetSequenceNo()), values, minValueAngle, maxValueAngle, minValue, maxValue);
			}
			if (values.Count == 0)
				return;

			// obtain font
			Color cl;
			double fsVal;
			Font fnt;
			// A found common font overrides the element's colour, size and font together.
			CommonFont2 ft = GetCommonFont();
			if (ft != null) {
				cl = ft.GetColor();
				fsVal = ft.GetFontSize();
				fnt = ft.GetFont();
			} else {
				cl = LabelColor;
				fsVal = FontSize;
				fnt = LabelFont;
			}
			if(fnt == null)
				fnt = GetOwnerGauge().GetContainer().FontValue();
			Font cfnt = null;
			bool rescaleFont = false;
			bool disposeFont = false;
			// Three font modes: NaN uses the base font as is (owned elsewhere, never disposed),
			// one size creates a single font disposed at the end, and differing sizes create a
			// font per label.
			if (Double.IsNaN(fsVal)) {
				cfnt = fnt;
			} else if (Double.IsNaN(FontSize2) || fsVal == FontSize2) {
				cfnt = new Font(fnt.FontFamily, (float)(fsVal * pointer.Thickness), fnt.Style, GraphicsUnit.Pixel, fnt.GdiCharSet, fnt.GdiVerticalFont);
				disposeFont = true;
			} else {
				rescaleFont = true;
			}

			// color property
			int cnt = 0;
			int prevColor = 0;
			ValueColor cr1 = null;
			ValueColor cr2 = null;
			ColorInterpolator cri1 = null;
			ColorInterpolator cri2 = null;
			double dinv = 0;
			ValueColorCollection colorFinder;
			C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out colorFinder);
			List<ValueColor> range = null;
			SolidBrush basicBrush = null;
			// The shadow pass (hot) uses one brush in the shadow colour and skips value colours.
			if(hot) {
				basicBrush = new SolidBrush(GetShadow().ComputedColor);
			} else {
				// With value colours present, the first entry is both ends of the current span
				// until values pass later offsets.
				range = colorFinder.GetSortedColors(this);
				if (range.Count > 0) {
					cr1 = range[0];
					cr2 = cr1;
					cri1 = new ColorInterpolator(cr1.ThemeColor, 0f);
					cri2 = cri1;
				} else {
					// With no value colours, fall back from the explicit colour to the container
					// fore colour.
					if (cl.IsEmpty)
						cl = GetOwnerGauge().GetContainer().ForeColorValue();
					basicBrush = new SolidBrush(cl);
				}
			}
			// One event-args object is reused for every label.
			GaugeValueEventArgs formatter = new GaugeValueEventArgs(this);

			// text format
			NumberFormatInfo numFmt = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
			string labFmt =  Format;
			if (labFmt.Length == 0)
				labFmt = GaugeDefaults.DefaultGaugeText;

			// appearance and content adjustment properties
			C1GaugeAlignment orientation = GetAlignment();
			C1GaugeAlignment align = this.OrthogonalAlignment;
      bool isLeft = false;
      // A negative sweep runs the scale backwards, so the tangential offset is negated and isLeft
      // mirrors the In/Out choices below.
      double zoomedOffset = OrthogonalOffset * pointer.Thickness;
      if(sweepAngle < 0d) {
        zoomedOffset = - zoomedOffset;
        isLeft = true;
      }
      double angle = GaugeHelper.NormalizeAngle(this.TextAngle);

			double x, y;
			// The shadow pass shifts the dial centre by the shadow offsets.
			double valLeft = pointer.PointerX;
			double valTop = pointer.PointerY;
			if (hot) {
				valLeft += GetShadow().ComputedOffsetX;
				valTop += GetShadow().ComputedOffsetY;
			}

			// draw each label
			for (int i = 0; i < values.Count; i++) {
				double val = values[i];
				// The event gets both the raw value and the factored value; an empty label
				// returned by the handler skips that value.
				double finalVal = val * ValueFactor + ValueOffset;
				string str = finalVal.ToString(labFmt, numFmt);
				formatter.SetValues(val, finalVal, str);
				GetOwnerGauge().OnFormatLabel(formatter);
				str = formatter.Label;
				if (str.Length == 0)
					continue;
				
				// With start 135 and sweep 270, fraction 0.5 gives 135 + 135 = 270 degrees.
				double pointAngle = GetOwnerGauge().ValueToFraction(val);
				double finalAngle = sweepAngle * pointAngle + startAngle;
				// Reused as the fraction within the element's own min and max, which drives radius
				// and font interpolation.
				pointAngle = GetOwnerGauge().ValueToFraction(val, minValue, maxValue);
				double finalLen = (lenPivot - orthogPivot) * pointAngle + orthogPivot;
				// The previous per-label font is disposed before the next is created, so at most
				// one is live.
				if (rescaleFont) {
					if (cfnt != null) {
						cfnt.Dispose();
					}
					cfnt = new Font(fnt.FontFamily, (float)(((FontSize2 - fsVal) * pointAngle + fsVal) * pointer.Thickness), fnt.Style, GraphicsUnit.Pixel, fnt.GdiCharSet, fnt.GdiVerticalFont);
					disposeFont = true;
				}
				// cancel drawing of too small labels
				if(cfnt.Size < 0.1f)
					continue;

				// set color
				if(cr1 != null) {
					if (cnt < range.Count && val >= cr2.LayoutOffset) {
						do {
							cnt++;
							cr1 = cr2;
							cri1 = cri2;
							if (cnt >= range.Count)
								break;
							cr2 = range[cnt];
							cri2 = new ColorInterpolator(cr2.ThemeColor, 0f);
						} while (val >= cr2.LayoutOffset);
						// dinv is the reciprocal of the span width; it stays 0 past the last
						// colour, where cr1 and cr2 are the same entry, giving a solid colour.
						dinv = cr2.LayoutOffset - cr1.LayoutOffset;
						if (dinv != 0)
							dinv = 1d / dinv;
					}
					int curColor;
					// Blend fraction t = (val - cr1.LayoutOffset) * dinv; offsets 0 and 100 with
					// val 25 give t = 0.25.
					if(falloff == C1GaugeValueColorFalloff.None || dinv == 0)
						curColor = cr1.ThemeColor.ToArgb();
					else
						curColor = cri1.BlendPremultiplied((float)((val - cr1.LayoutOffset) * dinv), cri2, falloff);
					// The brush is rebuilt only when the ARGB changes; the null check forces the
					// first brush even when the colour is 0.
					if(curColor != prevColor || basicBrush == null) {
						if(basicBrush != null)
							basicBrush.Dispose();
						basicBrush = new SolidBrush(Color.FromArgb(curColor));
						prevColor = curColor;
					}
				}

				// The default dx and dy centre the measured text on its anchor.
				SizeF lsz = g.MeasureString(str, cfnt);
				float dx = -lsz.Width * 0.5f;
				float dy = -lsz.Height * 0.5f;
				// Unrotated mode converts polar position to screen coordinates and draws level
				// text at TextAngle around that point.
				if (!IsRotated) {
					// non-rotated orientation
					finalAngle *= Math.PI / 180d;
					// The tangential offset is folded into polar form: length 100 and offset 10
					// add atan2(10, 100) ≈ 5.71 degrees and give length ≈ 100.50.
					if (zoomedOffset != 0d) {
						finalAngle += Math.Atan2(zoomedOffset, finalLen);
						finalLen = Math.Sqrt(finalLen * finalLen + zoomedOffset * zoomedOffset);
					}
					x = Math.Cos(finalAngle) * finalLen + valLeft;
					y = Math.Sin(finalAngle) * finalLen + valTop;
          // Out and In put the text's left or right edge on the anchor, swapped when isLeft.
          if (align == C1GaugeAlignment.Out) {
            dx = isLeft ? -lsz.Width : 0f;
          } else if(align == C1GaugeAlignment.In) {
            dx = isLeft ? 0f : -lsz.Width;
          }
          // The base alignment puts the bottom (Out) or top (In) edge on the anchor.
          if (orientation == C1GaugeAlignment.Out) {
            dy = -lsz.Height;
          } else if(orientation == C1GaugeAlignment.In) {
            dy = 0f;
          }
					if (angle == 0) {
						// non-rotated alignment
						g.DrawString(str, cfnt, basicBrush, (float)(x + dx), (float)(y + dy));
					} else {
						g.TranslateTransform((float)x, (float)y);
						g.RotateTransform((float)angle);
						g.DrawString(str, cfnt, basicBrush, dx, dy);
						g.ResetTransform();
					}
					// The hit box repeats the draw transform, so clicks match the rotated text.
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate((float)x, (float)y);
						m.Rotate((float)angle);
						Region r = new Region(new RectangleF(dx, dy, lsz.Width, lsz.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				} else if (angle == 0 || angle == 180) {
					// text along the radius
					x = dx;
					finalAngle = GaugeHelper.NormalizeAngle(finalAngle + 90);
					// Turns the frame back 180 degrees when TextAngle 0 with AllowFlip falls in
					// the lower half, or TextAngle 180 does not qualify for flipping. The point is
					// then at (0, +finalLen), so edge choices and the offset sign are mirrored.
					if (angle == 0 && AllowFlip && finalAngle > 90 && finalAngle < 270 || angle == 180 && (!AllowFlip || finalAngle <= 90 || finalAngle >= 270)) {
						finalAngle = GaugeHelper.NormalizeAngle(finalAngle - 180);
						if (orientation == C1GaugeAlignment.Out) {
							y = finalLen;
						} else if (orientation == C1GaugeAlignment.In) {
							y = finalLen - lsz.Height;
						} else {
							y = finalLen + dy;
						}
						if (align == C1GaugeAlignment.Out) {
							x = isLeft ? 0d : -lsz.Width;
						} else if (align == C1GaugeAlignment.In) {
							x = isLeft ? -lsz.Width : 0d;
						}
						x -= zoomedOffset;
					} else {
						if (orientation == C1GaugeAlignment.Out) {
							y = -finalLen - lsz.Height;
						} else if (orientation == C1GaugeAlignment.In) {
							y = -finalLen;
						} else {
							y = -finalLen + dy;
						}
						if (align == C1GaugeAlignment.Out) {
							x = isLeft ? -lsz.Width : 0d;
						} else if (align == C1GaugeAlignment.In) {
							x = isLeft ? 0d : -lsz.Width;
						}
						x += zoomedOffset;
					}
					g.TranslateTransform((float)valLeft, (float)valTop);
					g.RotateTransform((float)finalAngle);
					g.DrawString(str, cfnt, basicBrush, (float)x, (float)y);
					g.ResetTransform();
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate((float)valLeft, (float)valTop);
						m.Rotate((float)finalAngle);
						Region r = new Region(new RectangleF((float)x, (float)y, lsz.Width, lsz.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				} else if (angle == 90 || angle == 270) {
					// 90 or 270 degrees angle
					y = dy;
					finalAngle = GaugeHelper.NormalizeAngle(finalAngle + 180);
					// The flip puts the point at (+finalLen, 0); In/Out then move x instead of y,
					// and the offset moves y the other way.
					if (angle == 90 && AllowFlip && finalAngle > 90 && finalAngle < 270 || angle == 270 && (!AllowFlip || finalAngle >= 90 && finalAngle <= 270)) {
						finalAngle = GaugeHelper.NormalizeAngle(finalAngle - 180);
						if (orientation == C1GaugeAlignment.Out) {
							x = finalLen;
						} else if (orientation == C1GaugeAlignment.In) {
							x = finalLen - lsz.Width;
						} else {
							x = finalLen + dx;
						}
						if (align == C1GaugeAlignment.Out) {
							y = isLeft ? -lsz.Height : 0d;
						} else if (align == C1GaugeAlignment.In) {
							y = isLeft ? 0d : -lsz.Height;
						}
						y += zoomedOffset;
					} else {
						if (orientation == C1GaugeAlignment.Out) {
							x = -finalLen - lsz.Width;
						} else if (orientation == C1GaugeAlignment.In) {
							x = -finalLen;
						} else {
							x = -finalLen + dx;
						}
						if (align == C1GaugeAlignment.Out) {
							y = isLeft ? 0d : -lsz.Height;
						} else if (align == C1GaugeAlignment.In) {
							y = isLeft ? -lsz.Height : 0d;
						}
						y -= zoomedOffset;
					}
					g.TranslateTransform((float)valLeft, (float)valTop);
					g.RotateTransform((float)finalAngle);
					g.DrawString(str, cfnt, basicBrush, (float)x, (float)y);
					g.ResetTransform();
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate((float)valLeft, (float)valTop);
						m.Rotate((float)finalAngle);
						Region r = new Region(new RectangleF((float)x, (float)y, lsz.Width, lsz.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				} else {
					// non-orthogonal alignment
					double curAngle = GaugeHelper.NormalizeAngle(finalAngle + angle + 90);
					// Both alignments are reloaded from the properties for each label, so a swap
					// made for one flipped label never carries over to the next.
					if(AllowFlip) {
						orientation = GetAlignment();
						align = this.OrthogonalAlignment;
						if(curAngle > 90 && curAngle < 270) {
							curAngle = GaugeHelper.NormalizeAngle(curAngle + 180);
              if (orientation == C1GaugeAlignment.Out) {
                orientation = C1GaugeAlignment.In;
              } else if(orientation == C1GaugeAlignment.In) {
                orientation = C1GaugeAlignment.Out;
              }
              if (align == C1GaugeAlignment.Out) {
                align = C1GaugeAlignment.In;
              } else if(align == C1GaugeAlignment.In) {
                align = C1GaugeAlignment.Out;
              }
						}
					}
					// Radians are needed only after curAngle has been worked out in degrees.
					finalAngle *= Math.PI / 180d;
					if (zoomedOffset != 0d) {
						finalAngle += Math.Atan2(zoomedOffset, finalLen);
						finalLen = Math.Sqrt(finalLen * finalLen + zoomedOffset * zoomedOffset);
					}
					x = Math.Cos(finalAngle) * finalLen + valLeft;
					y = Math.Sin(finalAngle) * finalLen + valTop;
          if (align == C1GaugeAlignment.Out) {
            dx = isLeft ? -lsz.Width : 0f;
          } else if(align == C1GaugeAlignment.In) {
            dx = isLeft ? 0f : -lsz.Width;
          }
          if (orientation == C1GaugeAlignment.Out) {
            dy = -lsz.Height;
          } else if(orientation == C1GaugeAlignment.In) {
            dy = 0f;
          }
					g.TranslateTransform((float)x, (float)y);
					g.RotateTransform((float)curAngle);
					g.DrawString(str, cfnt, basicBrush, dx, dy);
					g.ResetTransform();
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate((float)x, (float)y);
						m.Rotate((float)curAngle);
						Region r = new Region(new RectangleF(dx, dy, lsz.Width, lsz.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				}
			}
			// Only fonts this method created are disposed; the NaN mode borrows fnt.
			if(basicBrush != null)
				basicBrush.Dispose();
			if (disposeFont)
				cfnt.Dispose();
		}


		/// <summary>
		/// Position along the scale is the extent scaled by the gauge-wide fraction. Position
		/// across it is interpolated between the two content pivots by the element-range fraction.
		/// Vertical pointers swap the axes.
		/// </summary>
		void DrawLabelsForLinearGauge(Graphics g, LinearPointer pointer, bool hot, ref HitRegion hitObj) {
			// obtain parameters of the rotation direction
			double minValueAngle, maxValueAngle, minValue, maxValue;
			if (!TryGetRange(out minValueAngle, out maxValueAngle, out minValue, out maxValue))
				return;

			// initialize position along the scale
			bool isHourInv = false;
			// Offset is scaled by pointer length and negated for reversed pointers; isHourInv
			// mirrors the along-axis alignment.
			double zoomedIncl = OrthogonalOffset * pointer.Length;
			if (pointer.IsReversed) {
				zoomedIncl = - zoomedIncl;
				isHourInv = true;
			}
			// pointer.StartY is the origin for the along-scale position on both orientations.
			zoomedIncl += pointer.StartY;
			double extent = pointer.Extent;

			// obtain parameters of the scale inner width
			double orthogContPivot, lenContPivot;
			GetScaledPointer(out orthogContPivot, out lenContPivot, pointer.Thickness);

			// initialize orthogonal tilt
			bool isTiltInv = false;
			// A negative pointer flips the alignment offset, and isTiltInv mirrors the across-axis
			// alignment.
			double tiltIncl = GetAlignmentOffset();
			if(pointer.IsNegative) {
				tiltIncl = - tiltIncl;
				isTiltInv = true;
			}
			orthogContPivot += pointer.StartX + tiltIncl;
			lenContPivot += pointer.StartX + tiltIncl;

			// obtain a list custom values or data values
			List<double> values = new List<double>();
			if (!Double.IsNaN(GetInterval())) {
				GenerateTicks(pointer.GetPrimaryValues(GetSequenceNo()), values, minValueAngle, maxValueAngle, minValue, maxValue);
			} else if (!Double.IsNaN(GetIntervalWidth())) {
				// Interval width is scaled by pointer length here, not by thickness.
				AddLinearTicksInRange(values, minValueAngle, maxValueAngle, minValue, maxValue, orthogContPivot, lenContPivot, GetIntervalWidth() * pointer.Length, extent);
			} else {
				AddIrregularTicks(pointer.GetPrimaryValues(GetSequenceNo()), values, minValueAngle, maxValueAngle, minValue, maxValue);
			}
			if (values.Count == 0)
				return;

			// obtain font
			Color cl;
			double fsVal;
			Font fnt;
			CommonFont2 ft = GetCommonFont();
			if(ft != null) {
				cl = ft.GetColor();
				fsVal = ft.GetFontSize();
				fnt = ft.GetFont();
			} else {
				cl = LabelColor;
				fsVal = FontSize;
				fnt = LabelFont;
			}
			if(fnt == null)
				fnt = GetOwnerGauge().GetContainer().FontValue();
			Font cfnt = null;
			bool rescaleFont = false;
			bool disposeFont = false;
			if (double.IsNaN(fsVal)) {
				cfnt = fnt;
			} else if (Double.IsNaN(FontSize2) || fsVal == FontSize2) {
				// Linear font sizes are factors of pointer Length.
				cfnt = new Font(fnt.FontFamily, (float)(fsVal * pointer.Length), fnt.Style, GraphicsUnit.Pixel, fnt.GdiCharSet, fnt.GdiVerticalFont);
				disposeFont = true;
			} else {
				rescaleFont = true;
			}

			// base color
			int cnt = 0;
			int prevColor = 0;
			ValueColor cr1 = null; 
			ValueColor cr2 = null; 
			ColorInterpolator cri1 = null; 
			ColorInterpolator cri2 = null;
			double dinv = 0;
			ValueColorCollection colorFinder;
			C1GaugeValueColorFalloff falloff = GetEffectiveColorFalloff(out colorFinder);
			List<ValueColor> range = null;
			SolidBrush basicBrush = null;
			if(hot) {
				basicBrush = new SolidBrush(GetShadow().ComputedColor);
			} else {
				range = colorFinder.GetSortedColors(this);
				if (range.Count > 0) {
					cr1 = range[0];
					cr2 = cr1;
					cri1 = new ColorInterpolator(cr1.ThemeColor, 0f);
					cri2 = cri1;
				} else {
					if(cl.IsEmpty)
						cl = GetOwnerGauge().GetContainer().ForeColorValue();
					basicBrush = new SolidBrush(cl);
				}
			}
			GaugeValueEventArgs formatter = new GaugeValueEventArgs(this);

			// display format
			NumberFormatInfo numFmt = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
			string labFmt = Format;
			if (labFmt.Length == 0)
				labFmt = GaugeDefaults.DefaultGaugeText;

			// appearance and content adjustment properties
			C1GaugeAlignment orientation = GetAlignment();
			C1GaugeAlignment align = this.OrthogonalAlignment;
			double angle = GaugeHelper.NormalizeAngle(TextAngle);
			// The shadow pass shifts every label by the shadow offsets.
			double zeroShift1 = 0;
			double zeroShift2 = 0;
			if (hot) {
				zeroShift1 = GetShadow().ComputedOffsetX;
				zeroShift2 = GetShadow().ComputedOffsetY;
			}

			// draw labels
			for (int i = 0; i < values.Count; ++i) {
				double val = values[i];
				double finalVal = val * ValueFactor + ValueOffset;
				string str = finalVal.ToString(labFmt, numFmt);
				formatter.SetValues(val, finalVal, str);
				GetOwnerGauge().OnFormatLabel(formatter);
				str = formatter.Label;
				if (str.Length == 0)
					continue;

				// Extent 300, fraction 0.25 and origin 10 give alongPos 85.
				double pointPos = GetOwnerGauge().ValueToFraction(val);
				double alongPos = extent * pointPos + zoomedIncl;
				pointPos = GetOwnerGauge().ValueToFraction(val, minValue, maxValue);
				double acrossPos = (lenContPivot - orthogContPivot) * pointPos + orthogContPivot;
				if (rescaleFont) {
					if (cfnt != null) {
						cfnt.Dispose();
					}
					cfnt = new Font(fnt.FontFamily, (float)(((FontSize2 - fsVal) * pointPos + fsVal) * pointer.Length), fnt.Style, GraphicsUnit.Pixel, fnt.GdiCharSet, fnt.GdiVerticalFont);
					disposeFont = true;
				}
				// cancel drawing of too small labels
				if(cfnt.Size < 0.1f)
					continue;

				double posX, posY;
				if (pointer.IsVertical) {
					posY = alongPos;
					posX = acrossPos;
				} else {
					posX = alongPos;
					posY = acrossPos;
				}

				// color
				if (cr1 != null) {
					if (cnt < range.Count && val >= cr2.LayoutOffset) {
						do {
							cnt++;
							cr1 = cr2;
							cri1 = cri2;
							if (cnt >= range.Count)
								break;
							cr2 = range[cnt];
							cri2 = new ColorInterpolator(cr2.ThemeColor, 0f);
						} while (val >= cr2.LayoutOffset);
						dinv = cr2.LayoutOffset - cr1.LayoutOffset;
						if (dinv != 0)
							dinv = 1d / dinv;
					}
					int curColor;
					if(falloff == C1GaugeValueColorFalloff.None || dinv == 0)
						curColor = cr1.ThemeColor.ToArgb();
					else
						curColor = cri1.BlendPremultiplied((float)((val - cr1.LayoutOffset) * dinv), cri2, falloff);
					if(curColor != prevColor || basicBrush == null) {
						if(basicBrush != null)
							basicBrush.Dispose();
						basicBrush = new SolidBrush(Color.FromArgb(curColor));
						prevColor = curColor;
					}
				}


				SizeF textSize = g.MeasureString(str, cfnt);
				float dx = - textSize.Width * 0.5f;
				float dy = - textSize.Height * 0.5f;
				// For 0 and 180 the text stays centred on its anchor, and In/Out move the anchor
				// by half the size instead: a 40 px wide label shifts 20 px.
				if (angle == 0 || angle == 180) {
					if (pointer.IsVertical) {
						if (align == C1GaugeAlignment.Out) {
							posY = isHourInv ? posY + dy : posY - dy;
						} else if (align == C1GaugeAlignment.In) {
							posY = isHourInv ? posY - dy : posY + dy;
						}
						if (orientation == C1GaugeAlignment.Out) {
							posX = isTiltInv ? posX + dx : posX - dx;
						} else if (orientation == C1GaugeAlignment.In) {
							posX = isTiltInv ? posX - dx : posX + dx;
						}
					} else {
						if (align == C1GaugeAlignment.Out) {
							posX = isHourInv ? posX + dx : posX - dx;
						} else if(align == C1GaugeAlignment.In) {
							posX = isHourInv ? posX - dx : posX + dx;
						}
						if (orientation == C1GaugeAlignment.Out) {
							posY = isTiltInv ? posY + dy : posY - dy;
						} else if(orientation == C1GaugeAlignment.In) {
							posY = isTiltInv ? posY - dy : posY + dy;
						}
					}
					float left = (float)(zeroShift1 + posX);
					float top = (float)(zeroShift2 + posY);
					// At 180 the centred box rotates about its own centre, so the text is drawn
					// upside down in the same spot.
					if(angle == 0) {
						g.DrawString(str, cfnt, basicBrush, left + dx, top + dy);
					} else {
						g.TranslateTransform(left, top);
						g.RotateTransform(180f);
						g.DrawString(str, cfnt, basicBrush, dx, dy);
						g.ResetTransform();
					}
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate(left, top);
						m.Rotate((float)angle);
						Region r = new Region(new RectangleF(dx, dy, textSize.Width, textSize.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				} else {
					// At 90 and 270 the text box is turned, so half-width and half-height swap
					// roles in the anchor shift.
					if (angle == 90 || angle == 270) {
						if (pointer.IsVertical) {
							if (align == C1GaugeAlignment.Out) {
								posY = isHourInv ? posY + dx : posY - dx;
							} else if (align == C1GaugeAlignment.In) {
								posY = isHourInv ? posY - dx : posY + dx;
							}
							if (orientation == C1GaugeAlignment.Out) {
								posX = isTiltInv ? posX + dy : posX - dy;
							} else if (orientation == C1GaugeAlignment.In) {
								posX = isTiltInv ? posX - dy : posX + dy;
							}
						} else {
							if (align == C1GaugeAlignment.Out) {
								posX = isHourInv ? posX + dy : posX - dy;
							} else if (align == C1GaugeAlignment.In) {
								posX = isHourInv ? posX - dy : posX + dy;
							}
							if (orientation == C1GaugeAlignment.Out) {
								posY = isTiltInv ? posY + dx : posY - dx;
							} else if (orientation == C1GaugeAlignment.In) {
								posY = isTiltInv ? posY - dx : posY + dx;
							}
						}
					} else if (pointer.IsVertical) {
						if (align == C1GaugeAlignment.Out) {
							dy = isHourInv ? -textSize.Height : 0f;
						} else if (align == C1GaugeAlignment.In) {
							dy = isHourInv ? 0f : -textSize.Height;
						}
						if (orientation == C1GaugeAlignment.Out) {
							dx = isTiltInv ? -textSize.Width : 0f;
						} else if (orientation == C1GaugeAlignment.In) {
							dx = isTiltInv ? 0f : -textSize.Width;
						}
					} else {
						if (align == C1GaugeAlignment.Out) {
							dx = isHourInv ? -textSize.Width : 0f;
						} else if (align == C1GaugeAlignment.In) {
							dx = isHourInv ? 0f : -textSize.Width;
						}
						if (orientation == C1GaugeAlignment.Out) {
							dy = isTiltInv ? -textSize.Height : 0f;
						} else if (orientation == C1GaugeAlignment.In) {
							dy = isTiltInv ? 0f : -textSize.Height;
						}
					}
					float left = (float)(zeroShift1 + posX);
					float top = (float)(zeroShift2 + posY);
					g.TranslateTransform(left, top);
					g.RotateTransform((float)angle);
					g.DrawString(str, cfnt, basicBrush, dx, dy);
					g.ResetTransform();
					if (!hot) {
						Matrix m = new Matrix();
						m.Translate(left, top);
						m.Rotate((float)angle);
						Region r = new Region(new RectangleF(dx, dy, textSize.Width, textSize.Height));
						r.Transform(m);
						m.Dispose();
						if(hitObj == null)
							hitObj = new HitRegion(this);
						hitObj.Union(r);
						r.Dispose();
					}
				}
			}
			if(basicBrush != null)
				basicBrush.Dispose();
			if (disposeFont)
				cfnt.Dispose();
		}
		#endregion
		#region private
		/// <summary>
		/// Returns null when no name is set; otherwise it asks the owner gauge's CommonFonts first
		/// and uses the container's collection when that yields null.
		/// </summary>
		private CommonFont2 GetCommonFont() {
			CommonFont2 format = null;
			string cat = CommonFontName;
			if (cat.Length > 0) {
				format = GetOwnerGauge().CommonFonts[cat] ?? GetOwnerGauge().GetContainer().CommonFontsValue()[cat];
			}
			return format;
		}
		#endregion
		#endregion
  }
}
