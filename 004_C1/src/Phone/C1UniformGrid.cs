using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    public class C1UniformGrid : Panel
    {
        /// <summary>
        /// Pixel span of one column or row: First is the offset and Second the length.
        /// </summary>
        internal struct IntTuple
        {
            public int First { get; set; }
            public int Second { get; set; }
        }

        /// <summary>
        /// {0} is the rejected value and {1} the property name.
        /// </summary>
        const string InvalidArgumentMessage = "'{0}' is not a valid value for property '{1}'.";

        private int _columns = 0;
        private int _rows = 0;

        #region Columns

        /// <summary>
        ///  Gets or sets the number of columns in the grid.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetColumnsValue(value); }
        }

        /// <summary>
        /// Identifies the Columns dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(
                "Columns",
                typeof(int),
                typeof(C1UniformGrid),
                new PropertyMetadata(0, OnColumnsPropertyChanged));

        #endregion Columns

        #region Rows

        /// <summary>
        ///  Gets or sets the number of rows in the grid.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetRowsValue(value); }
        }

        /// <summary>
        /// Identifies the Rows dependency property.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register(
                "Rows",
                typeof(int),
                typeof(C1UniformGrid),
                  new PropertyMetadata(0, OnRowsPropertyChanged));

        #endregion Rows

        #region FirstColumn

        /// <summary>
        ///  Gets or sets the number of the column in which the first child should start from.
        /// </summary>
        public int FirstColumn
        {
            get { return (int)GetValue(FirstColumnProperty); }
            set { SetFirstColumnValue(value); }
        }

        /// <summary>
        /// Identifies the FirstColumn dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstColumnProperty =
            DependencyProperty.Register(
                "FirstColumn",
                typeof(int),
                typeof(C1UniformGrid),
                new PropertyMetadata(0, OnFirstColumnPropertyChanged));

        #endregion FirstColumn

        /// <summary>
        /// Initializes a new instance of the <see cref="C1UniformGrid"/> class.
        /// </summary>
        public C1UniformGrid()
        {
            SetCustomDefaultValues();
        }

        private static void OnColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1UniformGrid source = d as C1UniformGrid;
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            // A shape change needs a new measure, which recomputes _rows and _columns before the
            // next arrange.
            if (newValue != oldValue)
            {
                source.InvalidateMeasure();
            }
        }

        private static void OnRowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1UniformGrid source = d as C1UniformGrid;
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (newValue != oldValue)
            {
                source.InvalidateMeasure();
            }
        }

        private static void OnFirstColumnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1UniformGrid source = d as C1UniformGrid;
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            if (newValue != oldValue)
            {
                source.InvalidateMeasure();
            }
        }

        private void SetRowsValue(int newValue)
        {
            // Negative values throw ArgumentException. The registered metadata has no check of its
            // own, so only this setter rejects them.
            if (newValue >= 0)
            {
                SetValue(RowsProperty, newValue);
            }
            else
            {
                Throw(newValue, "Rows");
            }
        }

        private void SetColumnsValue(int newValue)
        {
            if (newValue >= 0)
            {
                SetValue(ColumnsProperty, newValue);
            }
            else
            {
                Throw(newValue, "Columns");
            }
        }

        private void SetFirstColumnValue(int newValue)
        {
            if (newValue >= 0)
            {
                SetValue(FirstColumnProperty, newValue);
            }
            else
            {
                Throw(newValue, "FirstColumn");
            }
        }

        private static void Throw(int value, string propName)
        {
            throw new ArgumentException(String.Format(InvalidArgumentMessage,
                       value.ToString(), propName));
        }

        private void SetCustomDefaultValues()
        {
        }

        //Measure the child elements given a certain constraint size.
        //Business implementation may include ordering choice if 
        //rows or columns is unspecified
        protected override Size MeasureOverride(Size constraint)
        {
            UpdateRowsColums();

            // An infinite constraint yields infinite cells, letting children size to their
            // content.
            double cellWidth =  constraint.Width / _columns;
            double cellHeight = constraint.Height / _rows;

            if (UseLayoutRounding)
            {
                // Layout rounding truncates to whole pixels. Infinity and NaN are kept as they
                // are, because casting them to int has no meaningful result.
                cellWidth = double.IsInfinity(cellWidth) || double.IsNaN(cellWidth) ? cellWidth : (int)cellWidth;
                cellHeight = double.IsInfinity(cellHeight) || double.IsNaN(cellHeight) ? cellHeight : (int)cellHeight;
            }
            
            Size cellSize = new Size(
                  cellWidth
                , cellHeight);

            double maxWidth = 0;
            double maxHeight = 0;

            UIElementCollection children = Children;

            for (int i = 0, count = children.Count; i < count; i++)
            {
                UIElement child = children[i];
                // Collapsed children are not measured and do not affect the cell size.
                if (child.Visibility != Visibility.Collapsed)
                {
                    child.Measure(cellSize);
                    maxWidth = Math.Max(maxWidth, child.DesiredSize.Width);
                    maxHeight = Math.Max(maxHeight, child.DesiredSize.Height);
                }
            }

            // The desired size is the largest child times the cell count per axis. For example, a
            // widest child of 40 over 3 columns asks for 120.
            return new Size(
                  (int)(maxWidth * _columns)
                , (int)(maxHeight * _rows)
             );
        }

        //Arrange child elements based on the size determined in MeasureOverride
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Relies on _rows and _columns from the preceding measure pass. Cell sizes are
            // truncated to whole pixels, and the leftover pixels are handed out one at a time
            // below.
            int cellHeight = (int)(arrangeSize.Height / _rows);
            int cellWidth = (int)(arrangeSize.Width / _columns);

            List<IntTuple> colCoords = new List<IntTuple>();
            int colOffset = 0;

            // This is the share of a leftover pixel per column. A column gets one extra pixel each
            // time the running total passes 1. For example, 110 over 4 columns gives a base of 27
            // and a step of 0.5, so the widths are 27, 27, 28, 27.
            double step = (arrangeSize.Width - _columns * cellWidth) / _columns;
            double acc = 0;
            // Define columns
            for (int i = 0; i < _columns; i++)
            {
                acc += step;

                IntTuple pair = new IntTuple();
                pair.First = colOffset;
                if (acc > 1)
                {
                    pair.Second = cellWidth + 1;
                    acc--;
                }
                else
                {
                    pair.Second = cellWidth;
                }
                colCoords.Add(pair);
                colOffset += pair.Second;
            }

            List<IntTuple> rowCoords = new List<IntTuple>();
            // The height remainder is spread over the rows the same way.
            step = (arrangeSize.Height - _rows * cellHeight) / _rows;
            acc = 0;
            int rowOffset = 0;
            // Define rows
            for (int i = 0; i < _rows; i++)
            {
                acc += step;

                IntTuple pair = new IntTuple();
                pair.First = rowOffset;
                if (acc > 1)
                {
                    pair.Second = cellHeight + 1;
                    acc--;
                }
                else
                {
                    pair.Second = cellHeight;
                }
                rowCoords.Add(pair);
                rowOffset += pair.Second;
            }

            // Only the first row starts at FirstColumn. It falls back to 0 when it exceeds Columns
            // or lands outside the effective column count, which matches the offset measure used
            // when deriving the rows.
            int j = FirstColumn > Columns ? 0 : FirstColumn;

            if (j >= _columns)
            {
                j = 0;
            }

            int rowIndex = 0;
            // Position each child element
            foreach (UIElement child in Children)
            {
                // Collapsed children take no cell, so the next visible child fills that slot.
                if (child.Visibility != Visibility.Collapsed)
                {
                    IntTuple col = colCoords[j];
                    IntTuple row = rowCoords[rowIndex];

                    child.Arrange(new Rect(
                        col.First,
                        row.First,
                        col.Second,
                        row.Second));

                    j++;

                    // The next child wraps to the next row at column 0.
                    if (j == _columns)
                    {
                        rowIndex++;
                        j = 0;
                    }
                }
            }

            return arrangeSize;
        }


        /// <summary>
        /// Resolves the effective grid shape into _rows and _columns from Rows, Columns,
        /// FirstColumn and the children. Measure and arrange size their cells from these fields.
        /// </summary>
        private void UpdateRowsColums()
        {
            _columns = this.Columns;
            _rows = this.Rows;

            int startColumn = this.FirstColumn;

            // A start column outside the grid falls back to 0. With Columns at 0, any non-negative
            // start falls back.
            if (startColumn >= _columns)
            {
                startColumn = 0;
            }

            int visibleChildrenCount = 0;
            UIElementCollection children = Children;
            int count = children.Count;
            for (int i = 0; i < count; i++)
            {
                if (children[i].Visibility != Visibility.Collapsed)
                {
                    visibleChildrenCount++;
                }
            }

            // Both are set, but the cells after the starting offset cannot hold every child; this
            // count includes collapsed ones. The row count is dropped and rederived from the
            // columns below.
            if ((_rows > 0) && (_columns > 0) && ((_rows * _columns - startColumn) < count))
            {
                _rows = 0;
            }

            // A zero dimension is derived here. Counting at least one child keeps every result at
            // 1 or more, so the divisions in measure and arrange never divide by zero.
            if ((_rows <= 0) || (_columns <= 0))
            {
                if (visibleChildrenCount == 0)
                {
                    visibleChildrenCount = 1;
                }

                if (_rows <= 0)
                {
                    if (_columns > 0)
                    {
                        // This is the ceiling of (visible + startColumn) / columns. For example, 7
                        // children, a start of 2 and 3 columns give 11 / 3 = 3 rows.
                        _rows = (visibleChildrenCount + startColumn + _columns - 1) / _columns;
                    }
                    else
                    {
                        // When neither is set, the grid is the smallest square holding the
                        // children. For example, 7 gives a truncated root of 2, bumped to 3, so
                        // the grid is 3 x 3.
                        _rows = (int)Math.Sqrt(visibleChildrenCount);
                        if ((_rows * _rows) < visibleChildrenCount)
                        {
                            _rows++;
                        }
                        _columns = _rows;
                    }
                }
                else if (_columns <= 0)
                {
                    // This is the ceiling of visible / rows. For example, 7 children over 2 rows
                    // give 4 columns.
                    _columns = (visibleChildrenCount + _rows - 1) / _rows;
                }
            }
        }
    }
}
