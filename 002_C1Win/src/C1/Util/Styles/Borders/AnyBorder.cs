/*
 * Builds a concrete border object from a style value, a color and a thickness. Create picks the
 * border subtype with a switch on the style, and NewStyleFromOldStyle sends an existing border's
 * color and thickness through Create. The class keeps no state of its own.
 */
using System;
namespace C1.Util.Styles.Borders
{
	public class AnyBorder
	{
		public static Border Create(C1.Util.Styles.Style.BorderStyleEnum style, System.Drawing.Color color, int thickness)
		{
			switch(style) 
			{
				// NotSet and None both give a plain Border that is given the None style
				// explicitly, unlike Solid, which uses the two-argument constructor.
				case(C1.Util.Styles.Style.BorderStyleEnum.NotSet):
				case(C1.Util.Styles.Style.BorderStyleEnum.None):
					return(new Border(C1.Util.Styles.Style.BorderStyleEnum.None, color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Empty):
					return(new BorderEmpty(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Solid):
					return(new Border(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Raised):
					return(new BorderRaised(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Inset):
					return(new BorderInset(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.RaisedBevel):
					return(new BorderRaisedBevel(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.InsetBevel):
					return(new BorderInsetBevel(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Groove):
					return(new BorderGroove(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Fillet):
					return(new BorderFillet(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Double):
					return(new BorderDouble(color, thickness));
				case(C1.Util.Styles.Style.BorderStyleEnum.Dashed):
					return(new BorderDashed(color, thickness));
				// Any style value not listed above falls back to the same plain Border that Solid
				// produces.
				default:
					return(new Border(color, thickness));
			}
		}

		public static Border NewStyleFromOldStyle(C1.Util.Styles.Style.BorderStyleEnum bs, Border oldBorder)
		{
			// Only Color and Thickness carry over from the old border, so its subtype is not kept;
			// a null oldBorder throws here.
			return AnyBorder.Create(bs, oldBorder.Color, oldBorder.Thickness);
		}

		public AnyBorder()
		{
		}
	}
}
