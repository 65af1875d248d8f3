using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
	/// <summary>
	/// A control that shows a tree of <see cref="ViewElement"/> objects: it lays the tree out when
	/// its size or content changes, paints it and finds the element under a point.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class XView : Control
	{
		private readonly ViewElement _root = new ViewElement();
		private bool _layoutPending = true;

		protected XView()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		[Browsable(false)]
		public ViewElement RootObject
		{
			get { return _root; }
		}

		/// <summary>
		/// Gets an element's bounds in client coordinates; Empty for no element.
		/// </summary>
		public Rectangle GetElementBounds(ViewElement element)
		{
			if (element == null)
				return Rectangle.Empty;
			EnsureLayout();
			return element.GetRect(null);
		}

		/// <summary>
		/// Gets the deepest element under a point in client coordinates.
		/// </summary>
		public ViewElement HitTest(Point p)
		{
			EnsureLayout();
			return _root.HitTest(p);
		}

		/// <summary>
		/// Rebuilds the element tree on the next paint or query.
		/// </summary>
		public void UpdateLayout()
		{
			_layoutPending = true;
			Invalidate();
		}

		protected void EnsureLayout()
		{
			if (_layoutPending)
			{
				_layoutPending = false;
				_root.LogicalBounds = ClientRectangle;
				_root.Clear();
				using (Graphics g = CreateGraphics())
				{
					BuildTree(_root, g);
				}
			}
		}

		/// <summary>
		/// Fills the root with the elements that show the control's content and places them.
		/// </summary>
		protected abstract void BuildTree(ViewElement root, Graphics g);

		protected override void OnSizeChanged(System.EventArgs e)
		{
			_layoutPending = true;
			base.OnSizeChanged(e);
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			_layoutPending = true;
			base.OnFontChanged(e);
		}
	}
}
