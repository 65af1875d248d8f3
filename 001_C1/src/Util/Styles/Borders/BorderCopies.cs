namespace C1.Util.Styles.Borders
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using C1.Util.Styles;

	#region <<Border Template Classes>>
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
