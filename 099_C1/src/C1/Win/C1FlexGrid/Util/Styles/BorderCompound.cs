/*
 * Nests two borders: the outer draws on the full rectangle, the inner inside what the outer
 * leaves, and their insets add.
 */
using System.Drawing;

namespace C1.Win.C1FlexGrid.Util.Styles
{
	internal class BorderCompound : Border
	{
		protected BorderCompound() {}
		public BorderCompound(Border outer, Border inner)
		{
			_outer = outer; _inner = inner;
		}
		public void AddOuter(Border b)
		{
			// Wrapping the existing border keeps b outermost here and innermost in AddInner.
			_outer = _outer == null ? b : new BorderCompound(b, _outer);
		}
		public void AddInner(Border b)
		{
			_inner = _inner == null ? b : new BorderCompound(_inner, b);
		}
		public override Margins GetInsets()
		{
			// Both _outer and _inner must be set before GetInsets or Render is called.
			Margins mo = _outer.GetInsets();
			Margins mi = _inner.GetInsets();
			return new Margins(
				mo.Left   + mi.Left  , mo.Right  + mi.Right, 
				mo.Top    + mi.Top   , mo.Bottom + mi.Bottom);
		}
		public override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			_outer.Render(g, r);
			r = _outer.InnerRect(r);
			_inner.Render(g, r);
		}
		internal Border _outer;
		internal Border _inner;
	}
}
