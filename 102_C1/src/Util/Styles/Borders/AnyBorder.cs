#if GRAPHECORE
using Border = C1.Win.C1Chart.Border;
#else
using C1.Win.C1ChartBase;
#endif

using System.Diagnostics;
using System.Drawing;

namespace C1.Util.Styles.Borders
{
	public class AnyBorder
	{
		/// <summary>
		/// Create an appropriate class of border for given border BorderStyleEnum
		/// </summary>
		public static Border Create(BorderStyleEnum style, Color color, int thickness)
		{
			switch(style)
			{
				case BorderStyleEnum.NotSet:
				case BorderStyleEnum.None:
					return new Border(BorderStyleEnum.None, color, thickness);
				case BorderStyleEnum.Empty:
					return new BorderEmpty(color, thickness);
				case BorderStyleEnum.Solid:
					return new Border(color, thickness);
				case BorderStyleEnum.Raised:
					return new BorderRaised(color,thickness);
				case BorderStyleEnum.Inset:
					return new BorderInset(color,thickness);
				case BorderStyleEnum.RaisedBevel:
					return new BorderRaisedBevel(color, thickness);
				case BorderStyleEnum.InsetBevel:
					return new BorderInsetBevel(color, thickness);
				case BorderStyleEnum.Groove:
					return new BorderGroove(color, thickness);
				case BorderStyleEnum.Fillet:
					return new BorderFillet(color, thickness);
				case BorderStyleEnum.Double:
					return new BorderDouble(color, thickness);
				case BorderStyleEnum.Dashed:
					return new BorderDashed(color, thickness);
				default:
					Debug.Assert(false, "Unknown border type");
					return new Border(color, thickness);
			}
		}

		/// <summary>
		/// Converts Compatibility BorderStyle to new BorderStyleEnum and Border subclass.
		/// Uses old border color and thickness.
		/// </summary>
		public static Border NewStyleFromOldStyle(BorderStyleEnum bs, Border oldBorder)
		{
			return Create(bs, oldBorder.Color, oldBorder.Thickness);
		}
	}
}
