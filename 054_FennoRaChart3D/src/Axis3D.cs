using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FennoRa.Chart3D
{
	// helper class containing positional information about axis
	// its start and end points and also perpendicular offsets
	// start and end points belongs to some edge of bounding cube
	// and two offsets are total axis displacement
	// outside of bounding cube (offsets could be zero)
	internal struct AxisPlace
	{
		public Point Point1 { get; set; } 
		public Point Point2 { get; set; } 
		public Point Center { get; set; } 
		public Point Offset1 { get; set; } 
		public Point Offset2 { get; set; } 
	}


	/// <summary>
	/// Provides C1Chart3D axis implementation.
	/// </summary>
	public class Axis3D : DependencyObject
	{
		private string fmt = "";
		ContentControl _titleContainer;
		RotateTransform _titleTransform;

		internal AxisType AxisType { get; set; }

		internal View3D View { get; set; }

		internal event EventHandler Changed;

		private void OnAxisChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Initializes new instance of <see cref="Axis3D"/> class.
		/// </summary>
		public Axis3D()
		{
			this.MajorGridlineStroke = new SolidColorBrush(Colors.LightGray);
		}

		#region Dependency Properties

		/// <summary>
		/// Gets or sets Brush for axis foreground.
		/// </summary>
		public Brush Foreground
		{
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="Foreground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ForegroundProperty = 
			DependencyProperty.Register(
			"Foreground", 
			typeof(Brush), 
			typeof(Axis3D), 
			new PropertyMetadata(null, OnAxisChanged));

		/// <summary>
		/// Gets or sets Brush for drawing gridlines
		/// </summary>
		public Brush MajorGridlineStroke
		{
			get { return (Brush)GetValue(MajorGridlineStrokeProperty); }
			set { SetValue(MajorGridlineStrokeProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="MajorGridlineStroke"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorGridlineStrokeProperty =
			DependencyProperty.Register(
				"MajorGridlineStroke", 
				typeof(Brush), 
				typeof(Axis3D), 
				new PropertyMetadata(null, OnAxisChanged));

		/// <summary>
		/// Gets or sets axis minimum diaplayed value. Use <see cref="double.NaN"/> for automatic or unset value.
		/// </summary>
		public double Min
		{
			get { return (double)GetValue(MinProperty); }
			set { SetValue(MinProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="Min"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MinProperty =
			DependencyProperty.Register(
				"Min",
				typeof(double),
				typeof(Axis3D),
				new PropertyMetadata(double.NaN, OnAxisChanged));


		/// <summary>
		/// Gets or sets axis maximum diaplayed value. Use <see cref="double.NaN"/> for automatic or unset value.
		/// </summary>
		public double Max
		{
			get { return (double)GetValue(MaxProperty); }
			set { SetValue(MaxProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="Max"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaxProperty =
			DependencyProperty.Register(
				"Max",
				typeof(double),
				typeof(Axis3D),
				new PropertyMetadata(double.NaN, OnAxisChanged));

		/// <summary>
		/// Gets or sets axis major unit.
		/// </summary>
		public double MajorUnit
		{
			get { return (double)GetValue(MajorUnitProperty); }
			set { SetValue(MajorUnitProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="MajorUnit"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorUnitProperty =
			DependencyProperty.Register(
				"MajorUnit",
				typeof(double),
				typeof(Axis3D),
				new PropertyMetadata(double.NaN, OnAxisChanged));

		/// <summary>
		/// Gets or sets axis title
		/// </summary>
		public object Title
		{
			get { return GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="Title"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register(
				"Title",
				typeof(object),
				typeof(Axis3D),
			new PropertyMetadata(null, OnTitleChanged));

		internal ContentControl TitleContainer
		{
			get 
			{
				if (_titleContainer == null)
				{
					_titleContainer = new ContentControl();
					// The center origin makes the title rotate about its own middle, which matches
					// the centered Canvas placement.
					_titleContainer.RenderTransformOrigin = new Point(0.5, 0.5);
					_titleTransform = new RotateTransform();
					_titleContainer.RenderTransform = _titleTransform;
					_titleContainer.Content = this.Title;
				}
				return _titleContainer;
			}
		}

		private static void OnTitleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			Axis3D axis = obj as Axis3D;
			// Reading TitleContainer creates the container on first use, so the content is always
			// synced.
			axis.TitleContainer.Content = axis.Title;
			axis.OnAxisChanged();
		}

		/// <summary>
		/// Gets or sets axis annotation format.
		/// </summary>
		public string AnnoFormat
		{
			get { return (string)GetValue(AnnoFormatProperty); }
			set { SetValue(AnnoFormatProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="AnnoFormat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnoFormatProperty = 
			DependencyProperty.Register(
			"AnnoFormat", 
			typeof(string), 
			typeof(Axis3D), 
			new PropertyMetadata("", OnAnnoFormatChanged));

		private static void OnAnnoFormatChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			Axis3D axis = obj as Axis3D;
			try
			{
				(0.0).ToString(axis.AnnoFormat);
				axis.fmt = axis.AnnoFormat;
			}
			catch (FormatException)
			{
				axis.fmt = "";
			}
			axis.OnAxisChanged();
		}

		/// <summary>
		/// Gets or sets axis annotation DataTemplate.
		/// </summary>
		public DataTemplate AnnoTemplate
		{
			get { return (DataTemplate)GetValue(AnnoTemplateProperty); }
			set { SetValue(AnnoTemplateProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="AnnoTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnoTemplateProperty = 
			DependencyProperty.Register(
			"AnnoTemplate", 
			typeof(DataTemplate), 
			typeof(Axis3D), 
			new PropertyMetadata(null, OnAxisChanged));

		private static void OnAxisChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			Axis3D axis = obj as Axis3D;
			axis.OnAxisChanged();
		}

		/// <summary>
		/// Gets or sets axis inverted state.
		/// </summary>
		public bool Reversed
		{
			get { return (bool)GetValue(ReversedProperty); }
			set { SetValue(ReversedProperty, value); }
		}
		/// <summary>
		/// Identifies the <see cref="Reversed"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ReversedProperty = 
			DependencyProperty.Register(
			"Reversed", 
			typeof(bool), 
			typeof(Axis3D), 
			new PropertyMetadata(false, OnAxisChanged));

		/// <summary>
		/// Gets actual axis minimum value.
		/// </summary>
		public double ActualMin
		{
			get
			{
				// NaN means automatic; the range is then taken from the View bounds for this axis
				// type. Any type other than X or Y uses Z.
				if (double.IsNaN(Min))
					if (this.AxisType == AxisType.X)
						return View.Min.X;
					else if (this.AxisType == AxisType.Y)
						return View.Min.Y;
					else
						return View.Min.Z;
				else
					return Min;
			}
		}

		/// <summary>
		/// Gets actual axis maximum value.
		/// </summary>
		public double ActualMax
		{
			get
			{
				if (double.IsNaN(Max))
					if (this.AxisType == AxisType.X)
						return View.Max.X;
					else if (this.AxisType == AxisType.Y)
						return View.Max.Y;
					else
						return View.Max.Z;
				else
					return Max;
			}
		}

		#region Tick customization properties
		/// <summary>
		/// Gets or sets the appearance of tick marks associated with <see cref="Axis3D">axis</see>.
		/// </summary>
		public TickAppearance MajorTickAppearance
		{
			get { return (TickAppearance)GetValue(MajorTickAppearanceProperty); }
			set { SetValue(MajorTickAppearanceProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="MajorTickAppearance"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorTickAppearanceProperty = 
			DependencyProperty.Register("MajorTickAppearance", 
				typeof(TickAppearance), 
				typeof(Axis3D), 
				new PropertyMetadata(TickAppearance.Dot, OnAxisChanged));
		
		/// <summary>
		/// Gets or sets the size of major tick marks associated with axis. Measured in pixels.
		/// </summary>
		public double MajorTickHeight
		{
			get { return (double)GetValue(MajorTickHeightProperty); }
			set { SetValue(MajorTickHeightProperty, value); }
		}
		/// <summary>
		/// Identifies <see cref="MajorTickHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MajorTickHeightProperty =
			DependencyProperty.Register("MajorTickHeight",
				typeof(double),
				typeof(Axis3D),
				new PropertyMetadata(4.0, OnAxisChanged));

		#endregion

		#endregion


		#region Private methods

		internal void Render(Control parent, AxisPlace place, UIElementCollection elements, bool labels)
		{
			Point pt1 = place.Point1;
			Point pt2 = place.Point2;

			// Axis endpoints may be NaN, and nothing is drawn then.
			if (double.IsNaN(pt1.X) ||
				double.IsNaN(pt1.Y) ||
				double.IsNaN(pt2.X) ||
				double.IsNaN(pt2.Y)) return;

			double dx = pt2.X - pt1.X;
			double dy = pt2.Y - pt1.Y;

			Brush br = this.Foreground;
			// When Foreground has no local value, the parent control's foreground is used instead
			// of the default null.
			if (this.ReadLocalValue(ForegroundProperty) == DependencyProperty.UnsetValue)
				br = parent.Foreground;

			Line axisLine = new Line() { X1 = pt1.X, X2 = pt2.X, Y1 = pt1.Y, Y2 = pt2.Y, Stroke = br };
			// With labels the line goes on top of what is already there; without labels it is
			// inserted at index 0 so it sits behind the cube content.
			if (labels)
				elements.Add(axisLine);
			else
				elements.Insert(0, axisLine);

			// The result is discarded here; GetMajorValues computes the same unit again from the
			// same points.
			this.GetActualMajorUnit(pt1, pt2);
			double min = this.ActualMin;
			double max = this.ActualMax;

			IList<double> tickValues = GetMajorValues(pt1, pt2);

			Size maxSize = new Size();
			if (tickValues != null)
			{
				int count = tickValues.Count;

				// angle between 'axis' line and tick/annotation
				double tans = Math.Atan2(dy, dx) + 0.5 * Math.PI;
				// use this angle to find tick's normal cube's edge which
				// is parallel to 'axis'				
				double testx = pt1.X + 5 * Math.Cos(tans);
				double testy = pt1.Y + 5 * Math.Sin(tans);

				double a = pt1.Y - pt2.Y;
				double b = pt2.X - pt1.X;
				double d = pt1.X * pt2.Y - pt2.X * pt1.Y;

				// reject candidate edge found if it is closer to origin 
				// than next closer edge
				if ((a * testx + b * testy + d) * (a * place.Center.X + b * place.Center.Y + d) >= 0)
					tans -= Math.PI;

				for (int i = 0; i < count; i++)
				{
					double val = tickValues[i];
					// Normalized position along the axis, 0 at ActualMin and 1 at ActualMax; equal
					// min and max divide by zero and give NaN or infinity.
					double t = (val - min) / (max - min);
					if (Reversed) t = 1 - t;

					double x = pt1.X + (pt2.X - pt1.X) * t;
					double y = pt1.Y + (pt2.Y - pt1.Y) * t;
					double sz = MajorTickHeight;
					UIElement tick = null;
					if (MajorTickAppearance == TickAppearance.Dot)
					{
						Ellipse e = new Ellipse() 
						{ 
							Fill = br, Width = sz, Height = sz,
						};
						Canvas.SetLeft(e, x - 0.5 * e.Width);
						Canvas.SetTop(e, y - 0.5 * e.Height);
						tick = e;
					}
					else if (MajorTickAppearance == TickAppearance.Line)
					{
						if (labels)
						{
							Line ln = new Line()
							{
								X1 = x,
								Y1 = y,
								X2 = x + sz * Math.Cos(tans),
								Y2 = y + sz * Math.Sin(tans),
								Stroke = br
							};
							tick = ln;
						}
					}

					// render tick/gridlines
					if (labels)
					{
						elements.Add(tick);
						// render annotation
						UIElement anno = this.CreateAnnotation(val);
						Size annoSize = this.PositionLabel(anno, x, y, tans);
						maxSize.Width = Math.Max(maxSize.Width, annoSize.Width);
						maxSize.Height = Math.Max(maxSize.Height, annoSize.Height);
						elements.Add(anno);
					}
					else
					{
						// Dot ticks are also drawn in the unlabelled pass, while line ticks are
						// only built when labels is true, so tick can be null here.
						if (tick != null)
							elements.Insert(0, tick);
						// render gridline
						if (MajorGridlineStroke != null)
						{							
							Line gridln1 = new Line()
							{
								Stroke = this.MajorGridlineStroke,
								X1 = x,
								X2 = x + place.Offset1.X,
								Y1 = y,
								Y2 = y + place.Offset1.Y
							};
							// Gridlines are inserted at index 0 so they paint behind the axis line
							// and the ticks of this pass.
							elements.Insert(0, gridln1);
							Line gridln2 = new Line()
							{
								Stroke = this.MajorGridlineStroke,
								X1 = x,
								X2 = x + place.Offset2.X,
								Y1 = y,
								Y2 = y + place.Offset2.Y
							};
							elements.Insert(0, gridln2);
						}						
					}
				}
			}

			// render title
			if (labels)
				this.RenderTitle(pt1, pt2, place.Center, Math.Max(maxSize.Width, maxSize.Height) + 10, elements);
		}

		private void RenderTitle(Point pt1, Point pt2, Point center, double offset, UIElementCollection elements)
		{
			if (this.Title != null)
			{
				// find candidate edge for title
				double dx = pt2.X - pt1.X;
				double dy = pt2.Y - pt1.Y;
				double center_x = pt1.X + 0.5 * dx;
				double center_y = pt1.Y + 0.5 * dy;

				ContentControl title = this.TitleContainer;
				// The title is measured against a fixed 1000x1000 bound so DesiredSize is
				// available before layout.
				title.Measure(new Size(1000, 1000));
				Size sz = title.DesiredSize;
				double angle = Math.Atan2(dy, dx) + 0.5 * Math.PI;
				double x = center_x + offset * Math.Cos(angle);
				double y = center_y + offset * Math.Sin(angle);
				
				// reject candidate edge found if it is closer to origin 
				// than next closer edge
				double a = pt1.Y - pt2.Y;
				double b = pt2.X - pt1.X;
				double d = pt1.X * pt2.Y - pt2.X * pt1.Y;
				// This uses the same side test as the ticks: if the title position falls on the
				// cube's side of the axis, it moves to the opposite side.
				if ((a * x + b * y + d) * (a * center.X + b * center.Y + d) >= 0)
				{
					x = center_x - offset * Math.Cos(angle);
					y = center_y - offset * Math.Sin(angle);
				}

				// render axis label
				Canvas.SetLeft(title, x - 0.5 * sz.Width);
				Canvas.SetTop(title, y - 0.5 * sz.Height);
				// This converts the axis direction to degrees and folds it into -90..90 so the
				// title is never drawn upside down. For example, 135 becomes -45.
				double titleAngle = Math.Atan2(dy, dx) / Utils.PIdiv180;
				if (titleAngle > 90) titleAngle -= 180;
				if (titleAngle < -90) titleAngle += 180;
				_titleTransform.Angle = titleAngle;
				// TitleContainer is a single cached control, so it is added only once even when
				// rendering repeats.
				if (!elements.Contains(title))
					elements.Add(title);
			}
		}
		
		/// <summary>
		/// Gets a collection of major values based on the min, max and unit properties.
		/// </summary>
		/// <returns><see cref="IList{T}"/> of <see cref="double"/> containg the major values.</returns>
		private IList<double> GetMajorValues(Point pt1, Point pt2)
		{
			List<double> majVal = new List<double>();
			double unit = this.GetActualMajorUnit(pt1, pt2);

			double min = this.ActualMin;
			double max = this.ActualMax;
			double range = max - min;

			if (unit > 0)
			{
				// This is the upper bound on tick count; the loop also stops once a value passes
				// max.
				int count = (int)(range / unit) + 1;

				// The start snaps to a multiple of unit at or above min. Example: min 3.2, unit 1
				// gives 3, then 4 because 3 is below min.
				double start = (long)(min / unit) * unit;
				if (start < min)
					start += unit;

				for (int i = 0; i < count; i++)
				{
					// Rounding to 15 digits removes accumulated floating error, so 0.1*3 shows as
					// 0.3 rather than 0.30000000000000004.
					double x = Math.Round(start + unit * i, 15);
					if (x > max) break;
					majVal.Add(x);
				}
			}
			return majVal;
		}

		private Ellipse CreateEllpse(double x, double y, System.Windows.Media.Color clr)
		{
			Ellipse el = new Ellipse()
			{
				Fill = new SolidColorBrush(clr),
				Width = 3,
				Height = 3
			};
			Canvas.SetLeft(el, x - 0.5 * el.Width);
			Canvas.SetTop(el, y - 0.5 * el.Height);
			return el;
		}

		/// <summary>
		/// Gets actual MajorUnit for given screen points
		/// </summary>
		/// <param name="pt1">First screen point.</param>
		/// <param name="pt2">First screen point.</param>
		/// <returns></returns>
		private double GetActualMajorUnit(Point pt1, Point pt2)
		{
			double result = this.MajorUnit;
			if (double.IsNaN(result))
			{
				Size annoSize = this.GetAnnoSize();
				double range = this.ActualMax - this.ActualMin;
				int prec = Utils.NicePrecision(range);

				// min distance in pixels
				int minDist = (int)Math.Max(Math.Abs(pt1.X - pt2.X) / annoSize.Width,
					Math.Abs(pt1.Y - pt2.Y) / annoSize.Height);
				double ratio = range / minDist;

				// The first candidate is twice the spacing; coarser steps are tried until one is
				// no smaller than the range per label.
				result = Utils.NiceNumber(2 * ratio, -prec, true);
				if (result < ratio)
					result = Utils.NiceNumber(ratio, -prec + 1, false);
				if (result < ratio)
					result = Utils.NiceTickNumber(ratio);
			}
			return result;
		}

		private Size GetAnnoSize()
		{
			double min = this.ActualMin;
			double max = this.ActualMax;
			double range = max - min;
			int prec = Utils.NicePrecision(range);

			// Digit counts outside 0..15 are clamped to 0 because Math.Round only accepts 0 to 15
			// decimals.
			if (prec < 0 || prec > 15)
				prec = 0;

			// The sample labels are widened by 10% of the range on each side so the measured size
			// covers the widest annotation likely to appear.
			double offset = 0.1 * range;
			UIElement el1 = this.CreateAnnotation(Math.Round(min - offset, prec));
			UIElement el2 = this.CreateAnnotation(Math.Round(max + offset, prec));

			return GetMaxSize(el1, el2);
		}

		internal double GetSize()
		{			
			Size sz = this.GetAnnoSize();
			sz.Width += 2;
			sz.Height += 2;

			if (this.Title != null)
			{
				ContentControl title = this.TitleContainer;
				title.Measure(new Size(1000, 1000));
				Size sz2 = title.DesiredSize;
				// Only the returned height is used. The title height is added to both sizes
				// because the title is rotated along the axis.
				sz.Width += sz2.Height + 6;
				sz.Height += sz2.Height + 6;
			}

			return sz.Height;
		}

		private static Size GetMaxSize(params UIElement[] els)
		{
			Size sz = new Size();
			int n = els.Length;
			for (int i = 0; i < n; i++)
			{
				UIElement el = els[i];
				if (el != null)
				{
					Size sz2 = Utils.GetSize(el);
					if (sz2.Width > sz.Width)
						sz.Width = sz2.Width;
					if (sz2.Height > sz.Height)
						sz.Height = sz2.Height;
				}
			}
			return sz;
		}

		private UIElement CreateAnnotation(double value)
		{
			string s = string.IsNullOrEmpty(fmt) ? value.ToString() : value.ToString(fmt);			
			if (this.AnnoTemplate != null)
			{
				// Each annotation gets a new template instance with the formatted string as its
				// DataContext. A non-UIElement root yields null.
				DependencyObject el = this.AnnoTemplate.LoadContent();
				FrameworkElement fel = el as FrameworkElement;
				if (fel != null)
					fel.DataContext = s;
				return el as UIElement;
			}

			TextBlock tb = new TextBlock() { Text = s };
			// The label foreground is only set when Foreground is set locally; otherwise the
			// TextBlock inherits it.
			if (this.ReadLocalValue(Axis3D.ForegroundProperty) != DependencyProperty.UnsetValue)
				tb.Foreground = this.Foreground;
			return tb;
		}

		private Size PositionLabel(UIElement el, double x, double y, double angle)
		{
			double offset = 2;
			if (MajorTickAppearance == TickAppearance.Dot)
				offset = 0.5 * this.MajorTickHeight;
			else if (MajorTickAppearance == TickAppearance.Line)
				offset = this.MajorTickHeight;
			
			Size sz = Utils.GetSize(el);
			// Labels are pushed past the tick tip, plus 0.65 of their own size, so a rotated
			// direction still clears the label's corners.
			double ofx = 0.65 * sz.Width + offset;
			double ofy = 0.65 * sz.Height + offset;
			
			double dx = ofx * Math.Cos(angle + Math.PI);
			double dy = ofy * Math.Sin(angle + Math.PI);

			x -= 0.5 * sz.Width;
			y -= 0.5 * sz.Height;

			Canvas.SetLeft(el, x - dx);
			Canvas.SetTop(el, y - dy);
			return sz;
		}
		#endregion
	}
}
