using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
#if FENNORA
using FennoRa.RichTextBox.Documents;
namespace FennoRa.RichTextBox
#else
using C1.Phone.RichTextBox.Documents;
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Lays out a <see cref="C1Table"/> as a grid: each column takes the width its cells prefer
    /// (or less, down to their minimum, when the table would not fit), each row the height of its
    /// tallest cell, and each cell sits at its grid position inside the cell spacing (or half the
    /// shared border when borders collapse). The views of the row groups and rows stay at the
    /// table's origin, so the cells' positions are relative to the table.
    /// </summary>
    public class C1TableView : C1TextElementView
    {
        /// <summary>
        /// A column of the laid out grid.
        /// </summary>
        public class Column
        {
            /// <summary>Gets the left edge, relative to the table.</summary>
            public double Left { get; internal set; }

            /// <summary>Gets the width given to the column.</summary>
            public int CalcWidth { get; internal set; }
        }

        /// <summary>
        /// A row of the laid out grid.
        /// </summary>
        public class Row
        {
            /// <summary>Gets the top edge, relative to the table.</summary>
            public double Top { get; internal set; }

            /// <summary>Gets the height given to the row.</summary>
            public int CalcHeight { get; internal set; }
        }

        private List<Column> _columns = new List<Column>();
        private List<Row> _rows = new List<Row>();
        private List<C1TableCellView> _cells = new List<C1TableCellView>();
        private Dictionary<C1TableCellView, Thickness> _spacing = new Dictionary<C1TableCellView, Thickness>();
        private bool _measuring;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TableView" /> class.
        /// </summary>
        public C1TableView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
        }

        /// <summary>Gets the table.</summary>
        public C1Table Table { get { return (C1Table)Element; } }

        /// <summary>Gets the columns of the last layout.</summary>
        public IEnumerable<Column> Columns { get { return _columns; } }

        /// <summary>Gets the rows of the last layout.</summary>
        public IEnumerable<Row> Rows { get { return _rows; } }

        /// <summary>Gets the grid of cells of the last layout.</summary>
        public C1TableHelper CellGrid { get; private set; }

        private IEnumerable<C1TableCellView> CellViews
        {
            get { return Children.SelectMany(g => g.Children).SelectMany(r => r.Children).OfType<C1TableCellView>(); }
        }

        internal override double MinimumWidth { get { return MeasureColumns(c => c.MinimumWidth).Sum() + HorizontalSpacing; } }

        internal override double PreferredWidth { get { return MeasureColumns(c => c.PreferredWidth).Sum() + HorizontalSpacing; } }

        private double HorizontalSpacing
        {
            get { return Table.BorderCollapse ? 0 : Table.BorderSpacing.Width; }
        }

        /// <summary>
        /// Finds each cell's grid position and returns the width each column needs by the given
        /// measure of its cells (a spanning cell spreads what its columns lack evenly over them).
        /// </summary>
        private double[] MeasureColumns(Func<C1TableCellView, double> measure)
        {
            var grid = new C1TableHelper(Table, Table.BorderCollapse);
            CellGrid = grid;
            var widths = new double[grid.ColumnCount];
            var views = CellViews.ToDictionary(v => (C1TableCell)v.Element);
            var spans = new List<KeyValuePair<C1TableCellView, int>>();
            var seen = new HashSet<C1TableCell>();
            for (var row = 0; row < grid.RowCount; row++)
            {
                for (var col = 0; col < grid.ColumnCount; col++)
                {
                    var cell = grid[row, col];
                    C1TableCellView view;
                    if (cell == null || !seen.Add(cell) || !views.TryGetValue(cell, out view))
                        continue;
                    view.Row = row;
                    view.Column = col;
                    var spacing = grid.GetCellSpacing(Table.BorderCollapse, Table.BorderSpacing, row, col);
                    _spacing[view] = spacing;
                    var span = 1;
                    while (col + span < grid.ColumnCount && grid[row, col + span] == cell)
                        span++;
                    if (span == 1)
                        widths[col] = Math.Max(widths[col], measure(view) + spacing.Left + spacing.Right);
                    else
                        spans.Add(new KeyValuePair<C1TableCellView, int>(view, span));
                }
            }
            for (var col = 0; col < widths.Length && col < Table.Columns.Count; col++)
            {
                var width = Table.Columns[col].Width;
                if (width.UnitType == C1LengthUnitType.Pixel)
                    widths[col] = Math.Max(widths[col], width.Value);
            }
            foreach (var span in spans)
            {
                var view = span.Key;
                var spacing = _spacing[view];
                var need = measure(view) + spacing.Left + spacing.Right;
                var have = 0.0;
                for (var i = 0; i < span.Value; i++)
                    have += widths[view.Column + i];
                if (need > have)
                    for (var i = 0; i < span.Value; i++)
                        widths[view.Column + i] += (need - have) / span.Value;
            }
            return widths;
        }

        internal override void Layout(LayoutContext context)
        {
            // The cells' widths come from their laid out lines, so they are first laid out with
            // no limit on their width.
            MeasureColumns(c => 0);
            _measuring = true;
            foreach (var cell in CellViews)
            {
                cell.DeferredRelativeOrigin = CellOrigin(cell);
                cell.ValidLayout = false;
                cell.Layout(context);
            }
            _measuring = false;

            var minimum = MeasureColumns(c => c.MinimumWidth);
            var preferred = MeasureColumns(c => c.PreferredWidth);
            var grid = CellGrid;
            var available = GetAvailableSize(Origin.Y).Width - HorizontalSpacing;
            var tableWidth = Element.Width;
            if (tableWidth.IsAbsolute)
                available = Math.Min(available, tableWidth.Value);
            else if (tableWidth.UnitType == C1LengthUnitType.Percent && available < double.PositiveInfinity)
                available = available * tableWidth.Value / 100;

            // Columns shrink from their preferred width towards their minimum in proportion to
            // what each can give, and grow in proportion to their width when the table has a set
            // width larger than the content.
            var widths = (double[])preferred.Clone();
            var total = preferred.Sum();
            if (total > available)
            {
                var give = total - minimum.Sum();
                var excess = total - Math.Max(available, minimum.Sum());
                for (var i = 0; i < widths.Length; i++)
                    widths[i] = give > 0 ? preferred[i] - (preferred[i] - minimum[i]) * excess / give : minimum[i];
            }
            else if (!tableWidth.IsAuto && available < double.PositiveInfinity && total > 0)
            {
                for (var i = 0; i < widths.Length; i++)
                    widths[i] = widths[i] * available / total;
            }

            var spacingLeft = HorizontalSpacing / 2;
            _columns = new List<Column>();
            var left = spacingLeft;
            foreach (var width in widths)
            {
                var column = new Column { Left = left, CalcWidth = (int)Math.Round(width) };
                _columns.Add(column);
                left += column.CalcWidth;
            }

            // Rows are as tall as their tallest single-row cell; a cell spanning rows makes the
            // last of its rows taller when the rows are not tall enough for it.
            var heights = new double[grid.RowCount];
            var cells = CellViews.ToList();
            foreach (var cell in cells)
            {
                cell.DeferredRelativeOrigin = CellOrigin(cell);
                cell.ValidLayout = false;
                cell.Layout(context);
                var rowSpan = RowSpan(cell);
                var spacing = _spacing[cell];
                if (rowSpan == 1 && cell.Row < heights.Length)
                    heights[cell.Row] = Math.Max(heights[cell.Row], cell.DesiredSize.Height + spacing.Top + spacing.Bottom);
            }
            foreach (var cell in cells.Where(c => RowSpan(c) > 1))
            {
                var spacing = _spacing[cell];
                var last = Math.Min(cell.Row + RowSpan(cell), heights.Length) - 1;
                var have = 0.0;
                for (var i = cell.Row; i <= last; i++)
                    have += heights[i];
                var need = cell.DesiredSize.Height + spacing.Top + spacing.Bottom;
                if (need > have)
                    heights[last] += need - have;
            }
            _rows = new List<Row>();
            var spacingTop = Table.BorderCollapse ? 0 : Table.BorderSpacing.Height / 2;
            var top = spacingTop;
            for (var i = 0; i < heights.Length; i++)
            {
                var row = new Row { Top = top, CalcHeight = (int)Math.Ceiling(heights[i]) };
                _rows.Add(row);
                top += row.CalcHeight;
            }
            DesiredSize = new Size(left + spacingLeft, top + spacingTop);
        }

        private int RowSpan(C1TableCellView cell)
        {
            var span = 1;
            while (cell.Row + span < CellGrid.RowCount && CellGrid[cell.Row + span, cell.Column] == cell.Element)
                span++;
            return span;
        }

        private int ColumnSpan(C1TableCellView cell)
        {
            var span = 1;
            while (cell.Column + span < CellGrid.ColumnCount && CellGrid[cell.Row, cell.Column + span] == cell.Element)
                span++;
            return span;
        }

        private Func<Point> CellOrigin(C1TableCellView cell)
        {
            return () =>
            {
                var spacing = _spacing[cell];
                var left = cell.Column < _columns.Count ? _columns[cell.Column].Left : 0;
                var top = cell.Row < _rows.Count ? _rows[cell.Row].Top : 0;
                return new Point(left + spacing.Left, top + spacing.Top);
            };
        }

        /// <summary>
        /// A cell gets the width of the columns it spans (less its spacing); while rows are being
        /// measured its height is open.
        /// </summary>
        internal override Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            var cell = child as C1TableCellView;
            if (_measuring && cell != null)
                return new Size(double.PositiveInfinity, double.PositiveInfinity);
            if (cell == null || CellGrid == null || cell.Column >= _columns.Count)
                return base.GetChildAvailableSize(child, height);
            var spacing = _spacing[cell];
            return new Size(Math.Max(0, SpannedWidth(cell) - spacing.Left - spacing.Right), double.PositiveInfinity);
        }

        /// <summary>
        /// A cell's container is the area of the columns and rows it spans (less its spacing), so
        /// its background fills the row and its content can be aligned vertically.
        /// </summary>
        internal override Size GetChildContainerSize(C1TextElementView child, double height)
        {
            var cell = child as C1TableCellView;
            if (cell == null || CellGrid == null || cell.Column >= _columns.Count || cell.Row >= _rows.Count)
                return base.GetChildContainerSize(child, height);
            var spacing = _spacing[cell];
            var rowHeight = 0.0;
            for (var i = cell.Row; i < cell.Row + RowSpan(cell) && i < _rows.Count; i++)
                rowHeight += _rows[i].CalcHeight;
            return new Size(Math.Max(0, SpannedWidth(cell) - spacing.Left - spacing.Right), Math.Max(0, rowHeight - spacing.Top - spacing.Bottom));
        }

        private double SpannedWidth(C1TableCellView cell)
        {
            var width = 0.0;
            for (var i = cell.Column; i < cell.Column + ColumnSpan(cell) && i < _columns.Count; i++)
                width += _columns[i].CalcWidth;
            return width;
        }

        private C1TableCellView CellAt(Point point)
        {
            C1TableCellView nearest = null;
            var distance = double.PositiveInfinity;
            foreach (var cell in CellViews)
            {
                var origin = cell.Origin;
                var size = GetChildContainerSize(cell, origin.Y);
                var dx = point.X < origin.X ? origin.X - point.X : Math.Max(0, point.X - origin.X - size.Width);
                var dy = point.Y < origin.Y ? origin.Y - point.Y : Math.Max(0, point.Y - origin.Y - size.Height);
                if (dx + dy < distance)
                {
                    distance = dx + dy;
                    nearest = cell;
                }
            }
            return nearest;
        }

        private C1TableCellView CellOf(C1TextPointer position)
        {
            for (var element = position.Element; element != null && element != Element; element = element.Parent)
            {
                if (element is C1TableCell && element.Parent != null && element.Parent.Parent != null && element.Parent.Parent.Parent == Element)
                    return ViewManager.GetView(element) as C1TableCellView;
            }
            return null;
        }

        internal override C1TextPointer GetPositionFromPoint(Point point)
        {
            var cell = CellAt(point);
            return cell == null ? Element.ContentStart : cell.GetPositionFromPoint(point);
        }

        internal override C1TextElement GetElementFromPoint(Point point)
        {
            var cell = CellAt(point);
            return cell == null ? Element : cell.GetElementFromPoint(point);
        }

        internal override Rect GetRectFromPosition(C1TextPointer position)
        {
            var cell = CellOf(position);
            return cell == null ? new Rect(Origin, new Size(0, DesiredSize.Height)) : cell.GetRectFromPosition(position);
        }

        internal override C1Line GetLine(C1TextPointer position)
        {
            var cell = CellOf(position);
            return cell == null ? null : cell.GetLine(position);
        }

        /// <summary>
        /// Moves within the cell's lines; past its first or last line the position leaves the
        /// table before or after it.
        /// </summary>
        internal override C1TextPointer GetPositionInNextLine(LogicalDirection dir, C1TextPointer position, float xCoord)
        {
            var cell = CellOf(position);
            if (cell == null)
                return position;
            var next = cell.GetPositionInNextLine(dir, position, xCoord);
            if (next != null && next != position)
                return next;
            return dir == LogicalDirection.Forward ? Element.ContentEnd.GetPositionAtOffset(1) : Element.ContentStart.GetPositionAtOffset(-1);
        }
    }
}
