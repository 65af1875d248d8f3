using System;
using System.Windows.Media;
using System.ComponentModel;

namespace C1.C1Schedule
{
	/// <summary>
	/// Represents brush used by <see cref="Label"/>.
	/// </summary>
	public class C1Brush
	{
		private C1BrushStyleEnum _style;
		private Color _backColor = PlatformIndependenceHelper.GetColor(0);
		private Color _foreColor = PlatformIndependenceHelper.GetColor(0);
		/// <summary>
		/// Cached result of Brush. Every property setter clears it so that the next read rebuilds
		/// it.
		/// </summary>
		private Brush _brush;

		/// <summary>
		/// Creates new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		public C1Brush()
		{
		}

		/// <summary>
		/// Creates new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		/// <param name="foreColor">Foreground color.</param>
		/// <param name="backColor">Background color.</param>
		/// <param name="style">Brush style.</param>
		public C1Brush(Color foreColor, Color backColor, C1BrushStyleEnum style)
		{
			_foreColor = foreColor;
			_backColor = backColor;
			_style = style;
		}

		/// <summary>
		/// Creates new instance of the <see cref="C1Brush"/> class.
		/// </summary>
		/// <param name="backColor">Background color. Use it to create solid <see cref="C1Brush"/>.</param>
		public C1Brush(Color backColor)
		{
			_backColor = backColor;
			// ForeColor keeps its initial value; the Solid style uses only BackColor.
			_style = C1BrushStyleEnum.Solid;
		}

		/// <summary>
		/// Gets or sets the foreground color.
		/// </summary>
		[Browsable( false )]
		[TypeConverter( typeof( ColorConverter ) )]
		public Color ForeColor
		{
			get
			{
				return _foreColor;
			}
			set
			{
				_foreColor = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the background color.
		/// </summary>
		[Browsable( false )]
		[TypeConverter( typeof( ColorConverter ) )]
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets or sets the brush style.
		/// </summary>
		public C1BrushStyleEnum Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets the System.Windows.Media.Brush based on the brush settings.
		/// </summary>
		public Brush Brush
		{
			get
			{
				return GetWPFBrush();
			}
		}

		private Brush GetWPFBrush()
		{
			if (_brush == null)
			{
				// A style with no case here leaves _brush null, so Brush returns null and the
				// switch runs again on every read.
				switch (this.Style)
				{
					case C1BrushStyleEnum.Transparent:
						_brush = new SolidColorBrush(Colors.Transparent);
						break;
					case C1BrushStyleEnum.Solid:
						_brush = new SolidColorBrush(BackColor);
						break;
					case C1BrushStyleEnum.BackwardDiagonal:
						// With Absolute mapping these points are pixel coordinates. The axis runs
						// diagonally, about 9.9 units long.
						LinearGradientBrush backBrush = new LinearGradientBrush();
						backBrush.StartPoint = new System.Windows.Point(0, 0);
						backBrush.EndPoint = new System.Windows.Point(7, 7);
						FillGradientBrush(ref backBrush);
						_brush = backBrush;
						break;
					case C1BrushStyleEnum.ForwardDiagonal:
						LinearGradientBrush forwardBrush = new LinearGradientBrush();
						forwardBrush.StartPoint = new System.Windows.Point(0, 7);
						forwardBrush.EndPoint = new System.Windows.Point(7, 0);
						FillGradientBrush(ref forwardBrush);
						_brush = forwardBrush;
						break;
					// The axis runs along x, so the bands form vertical stripes. Along 10 units
					// the fore bands fall at x 4 to 4.5 and 9 to 9.5.
					case C1BrushStyleEnum.Vertical:
						LinearGradientBrush verticalBrush = new LinearGradientBrush();
						verticalBrush.StartPoint = new System.Windows.Point(0, 1);
						verticalBrush.EndPoint = new System.Windows.Point(10, 1);
						FillGradientBrush(ref verticalBrush);
						_brush = verticalBrush;
						break;
					case C1BrushStyleEnum.Horizontal:
						LinearGradientBrush horizontalBrush = new LinearGradientBrush();
						// The axis runs along y over 12 units, putting the fore bands at y 4.8 to
						// 5.4 and 10.8 to 11.4.
						horizontalBrush.StartPoint = new System.Windows.Point(1, 0);
						horizontalBrush.EndPoint = new System.Windows.Point(1, 12);
						FillGradientBrush(ref horizontalBrush);
						_brush = horizontalBrush;
						break;
				}
			}
			return _brush;
		}

		/// <summary>
		/// Pairs of stops at equal offsets give hard edges instead of blends. The result is two
		/// thin ForeColor bands, at 0.4–0.45 and 0.9–0.95, on BackColor.
		/// </summary>
		private void FillGradientBrush(ref LinearGradientBrush brush)
		{
			GradientStopCollection collection = new GradientStopCollection();
			GradientStop gstop = new GradientStop();
			gstop.Offset = 0.1;
			gstop.Color = this.BackColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.4;
			gstop.Color = this.BackColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.4;
			gstop.Color = this.ForeColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.45;
			gstop.Color = this.ForeColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.45;
			gstop.Color = this.BackColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.9;
			gstop.Color = this.BackColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.9;
			gstop.Color = this.ForeColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.95;
			gstop.Color = this.ForeColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 0.95;
			gstop.Color = this.BackColor;
			collection.Add(gstop);

			gstop = new GradientStop();
			gstop.Offset = 1.0;
			gstop.Color = this.BackColor;
			collection.Add(gstop);
			brush.GradientStops = collection;
			// Reflect repeats the stripes mirrored beyond the axis. Absolute mapping keeps the
			// stripe spacing fixed in pixels rather than scaling it with the element size.
			brush.SpreadMethod = GradientSpreadMethod.Reflect;
			brush.MappingMode = BrushMappingMode.Absolute;
		}

		private void OnPropertyChanged()
		{
			// Brushes already returned keep the old colours; only the next Brush read sees the
			// change.
			_brush = null;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		/// <param name="obj">The object to compare with the current object. </param>
		/// <filterpriority>2</filterpriority>
		public override bool Equals(object obj)
		{
			// Reference equality is kept, so two brushes with equal colours and style are not
			// equal.
			return base.Equals(obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}


		/// <summary>
		/// Returns a System.String like the one given by Color.ToString(), but using
		/// ARGB instead of a set if predefined colors 
		/// e.g. "10, 20, 30, 40" instead of "FF0A141E" (the order is alfa, red, green(, blue)
		/// </summary>
		/// <param name="color"> color to use </param>
		/// <returns>(-&gt; for System.String)</returns>
		public static string GetARGBstring(Color color)
		{
			// For example, A=255, R=10, G=20, B=30 gives "255, 10, 20, 30".
			return color.A.ToString() + ", " + color.R.ToString() + ", " + color.G.ToString() + ", " + color.B.ToString();
		}
	}
}
