/*
 * Lays out and paints span elements inside lines. LayoutInline runs for each position as a line is
 * filled: at the span's content start it adds fixed-width fragments for the left margin, border
 * and padding, at the content end those for the right side, and elsewhere it passes the position
 * to the child view that contains it. PaintInlineOverride then draws a Border behind each group of
 * consecutive fragments belonging to the span, first for the span's own background and border,
 * then for fragments whose style override sets a background or border brush. The fragment height
 * used when painting is stored during layout.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a <see cref="C1Span"/> element, encapsulates text elements and provides line layout for them.
    /// </summary>
    public class C1SpanView : C1TextElementView
    {
        /// <summary>
        /// Set on each LayoutInline to font size times line height, e.g. 12 and 1.5 give 18;
        /// returned as LineFragmentHeight for every fragment of this view and used for the border
        /// box.
        /// </summary>
        private double _lineFragmentHeight;

        /// <summary>
        /// Initializes a new instance of the C1SpanView class.
        /// </summary>
        /// <param name="viewManager">
        /// The <see cref="C1RichTextViewManager"/> object that controls views.
        /// </param>
        /// <param name="element">
        /// The <see cref="C1Span"/> this view displays.
        /// </param>
        public C1SpanView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
        }

        /// <summary>
        /// Returns height of a line fragment, containing a span element.
        /// </summary>
        internal override double LineFragmentHeight
        {
            get
            {
                return _lineFragmentHeight;
            }
        }

        /// <summary>
        /// Provides line layout for the <see cref="C1Span"/> element.
        /// </summary>
        /// <param name="line">
        /// Line being arranged now.
        /// </param>
        /// <param name="position">
        /// <see cref="C1TextPointer"/> indicating the start of text to layout.
        /// </param>
        /// <param name="context">
        /// A <see cref="LayoutContext"/> providing any necessary context for layout.
        /// </param>
        /// <returns>
        /// A <see cref="C1TextPointer"/> indicating where the laid out content ends.
        /// </returns>
        internal override C1TextPointer LayoutInline(C1Line line, C1TextPointer position, LayoutContext context)
        {
            TextHelper.PackFont(Element.FontFamilyCode, Element.FontWeightCode, Element.FontStyleCode);
            _lineFragmentHeight = Element.FontSize * Element.LineHeight;

            Thickness margin = Element.Margin;
            Thickness padding = Element.Padding;
            Thickness border = Element.BorderThickness;

            // Collapsed spans get no spacing fragments. Spacing runs from outside in: margin,
            // border, padding on the left and padding, border, margin on the right.
            if (!Element.IsCollapsed)
            {
                if (margin.Left > 0 || padding.Left > 0 || border.Left > 0)
                {
                    // Left spacing is added only when layout is at the span's content start, and
                    // right spacing only at its content end.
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

            // A position directly in the span, such as one of its boundaries, advances layout by
            // one position; otherwise the child view holding the position continues, and if none
            // is found layout jumps to the span's content end.
            if (position.Element == Element)
            {
                return position.GetPositionAtOffset(1);
            }
            else
            {
                C1TextElementView child = FindChildView(position.Element); 
                if (child == null)
                {
                    return Element.ContentEnd;
                }
                else
                {
                    return child.LayoutInline(line, position, context);
                }
            }
        }

        private void AddSpacing(C1Line line, double width, bool left, Spacing spacing)
        {
            // Zero widths add nothing. Left-side fragments sit at offset 0 and may not be broken
            // from what follows; right-side ones sit at the content end offset and may not be
            // broken from what precedes, which keeps spacing on the same line as its content.
            if (width > 0)
            {
                line.Add(new C1LineFragment(this)
                {
                    StartOffset = left ? 0 : Element.ContentEnd.Offset,
                    Width = width,
                    FixedWidth = true,
                    NoBreakAfter = left,
                    NoBreakBefore = !left,
                    IsBorder = spacing == Spacing.Border,
                    IsMargin = spacing == Spacing.Margin,
                });
            }
        }

        /// <summary>
        /// Kinds of side spacing; Border and Margin set the fragment's IsBorder and IsMargin flags,
        /// while Padding sets neither.
        /// </summary>
        enum Spacing
        {
            Margin,
            Border,
            Padding
        }

        internal override void PaintInlineOverride(C1PaintingContext context, C1Line line, int start)
        {
            // Nothing is painted while the line's paint is still valid.
            if (line.ValidPaint) return;
            if (Element.Background != null || Element.BorderBrush != null)
                PaintBorder(context, line, start);
            // Each pass checks one fragment for an override background; PaintOverrideBorder
            // returns the index of the last fragment it covered, so the increment moves past that
            // whole group.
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
        /// Draws one Border behind a group of fragments starting at start and returns the index of
        /// the group's last fragment. Without an override, values come from the span and a member
        /// is any fragment of the span or a descendant; with one, values come from the fragment and
        /// a member must have the same element and the same override object.
        /// </summary>
        private int PaintBorder(C1PaintingContext context, C1Line line, int start, C1TextElementStyle styleOverride)
        {
            C1LineFragment fragment = line.Fragments.ElementAt(start);
            Brush background = styleOverride != null ? fragment.Background : Element.Background;
            Brush borderBrush = styleOverride != null ? fragment.BorderBrush : Element.BorderBrush;
            // When neither brush is visible nothing is drawn and the start index is returned
            // unchanged.
            if (!background.IsVisible() && !borderBrush.IsVisible())
                return start;
            start += 1;

            // Margins lie outside the box and are stepped over; if the line ends or a non-member
            // follows them, nothing is drawn.
            while (IsMargin(fragment, styleOverride))
            {
                if (start >= line.Fragments.Count())
                    return start - 1;

                fragment = line.Fragments.ElementAt(start);
                if (!IsContent(fragment, styleOverride))
                    return start - 1;
                start += 1;
            }
            C1LineFragment last_content = fragment;
            double width = fragment.Width;

            // Adds up member widths until a margin or non-member; e.g. a border fragment of 4
            // followed by content of 30 and 12 gives 46.
            while (start < line.Fragments.Count())
            {
                C1LineFragment following_fragment = line.Fragments.ElementAt(start);
                if (IsMargin(following_fragment, styleOverride) || !IsContent(following_fragment, styleOverride))
                    break;
                last_content = following_fragment;
                width += following_fragment.Width;
                start += 1;
            }
            Thickness border = styleOverride != null ? fragment.BorderThickness : Element.BorderThickness;
            // With no visible background and zero thickness the box would be invisible, so nothing
            // is drawn.
            if (!background.IsVisible() && border == default(Thickness))
            {
                return start - 1;
            }
            CornerRadius radius = styleOverride != null ? fragment.CornerRadius : Element.CornerRadius;
            Thickness padding = styleOverride != null ? fragment.Padding : Element.Padding;
            // The side border and its corners are kept only where the group's first or last
            // fragment is a border edge; otherwise that side is drawn open.
            if (!IsLeftBorder(fragment, styleOverride))
                radius.BottomLeft = radius.TopLeft = border.Left = 0;
            if (!IsRightBorder(last_content, styleOverride))
                radius.BottomRight = radius.TopRight = border.Right = 0;

            // Width adds the fraction of RelativeLeft because left is floored too; e.g.
            // RelativeLeft 10.6 and width 46 give left 10 and width floor(46.6)=46. Height is
            // content height plus vertical border and padding, rounded up.
            Border element = new Border()
            {
                Background = background,
                BorderBrush = borderBrush,
                BorderThickness = border,
                CornerRadius = radius,
                Width = Math.Floor(Math.Max(width + (fragment.RelativeLeft - Math.Floor(fragment.RelativeLeft)), 0)),
                Height = Math.Ceiling(Math.Max(LineFragmentHeight + border.Top + padding.Top + border.Bottom + padding.Bottom, 0))
            };
            uint fontFamilyCode = styleOverride != null ? fragment.FontFamilyCode : Element.FontFamilyCode;
            // Vertical placement uses the same baseline and AlignTop logic as a fragment, with
            // this view's fragment height.
            double baseline = LineFragmentHeight * TextHelper.GetFontFamilyInfo(fontFamilyCode).Baseline;
            C1VerticalAlignment inlineAlignment = styleOverride != null ? fragment.VerticalAlignment : Element.VerticalAlignment;
            double top = C1LineFragment.AlignTop(line, inlineAlignment, baseline, LineFragmentHeight);
            top -= (border.Top + padding.Top); //WPF uses layout rect for alignment, not layout clip
            top = Math.Floor(top);
            // In right-to-left lines the box is mirrored: its left edge is the line's total width
            // minus punctuation width, the fragment's offset and the box width.
            double left = line.IsRTL
                  ? Math.Floor(line.TotalWidth - line.PunctuationWidth - fragment.RelativeLeft - ((FrameworkElement)element).Width)
                  : Math.Floor(fragment.RelativeLeft);
            context.PaintInline(line, left, top, C1PaintLayer.Background, element);

            return start - 1;
        }

        private int PaintOverrideBorder(C1PaintingContext context, C1Line line, int start)
        {
            C1LineFragment fragment = line.Fragments.ElementAt(start);
            C1TextElementStyle styleOverride = fragment.StyleOverride;
            // Fragments without an override, or whose override sets neither brush, are skipped by
            // returning their own index.
            if (styleOverride == null || (!styleOverride.ContainsKey(C1TextElement.BackgroundProperty) && !styleOverride.ContainsKey(C1TextElement.BorderBrushProperty)))
                return start;
            return PaintBorder(context, line, start, styleOverride);
        }

        private bool IsMargin(C1LineFragment fragment, C1TextElementStyle styleOverride)
        {
            // A margin belongs to the group only if this view produced it and it carries the same
            // override object.
            return fragment.IsMargin && fragment.View == this && fragment.StyleOverride == styleOverride;
        }

        private bool IsLeftBorder(C1LineFragment fragment, C1TextElementStyle styleOverride)
        {
            // Without an override, an edge is a border fragment of this view; with one, the
            // neighbour test in IsBorder decides, using the previous fragment, which may be the
            // last fragment of the previous line.
            if (styleOverride == null)
            {
                return fragment.IsBorder && fragment.View == this;
            }
            else
            {
                return IsBorder(PreviousFragment(fragment), fragment);
            }
        }

        private bool IsRightBorder(C1LineFragment fragment, C1TextElementStyle styleOverride)
        {
            if (styleOverride == null)
            {
                return fragment.IsBorder && fragment.View == this;
            }
            else
            {
                return IsBorder(fragment, NextFragment(fragment));
            }
        }

        private bool IsContent(C1LineFragment fragment, C1TextElementStyle styleOverride)
        {
            if (styleOverride != null)
            {
                return fragment.Element == Element && fragment.StyleOverride == styleOverride;
            }
            for (C1TextElement element = fragment.Element; element != null; element = element.Parent)
            {
                if (element == Element)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsBorder(C1LineFragment fragment1, C1LineFragment fragment2)
        {
            // Neighbours form an edge when either is missing, or when their override objects
            // differ and at least one of them sets BorderThickness; neighbours sharing the same
            // override object never do.
            if (fragment1 == null || fragment2 == null)
                return true;
            bool overrideBorder1 = fragment1.StyleOverride != null && fragment1.StyleOverride.ContainsKey(C1TextElement.BorderThicknessProperty);
            bool overrideBorder2 = fragment2.StyleOverride != null && fragment2.StyleOverride.ContainsKey(C1TextElement.BorderThicknessProperty);
            if (fragment1.StyleOverride != fragment2.StyleOverride)
            {
                if (overrideBorder1)
                {
                    return true;
                }
                else
                {
                    return overrideBorder2;
                }
            }
            return false;
        }

        private static C1LineFragment NextFragment(C1LineFragment fragment)
        {
            // Finds the fragment after the given one in its line and falls back to the first
            // fragment of the next line; returns null if neither exists.
            var enumerator = fragment.Parent.Fragments.GetEnumerator();
            C1LineFragment ret = null;
            while (enumerator.MoveNext())
            {
                if (enumerator.Current == fragment)
                {
                    if (enumerator.MoveNext())
                    {
                        ret = enumerator.Current;
                    }
                    break;
                }
            }
            if (ret == null && fragment.Parent.Next != null)
            {
                ret = fragment.Parent.Next.Fragments.FirstOrDefault();
            }
            return ret;
        }

        private static C1LineFragment PreviousFragment(C1LineFragment fragment)
        {
            C1LineFragment ret = null;
            // Tracks the last fragment seen before the given one; if it is first in its line, the
            // previous line's last fragment is used instead.
            foreach (C1LineFragment frag in fragment.Parent.Fragments)
            {
                if (frag == fragment)
                    break;
                ret = frag;
            }
            if (ret == null && fragment.Parent.Previous != null)
            {
                ret = fragment.Parent.Previous.Fragments.LastOrDefault();
            }
            return ret;
        }
    }
}
