using System;
using System.Collections.Generic;
using System.Drawing;

namespace C1.Framework
{
	/// <summary>
	/// A node of the tree an <see cref="XView"/> lays out, paints and hit-tests. Bounds are kept
	/// relative to the parent node.
	/// </summary>
	public class ViewElement
	{
		private ViewElement _parent;
		private readonly List<ViewElement> _children = new List<ViewElement>();
		private Rectangle _bounds;
		private bool _visible = true;

		public ViewElement GetParent()
		{
			return _parent;
		}

		public IList<ViewElement> Children
		{
			get { return _children.AsReadOnly(); }
		}

		public void Add(ViewElement child)
		{
			if (child._parent != null)
				child._parent._children.Remove(child);
			child._parent = this;
			_children.Add(child);
		}

		public void Clear()
		{
			foreach (ViewElement child in _children)
				child._parent = null;
			_children.Clear();
		}

		/// <summary>
		/// Gets or sets the bounds in the parent's coordinates.
		/// </summary>
		public Rectangle LogicalBounds
		{
			get { return _bounds; }
			set { _bounds = value; }
		}

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; }
		}

		/// <summary>
		/// Gets whether a click on the element selects what it shows at design time.
		/// </summary>
		public bool DesignSelectable { get; private set; } = true;

		/// <summary>
		/// Gets whether the designer may resize the element with handles.
		/// </summary>
		public bool AutoResizeHandles { get; private set; } = true;

		/// <summary>
		/// Gets whether the element's look (such as its design-time highlight) is shown.
		/// </summary>
		public bool AppearanceEnabled { get; private set; } = true;

		public void SetDesignSelectable(bool value)
		{
			DesignSelectable = value;
		}

		public void SetAutoResizeHandles(bool value)
		{
			AutoResizeHandles = value;
		}

		public void SetAppearanceEnabled(bool value)
		{
			AppearanceEnabled = value;
		}

		/// <summary>
		/// An element is visible when it and all its parents are, and it has an area.
		/// </summary>
		public bool IsVisible()
		{
			for (ViewElement e = this; e != null; e = e._parent)
			{
				if (!e._visible)
					return false;
			}
			return _bounds.Width > 0 && _bounds.Height > 0;
		}

		/// <summary>
		/// Gets the bounds relative to an ancestor (or to the tree's root when root is null).
		/// </summary>
		public Rectangle GetRect(ViewElement root)
		{
			Rectangle r = _bounds;
			for (ViewElement e = _parent; e != null && e != root; e = e._parent)
				r.Offset(e._bounds.Location);
			return r;
		}

		/// <summary>
		/// Gets the first child element of the given type, such as a marker attached to the element.
		/// </summary>
		public ViewElement GetAttribute(Type type)
		{
			foreach (ViewElement child in _children)
			{
				if (type.IsInstanceOfType(child))
					return child;
			}
			return null;
		}

		/// <summary>
		/// Gets the deepest visible element under a point given in this element's coordinates.
		/// </summary>
		public ViewElement HitTest(Point p)
		{
			if (!_visible || !_bounds.Contains(p))
				return null;
			p.Offset(-_bounds.X, -_bounds.Y);
			for (int i = _children.Count - 1; i >= 0; i--)
			{
				ViewElement hit = _children[i].HitTest(p);
				if (hit != null)
					return hit;
			}
			return this;
		}

		/// <summary>
		/// Paints the element and its children; bounds is the element's area in control coordinates.
		/// </summary>
		internal void PaintTree(Graphics g, Rectangle bounds, C1.Win.C1Ribbon.RibbonPainter painter)
		{
			if (!_visible || bounds.Width <= 0 || bounds.Height <= 0)
				return;
			Paint(g, bounds, painter);
			foreach (ViewElement child in _children)
			{
				Rectangle r = child._bounds;
				r.Offset(bounds.Location);
				child.PaintTree(g, r, painter);
			}
		}

		internal virtual void Paint(Graphics g, Rectangle bounds, C1.Win.C1Ribbon.RibbonPainter painter)
		{
		}
	}

	/// <summary>
	/// Marks an element whose design-time selection goes to the element that holds its popup.
	/// </summary>
	public class DesignerSkipAttribute : ViewElement
	{
		public DesignerSkipAttribute(C1.Win.C1Ribbon.RibbonItemContext popupHolder)
		{
			PopupHolder = popupHolder;
		}

		public C1.Win.C1Ribbon.RibbonItemContext PopupHolder { get; private set; }
	}
}
