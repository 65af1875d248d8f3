using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// A tree of <see cref="C1TreeViewItem"/>s, drawn with lines between the items.
    /// </summary>
    public class C1TreeView : TreeView
    {
        public static readonly DependencyProperty ShowLinesProperty = DependencyProperty.Register("ShowLines", typeof(bool), typeof(C1TreeView), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Gets or sets whether lines join the items to their parents.
        /// </summary>
        public bool ShowLines
        {
            get { return (bool)GetValue(ShowLinesProperty); }
            set { SetValue(ShowLinesProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TreeViewItem;
        }
    }

    /// <summary>
    /// An item of a <see cref="C1TreeView"/>.
    /// </summary>
    public class C1TreeViewItem : TreeViewItem
    {
        public C1TreeViewItem()
        {
            DefaultStyleKey = typeof(C1TreeViewItem);
        }

        /// <summary>
        /// Gets whether the item is the last of its parent's items.
        /// </summary>
        public bool IsLast
        {
            get
            {
                var parent = ItemsControl.ItemsControlFromItemContainer(this);
                return parent == null || parent.ItemContainerGenerator.IndexFromContainer(this) == parent.Items.Count - 1;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TreeViewItem;
        }
    }

    /// <summary>
    /// The button that expands and collapses a <see cref="C1TreeViewItem"/>.
    /// </summary>
    public class C1TreeViewExpandButton : ToggleButton
    {
        public C1TreeViewExpandButton()
        {
            DefaultStyleKey = typeof(C1TreeViewExpandButton);
            Focusable = false;
        }
    }

    /// <summary>
    /// The panel that stacks the child items of a tree item, below the header and indented by
    /// <see cref="Indent"/>.
    /// </summary>
    public class C1TreeViewPanel : StackPanel
    {
        public static readonly DependencyProperty IndentProperty = DependencyProperty.Register("Indent", typeof(double), typeof(C1TreeViewPanel), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Indent
        {
            get { return (double)GetValue(IndentProperty); }
            set { SetValue(IndentProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(new Size(Math.Max(0, constraint.Width - Indent), constraint.Height));
            return new Size(size.Width + Indent, size.Height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double y = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(Indent, y, Math.Max(0, arrangeSize.Width - Indent), child.DesiredSize.Height));
                y += child.DesiredSize.Height;
            }
            return arrangeSize;
        }
    }

    /// <summary>
    /// The lines on the left of a tree item: one line through each ancestor level whose item has
    /// siblings below, then the line that joins this item to its parent.
    /// </summary>
    public class C1TreeViewLinePanel : Panel
    {
        public static readonly DependencyProperty IndentProperty = DependencyProperty.Register("Indent", typeof(double), typeof(C1TreeViewLinePanel), new FrameworkPropertyMetadata(16.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public double Indent
        {
            get { return (double)GetValue(IndentProperty); }
            set { SetValue(IndentProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(Indent, availableSize.Height));
            }
            return new Size(Indent, 0);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(0, 0, Indent, finalSize.Height));
            }
            return finalSize;
        }
    }

    /// <summary>
    /// The line that joins a tree item to its parent: down the middle of the indent (to the
    /// middle of the header only for the last item) and across to the header.
    /// </summary>
    public class C1TreeViewLine : FrameworkElement
    {
        public static readonly DependencyProperty IsLastProperty = DependencyProperty.Register("IsLast", typeof(bool), typeof(C1TreeViewLine), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register("HeaderHeight", typeof(double), typeof(C1TreeViewLine), new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(C1TreeViewLine), new FrameworkPropertyMetadata(Brushes.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsLast
        {
            get { return (bool)GetValue(IsLastProperty); }
            set { SetValue(IsLastProperty, value); }
        }

        public double HeaderHeight
        {
            get { return (double)GetValue(HeaderHeightProperty); }
            set { SetValue(HeaderHeightProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(Stroke, 1) { DashStyle = DashStyles.Dot };
            double x = Math.Floor(ActualWidth / 2) + 0.5;
            double middle = Math.Floor(HeaderHeight / 2) + 0.5;
            drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, IsLast ? middle : ActualHeight));
            drawingContext.DrawLine(pen, new Point(x, middle), new Point(ActualWidth, middle));
        }
    }

    /// <summary>
    /// Presents items and the items under them as a list of menu items whose sub-items open to
    /// the side.
    /// </summary>
    public class C1HierarchicalPresenter : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem || item is C1Separator;
        }
    }
}

namespace FennoRa
{
    /// <summary>
    /// A list of menu items that stands as the content of a drop-down, as a context menu would
    /// show them.
    /// </summary>
    public class C1MenuList : C1HierarchicalPresenter
    {
    }
}
