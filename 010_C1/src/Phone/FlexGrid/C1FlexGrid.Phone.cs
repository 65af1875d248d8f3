using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace C1.Phone.FlexGrid
{
    // the phone grid's settings that the FennoRa grid lacks: the scroll bars' visibility, the
    // limits of row and column sizes, and keeping the current cell in view
    public partial class C1FlexGrid
    {
        /// <summary>Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property.</summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1FlexGrid), new PropertyMetadata(ScrollBarVisibility.Auto, (d, e) => ((C1FlexGrid)d).UpdateScrollBars()));
        /// <summary>Gets or sets when the horizontal scroll bar is shown (Auto: when the columns are wider than the grid).</summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.</summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1FlexGrid), new PropertyMetadata(ScrollBarVisibility.Auto, (d, e) => ((C1FlexGrid)d).UpdateScrollBars()));
        /// <summary>Gets or sets when the vertical scroll bar is shown (Auto: when the rows are taller than the grid).</summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>Gets or sets whether the grid scrolls the current cell into view when its rows are loaded again (after a sort, a filter or a change of the data).</summary>
        public bool KeepCurrentVisible { get; set; }

        /// <summary>Gets or sets the smallest width of a column.</summary>
        public double MinColumnWidth
        {
            get { return Columns.MinSize; }
            set { Columns.MinSize = value; }
        }

        /// <summary>Gets or sets the largest width of a column (zero or less: no limit).</summary>
        public double MaxColumnWidth
        {
            get { return Columns.MaxSize; }
            set { Columns.MaxSize = value; }
        }

        /// <summary>Gets or sets the smallest height of a row.</summary>
        public double MinRowHeight
        {
            get { return Rows.MinSize; }
            set { Rows.MinSize = value; }
        }

        /// <summary>Gets or sets the largest height of a row (zero or less: no limit).</summary>
        public double MaxRowHeight
        {
            get { return Rows.MaxSize; }
            set { Rows.MaxSize = value; }
        }

        // shows or hides the scroll bars as their visibility settings say (Auto keeps what the
        // scroll range decided)
        void ApplyScrollBarVisibility()
        {
            Apply(_sbV, VerticalScrollBarVisibility);
            Apply(_sbH, HorizontalScrollBarVisibility);
        }

        static void Apply(ScrollBar sb, ScrollBarVisibility visibility)
        {
            if (visibility == ScrollBarVisibility.Visible)
            {
                sb.Visibility = Visibility.Visible;
            }
            else if (visibility != ScrollBarVisibility.Auto)
            {
                sb.Visibility = Visibility.Collapsed;
            }
        }
    }
}
