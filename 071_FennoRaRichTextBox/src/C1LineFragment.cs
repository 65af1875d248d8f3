/*
 * Describes one laid-out piece of a line: the range [StartOffset, StartOffset+Length) of a text
 * element's content, with a measured Width and a position worked out from its parent C1Line. Style
 * values are read through GetValue and GetCodedValue, which prefer the fragment's own
 * StyleOverride and otherwise fall back to the element. Seven boolean layout markers share one
 * byte of bit flags. Left, Top, RelativeLeft and RelativeTop are recomputed on every read from the
 * parent line and the fragments before this one. UpdatePosition remaps the offset and view after
 * the document changes.
 */
using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a group of consecutive characters positioned on the same line with the same formatting. 
    /// </summary>
    public class C1LineFragment
    {
        
        /// <summary>
        /// Bit set behind the Whitespace, Tab, FixedWidth, NoBreakBefore, NoBreakAfter, IsBorder
        /// and IsMargin properties; each mask below is a distinct power of two, so all seven fit in
        /// this byte.
        /// </summary>
        private byte _flags;
        private const int whitespaceMask = 1;
        private const int tabMask = 2;
        private const int fixedWidthMask = 4;
        private const int noBreakBeforeMask = 8;
        private const int noBreakAfterMask = 16;
        private const int borderMask = 32;
        private const int marginMask = 64;

        /// <summary>
        /// Offset of the fragment's first position within its element; Start and End are built from
        /// it, and UpdatePosition rewrites it in place by ref.
        /// </summary>
        internal int StartOffset;
        /// <summary>
        /// Number of positions covered, so End is StartOffset + Length; Remove shortens it.
        /// </summary>
        internal int Length;

        internal C1LineFragment(C1TextElementView view)
        {
            this.View = view;
        }

        /// <summary>
        /// Gets the view associated with this line fragment.
        /// </summary>
        public C1TextElementView View
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the element associated with this line fragment.
        /// </summary>
        public C1TextElement Element
        {
            get 
            {
                // Gives the parent line a chance to bring its fragments up to date before the
                // element is read from the view; a fragment with no parent reads the view
                // directly.
                if (Parent != null)
                {
                    Parent.UpdateFragments();
                }
                return View.Element;
            }
        }

        internal string Text
        {
            get
            {
                // Only runs have character text; for a run the substring covers this fragment's
                // range, e.g. StartOffset 3 and Length 4 on "abcdefgh" give "defg". Any other
                // element yields an empty string.
                C1Run run = Element as C1Run;
                if (run != null)
                {
                    return run.Text.Substring(StartOffset, Length);
                }
                return "";
            }
        }

        internal C1TextElementStyle StyleOverride
        {
            get;
            set;
        }

        internal T GetValue<T>(StyleProperty prop)
        {
            object o;
            // The fragment's own override wins; the element is consulted only when there is no
            // override or it lacks this property. The result is cast to T, so T must match the
            // stored type.
            if (StyleOverride == null || !StyleOverride.TryGetValue(prop, out o))
            {
                o = Element.GetValue<T>(prop);
            }
            return (T)o;
        }

        internal T GetCodedValue<T>(StyleProperty prop)
        {
            object o;
            // Same lookup as GetValue but against the override's coded dictionary, so the numeric
            // codes stay consistent with the overridden values.
            if (StyleOverride == null || !StyleOverride.CodedDictionary.TryGetValue(prop, out o))
            {
                o = Element.GetCodedValue<T>(prop);
            }
            return (T)o;
        }

        internal FontFamily FontFamily
        {
            get
            {
                return GetValue<FontFamily>(C1TextElement.FontFamilyProperty);
            }
        }
        internal double FontSize
        {
            get
            {
                return GetValue<double>(C1TextElement.FontSizeProperty);
            }
        }
        internal FontStyle FontStyle
        {
            get
            {
                return GetValue<FontStyle>(C1TextElement.FontStyleProperty);
            }
        }
        internal FontWeight FontWeight
        {
            get
            {
                return GetValue<FontWeight>(C1TextElement.FontWeightProperty);
            }
        }
        /// <summary>
        /// Numeric font codes, read through GetCodedValue rather than GetValue; Baseline and
        /// XHeight pass FontFamilyCode to TextHelper.GetFontFamilyInfo.
        /// </summary>
        internal uint FontFamilyCode
        {
            get
            {
                return GetCodedValue<uint>(C1TextElement.FontFamilyProperty);
            }
        }
        internal uint FontStyleCode
        {
            get
            {
                return GetCodedValue<uint>(C1TextElement.FontStyleProperty);
            }
        }
        internal uint FontWeightCode
        {
            get
            {
                return GetCodedValue<uint>(C1TextElement.FontWeightProperty);
            }
        }
        internal Brush Foreground
        {
            get
            {
                return GetValue<Brush>(C1TextElement.ForegroundProperty);
            }
        }
        internal Brush Background
        {
            get
            {
                return GetValue<Brush>(C1TextElement.BackgroundProperty);
            }
        }
        internal Brush BorderBrush
        {
            get
            {
                return GetValue<Brush>(C1TextElement.BorderBrushProperty);
            }
        }
        internal Thickness BorderThickness
        {
            get
            {
                return GetValue<Thickness>(C1TextElement.BorderThicknessProperty);
            }
        }
        internal CornerRadius CornerRadius
        {
            get
            {
                return GetValue<CornerRadius>(C1TextElement.CornerRadiusProperty);
            }
        }
        internal Thickness Padding
        {
            get
            {
                return GetValue<Thickness>(C1TextElement.PaddingProperty);
            }
        }
        internal C1TextDecorationCollection TextDecorations
        {
            get
            {
                return GetValue<C1TextDecorationCollection>(C1TextElement.TextDecorationsProperty);
            }
        }
        internal C1VerticalAlignment VerticalAlignment
        {
            get
            {
                return GetValue<C1VerticalAlignment>(C1TextElement.VerticalAlignmentProperty);
            }
        }
        internal Effect TextEffect
        {
            get
            {
                return GetValue<Effect>(C1TextElement.TextEffectProperty);
            }
        }

        /// <summary>
        /// Line that owns this fragment; it must be set before FinalWidth, Left, RelativeLeft or
        /// Top are read, because those dereference it without a check.
        /// </summary>
        internal C1Line Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the width of the fragment. 
        /// </summary>
        public double Width
        {
            get;
            internal set;
        }

        /// <summary>
        /// Width extended to max parent width extended due to text alignment (justify).
        /// </summary>
        internal double FinalWidth
        {
            get
            {
                // When the parent line expands to fill its width, the fragment reports the line's
                // FinalWidth instead of its own measured Width.
                if (!Parent.Expands)
                    return Width;
                return Parent.FinalWidth;
            }
        }

        /// <summary>
        /// Gets the height of the fragment.
        /// </summary>
        public double Height
        {
            get
            {
                // Taken from the view rather than stored per fragment, so every fragment of the
                // same view reports the same height.
                return View.LineFragmentHeight;
            }
        }

        internal bool Whitespace
        {
            get { return GetFlag(whitespaceMask); }
            set { SetFlag(whitespaceMask, value); }
        }
        internal bool Tab
        {
            get { return GetFlag(tabMask); }
            set { SetFlag(tabMask, value); }
        }

        internal bool FixedWidth
        {
            get { return GetFlag(fixedWidthMask); }
            set { SetFlag(fixedWidthMask, value); }
        }

        internal bool NoBreakBefore
        {
            get { return GetFlag(noBreakBeforeMask); }
            set { SetFlag(noBreakBeforeMask, value); }
        }

        internal bool NoBreakAfter
        {
            get { return GetFlag(noBreakAfterMask); }
            set { SetFlag(noBreakAfterMask, value); }
        }

        internal bool IsBorder
        {
            get { return GetFlag(borderMask); }
            set { SetFlag(borderMask, value); }
        }

        internal bool IsMargin
        {
            get { return GetFlag(marginMask); }
            set { SetFlag(marginMask, value); }
        }

        private bool GetFlag(int mask)
        {
            // A flag is on when its bit is set in _flags.
            return (_flags & mask) != 0;
        }
        private void SetFlag(int mask, bool value)
        {
            // A flag is set by OR-ing its mask in and cleared by AND-ing with the mask's
            // complement; e.g. _flags 10 (Tab and NoBreakBefore) with tabMask 2 cleared leaves 8.
            _flags = (byte)(value ? (_flags | mask) : (_flags & ~mask));
        }

        /// <summary>
        /// Gets the left position of the fragment in lines collection.
        /// </summary>
        public double Left
        {
            get
            {
                // Absolute left is the parent line's Left plus the widths of the fragments that
                // come before this one.
                return Parent.Left + RelativeLeft;
            }
        }

        internal double RelativeLeft
        {
            get
            {
                // Sums widths in order until this fragment is reached, so the cost grows with the
                // fragment's index; e.g. preceding widths 10, 25 and 7 give 42.
                return Parent.Fragments.TakeWhile(f => f != this).Sum(f => f.Width);
            }
        }

        /// <summary>
        /// Gets the baseline of the common font.
        /// </summary>
        public double Baseline
        {
            get
            {
                // For runs the baseline is the fragment height scaled by the font family's
                // baseline ratio, e.g. height 20 and ratio 0.8 give 16; other elements put the
                // baseline at their full height.
                if (Element is C1Run)
                {
                    return Height * TextHelper.GetFontFamilyInfo(FontFamilyCode).Baseline;
                }
                return Height;
            }
        }

        /// <summary>
        /// Gets the x-height of the common font.
        /// </summary>
        public double XHeight
        {
            get
            {
                // Scaled by FontSize, not by the line-height-based Height used for Baseline.
                return FontSize * TextHelper.GetFontFamilyInfo(FontFamilyCode).XHeight;
            }
        }

        /// <summary>
        /// Gets the relative top position of the line.
        /// </summary>
        public double RelativeTop
        {
            get
            {
                // Only inline elements are aligned vertically within the line; any other element
                // sits at the line's top.
                if (Element is C1Inline)
                {
                    return AlignTop(Parent, VerticalAlignment, Baseline, Height);
                }
                return 0;
            }
        }
        /// <summary>
        /// Gets the top position of the fragment.
        /// </summary>
        public double Top
        {
            get
            {
                return Parent.Top + RelativeTop;
            }
        }

        /// <summary>
        /// Gets the start of the fragment in the hosting C1RichTextBox.TextContainer.
        /// </summary>
        public C1TextPointer Start
        {
            get
            {
                // The pointer is built from the element and StartOffset only after the parent line
                // has refreshed its fragments.
                if (Parent != null)
                {
                    Parent.UpdateFragments();
                }
                return new C1TextPointer(Element, StartOffset);
            }
        }

        /// <summary>
        /// Gets the end of the fragment in the hosting C1RichTextBox.TextContainer.
        /// </summary>
        public C1TextPointer End
        {
            get
            {
                if (Parent != null)
                {
                    Parent.UpdateFragments();
                }
                return new C1TextPointer(Element, StartOffset + Length);
            }
        }

        #region ************************ Internal members

        /// <summary>
        /// Transforms start offset of the line fragment in case of changes in TextContainer
        /// </summary>       
        internal void UpdatePosition(TextGeneration generation)
        {
            // The element id and StartOffset are passed by ref through each transform in the
            // chain, starting at the given generation, until a generation has no Transform. Length
            // is left unchanged.
            int uniqueId = View.Element.UniqueId;
            while (generation.Transform != null)
            {
                generation.Transform.Transform(ref uniqueId, ref StartOffset, false);
                generation = generation.Transform.Next;
            }
            // If a transform moved the offset into a different element, the fragment switches to
            // the view that the view manager returns for the element now carrying that id.
            if (uniqueId != View.Element.UniqueId)
            {
                View = View.ViewManager.GetView((C1TextElement)View.ViewManager.Document.FindUniqueId(uniqueId));
            }
        }

        /// <summary>
        /// Returns width for the rectangle that would be occupied by [start, end] part of this fragment.
        /// </summary>
        public double Measure(int start, int end)
        {
            C1Run run = Element as C1Run;
            if (run != null)
            {
                // Asking for exactly the fragment's own range returns the cached Width instead of
                // measuring again; any other sub-range is measured by TextHelper.
                if (start == Start.Offset && end == End.Offset)
                {
                    return Width;
                }
                else
                {
                    return TextHelper.Measure(run, this, start, end);
                }
            }
            else
            {
                // Non-run fragments, such as spacing, cannot be split: an empty or reversed range
                // gives 0 and any other range gives the full Width.
                if (end <= start)
                    return 0.0;
                return Width;
            }
        }

        internal void Remove(int start)
        {
            C1Run run = Element as C1Run;
            if (run != null)
            {
                // The width of [start, End) is subtracted before Length changes, because
                // End.Offset must still reflect the old length; non-run fragments keep their
                // Width.
                Width -= TextHelper.Measure(run, this, start, End.Offset);
            }
            // Truncates the fragment so it ends at start; e.g. StartOffset 5, Length 10 and start
            // 8 give Length 3.
            Length = start - StartOffset;
        }

        internal static double AlignTop(C1Line line, C1VerticalAlignment alignment, double baseline, double height)
        {
            // Top offset of an item inside the line. Traced with line baseline 16, line x-height
            // 8, item height 10 and item baseline 8: Baseline gives 8, Middle 16-4-5=7, Sub
            // 16+10-16=10, Super 16-8-8=0. Bottom is line height minus item height; Top and any
            // other value give 0.
            switch (alignment)
            {
                case C1VerticalAlignment.Baseline:
                    return line.Baseline - baseline;
                case C1VerticalAlignment.Bottom:
                    return line.Height - height;
                case C1VerticalAlignment.Top:
                    return 0;
                case C1VerticalAlignment.Middle:
                    return line.Baseline - line.XHeight / 2 - height / 2;
                case C1VerticalAlignment.Sub:
                    return line.Baseline + height - 2 * baseline;
                case C1VerticalAlignment.Super:
                    return line.Baseline - baseline - line.XHeight;
                default:
                    return 0;
            }
        }
        #endregion
    }
}
