/*
 * Lays out and paints an inline span. LayoutInline records the span's fragment height and adds
 * fixed-width fragments for margin, border and padding at the span's start and end. It then
 * advances a position on the span itself by one, or hands layout to the child view that owns the
 * position. PaintInlineOverride skips lines whose paint is still valid. Otherwise it draws one
 * Border behind each run of the span's fragments using the element's own brushes, then scans for
 * fragments whose style override sets a background or border brush and draws a Border for each
 * such run. A run's left and right edges and corners are dropped where it continues beyond the
 * fragments it covers.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
	public class C1SpanView : C1TextElementView
	{
		/// <summary>
		/// Font size times line height, e.g. 16 × 1.2 = 19.2; set on every LayoutInline call.
		/// </summary>
		private double _lineFragmentHeight;

		public C1SpanView(C1RichTextViewManager viewManager, C1TextElement element)
			: base(viewManager, element)
		{
		}

		internal override double LineFragmentHeight
		{
			get
			{
				return _lineFragmentHeight;
			}
		}

		internal override C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context)
		{
			TextHelper.PackFont(Element.FontFamilyCode, Element.FontWeightCode, Element.FontStyleCode);
			_lineFragmentHeight = Element.FontSize * Element.LineHeight;

			// Show margin, border, padding
			Thickness margin = Element.Margin;
			Thickness padding = Element.Padding;
			Thickness border = Element.BorderThickness;
			if (!Element.IsCollapsed)
			{
				if (margin.Left > 0 || padding.Left > 0 || border.Left > 0)
				{
					// Left spacing is added only when layout is at the span's start, from outside
					// in (margin, border, padding); the right side mirrors this at the span's end.
					if (position == Element.ContentStart)
					{
						AddSpacing(line, margin.Left, true, Spacing.Margin);
						AddSpacing(line, border.Left, true, Spacing.Border);
						AddSpacing(line, padding.Left, true, Spacing.Padding);
					}
				}
				if (margin.Right > 0 || padding.Right > 0 || border.Right > 0)
				{
					if (position == Element.ContentEnd)
					{
						AddSpacing(line, padding.Right, false, Spacing.Padding);
						AddSpacing(line, border.Right, false, Spacing.Border);
						AddSpacing(line, margin.Right, false, Spacing.Margin);
					}
				}
			}

			if (position.Element == Element)
				return position.GetPositionAtOffset(1);

			C1TextElementView inlineChildView = FindChildView(position.Element);
			// If no child view owns the position, layout of the span ends at its content end.
			if (inlineChildView == null)
				return Element.ContentEnd;
			return inlineChildView.LayoutInline(line, position, context);
		}

		private enum Spacing
		{
			Margin,
			Border,
			Padding
		}

		private void AddSpacing(C1Line line, double width, bool left, Spacing spacing)
		{
			// Zero widths add no fragment; NoBreakAfter on left pieces and NoBreakBefore on right
			// ones keep spacing on the same line as the adjacent content.
			if (width > 0)
				line.Add(new C1LineFragment(this)
				{
					StartOffset = left ? 0 : Element.ContentEnd.Offset,
					Width = width,
					FixedWidth = true,
					NoBreakAfter = left,
					NoBreakBefore = !left,
					IsBorder = spacing == Spacing.Border,
					IsMargin = spacing == Spacing.Margin
				});
		}

		internal override void PaintInlineOverride(C1PaintingContext context, C1Line line, int start)
		{
			if (line.ValidPaint)
				return;

			if (Element.Background != null || Element.BorderBrush != null)
				PaintBorder(context, line, start);
			// start becomes the index of the last fragment consumed by a painted run, and the
			// increment resumes after it.
			while (start < line.Fragments.Count())
			{
				start = PaintOverrideBorder(context, line, start);
				start++;
			}
		}

		private int PaintBorder(C1PaintingContext context, C1Line line, int start)
		{
			return PaintBorder(context, line, start, null);
		}

		/// <summary>
		/// Returns the index of the last fragment the run covered, or start when nothing is
		/// painted.
		/// </summary>
		private int PaintBorder(C1PaintingContext context, C1Line line, int start, C1TextElementStyle styleOverride)
		{
			C1LineFragment fragment = line.Fragments.ElementAt(start);
			Brush background = styleOverride != null ? fragment.Background : Element.Background;
			Brush brush = styleOverride != null ? fragment.BorderBrush : Element.BorderBrush;
			if (!background.IsVisible() && !brush.IsVisible())
				return start;

			int i = start + 1;
			// Leading margin fragments are skipped, since the background and border begin inside
			// the margin.
			while (IsMargin(fragment, styleOverride))
			{
				if (i >= line.Fragments.Count())
					return i - 1;
				fragment = line.Fragments.ElementAt(i);
				if (!IsContent(fragment, styleOverride))
					return i - 1;
				i++;
			}

			C1LineFragment lastFragment = fragment;
			double width = fragment.Width;

			// Extends the run over contiguous content fragments and stops at a trailing margin or
			// at a fragment outside the span.
			for (; i < line.Fragments.Count(); i++)
			{
				C1LineFragment nextFragment = line.Fragments.ElementAt(i);
				if (IsMargin(nextFragment, styleOverride) || !IsContent(nextFragment, styleOverride))
					break;
				lastFragment = nextFragment;
				width += nextFragment.Width;
			}

			Thickness borderThickness = styleOverride != null ? fragment.BorderThickness : Element.BorderThickness;
			// A run with no visible background and zero border thickness draws nothing but still
			// consumes its fragments.
			if (!background.IsVisible() && borderThickness == new Thickness())
				return i - 1;

			CornerRadius cornerRadius = styleOverride != null ? fragment.CornerRadius : Element.CornerRadius;
			Thickness spacing = styleOverride != null ? fragment.Padding : Element.Padding;

			// Without a border fragment at that end, the run continues on another line, so that
			// side gets no border or rounded corners.
			if (!IsLeftBorder(fragment, styleOverride))
				cornerRadius.BottomLeft = cornerRadius.TopLeft = borderThickness.Left = 0;
			if (!IsRightBorder(lastFragment, styleOverride))
				cornerRadius.BottomRight = cornerRadius.TopRight = borderThickness.Right = 0;

			Border border = new Border
			{
				Background = background,
				BorderBrush = brush,
				BorderThickness = borderThickness,
				CornerRadius = cornerRadius,
				Width = System.Math.Floor(System.Math.Max(width + (fragment.RelativeLeft - System.Math.Floor(fragment.RelativeLeft)), 0)),
				Height = System.Math.Ceiling(System.Math.Max(this.LineFragmentHeight + borderThickness.Top + spacing.Top + borderThickness.Bottom + spacing.Bottom, 0)),
			};

			var fontFamily = styleOverride != null ? fragment.FontFamilyCode : Element.FontFamilyCode;
			double baseline = this.LineFragmentHeight * TextHelper.GetFontFamilyInfo(fontFamily).Baseline;
			C1VerticalAlignment valign = styleOverride != null ? fragment.VerticalAlignment : Element.VerticalAlignment;
			double top = C1LineFragment.AlignTop(line, valign, baseline, this.LineFragmentHeight);
			// Raises the box by the top border and padding so the content area lines up with the
			// text.
			top -= borderThickness.Top + spacing.Top;
			top = System.Math.Floor(top);
			context.PaintInline(line, System.Math.Floor(fragment.RelativeLeft), top, C1PaintLayer.Background, border);
			return i - 1;
		}

		private int PaintOverrideBorder(C1PaintingContext context, C1Line line, int start)
		{
			C1LineFragment fragment = line.Fragments.ElementAt(start);
			C1TextElementStyle style = fragment.StyleOverride;
			// Only overrides that set a background or border brush get their own border.
			if (style == null || (!style.ContainsKey(C1TextElement.BackgroundProperty) && !style.ContainsKey(C1TextElement.BorderBrushProperty)))
				return start;

			return PaintBorder(context, line, start, style);
		}

		private bool IsMargin(C1LineFragment fragment, C1TextElementStyle styleOverride)
		{
			return fragment.IsMargin && fragment.View == this
				&& fragment.StyleOverride == styleOverride;
		}

		private bool IsLeftBorder(C1LineFragment fragment, C1TextElementStyle styleOverride)
		{
			if (styleOverride == null)
				return fragment.IsBorder && fragment.View == this;
			return IsBorder(PreviousFragment(fragment), fragment);
		}

		private bool IsRightBorder(C1LineFragment fragment, C1TextElementStyle styleOverride)
		{
			if (styleOverride == null)
				return fragment.IsBorder && fragment.View == this;
			return IsBorder(fragment, NextFragment(fragment));
		}

		private bool IsContent(C1LineFragment fragment, C1TextElementStyle styleOverride)
		{
			// With an override, only this element's fragments sharing that exact override count;
			// otherwise fragments of the span or any descendant do.
			if (styleOverride != null)
				return fragment.Element == Element && fragment.StyleOverride == styleOverride;

			for (C1TextElement e = fragment.Element; e != null; e = e.Parent)
				if (e == Element)
					return true;
			return false;
		}

		private static bool IsBorder(C1LineFragment fragment1, C1LineFragment fragment2)
		{
			// A missing neighbour, at the end of the first or last line, counts as an edge.
			// Differing overrides give an edge when either sets BorderThickness, and equal
			// overrides never do.
			if (fragment1 == null || fragment2 == null)
				return true;
			bool hasBorder1 = fragment1.StyleOverride != null && fragment1.StyleOverride.ContainsKey(C1TextElement.BorderThicknessProperty);
			bool hasBorder2 = fragment2.StyleOverride != null && fragment2.StyleOverride.ContainsKey(C1TextElement.BorderThicknessProperty);
			if (fragment1.StyleOverride != fragment2.StyleOverride)
			{
				if (!hasBorder1)
					return hasBorder2;
				return true;
			}
			return false;
		}

		private static C1LineFragment NextFragment(C1LineFragment fragment)
		{
			// Looks for the following fragment on the same line, then falls back to the first
			// fragment of the next line.
			var enumerator = fragment.Parent.Fragments.GetEnumerator();
			C1LineFragment nextFragment = null;
			while (enumerator.MoveNext())
				if (enumerator.Current == fragment)
				{
					if (!enumerator.MoveNext())
						break;
					nextFragment = enumerator.Current;
					break;
				}

			if (nextFragment == null && fragment.Parent.Next != null)
				nextFragment = fragment.Parent.Next.Fragments.FirstOrDefault();
			return nextFragment;
		}

		private static C1LineFragment PreviousFragment(C1LineFragment fragment)
		{
			// Looks for the preceding fragment on the same line, then falls back to the last
			// fragment of the previous line.
			C1LineFragment previousFragment = null;
			foreach (var next in fragment.Parent.Fragments)
			{
				if (next == fragment)
					break;
				previousFragment = next;
			}

			if (previousFragment == null && fragment.Parent.Previous != null)
				previousFragment = fragment.Parent.Previous.Fragments.LastOrDefault();

			return previousFragment;
		}
	}
}
