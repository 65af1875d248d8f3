/*
 * Wraps one content view in a box of margin, border and padding taken from the element, so that
 * its widths and size are the content's plus those thicknesses, and the space offered to the child
 * is reduced by the same amounts. Layout places every child at the inner corner, past margin,
 * border and padding. It takes the larger of the child size and any absolute element Width or
 * Height, then adds the box. Painting builds one WPF Border per presenter and reuses it until the
 * view manager's layout generation changes, then paints the children over it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Encapsulates the layout of a C1TextElement.
	/// </summary>
	public class C1BoxView : C1TextElementView
	{
		/// <summary>
		/// Per-presenter cache: the uint is the layout generation the entry was built in, and a
		/// null Border records that nothing needs drawing for that generation.
		/// </summary>
		private Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>> _borders = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>>();
		/// <summary>
		/// Top-left of the painted Border (origin shifted by the margin), assigned only when a
		/// Border is built.
		/// </summary>
		private Point _borderPosition;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="content">The content of the view.</param>
		public C1BoxView(C1TextElementView content)
			: base(content.ViewManager, content.Element)
		{
			// With Expand set, painting sizes the border from the container size instead of
			// DesiredSize.
			Expand = true;
			Content = content;
			AddInternalChild(content);
		}

		internal bool Expand { get; set; }
		internal bool PaddingOnly { get; set; }
		internal bool TableBorder { get; set; }

		/// <summary>
		/// PaddingOnly zeroes margin and border, so only padding enters the box sums.
		/// </summary>
		private Thickness Margin { get { return PaddingOnly ? new Thickness() : Element.Margin.MakePositive(); } }
		private Thickness Padding { get { return Element.Padding.MakePositive(); } }
		private Thickness Border
		{
			get
			{
				if (PaddingOnly)
					return new Thickness();

				// For a collapsed-border table (TableBorder set), each nonzero side is halved and
				// floored, e.g. 3 becomes 1 and 1 becomes 0.
				var border = Element.BorderThickness.MakePositive();
				var table = Element as FennoRa.RichTextBox.Documents.C1Table;
				if (TableBorder && table != null && table.BorderCollapse)
				{
					if (border != new Thickness())
					{
						border.Left = Math.Floor(border.Left / 2);
						border.Right = Math.Floor(border.Right / 2);
						border.Top = Math.Floor(border.Top / 2);
						border.Bottom = Math.Floor(border.Bottom / 2);
					}
				}
				return border;
			}
		}

		/// <summary>
		/// E.g. content minimum 80, Width 100px, margins 5, borders 1, paddings 4 on each side
		/// gives max(80, 100) + 20 = 120.
		/// </summary>
		internal override double MinimumWidth { get { return Math.Max(Content.MinimumWidth, CalculatedWidth) + HorizontalBox; } }

		internal override double PreferredWidth { get { return Math.Max(Content.PreferredWidth, CalculatedWidth) + HorizontalBox; } }

		private double CalculatedWidth
		{
			get
			{
				var length = Element.Width;
				// Only absolute lengths count; any other unit contributes 0.
				return length.IsAbsolute ? Element.Width.Value : 0.0d;
			}
		}

		internal override void Layout(LayoutContext context)
		{
			var collapsed = Element.IsCollapsed;
			var view = new Size();
			if (!collapsed)
			{
				// The same offset is used for every child, so all children share the inner corner.
				var relativeOrigin = new Point(Margin.Left + Border.Left + Padding.Left, Margin.Top + Border.Top + Padding.Top);
				foreach (var child in Children)
				{
					child.DeferredRelativeOrigin = () => relativeOrigin;
					child.Layout(context);
					view = new Size(Math.Max(view.Width, child.DesiredSize.Width), Math.Max(view.Height, child.DesiredSize.Height));
				}
			}
			if (!collapsed)
				view = new Size(Math.Max(view.Width, Element.Width.IsAbsolute ? Element.Width.Value : 0), Math.Max(view.Height, Element.Height.IsAbsolute ? Element.Height.Value : 0));
			// A collapsed element measures as zero size and gets no box added.
			DesiredSize = collapsed ? view : AddBox(view);
		}
		
		internal override void PaintOverride(C1PaintingContext context)
		{
			KeyValuePair<uint, Border> border;
			// Rebuilt when this presenter has no entry or its entry comes from an older layout
			// generation.
			if (!_borders.TryGetValue(context.Presenter, out border) || border.Key != ViewManager.LayoutGeneration)
			{
				Border border2 = null;

				Brush background = Element.Background;
				Brush brush = Element.BorderBrush;
				var thickness = Border;
				// Because && binds tighter, a visible background alone is enough, while a brush
				// also needs a nonzero thickness.
				if (background.IsVisible() || brush.IsVisible() && thickness != new Thickness())
				{
					var size = Expand ? GetContainerSize(Origin.Y) : DesiredSize;

					var margin = Margin;
					border2 = new Border
					{
						BorderThickness = thickness,
						CornerRadius = Element.CornerRadius,
						BorderBrush = brush,
						Background = background,
						Width = Math.Max(0, size.Width - margin.Left - margin.Right), // WPF compat: fit parent
						Height = Math.Max(0, size.Height - margin.Top - margin.Bottom) // WPF compat: fit parent
					};
					_borderPosition = new Point(Origin.X + margin.Left, Origin.Y + margin.Top);
				}

				// The entry is cached even when no Border was built, so the check is skipped until
				// the next layout.
				border = new KeyValuePair<uint, Border>(ViewManager.LayoutGeneration, border2);
				_borders[context.Presenter] = border;
			}

			if (border.Value != null)
				context.Presenter.Paint(_borderPosition.X, _borderPosition.Y, true, border.Value);

			foreach (C1TextElementView child in Children)
				child.Paint(context);
		}

		internal override Size GetChildAvailableSize(C1TextElementView child, double height)
		{
			var size = base.GetChildAvailableSize(child, height);
			// The child width is the available width minus the box, clamped at 0, and then
			// resolved against Element.Width.
			size.Width = ComputeLength(Element.Width, Math.Max(size.Width - HorizontalBox, 0));
			return size;
		}

		internal override Size GetChildContainerSize(C1TextElementView child, double height)
		{
			var size = base.GetChildContainerSize(child, height);
			// Both dimensions are reduced by the box and resolved against the element's Width and
			// Height.
			return new Size(ComputeLength(Element.Width, Math.Max(size.Width - HorizontalBox, 0)), ComputeLength(Element.Height, Math.Max(size.Height - VerticalBox, 0)));
		}

		/// <summary>
		/// Pixel lengths cap at the available space (300px of 200 gives 200), percentages scale it
		/// (50% of 200 gives 100), and other units take it whole. A negative value gives 0. A
		/// parent view of the same element returns the space unchanged.
		/// </summary>
		private double ComputeLength(FennoRa.RichTextBox.Documents.C1Length length, double available)
		{
			// WPF compat: IgnorePageWidthAndHeightConstraint
			if (Parent != null && Parent.Element == Element)
				return available;

			if (length.Value < 0)
				return 0;

			switch (length.UnitType)
			{
				case C1LengthUnitType.Pixel:
					return Math.Min(length.Value, available);
				case C1LengthUnitType.Percent:
					return available * length.Value / 100;
				default:
					return available;
			}
		}
		
		private double HorizontalBox
		{
			get
			{
				var margin = Margin;
				// Sum of both sides of margin, border and padding.
				return margin.Left + Border.Left + Padding.Left + Padding.Right + Border.Right + margin.Right;
			}
		}

		private double VerticalBox
		{
			get
			{
				var margin = Margin;
				return margin.Top + Border.Top + Padding.Top + Padding.Bottom + Border.Bottom + margin.Bottom;
			}
		}

		private Size AddBox(Size size)
		{
			return new Size(size.Width + HorizontalBox, size.Height + VerticalBox);
		}
	}
}
