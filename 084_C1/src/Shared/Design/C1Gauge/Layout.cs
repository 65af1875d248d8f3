/*
 * Computes the pixel geometry of gauge parts in double precision. PlotLayout sizes the whole
 * drawing area. Each GaugeElement subclass recomputes its origin, size and Thickness in Update
 * from its gauge's viewport, then calls Arrange to clip a rectangle against itself and the plot
 * and round it into integer Bounds. RadialPointer turns a gauge's radius and angles into a square
 * around the pointer center, and LinearPointer turns axis and base fractions into a rectangle
 * along the chosen orientation. Elements also keep per-index lists of primary and secondary
 * values, which Update resets each time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.Win.C1Gauge;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Bounds of a laid out gauge part.
	/// </summary>
	internal class LayoutBounds
	{
		internal double Thickness;
		internal double OriginX;
		internal double OriginY;
		internal double Width;
		internal double Height;

		internal LayoutBounds()
		{
		}

		internal bool IsEmpty()
		{
			// Sides below 1e-11 count as empty, so zero and negative sizes are empty too.
			return this.Width < 1e-11 || this.Height < 1e-11;
		}
	}

	/// <summary>
	/// Layout of the whole plot area.
	/// </summary>
	internal class PlotLayout : LayoutBounds
	{
		internal PlotLayout()
		{
		}

		internal void Initialize(int width, int height, ElementLayout layout)
		{
			// A 400 by 300 area becomes 399 by 299; a zero size stays zero.
			if (width > 0)
			{
				width--;
			}
			if (height > 0)
			{
				height--;
			}
			this.Width = width;
			this.Height = height;
			OriginX = 0d;
			OriginY = 0d;
			// The plot is passed as both plot and target, with origin fractions of 0.5. Thickness
			// is then 1% of the smaller resulting side, for example 2.99 for 399 by 299.
			layout.ComputeLayout(this, this, 0.5, 0.5);
			Thickness = this.Width < this.Height ? this.Width : this.Height;
			Thickness *= 0.01;
		}
	}

	/// <summary>
	/// Base class of laid out gauge parts holding their pixel bounds and value lists.
	/// </summary>
	internal abstract class GaugeElement : LayoutBounds
	{
		internal Rectangle Bounds = Rectangle.Empty;
		internal Dictionary<int, List<double>> PrimaryValues = new Dictionary<int, List<double>>();
		internal Dictionary<int, List<double>> SecondaryValues = new Dictionary<int, List<double>>();

		protected GaugeElement()
		{
		}

		internal abstract void Update();

		internal void Arrange(PlotLayout plot, double x, double y, double width, double height)
		{
			// Clips x..x+width and y..y+height first to this element's own bounds and then to the
			// plot's; if nothing is left, the result is Rectangle.Empty.
			double right = Math.Min(x + width, OriginX + this.Width);
			double bottom = Math.Min(y + height, OriginY + this.Height);
			x = Math.Max(x, OriginX);
			y = Math.Max(y, OriginY);
			right = Math.Min(right, plot.OriginX + plot.Width);
			bottom = Math.Min(bottom, plot.OriginY + plot.Height);
			x = Math.Max(x, plot.OriginX);
			y = Math.Max(y, plot.OriginY);
			if (right <= x || bottom <= y)
			{
				Bounds = Rectangle.Empty;
				return;
			}
			width = right - x;
			height = bottom - y;
			Bounds.X = (int)Math.Round(x);
			Bounds.Y = (int)Math.Round(y);
			Bounds.Width = (int)Math.Round(width);
			Bounds.Height = (int)Math.Round(height);
			// After rounding, a non-empty rectangle loses its first row and column. For example, x
			// 10.4, y 20, width 100 and height 50 inside both bounds give (11, 21, 99, 49).
			if (Bounds.Width > 0)
			{
				Bounds.X += 1;
				Bounds.Width -= 1;
			}
			if (Bounds.Height > 0)
			{
				Bounds.Y += 1;
				Bounds.Height -= 1;
			}
		}

		internal List<double> GetPrimaryValues(int index)
		{
			List<double> values = null;
			// A negative index returns null; any other index gets its list created and stored on
			// first request.
			if (index >= 0 && !PrimaryValues.TryGetValue(index, out values))
			{
				values = new List<double>();
				PrimaryValues.Add(index, values);
			}
			return values;
		}

		internal List<double> GetSecondaryValues(int index)
		{
			List<double> values = null;
			if (index >= 0 && !SecondaryValues.TryGetValue(index, out values))
			{
				values = new List<double>();
				SecondaryValues.Add(index, values);
			}
			return values;
		}

		internal void CopyValues(Dictionary<int, List<double>> primary, Dictionary<int, List<double>> secondary)
		{
			// Every list is copied, so later edits to this element's values never touch the source
			// dictionaries.
			PrimaryValues = new Dictionary<int, List<double>>(primary.Count);
			foreach (int key in primary.Keys)
			{
				PrimaryValues.Add(key, new List<double>(primary[key]));
			}
			SecondaryValues = new Dictionary<int, List<double>>(secondary.Count);
			foreach (int key in secondary.Keys)
			{
				SecondaryValues.Add(key, new List<double>(secondary[key]));
			}
		}

		internal void ResetValues()
		{
			// New dictionaries replace the old ones, so lists handed out earlier are no longer
			// tied to this element.
			PrimaryValues = new Dictionary<int, List<double>>();
			SecondaryValues = new Dictionary<int, List<double>>();
		}
	}

	/// <summary>
	/// Layout of a pointer on a radial gauge.
	/// </summary>
	internal class RadialPointer : GaugeElement
	{
		internal RadialGauge Gauge;
		internal double PointerX;
		internal double PointerY;
		internal double StartAngle;
		internal double SweepAngle;
		internal double ValueAngle;

		internal RadialPointer(RadialGauge gauge)
		{
			Gauge = gauge;
		}

		internal override void Update()
		{
			ResetValues();
			double pointerOriginX = Gauge.PointerOriginX();
			double pointerOriginY = Gauge.PointerOriginY();
			PlotLayout plot = Gauge.GetContainer().LayoutValue();
			// ComputeLayout fills OriginX, OriginY, Width and Height from the viewport. They are
			// saved here because the lines below overwrite them.
			Gauge.Viewport.ComputeLayout(plot, this, pointerOriginX, pointerOriginY);
			double left = OriginX;
			double top = OriginY;
			double width = this.Width;
			double height = this.Height;
			PointerX = pointerOriginX * width + left;
			PointerY = pointerOriginY * height + top;
			// Radius is a fraction of the smaller side. For example, 200 by 100 with Radius 0.5
			// gives 50, which makes a 100-pixel square around the pointer center and a Thickness
			// of 0.5 afterwards.
			Thickness = width < height ? width : height;
			Thickness *= Gauge.Radius();
			OriginX = PointerX - Thickness;
			OriginY = PointerY - Thickness;
			this.Width = this.Height = Thickness + Thickness;
			Thickness *= 0.01;
			// Passes the saved viewport rectangle, so Bounds become its overlap with the new
			// square and the plot.
			Arrange(plot, left, top, width, height);
			StartAngle = Gauge.StartAngle();
			SweepAngle = Gauge.SweepAngle();
			// Reversing starts at the far end and sweeps back. For example, start 0 and sweep 180
			// become start 180 and sweep -180, and adding 270 then gives 450.
			if (Gauge.IsReversed)
			{
				StartAngle += SweepAngle;
				SweepAngle = -SweepAngle;
			}
			StartAngle += 270d;
			ValueAngle = Gauge.OffAngle();
			// A NaN from OffAngle is kept, so the value angle stays undefined.
			if (!double.IsNaN(ValueAngle))
			{
				ValueAngle += 270d;
			}
		}
	}

	/// <summary>
	/// Layout of a pointer on a linear gauge.
	/// </summary>
	internal class LinearPointer : GaugeElement
	{
		internal LinearGauge Gauge;
		internal double StartX;
		internal double Length;
		internal double StartY;
		internal double Extent;
		internal double ValuePosition;
		internal bool IsReversed;
		internal bool IsNegative;
		internal bool IsVertical;

		internal LinearPointer(LinearGauge gauge)
		{
			Gauge = gauge;
		}

		internal override void Update()
		{
			ResetValues();
			double pointerOriginX, pointerOriginY;
			if (Gauge.Orientation == C1GaugeOrientation.Vertical)
			{
				pointerOriginX = Gauge.BaseFactor * 0.5 + Gauge.BaseOrigin;
				pointerOriginY = Gauge.AxisLength * 0.5 + Gauge.AxisStart;
				IsVertical = true;
			}
			else
			{
				pointerOriginX = Gauge.AxisLength * 0.5 + Gauge.AxisStart;
				pointerOriginY = Gauge.BaseFactor * 0.5 + Gauge.BaseOrigin;
				IsVertical = false;
			}
			PlotLayout plot = Gauge.GetContainer().LayoutValue();
			Gauge.Viewport.ComputeLayout(plot, this, pointerOriginX, pointerOriginY);
			double left = OriginX;
			double top = OriginY;
			double width = this.Width;
			double height = this.Height;
			ValuePosition = Gauge.OffPosition;
			if (IsVertical)
			{
				// Whatever the orientation, StartX and Thickness lie across the axis and StartY
				// and Extent lie along it. For example, a vertical height of 200 with AxisStart
				// 0.1 and AxisLength 0.8 gives StartY 20 and Extent 160.
				Thickness = width * Gauge.BaseFactor;
				StartX = width * Gauge.BaseOrigin + left;
				Extent = height * Gauge.AxisLength;
				StartY = height * Gauge.AxisStart + top;
				if (!double.IsNaN(ValuePosition))
				{
					ValuePosition = height * ValuePosition + top;
				}
			}
			else
			{
				Thickness = height * Gauge.BaseFactor;
				StartX = height * Gauge.BaseOrigin + top;
				Extent = width * Gauge.AxisLength;
				StartY = width * Gauge.AxisStart + left;
				if (!double.IsNaN(ValuePosition))
				{
					ValuePosition = width * ValuePosition + left;
				}
			}
			if (Gauge.IsReversed)
			{
				// A reversed gauge starts at the far end with a negative extent; in the example
				// above, StartY becomes 180 and Extent becomes -160.
				StartY += Extent;
				Extent = -Extent;
			}
			IsReversed = Extent < 0d;
			IsNegative = Thickness < 0d;
			// Bounds are rebuilt with a positive size. A negative extent or thickness moves the
			// origin back by that size and flips its sign, so StartY 180 with Extent -160 gives
			// origin 20 and size 160.
			if (IsVertical)
			{
				OriginX = StartX;
				OriginY = StartY;
				this.Width = Thickness;
				this.Height = Extent;
				if (IsReversed)
				{
					OriginY += this.Height;
					this.Height = -this.Height;
				}
				if (IsNegative)
				{
					OriginX += this.Width;
					this.Width = -this.Width;
				}
			}
			else
			{
				OriginX = StartY;
				OriginY = StartX;
				this.Width = Extent;
				this.Height = Thickness;
				if (IsReversed)
				{
					OriginX += this.Width;
					this.Width = -this.Width;
				}
				if (IsNegative)
				{
					OriginY += this.Height;
					this.Height = -this.Height;
				}
			}
			Arrange(plot, left, top, width, height);
			// Thickness is scaled only after the bounds are set and arranged, so Width or Height
			// keep the full band size. Length holds the magnitude, since Thickness may be
			// negative.
			Thickness *= 0.01;
			Length = Math.Abs(Thickness);
		}
	}

	/// <summary>
	/// A point with double precision coordinates.
	/// </summary>
	internal class DoublePoint
	{
		internal double X;
		internal double Y;

		internal DoublePoint()
		{
		}

		internal DoublePoint(double x, double y)
		{
			X = x;
			Y = y;
		}

		internal double DistanceTo(DoublePoint other)
		{
			double dx = other.X - X;
			double dy = other.Y - Y;
			// Returns the straight-line distance between the two points.
			return Math.Sqrt(dx * dx + dy * dy);
		}

		internal PointF ToPointF()
		{
			return new PointF((float)X, (float)Y);
		}
	}

	/// <summary>
	/// A rectangle with double precision coordinates.
	/// </summary>
	internal class DoubleRectangle
	{
		internal double X;
		internal double Y;
		internal double Width;
		internal double Height;

		internal DoubleRectangle()
		{
		}

		internal DoubleRectangle(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			this.Width = width;
			this.Height = height;
		}

		internal Rectangle ToRectangle()
		{
			// Each field is rounded on its own with Math.Round, which rounds halves to even, so
			// 2.5 becomes 2.
			return new Rectangle((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Round(this.Width), (int)Math.Round(this.Height));
		}

		internal RectangleF ToRectangleF()
		{
			return new RectangleF((float)X, (float)Y, (float)this.Width, (float)this.Height);
		}

		internal RectangleF Inflate(int amount)
		{
			// Grows by amount on every side, so the width and height each gain twice amount.
			return new RectangleF((float)(X - amount), (float)(Y - amount), (float)(this.Width + amount + amount), (float)(this.Height + amount + amount));
		}
	}
}
