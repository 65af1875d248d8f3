/*
 * Draws the caret and the selection highlights of Selection into each line's canvas as the
 * presenter paints. Paint opens a pass: it detaches the caret unless the caret is to stay, and it
 * arms a flag so the next PaintInline clears the highlights this presenter drew in its previous
 * pass. Each PaintInline call then intersects the line's fragments with every edit range of the
 * selection. The resulting horizontal span is drawn as a blinking caret when it has zero width, or
 * as a filled polygon otherwise. The optional TextBox is moved and styled to follow each span
 * painted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// A painter to paint the caret and selection.
    /// </summary>
    public class C1SelectionPainter : IRichTextPainter
    {
        /// <summary>
        /// One caret shape is shared by all lines; each placement moves it into the canvas of the
        /// line being painted.
        /// </summary>
        private Line _caret;
        private Storyboard _caretBlink;
        /// <summary>
        /// Highlight polygons drawn per presenter in the current pass, kept so they can be taken
        /// off their canvases at the start of the next pass.
        /// </summary>
        private Dictionary<C1RichTextPresenterSource, List<FrameworkElement>> _highlights;

        /// <summary>
        /// True between Paint and the first PaintInline of a pass; that first call does the
        /// per-pass cleanup and clears the flag.
        /// </summary>
        private bool _firstInline;
        /// <summary>
        /// Whether the last span drawn was a caret; drawing a selection resets it, and Paint then
        /// detaches the caret.
        /// </summary>
        private bool _caretPainted;

        private IEnumerable<C1TextRange> _editRanges;
        private C1TextRange _selection;

        /// <summary>
        /// Gets or sets the C1TextRange to perform selection painting on.
        /// </summary>
        public C1TextRange Selection
        {
            get
            {
                return _selection;
            }
            set
            {
                _selection = value;
                // The ranges are turned into a list once here, so every painted line iterates the
                // same set without querying the selection again; a null selection leaves nothing
                // to paint.
                _editRanges = _selection == null ? null : _selection.GetEditRanges().ToList();
            }
        }

        /// <summary>
        /// Gets or sets whether to paint the caret.
        /// </summary>
        public bool PaintCaret { get; set; }

        /// <summary>
        /// Gets or sets whether to paint the selection.
        /// </summary>
        public bool PaintSelection { get; set; }

        /// <summary>
        /// Gets or sets the background brush of the selection.
        /// </summary>
        public Brush Background { get; set; }

        internal TextBox TextBox { get; set; }

        internal Brush CaretBrush
        {
            set
            {
                // Only changes the stroke of the existing caret shape.
                _caret.Stroke = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the C1SelectionPainter.
        /// </summary>
        public C1SelectionPainter()
        {
            _caret = new Line() { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 2 };
            _highlights = new Dictionary<C1RichTextPresenterSource, List<FrameworkElement>>();
            _firstInline = true;
            Background = new SolidColorBrush(Colors.Black);
            PaintCaret = PaintSelection = true;

            // Blink cycle of one second, repeated forever: opacity holds at 1 until 0.4 s, fades
            // to 0 by 0.5 s, holds at 0 until 0.9 s and returns to 1 at 1 s.
            var blink = new Storyboard()
            {
                Children =
                {
                    new DoubleAnimationUsingKeyFrames()
                    {
                        KeyFrames =
                        {
                            new LinearDoubleKeyFrame()
                            {
                                Value = 1,
                                KeyTime = TimeSpan.FromSeconds(0)
                            },
                            new LinearDoubleKeyFrame()
                            {
                                Value = 1,
                                KeyTime = TimeSpan.FromSeconds(0.4)
                            },
                            new LinearDoubleKeyFrame()
                            {
                                Value = 0,
                                KeyTime = TimeSpan.FromSeconds(0.5)
                            },
                            new LinearDoubleKeyFrame()
                            {
                                Value = 0,
                                KeyTime = TimeSpan.FromSeconds(0.9)
                            },
                            new LinearDoubleKeyFrame()
                            {
                                Value = 1,
                                KeyTime = TimeSpan.FromSeconds(1)
                            }
                        }
                    }
                },
                RepeatBehavior = RepeatBehavior.Forever
            };
            Storyboard.SetTarget(blink, _caret);
            Storyboard.SetTargetProperty(blink, new PropertyPath(Line.OpacityProperty));
            // The animation runs from construction on, whether or not the caret is in a canvas
            // yet.
            blink.Begin();

            _caretBlink = blink;
        }

        /// <summary>
        /// Paint the document model.
        /// </summary>
        /// <param name="context">The painting context.</param>
        public void Paint(C1PaintingContext context)
        {
            // Remove caret, because a new line fragment will be painted multiple times with "PaintInline".
            // The caret will readded later.
            if (!PaintCaret || !_caretPainted)
            {
                // Taking the caret off its panel keeps a stale caret from staying visible on a
                // line that won't receive it again in this pass.
                var parent = _caret.Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(_caret);
                }
            }
            // Arms the cleanup done by the first PaintInline call of this pass.
            _firstInline = true;
        }

        /// <summary>
        /// Paint the inlines of a line.
        /// </summary>
        /// <remarks>The context is used to give access to information like the view manager, the current view, etc.</remarks>
        /// <param name="context">The painting context.</param>
        /// <param name="line">The line to paint.</param>
        public void PaintInline(C1PaintingContext context, C1Line line)
        {
            // Cleanup highlights of other presenters that no longer use the current view. This can be necessary
            // when incremental updates render a painter unnecessary for the presenter. In this case this
            // method will never be called for the presenter.
            if (_firstInline)
            {
                // Entries for presenters tied to a different view manager are forgotten; the
                // dictionary is copied first because it is modified inside the loop.
                foreach (KeyValuePair<C1RichTextPresenterSource, List<FrameworkElement>> presenterHighlights in _highlights.ToList())
                {
                    if (presenterHighlights.Key.ViewManager != context.ViewManager)
                    {
                        _highlights.Remove(presenterHighlights.Key);
                    }
                }
            }

            // remove highlights of this presenter
            List<FrameworkElement> highlights;
            // Polygons drawn for this presenter in the previous pass are detached from their
            // panels before new ones are added.
            if (_firstInline && _highlights.TryGetValue(context.Presenter, out highlights))
            {
                foreach (FrameworkElement element in highlights)
                {
                    var parent = element.Parent as Panel;
                    if (parent != null)
                    {
                        parent.Children.Remove(element);
                    }
                }
            }
            // A fresh list is created before any range is painted; the private Paint overloads add
            // to it and rely on this entry existing.
            if (_firstInline)
            {
                _highlights[context.Presenter] = new List<FrameworkElement>();
                _firstInline = false;
            }

            // compute the intersection of all line fragments of the current line with the selection
            if (Selection != null)
                foreach (C1TextRange range in _editRanges)
                    Paint(context, line, range);
        }

        private void Paint(C1PaintingContext context, C1Line line, C1TextRange range)
        {
            // PositiveInfinity marks that no fragment of this line has overlapped the range yet.
            double start = double.PositiveInfinity;
            double end = double.NegativeInfinity;
            double height = 0;
            double top = 0;
            bool allRTL = false;

            foreach (C1LineFragment fragment in line.Fragments)
            {
                var fragmentRange = new C1TextRange(fragment.Start, fragment.End);
                // Only fragments of leaf elements that overlap the range add to the span; end is
                // overwritten by each later overlapping fragment.
                if (fragment.Element.IsLeaf && fragmentRange.Intersects(range))
                {
                    // skip when the range start is a forward position at the start of the next line
                    if (line.Next != null && range.Start == line.Next.Start && range.Start.LogicalDirection == LogicalDirection.Forward)
                    {
                        // A range that starts forward at the next line's start belongs to that
                        // line, so it isn't drawn here.
                        continue;
                    }

                    // skip when the range is empty and its start is a backward position at the end of the previous line
                    if (line.Previous != null && range.Start == line.Previous.End && range.Start.LogicalDirection == LogicalDirection.Backward && range.IsEmpty)
                    {
                        // An empty range sitting backward at the previous line's end is drawn only
                        // on that line.
                        continue;
                    }

                    // The first overlapping fragment fixes the start of the span, and a caret
                    // takes its top and height from that fragment.
                    if (start == double.PositiveInfinity)
                    {
                        top = fragment.RelativeTop;
                        height = fragment.Height;

                        // On an RTL line in an input-mode rich text box the span starts at the
                        // left edge and is later exempt from mirroring.
                        if (line.IsRTL && !fragment.Whitespace && context.ViewManager != null &&
                            context.ViewManager.Document != null && context.ViewManager.Document.RichTextBox != null &&
                            context.ViewManager.Document.RichTextBox.IsInput)
                        {
                            start = 0;
                            allRTL = true;
                        }
                        else
                        {
                            // Otherwise the start is the fragment's left plus the measured width
                            // from the fragment start to the range start when the range begins in
                            // this fragment. Example: fragment at 40 with a measured prefix of 12
                            // gives a start of 52.
                            start = fragment.RelativeLeft;
                            if (range.Start.Element == fragment.Element)
                            {
                                start += fragment.Measure(fragment.Start.Offset, range.Start.Offset);
                            }
                        }
                        end = start;
                    }
                    // A non-empty range covers the full line height, and end reaches the range end
                    // inside this fragment or the fragment's right edge when the range goes past
                    // it.
                    if (!range.IsEmpty)
                    {
                        top = 0;
                        height = line.Height;
                        end = fragment.RelativeLeft;
                        if (range.End.Element == fragment.Element && range.End.Offset < fragment.End.Offset)
                        {
                            end += fragment.Measure(fragment.Start.Offset, range.End.Offset);
                        }
                        else
                        {
                            end += fragment.Width;
                        }
                    }
                }
            }

            if (start == double.PositiveInfinity)
            {
                return;
            }

            // On the last line, a selection that runs past the line's end gets 10 extra pixels so
            // it visibly continues beyond the text.
            if (range.End > line.End && line.Next == null && !range.IsEmpty)
            {
                end += 10;
            }

            var fragments = line.Fragments;
            var rtl = false;
            // The line counts as Arabic-led when its first fragment is a run whose first character
            // TextHelper reports as Arabic.
            if (fragments.Count() > 0 && fragments.ElementAt(0).Element is C1Run)
            {
                var text = ((C1Run)fragments.ElementAt(0).Element).Text;
                if (text.Length > 0) rtl = TextHelper.IsArabicCharacter(text[0]);
            }
            // When that disagrees with the line's RTL flag, the span is mirrored against the line
            // width. Example: TotalWidth 200, start 30, end 80 gives a span of 50, start 170 and
            // end 120.
            if (rtl ^ line.IsRTL)
            {
                if (!allRTL)
                {
                    double tStart = end - start;
                    start = line.TotalWidth - start;

                    if (line.IsRTL)
                    {
                        // On an RTL line a mirrored start of 0 becomes the full width, and any
                        // other start moves left by the punctuation width.
                        start = (start == 0) ? line.TotalWidth : start - line.PunctuationWidth;
                    }

                    end = start - tStart;
                }
            }
            Paint(context, line, start, end, height, top);
        }

        private void Paint(C1PaintingContext context, C1Line line, double start, double end, double height, double top)
        {
            // A zero-width span is the caret. Rounding X keeps the 2-pixel line on whole pixels,
            // and restarting the storyboard makes it visible at once after each move.
            if (start == end && PaintCaret)
            {
                _caret.X1 = Math.Round(start);
                _caret.X2 = Math.Round(start);
                _caret.Y1 = top;
                _caret.Y2 = top + height;

                _caretBlink.Begin();
                context.PaintInline(line, 0, 0, C1PaintLayer.AboveText, _caret);
                _caretPainted = true;
            }
            else if (PaintSelection)
            {
                _caretPainted = false;
                // The selection is a rectangle drawn below the text; it takes no hit tests, so
                // mouse input still reaches the text.
                var item = new Polygon
                {
                    Fill = Background,
                    IsHitTestVisible = false,
                    Points = new PointCollection
                {
                    new Point(start, Math.Round(top)),
                    new Point(start, Math.Round(top + height)),
                    new Point(end, Math.Round(top + height)),
                    new Point(end, Math.Round(top))
                }
                };
                // Recorded so the next pass can remove it.
                _highlights[context.Presenter].Add(item);
                context.PaintInline(line, 0, 0, C1PaintLayer.BelowText, item);
            }

            // With a TextBox attached, its margin places it at the span start in its parent's
            // coordinates; subtracting the presenter source's Top turns the document-relative top
            // into presenter space.
            if (TextBox != null)
            {
                var presenter = context.Presenter.Instance;
                var elementTransform = presenter.C1TransformToVisual(TextBox.Parent as FrameworkElement);
                var elementPoint = elementTransform.Transform(new Point(line.Left + start, line.Top + top - presenter.Source.Top));
                // The box takes the font and foreground of the element at the line's last caret
                // position.
                if (line.LastCaretPosition != null && line.LastCaretPosition.Element != null)
                {
                    var elem = line.LastCaretPosition.Element;
                    TextBox.FontFamily = elem.FontFamily;
                    TextBox.FontSize = elem.FontSize;
                    TextBox.FontStyle = elem.FontStyle;
                    TextBox.FontWeight = elem.FontWeight;
                    TextBox.Foreground = elem.Foreground;
                }
                TextBox.Margin = new Thickness(elementPoint.X, elementPoint.Y, 0, 0);
            }
        }

        /// <summary>
        /// Triggered when a painter changed.
        /// </summary>
        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
    }
}
