using System.Drawing;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	/// <summary>
	/// An empty border around a rectangle.
	/// </summary>
	internal class BorderEmpty : Border 
	{
		/// <summary>
		/// Initializes a new BorderEmpty with the default offset.
		/// </summary>
		public BorderEmpty() : base() {}

		/// <summary>
		/// Initializes a new BorderEmpty border with a single, specified offset value that applies to all four rectangle sides.
		/// </summary>
		/// <param name="thickness">Offset for all four rectangle sides.</param>
		public BorderEmpty(int thickness) 
		{
			// Margins takes left, right, top, bottom in that order.
			_insets = new C1.Win.C1FlexGrid.Util.Margins(thickness, thickness, thickness, thickness);
		}
    
		/// <summary>
		/// Initializes a new BorderEmpty border with specified offsets.
		/// </summary>
		/// <param name="left">Left-side offset.</param>
		/// <param name="right">Right-side offset.</param>
		/// <param name="top">Top offset.</param>
		/// <param name="bottom">Bottom offset.</param>
		public BorderEmpty(int left, int right, int top, int bottom) 
		{
			_insets = new C1.Win.C1FlexGrid.Util.Margins(left, right, top, bottom);
		}
	}

	/// <summary>
	/// A raised border type composed of an insetted top and left border and a raised bottom and right border. 
	/// </summary>
	internal class BorderRaised : BorderCompound 
	{
		/// <summary>
		/// Initializes a new raised border colored ControlDark on the bottom and right and ControlLightLight on the top and left.
		/// </summary>
		public BorderRaised() : base()
		{
			// A raised look comes from pairing a dark outer border with a light inner border, each
			// set on the opposite sides.
			_outer = new Border(SystemColors.ControlDark, 0, 1, 0, 1);
			_inner = new Border(SystemColors.ControlLightLight, 1, 0, 1, 0);
		}

		/// <summary>
		/// Initializes a new raised border colored ControlDark on the bottom and right and ControlLightLight on the top and left
		///  with a specified horizontal and vertical offset.
		/// </summary>
		/// <param name="horz">Specified horizontal offset.</param>
		/// <param name="vert">Specified vertical offset.</param>
		public BorderRaised(int horz, int vert) : base()
		{
			// horz and vert go in the places where the default constructor uses 1.
			_outer = new Border(SystemColors.ControlDark, 0, vert, 0, horz);
			_inner = new Border(SystemColors.ControlLightLight, vert, 0, horz, 0);
		}
	}

	/// <summary>
	/// An inset border colored ControlLightLight along the bottom and right border and ControlDark along the top and left border.
	/// </summary>
	internal class BorderInset : BorderCompound 
	{
		/// <summary>
		/// Initializes a new inset border colored ControlLightLight along the right and bottom border and ControlDark along the top and left border.
		/// </summary>
		public BorderInset() : base()
		{
			_outer = new Border(SystemColors.ControlLightLight, 0, 1, 0, 1);
			_inner = new Border(SystemColors.ControlDark, 1, 0, 1, 0);
		}

		/// <summary>
		/// Initializes a new inset border colored ControlLightLight along the right and bottom border and ControlDark along the top and left border with a specified horizontal and vertical offset value.
		/// </summary>
		/// <param name="horz">Specified horizontal offset.</param>
		/// <param name="vert">Specified vertical offset.</param>
		public BorderInset(int horz, int vert) : base()
		{
			// Mirrors BorderRaised with the colors swapped, which gives the inset look.
			_outer = new Border(SystemColors.ControlLightLight, 0, vert, 0, horz);
			_inner = new Border(SystemColors.ControlDark, vert, 0, horz, 0);
		}
	}

	/// <summary>
	/// RaisedBorder with an inset BorderCompound around it.
	/// </summary>
	internal class BorderGroove : BorderCompound 
	{
		/// <summary>
		/// RaisedBorder with an inset border around it.
		/// </summary>
		public BorderGroove() : base()
		{
			// A groove is inset outside and raised inside; BorderFillet reverses the pair.
			_outer = new BorderInset();
			_inner = new BorderRaised();
		}

		/// <summary>
		/// RaisedBorder with an inset border around it with a defined horizontal and vertical offset value.
		/// </summary>
		/// <param name="horz">Specified horizontal offset.</param>
		/// <param name="vert">Specified vertical offset.</param>
		public BorderGroove(int horz, int vert) : base()
		{
			_outer = new BorderInset(horz, vert);
			_inner = new BorderRaised(horz, vert);
		}
	}

	/// <summary>
	/// InsetBorder with a raised RaisedBorder around it.
	/// </summary>
	internal class BorderFillet : BorderCompound
	{
		/// <summary>
		/// InsetBorder with a raised RaisedBorder around it.
		/// </summary>
		public BorderFillet() : base()
		{
			_outer = new BorderRaised();
			_inner = new BorderInset();
		}

		/// <summary>
		/// InsetBorder with a raised RaisedBorder around it with a defined horizontal and vertical offset value.
		/// </summary>
		/// <param name="horz">Specified horizontal offset.</param>
		/// <param name="vert">Specified vertical offset.</param>
		public BorderFillet(int horz, int vert) : base()
		{
			_outer = new BorderRaised(horz, vert);
			_inner = new BorderInset(horz, vert);
		}
	}

	/// <summary>
	/// A compound border consisting of multiple border levels.
	/// </summary>
	internal class BorderMulti : BorderCompound 
	{
		/// <summary>
		/// Initializes a new instance of the BorderMulti class. BorderMulti needs buildling using the protected 
		/// methods, since the virtual methods AddInner and AddOuter depend on the properties being initialized during construction.
		/// </summary>
		protected BorderMulti() : base() {}

		/// <summary>
		/// Initializes a new instance of the BorderMulti class. The parameters define the appearance, number of levels and thickness.
		/// </summary>
		/// <param name="color">The colors of the lines.</param>
		/// <param name="levels">The number of line levels.</param>
		/// <param name="thickness">The width of each line on each level.</param>
		public BorderMulti(Color color, int levels, int thickness) : base()
		{
			BuildMultiBorder(color, levels, thickness, thickness);
		}

		/// <summary>
		/// Initializes a new instance of the BorderMulti class. The parameters define the appearance, number of levels and thickness.
		/// </summary>
		/// <param name="color">The colors of the lines.</param>
		/// <param name="levels">The number of line levels.</param>
		/// <param name="thickness">The width of each line on each level.</param>
		/// <param name="spacing">The spacing between each line on each level.</param>
		public BorderMulti(Color color, int levels, int thickness, int spacing) : base()
		{
			BuildMultiBorder(color, levels, thickness, spacing);
		}

		/// <summary>
		/// Initializes a new instance of the BorderMulti class with the specified color and thickness values.
		/// </summary>
		/// <param name="color">The Color of the border.</param>
		/// <param name="thickness">An array containing the thickness of each line in the border.
		/// Each even numbered array element will correspond to a border line, and each odd one will correspond to spacing.</param>
		public BorderMulti(Color color, int[] thickness) : base()
		{
			// Elements alternate line, gap, line. A trailing element without a partner is ignored.
			// Example: {1,2,1} gives a 1-pixel line, a 2-pixel gap and a 1-pixel line.
			if (thickness.Length < 3)
			{
				throw new System.ArgumentException("BorderMulti needs an array with at least three values.");
			}

			_outer = new Border(color, thickness[0]);
			for (int i = 1; i < thickness.Length - 1; i += 2)
			{
				AddInner(new BorderEmpty(thickness[i]));
				AddInner(new Border(color, thickness[i + 1]));
			}
		}

		/// <summary>
		/// Used internally, and intended for use only by subclasses of BorderMulti itself.
		/// </summary>
		/// <param name="color">The colors of the lines.</param>
		/// <param name="levels">The number of line levels.</param>
		/// <param name="thickness">The width of each line on each level.</param>
		/// <param name="spacing">The spacing between each line on each level.</param>
		protected void BuildMultiBorder(Color color, int levels, int thickness, int spacing)
		{
			// The outer line counts as one level, and each later level adds a gap and a line.
			// Example: 3 levels give 3 lines and 2 gaps.
			if (levels < 2)
			{
				throw new System.ArgumentException("BorderMulti needs at least two levels");
			}
			_outer = new Border(color, thickness);
			for (; levels > 1; levels--)
			{
				AddInner(new BorderEmpty(spacing));
				AddInner(new Border(color, thickness));
			}
		}
	}

	/// <summary>
	/// A compound border consisting of two border levels.
	/// </summary>
	internal class BorderDouble : BorderMulti 
	{
		/// <summary>
		/// Initializes a new instance of the BorderDouble class. The parameters define the appearance, number of levels and thickness.
		/// </summary>
		/// <param name="color">The color of the line.</param>
		/// <param name="thickness">The width of each line.</param>
		public BorderDouble(Color color, int thickness) : base()
		{
			// A double border is the two-level case of BuildMultiBorder.
			BuildMultiBorder(color, 2, thickness, thickness);
		}

		/// <summary>
		/// Initializes a new instance of the BorderDouble class. The parameters define the appearance, number of levels, thickness and spacing.
		/// </summary>
		/// <param name="color">The color of the line.</param>
		/// <param name="thickness">The width of each line.</param>
		/// <param name="spacing">The spacing between each line.</param>
		public BorderDouble(Color color, int thickness, int spacing) : base()
		{
			BuildMultiBorder(color, 2, thickness, spacing);
		}
	}
}
