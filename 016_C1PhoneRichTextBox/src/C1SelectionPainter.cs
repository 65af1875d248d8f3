/*
 * Draws the caret, the selection highlight and the two selection touch handles for a rich text
 * view, and moves an auxiliary TextBox to the caret line. Paint runs once per paint pass: it
 * removes a stale caret, resets _firstInline and draws the touch handles. PaintInline then runs
 * per line, and its first call after Paint clears this presenter's old highlight polygons. For
 * each cached edit range it measures the horizontal extent from the line's fragments, mirrors the
 * extent for Arabic text, and either draws the single shared blinking caret line or a highlight
 * polygon. After drawing, it repositions and resizes the TextBox from the neighbouring lines'
 * heights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;
using C1.Phone.RichTextBox.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Painter that handles painting of the selection, the background of the selected
    /// texts and the caret.
    /// </summary>
    public class C1SelectionPainter : IRichTextPainter
    {
        /// <summary>
        /// Number of extra lines or table rows added to the TextBox height in GetLinesRangeHeight;
        /// it also lengthens each touch-handle bar by 7 pixels per line, so 14 pixels in total.
        /// </summary>
        const int LineCount = 2;
        Line _caret;
        Storyboard _caretBlink;
        /// <summary>
        /// Highlight polygons per presenter, kept so the next pass can take them out of their
        /// panels; PaintInline must create the list before the private Paint adds to it.
        /// </summary>
        Dictionary<C1RichTextPresenterSource, List<FrameworkElement>> _highlights;
        bool _firstInline;
        /// <summary>
        /// True when the last drawing drew the caret, false after a selection polygon; Paint reads
        /// it to decide whether to take the caret out of the tree.
        /// </summary>
        bool _caretPainted;
        IEnumerable<C1TextRange> _editRanges;
        C1TextRange _mSelection;
        internal TextBox TextBox { get; set; }

        public C1TextRange Selection
        {
            get
            {
                return _mSelection;
            }
            set
            {
                _mSelection = value;
                // The edit ranges are materialized once here, so each per-line PaintInline call
                // walks a fixed list; the assigned value must not be null, since GetEditRanges is
                // called on it.
                _editRanges = _mSelection.GetEditRanges().ToList();
            }
        }
        /// <summary>
        /// Decides whether the selection caret has to be painted or not.
        /// </summary>
        public bool PaintCaret
        {
            get;
            set;
        }
        /// <summary>
        /// Decides whether the selection has to be painted or not.
        /// </summary>
        public bool PaintSelection
        {
            get;
            set;
        }
        /// <summary>
        /// Background brush of the selected text.
        /// </summary>
        public Brush Background
        {
            get;
            set;
        }
        /// <summary>
        /// Only one caret line exists, so this recolors the caret wherever it is shown.
        /// </summary>
        internal Brush CaretBrush { set { _caret.Stroke = value; } }
        /// <summary>
        /// PaintTouchHandle casts both thumbs to Shape and sets their Fill, so they must be Shapes
        /// and must be assigned before a non-empty selection is painted.
        /// </summary>
        internal FrameworkElement SelectionStartThumb { get; set; }
        internal FrameworkElement SelectionEndThumb { get; set; }
        /// <summary>
        /// Creates a new SelectionPainter.
        /// </summary>
        public C1SelectionPainter()
        {
            // A single Line is reused as the caret on every pass, so at most one caret is ever
            // shown.
            _caret = new Line { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 2.0 };
            _highlights = new Dictionary<C1RichTextPresenterSource, List<FrameworkElement>>();
            _firstInline = true;
            Background = new SolidColorBrush(Colors.Black);
            PaintCaret = PaintSelection = true;

            // Opacity stays 1 until 0.4 s, fades to 0 by 0.5 s, stays 0 until 0.9 s and returns to
            // 1 at 1.0 s, repeating forever as a one-second blink.
            _caretBlink = new Storyboard()
            {
                Children = {
                    new DoubleAnimationUsingKeyFrames() {
                            KeyFrames = {
                                new LinearDoubleKeyFrame() {
                               Value = 1.0,
                               KeyTime = TimeSpan.FromSeconds(0.0)
                            },
                  new LinearDoubleKeyFrame() {
                             Value = 1.0,
                             KeyTime = TimeSpan.FromSeconds(0.4)
                            },
                  new LinearDoubleKeyFrame() {
                             Value = 0.0,
                             KeyTime = TimeSpan.FromSeconds(0.5)
                            },
                  new LinearDoubleKeyFrame() {
                             Value = 0.0,
                             KeyTime = TimeSpan.FromSeconds(0.9)
                            },
                  new LinearDoubleKeyFrame() {
                             Value = 1.0,
                             KeyTime = TimeSpan.FromSeconds(1.0)
                            }
                }
                }
                },
                RepeatBehavior = RepeatBehavior.Forever
            };
            Storyboard.SetTarget(_caretBlink, _caret);
            Storyboard.SetTargetProperty(_caretBlink, new PropertyPath("Opacity"));
            _caretBlink.Begin();
        }
        public void Paint(C1.Phone.RichTextBox.C1PaintingContext context)
        {
            // The caret is taken out of its panel when caret painting is off, or when the last
            // inline drawing was a selection polygon instead of the caret.
            if (!PaintCaret || !_caretPainted)
            {
                // in some rare cases the caret would still be visible if we don't remove it.
                var parent = _caret.Parent as Panel;
                if (parent != null)
                    parent.Children.Remove(_caret);
            }
            // Makes the next PaintInline call clear the previous highlights before drawing new
            // ones.
            _firstInline = true;
            if (PaintSelection && Selection != null && !Selection.IsEmpty)
            {
                // The start handle uses Forward and the end handle uses Backward; PaintTouchHandle
                // picks the thumb element from this direction.
                PaintTouchHandle(context, Selection.Start, LogicalDirection.Forward);
                PaintTouchHandle(context, Selection.End, LogicalDirection.Backward);
            }
        }
        private void PaintTouchHandle(C1.Phone.RichTextBox.C1PaintingContext context, C1TextPointer position, LogicalDirection direction)
        {
            // The bar is drawn at the position's rectangle, shifted one pixel left, and is 2
            // pixels wide and 14 pixels taller than the rectangle.
            var rect = context.ViewManager.GetRectFromPosition(position);
            rect.X -= 1; // this is just an empirical value that looks good
            Rectangle caret = new Rectangle()
            {
                Width = 2,
                Height = (rect.Height + 7 * LineCount), //lines arround touch Handle
                Fill = new SolidColorBrush(Color.FromArgb(255, 10, 63, 88))
            };
            context.Paint(rect.X, rect.Y, false, caret);
            (SelectionStartThumb as Shape).Fill = caret.Fill;
            (SelectionEndThumb as Shape).Fill = caret.Fill;
            // The thumb goes one pixel right of the bar's left edge, at the bottom of the position
            // rectangle; Backward places SelectionStartThumb and Forward places SelectionEndThumb.
            if (direction == LogicalDirection.Backward)
                context.Paint(rect.X + 1, rect.Bottom, false, SelectionStartThumb);
            else
                context.Paint(rect.X + 1, rect.Bottom, false, SelectionEndThumb);
        }
        /// <summary>
        /// Returns the height the TextBox should cover: the line plus up to LineCount following
        /// lines (isAtBelow) or preceding lines. Inside tables, row heights are used instead. For
        /// example, with row heights 20, 30 and 25 and the line in row 1 going down, the height
        /// starts at 30, adds row 1 (60) and row 2 (85), and returns 85.
        /// </summary>
        double GetLinesRangeHeight(C1Line line, bool isAtBelow)
        {
            int linesCount = LineCount;
            double height = line.Height;
            // Without a C1RichTextBox ancestor of the TextBox there are no views to measure, so
            // only the line's own height is returned.
            FrameworkElement parent = this.TextBox.GetAllParents().Where(el => el is C1RichTextBox).FirstOrDefault();
            if (parent == null) return height;
            C1RichTextBox rtb = parent as C1RichTextBox;
            //check for tables
            List<C1TextElement> lineStartParents = line.Start.Element.GetParents();
            List<C1TextElement> tables = lineStartParents.Where(el => el is C1.Phone.RichTextBox.Documents.C1Table).Reverse().ToList();
            List<C1TextElement> rows = lineStartParents.Where(el => el is C1.Phone.RichTextBox.Documents.C1TableRow).Reverse().ToList();
            for (int tableIndex = 0, tablesCount = tables.Count(); tableIndex < tablesCount; tableIndex++)
            {
                C1.Phone.RichTextBox.Documents.C1Table table = tables[tableIndex] as C1.Phone.RichTextBox.Documents.C1Table;
                C1TableView tableView = rtb.ViewManager.GetView(table).Content as C1TableView;
                var tableViewRows = tableView.Rows.ToList();
                C1.Phone.RichTextBox.Documents.C1TableRow row = rows[tableIndex] as C1.Phone.RichTextBox.Documents.C1TableRow;
                int rowIndex = 0;
                //calculate full row index
                for (int i = 0; i < table.RowGroups.Count; i++)
                {
                    // Converts the row's index within its group into an index over all groups;
                    // with groups of 3 and 2 rows and the row at index 1 of the second group,
                    // rowIndex becomes 3 + 1 = 4.
                    int index = table.RowGroups[i].Rows.IndexOf(row);
                    if (index == -1)
                        rowIndex += table.RowGroups[i].Rows.Count;
                    else
                    {
                        rowIndex += index;
                        break;
                    }
                }
                // Only the first table in the list replaces the base height with its row height;
                // later tables only add rows.
                if (tableIndex == 0)
                    height = tableViewRows[rowIndex].CalcHeight;
                if (isAtBelow)
                {
                    //check if no additional views in the table are required
                    for (int i = rowIndex; i < tableViewRows.Count; i++)
                    {
                        // Stops as soon as LineCount rows have been added; the row at rowIndex
                        // itself is counted first.
                        if (linesCount == 0)
                            return height;
                        height += tableViewRows[i].CalcHeight;
                        linesCount--;
                    }
                }
                else
                {
                    //check if no additional views in the table are required
                    for (int i = rowIndex; i > -1; i--)
                    {
                        if (linesCount == 0)
                            return height;
                        height += tableViewRows[i].CalcHeight;
                        linesCount--;
                    }
                }
            }

            // Gets the document's flow lines and finds the one containing line.Start; the index
            // from Algorithms.FindValue is clamped to 0..Count-1 before use.
            var lines = (rtb.ViewManager.GetView(rtb.Document).Content as C1FlowView).Lines.ToList();
            int lineIndex = Algorithms.FindValue(lines, l => l.Start, l => l.End, line.Start);
            lineIndex = Math.Max(Math.Min(lineIndex, lines.Count - 1), 0);
            line = lines[lineIndex];
            if (isAtBelow)
            {
                // Lines past the document start or end are skipped, so near the edges fewer than
                // LineCount heights are added.
                for (int i = 0; i < linesCount; i++)
                {
                    if (line.Next != null)
                    {
                        line = line.Next;
                        height += line.Height;
                    }
                }
            }
            else
            {
                for (int i = 0; i < linesCount; i++)
                {
                    if (line.Previous != null)
                    {
                        line = line.Previous;
                        height += line.Height;
                    }
                }
            }
            return height;
        }
        public void PaintInline(C1.Phone.RichTextBox.C1PaintingContext context, C1Line line)
        {
            // Runs once per pass: drops entries for presenters with a different view manager from
            // the dictionary, removes this presenter's old polygons from their panels, and starts
            // a fresh list.
            if (_firstInline)
            {
                foreach (var item in _highlights.ToList())
                {
                    if (item.Key.ViewManager != context.ViewManager)
                        _highlights.Remove(item.Key);
                }
                List<FrameworkElement> list;
                if (_highlights.TryGetValue(context.Presenter, out list))
                {
                    foreach (var element in list)
                    {
                        Panel parent = element.Parent as Panel;
                        if (parent != null)
                            parent.Children.Remove(element);
                    }
                }
                // The fresh list must exist before drawing, because the private Paint adds to it
                // through the indexer, which would throw on a missing key.
                _highlights[context.Presenter] = new List<FrameworkElement>();
               
                _firstInline = false;
            }
            if (Selection != null)
            {
                foreach (var range in _editRanges)
                    Paint(context, line, range);
            }
        }

        void Paint(C1.Phone.RichTextBox.C1PaintingContext context, C1Line line, C1TextRange range)
        {
            // Infinity sentinels mark that no fragment of this line intersects the range yet; if
            // none does, nothing is drawn.
            double start = double.PositiveInfinity;
            double end = double.NegativeInfinity;

            double height = 0;
            double top = 0;
            foreach (var fragment in line.Fragments)
            {
                var r = new C1TextRange(fragment.Start, fragment.End);
                if (fragment.Element.IsLeaf && r.Intersects(range))
                {
                    // A caret at the next line's start with Forward direction belongs to the next
                    // line, so it is not also drawn at this line's end.
                    if (line.Next != null && range.Start == line.Next.Start && range.Start.LogicalDirection == LogicalDirection.Forward)
                        continue; // stop at line end
                    // An empty Backward range at the previous line's end belongs to that line, so
                    // it is skipped here.
                    if (line.Previous != null && range.Start == line.Previous.End &&
                        (range.Start.LogicalDirection == LogicalDirection.Backward && range.IsEmpty))
                        continue;
                    // The first intersecting leaf fragment sets the left edge; if the range starts
                    // inside that fragment's element, the width up to the start offset is added.
                    if (start == double.PositiveInfinity)
                    {
                        top = fragment.RelativeTop;
                        height = fragment.Height;
                        start = fragment.RelativeLeft;
                        if (range.Start.Element == fragment.Element)
                            start += fragment.Measure(fragment.Start.Offset, range.Start.Offset);
                        end = start; // this is the start-state of the selection
                    }
                    // A real selection covers the full line height and moves its right edge to
                    // each intersecting fragment's end, or measures only part of the fragment that
                    // holds the range end.
                    if (!range.IsEmpty) // not just a caret
                    {
                        top = 0;
                        height = line.Height;
                        end = fragment.RelativeLeft;
                        if (range.End.Element == fragment.Element && range.End.Offset < fragment.End.Offset)
                            end += fragment.Measure(fragment.Start.Offset, range.End.Offset);
                        else
                            end += fragment.Width;
                    }
                }
            }

            if (start == double.PositiveInfinity) return; // nothing to do

            // A selection that runs past the end of the last line is widened by 10 pixels, so the
            // line break shows as selected.
            if (range.End > line.End && line.Next == null && !range.IsEmpty)
                end += 10;

            // Text is treated as right-to-left when the first character of the first fragment's
            // run is Arabic; then x is mirrored. For example, with TotalWidth 200, start 20 and
            // end 50, start becomes 180 and end becomes 150.
            bool isArabic = false;
            var firstFr = line.Fragments;
            if (firstFr.Count() > 0 && firstFr.ElementAt(0).Element is C1.Phone.RichTextBox.Documents.C1Run)
            {

                var text = (firstFr.ElementAt(0).Element as C1.Phone.RichTextBox.Documents.C1Run).Text;
                if (text.Length > 0)
                {
                    isArabic = TextHelper.IsArabicCharacter(text[0]);
                }
            }

            if (isArabic)
            {
                var tmp = end - start;

                start = line.TotalWidth - start;
                end = start - tmp;
            }

            Paint(context, line, start, end, height, top);
        }

        void Paint(C1.Phone.RichTextBox.C1PaintingContext context, C1Line line, double start, double end, double height, double top)
        {
            // A zero-width extent draws the caret. When PaintCaret is off, the else branch runs
            // instead and may draw a zero-width polygon.
            if (start == end && PaintCaret)
            {
                // Both x values are rounded so the vertical caret sits on whole pixels.
                _caret.X1 = Math.Round(start);
                _caret.X2 = Math.Round(start);
                _caret.Y1 = top;
                _caret.Y2 = top + height;
                // Restarting the storyboard shows the caret fully opaque right after it moves.
                _caretBlink.Begin();
                // The caret goes above the text, while selection polygons go below it so the text
                // stays readable.
                context.PaintInline(line, 0, 0, C1PaintLayer.AboveText, _caret);
                _caretPainted = true;
            }
            else
            {
                if (PaintSelection)
                {
                    _caretPainted = false;
                    var polygon = new Polygon()
                    {
                        Fill = Background,
                        IsHitTestVisible = false,
                        Points = new PointCollection() {
                    new Point(start, Math.Round(top)),
                    new Point(start, Math.Round(top+height)),
                    new Point(end, Math.Round(top+height)),
                    new Point(end, Math.Round(top))
                }
                    };
                    // The polygon is recorded so the next pass can take it out of its panel.
                    _highlights[context.Presenter].Add(polygon);
                    context.PaintInline(line, 0, 0, C1PaintLayer.BelowText, polygon);
                }

            }
            if (TextBox != null)
            {
                //update touch handles variables, check if last caret position is calculated in this paintcall
                //and update all corresponding properties
                C1RichTextPresenter presenter = context.Presenter.Instance;
                // Converts the drawn point into the coordinates of the TextBox's parent, offset by
                // the line position and by the presenter source's Top.
                GeneralTransform gt = presenter.C1TransformToVisual(this.TextBox.Parent as FrameworkElement);
                Point position = gt.Transform(new Point(line.Left + start, line.Top + top - presenter.Source.Top));
                // Copies the font and brush of the line's last caret element, so text in the
                // TextBox matches the surrounding text.
                if (line.LastCaretPosition != null && line.LastCaretPosition.Element != null)
                {
                    C1.Phone.RichTextBox.Documents.C1TextElement el = line.LastCaretPosition.Element;
                    this.TextBox.FontFamily = el.FontFamily;
                    this.TextBox.FontSize = el.FontSize;
                    this.TextBox.FontStyle = el.FontStyle;
                    this.TextBox.FontWeight = el.FontWeight;
                    this.TextBox.Foreground = el.Foreground;
                }
                double textBoxHeight = line.Height;
                // At or below the TextBox's current top, the box grows downward from the point
                // over the following lines; above it, the box is moved up by its height so its
                // bottom sits at the point.
                if (position.Y >= this.TextBox.Margin.Top)
                {
                    textBoxHeight = GetLinesRangeHeight(line, true);
                    this.TextBox.Margin = new Thickness(position.X, position.Y, 0, 0);
                }
                else
                {
                    textBoxHeight = GetLinesRangeHeight(line, false);
                    this.TextBox.Margin = new Thickness(position.X, position.Y - textBoxHeight, 0, 0);
                }
                // Height is assigned only when it changes, which avoids an extra layout pass.
                if (textBoxHeight != this.TextBox.Height)
                {
                    this.TextBox.Height = textBoxHeight;
                }
            }
        }
        public event EventHandler<RichTextPainterChangeEventArgs> PainterChanged;
    }
}
