/*
 * Maps numbers to colors using a list of value/color stops kept in insertion order; the stops need
 * not be sorted, because each lookup scans every stop. A value equal to a stop takes that stop's
 * color. Otherwise the lookup finds the nearest stops below and above, and either blends linearly
 * between them (ValueToColor, ValueToBrush) or takes their exact midpoint (ValueToColorStep,
 * ValueToBrushStep). GetLevelsInRange lists the stop values that fall inside a range.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
	//------------------------------------------------------------------------
	//	Color values
	//------------------------------------------------------------------------
	internal class ColorValue
	{
		public Color Color { get; set; }
		public double Value { get; set; }
	}

	internal class ColorValues : Collection<ColorValue>, IValueToBrush
	{
		//--------------------------------------------------------------------
		//	Public API
		//--------------------------------------------------------------------
		public double[] GetLevelsInRange( double min, double max )
		{
			// Bounds are inclusive, and levels come out in collection order, unsorted, with
			// duplicates kept.
			List<double> levels = new List<double>();
			foreach ( ColorValue cl in this )
			{
				if ( cl.Value >= min && cl.Value <= max )
				{
					levels.Add( cl.Value );
				}
			}
			return levels.ToArray();
		}

		public Brush ValueToBrushStep( double value )
		{
			return new SolidColorBrush( ValueToColorStep( value ) );
		}

		public Brush ValueToBrush( double value )
		{
			SolidColorBrush cb = null;
			ColorValue before = null;
			ColorValue after = null;
			foreach ( ColorValue cl in this )
			{
				if ( cl.Value == value )		//	exact value
				{
					return new SolidColorBrush( cl.Color );
				}
				if ( cl.Value < value )
				{
					// Keeps the largest stop value below the target; the test on after keeps the
					// smallest stop value above it.
					if ( before == null || ( value - cl.Value < value - before.Value ) )
					{
						before = cl;
					}
				}
				if ( cl.Value > value )
				{
					if ( after == null || value - cl.Value > value - after.Value )
					{
						after = cl;
					}
				}
			}

			if ( before != null && after != null )
			{
				Color c1 = before.Color;
				Color c2 = after.Color;
				// k is the target's fraction of the way between the two stops, strictly between 0
				// and 1, so each blended channel stays a valid byte: stops 0 and 10 with red 0 and
				// 200 give red 50 at value 2.5.
				double k = ( value - before.Value ) / ( after.Value - before.Value );
				Color color = Color.FromArgb(
					( byte )( c1.A + k * ( c2.A - c1.A ) ),
					( byte )( c1.R + k * ( c2.R - c1.R ) ),
					( byte )( c1.G + k * ( c2.G - c1.G ) ),
					( byte )( c1.B + k * ( c2.B - c1.B ) ) );
				cb = new SolidColorBrush( color );
			}
			// Outside the stop range the nearest end stop's color is used; with no stops at all
			// the result is null.
			if ( cb == null )
			{
				if ( after != null )
				{
					cb = new SolidColorBrush( after.Color );
				}
				else if ( before != null )
				{
					cb = new SolidColorBrush( before.Color );
				}
			}
			return cb;
		}

		public Color ValueToColor( double value )
		{
			// Stays Transparent when there are no stops.
			Color cb = Colors.Transparent;
			ColorValue before = null;
			ColorValue after = null;
			foreach ( ColorValue cl in this )
			{
				if ( cl.Value == value )		//	exact value
				{
					return cl.Color;
				}
				if ( cl.Value < value )
				{
					if ( before == null || ( value - cl.Value < value - before.Value ) )
					{
						before = cl;
					}
				}
				if ( cl.Value > value )
				{
					if ( after == null || value - cl.Value > value - after.Value )
					{
						after = cl;
					}
				}
			}
			if ( before != null && after != null )
			{
				Color c1 = before.Color;
				Color c2 = after.Color;
				double k = ( value - before.Value ) / ( after.Value - before.Value );
				cb = Color.FromArgb(
					( byte )( c1.A + k * ( c2.A - c1.A ) ),
					( byte )( c1.R + k * ( c2.R - c1.R ) ),
					( byte )( c1.G + k * ( c2.G - c1.G ) ),
					( byte )( c1.B + k * ( c2.B - c1.B ) ) );
			}
			else if ( before != null )
			{
				cb = before.Color;
			}
			else if ( after != null )
			{
				cb = after.Color;
			}
			return cb;
		}

		public Color ValueToColorStep( double value )
		{
			Color cb = Colors.Transparent;
			ColorValue before = null;
			ColorValue after = null;
			foreach ( ColorValue cl in this )
			{
				if ( cl.Value == value )		//	exact value
				{
					return cl.Color;
				}
				if ( cl.Value < value )
				{
					if ( before == null || ( value - cl.Value < value - before.Value ) )
					{
						before = cl;
					}
				}
				if ( cl.Value > value )
				{
					if ( after == null || value - cl.Value > value - after.Value )
					{
						after = cl;
					}
				}
			}

			if ( before != null && after != null )
			{
				Color c1 = before.Color;
				Color c2 = after.Color;
				// A fixed halfway blend, so every value strictly between the same two stops gets
				// one flat color; values beyond the first or last stop fall through as
				// Transparent.
				double k = 0.5;
				cb = Color.FromArgb(
					( byte )( c1.A + k * ( c2.A - c1.A ) ),
					( byte )( c1.R + k * ( c2.R - c1.R ) ),
					( byte )( c1.G + k * ( c2.G - c1.G ) ),
					( byte )( c1.B + k * ( c2.B - c1.B ) ) );
			}
			return cb;
		}
	}
}
