namespace C1.Util.Styles.Borders
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using C1.Util.Styles;

	/// <summary>
	/// The base class for simple borders to added to a style.
	/// Adding a border to a style will cause it to be drawn
	/// after the style.
	/// </summary>
	public class Border
	{
		/// <summary>
		/// Returns an empty Border object.
		/// </summary>
		public Border()
		{

		}

		/// <summary>
		/// Returns a Border object for the passed parameters.
		/// </summary>
		public Border(Brush br, int thick)
		{
		}

		/// <summary>
		/// Returns a Border object for the passed parameters.
		/// </summary>
		public Border(BorderStyleEnum borderStyle, Brush br, int thick)
		{
		}

		/// <summary>
		/// The parameter order is top, left, bottom, right, not the clockwise order top, right,
		/// bottom, left.
		/// </summary>
		public Border(Brush br, int top, int left, int bottom, int right)
		{

		}
		
		/// <summary>
		/// The same as the Brush overloads, but takes a Color.
		/// </summary>
		public Border(Color clr, int thick)
		{
		}

		/// <summary>
		/// Takes a style, a color and one thickness for all sides.
		/// </summary>
		public Border(BorderStyleEnum borderStyle, Color clr, int thick)
		{
		}

		/// <summary>
		/// The order is again top, left, bottom, right.
		/// </summary>
		public Border(Color clr, int top, int left, int bottom, int right)
		{
		}

		/// <summary>
		///  Returns the BorderStyleEnum value for this Border.
		/// </summary>
		public BorderStyleEnum BorderStyle
		{
			// Always None, whatever constructor was used.
			get{return BorderStyleEnum.None;}
		}

		/// <summary>
		/// Sets the color of the border
		/// </summary>
		public virtual Color Color
		{
			// Virtual and write-only; the compound borders override it so that the color reaches
			// every member.
			set{}
		}

		/// <summary>
		/// Sets the thickness of the border
		/// </summary>
		public virtual int Thickness
		{
			// Virtual so that compound borders can pass the thickness on to their members.
			set{}
		}

		/// <summary>
		/// Disposes resources used by this Border
		/// </summary>
		public virtual void Dispose()
		{
			
		}
		/// <summary>
		/// Draws the border in graphics space, inside the rectangle.
        /// Calls OnRenderElement (Graphics, Rectangle)
		/// (override to extend or override default behavior).
		/// </summary>
		/// <param name="g">The Graphics object used for render.</param>
		/// <param name="clientRect">The rectangle to draw the border in.</param>
		public virtual void Render(Graphics g, Rectangle clientRect)
		{

		}
	}


	#region <<Border Template Classes>>
	/// <summary>Empty border, of a specified width. Defaults to 1 pixel width/height,
	/// otherwise it can be sized in each direction independently.</summary>
	public class BorderEmpty : Border
	{
		/// <summary>Specify both width and height (of the edges) to specify.
		/// Otherwise use the other alternate constructor to specify them individually.</summary>
		public BorderEmpty(int thick)
		{
		}

		/// <summary>
		/// Each edge is sized separately, in the order top, left, bottom, right.
		/// </summary>
		public BorderEmpty(int top, int left, int bottom, int right)
		{
		}

		/// <summary>
		/// Takes a color, even though it describes an empty border.
		/// </summary>
		public BorderEmpty(Color clr, int thick)
		{
		}

		/// <summary>
		/// Sets the color of the border
		/// </summary>
		public override Color Color
		{
			// Write-only override.
			set{}
		}
	}
	/// <summary>
	/// Extend this base to allow compound Borders
	/// </summary>
	public class BorderCompound : Border
	{
		/// <summary>
		/// Internal, so code outside the assembly has to use the two-border constructor.
		/// </summary>
		internal BorderCompound()
		{
		}

		/// <summary>Create a border from the members myBorder and defBorder.
		/// Typically this compound border will be added to a Border which will be nested in an AnyBorder.
		/// myBorder is rendered (in screen graphics terms) after defBorder, although this
		///  distinction has little or no difference.
		/// Because of the way this class is written(AKA BorderMulti), there is only
		///  effectively only one Inner/Outer draw class.. this is just used
		///  for note purposes.</summary>
		public BorderCompound(Border inner, Border outer)
		{
			
		}

		/// <summary>
		/// Sets the color of this border, which sets all the colors
		/// of members myBorder and defBorder.
		/// </summary>
		public override Color Color
		{
			// The summary says it sets the colors of both members.
			set {}
		}

		/// <summary>
		/// Sets thickness of this border and members myBorder and defBorder.
		/// If myBorder was an Empty border, after this call, they will not play well together.
		/// </summary>
		public override int Thickness
		{
			// The summary warns that an Empty member border does not combine well with a set
			// thickness.
			set{}
		}

		/// <summary>
		/// Utility method to breakdown a main color into a light and dark pair.
		/// </summary>
		public void getLightAndDark( Color c,
			ref Color l, ref Color d )
		{
			// Both outputs get the unchanged input color, so no light or dark shade comes out of
			// it. For example, Red in gives Red for both.
			l = c;
			d = c;
		}

		/// <summary>
		/// Overrides Border.Dispose; it takes no action on the member borders.
		/// </summary>
		public override void Dispose()
		{
		}

		/// <summary>
		/// Add to the outside, draw out-in
		/// </summary>
		public virtual void AddOuter(Border o)
		{
		}

		/// <summary>
		/// Add to the inside, draw in-out
		/// </summary>
		public virtual void AddInner(Border o)
		{
		}

		/// <summary>
		/// Overrides the base render for the compound.
		/// </summary>
		public override void Render(Graphics g, Rectangle r)
		{
		}
	}



	/// <summary>
	/// This class spans the Raised + Inset Border argument space
	/// with sys gray colors det. by the system.
	/// </summary>
	public class BorderSys3D : BorderCompound
	{
		/// <summary>
		/// Sets the color of the Border rendered
		/// </summary>
		public override Color Color
		{
			// Write-only override.
			set{}
		}

		/// <summary>
		/// Write-only override.
		/// </summary>
		public override int Thickness
		{
			set{}
		}
	}


	/// <summary>
	/// A raised border using system gray colors, through BorderSys3D.
	/// </summary>
	public class BorderRaised : BorderSys3D
	{
		/// <summary>
		/// Default color and thickness.
		/// </summary>
		public BorderRaised()
		{
		}

		/// <summary>
		/// Takes a color basis and a thickness.
		/// </summary>
		public BorderRaised(Color c, int thick)
		{
		}
	}

	/// <summary>
	/// An inset border using system gray colors, through BorderSys3D.
	/// </summary>
	public class BorderInset : BorderSys3D
	{
		/// <summary>
		/// Default color and thickness.
		/// </summary>
		public BorderInset()
		{
		}

		/// <summary>
		/// Takes a color basis and a thickness.
		/// </summary>
		public BorderInset(Color c, int thick)
		{
		}
	}


	/// <summary>
	/// This class spans the Raised + Inset Bevel Border argument space.
	/// An outer border of DarkGray is always outer compound'ed with these.
	/// </summary>
	public class BorderRaisedBevel : BorderCompound
	{
		/// <summary>
		/// Sets the color of this border
		/// </summary>
		public override Color Color
		{
			// Write-only override.
			set{}
		}
	}

	/// <summary>
	/// This class spans the Raised + Inset Bevel Border argument space.
	/// An outer border of DarkGray is always outer compound'ed with these.
	/// </summary>
	public class BorderInsetBevel : BorderCompound
	{
		
		/// <summary>
		/// Sets the color of this border. Color may be System.Drawing.SystemColors.Control, etc.
		/// </summary>
		public override Color Color
		{
			// Write-only override.
			set{}
		}
		
	}

	/// <summary>
	/// This class spans a single border of Sunken + Etched+ Raised + Bumped.
	/// It painst a Sunken border of (1,2,1,2), outer +- (1,1).
	/// It paints an Etched border of (3), outer -- (1).
	/// It paints a Raised border of (3), outer ++ (1).
	/// It paints a Bumped border of (1,2,1,2), outer -+ (1,1).
	/// which makes for slightly tricky rendering. Also uses floating point numbers.
	/// The effect is the border is blended with the background to these bounds.</summary>
	public class BorderMulti : BorderCompound
	{
		/// <summary>
		/// Sets the color of this border, which sets all the colors
		/// of members myBorder and defBorder.
		/// </summary>
		public override Color Color
		{
			// Write-only override for the multi border.
			set 
			{
			}
		}

		
		/// <summary>
		/// Create this border for member definitions of type BorderMultiEnum,
		/// and main color basis 'clr', depth 'depth', and width base 'thick'
		/// </summary>
		protected void BuildMultiBorder(Color clr, int b, int c, int d)
		{
		}

		/// <summary>
		/// Overrides the compound version of AddOuter.
		/// </summary>
		public override void AddOuter(Border o)
		{
		}

		/// <summary>
		/// Overrides the compound version of AddInner.
		/// </summary>
		public override void AddInner(Border o)
		{
		}

		/// <summary>
		/// Overrides the compound render.
		/// </summary>
		public override void Render(Graphics g, Rectangle r)
		{
		}
	}
	#endregion

	/// <summary>
	/// A border drawn with a given pen.
	/// </summary>
	public class BorderPen : Border
	{
		/// <summary>
		/// The pen is not stored.
		/// </summary>
		public BorderPen(Pen pen)
		{
		}

		/// <summary>
		/// Sets the thickness of the border
		/// </summary>
		public override int Thickness
		{
			// Write-only override.
			set{}
		}

		/// <summary>
		/// Sets the color of the border
		/// </summary>
		public override Color Color
		{
			// Write-only override.
			set{}
		}

		/// <summary>
		/// Declared with new rather than override, so a call made through a Border reference runs
		/// Border.Dispose instead of this method.
		/// </summary>
		public new void Dispose()
		{
		}

		/// <summary>
		/// Protected, so subclasses can replace the pen.
		/// </summary>
		protected void SetPen(Pen pen)
		{
		}

		/// <summary>
		/// Overrides Border.Render.
		/// </summary>
		public override void Render(Graphics g, Rectangle r)
		{
		}
	}

	/// <summary>
	/// This class is used to hold specifications for filled borders via 6 base members:
	/// margin (width and UIntPtr), innerBorder, inner, backgrounds (outer rind) and outer.
	/// innerBorder is rendered with BorderInner, inner against the foreground at its outer edge
	/// as a BorderOuter, background is a filled background matching in area, and outer is a BorderOuter
	/// against the backing. Some catalog mediums will throw exceptions with advanced borders like afforded
	/// here, whereas others will simply ignore them. Normally you want to make an AnyBorder
	///  with a border template and fill in the remainder manually.
	/// </summary>
	public class AnyBorder 
	{
		/// <summary>
		/// Create and empty border.
		/// </summary>
		public AnyBorder() {}
	}
}
