/*
 * Wraps the cell's content in a flow view inside a box view, lays that box out against the size
 * available at the cell's top, and paints a background and border rectangle under it. Layout
 * results are reused while ValidLayout is set and the available size is unchanged, and
 * InvalidateLayout clears the flag. Before width queries and layout, the box's PaddingOnly flag is
 * refreshed from the enclosing table's BorderCollapse. Painted borders are cached per presenter
 * and rebuilt whenever the view manager's layout generation changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FennoRa.RichTextBox.Documents;

using IOEditor = FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Represents a rich text element that defines the content for a single table cell.
    /// </summary>
    public class C1TableCellView : C1TextElementView
    {
        private C1BoxView _box;
        /// <summary>
        /// Per-presenter cache whose key is the layout generation the Border was built for; a null
        /// Border records that nothing needs drawing for that generation.
        /// </summary>
        private Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>> _borders = new Dictionary<C1RichTextPresenterSource, KeyValuePair<uint, Border>>();
        /// <summary>
        /// Top-left corner of the border rectangle, set when a Border is built; one value is shared
        /// by all presenters.
        /// </summary>
        private Point _borderPosition;

        internal int Row;      // the row index of this table cell
        internal int Column;   // the column index of this table cell
        internal bool ValidLayout;
        internal Size AvailableSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TableCellView" /> class.
        /// </summary>
        public C1TableCellView(C1RichTextViewManager viewManager, C1TextElement element)
            : base(viewManager, element)
        {
            Content = new C1FlowView(viewManager, element);
            _box = new C1BoxView(Content) { Expand = false };
            AddInternalChild(_box);
            // Sets PaddingOnly at construction so the box reflects collapsed-border mode before
            // any width query or layout.
            UpdateBox();
        }

        internal override double MinimumWidth
        {
            get
            {
                // Refreshed on every query because the table's BorderCollapse setting can change,
                // and the box's widths depend on PaddingOnly.
                UpdateBox();
                return Children.First().MinimumWidth;
            }
        }

        internal override double PreferredWidth
        {
            get
            {
                UpdateBox();
                return Children.First().PreferredWidth;
            }
        }

        internal override void Layout(LayoutContext context)
        {
            Size size = GetAvailableSize(Origin.Y);

            // Layout is skipped only if nothing has invalidated it and the size at Origin.Y is the
            // same as last time; for example, a column width change produces a new size and forces
            // a relayout.
            if (ValidLayout && size == AvailableSize)
                return; // current layout is valid

            AvailableSize = size;
            UpdateBox();

            C1TextElementView child = Children.First();

            child.Layout(context);
            // The child's origin is computed later through CalcChildOrigin, once the container
            // height for vertical alignment is known.
            child.DeferredRelativeOrigin = CalcChildOrigin;
            DesiredSize = child.DesiredSize;
            ValidLayout = true;

        }

        internal override Size GetChildAvailableSize(C1TextElementView child, double height)
        {
            // A child asking at the cell's own top gets the size cached by Layout; any other
            // height falls back to the base lookup.
            if (height == Origin.Y)
                return AvailableSize;

            return base.GetChildAvailableSize(child, height);
        }

        private Point CalcChildOrigin()
        {
            C1TextElementView target = Children.First();

            if (target.Element is IOEditor.C1TableCell)
                target = target.Content; // C1FlowView

            double top, height;

            switch (Element.VerticalAlignment)
            {
                case C1VerticalAlignment.Middle:
                    height = GetContainerSize(Origin.Y).Height;
                    // Middle example: container height 100 and content 40 give round(60/2) = 30;
                    // content taller than the container clamps to 0. Alignment applies only when
                    // the container height does not exceed the available height.
                    if (height <= AvailableSize.Height)
                        return new Point(0, Math.Max(Math.Round((height - target.DesiredSize.Height) / 2), 0));
                    break;
                case C1VerticalAlignment.Bottom:
                    top = GetContainerSize(Origin.Y).Height;
                    if (top <= AvailableSize.Height)
                        return new Point(0, Math.Max(top - target.DesiredSize.Height, 0));
                    break;
            }

            // Top alignment, or a container taller than the available height, leaves the content
            // at the cell origin.
            return default(Point); // no op
        }

        internal override double InvalidateLayout(IOEditor.C1TextRange range)
        {
            ValidLayout = false;
            return base.InvalidateLayout(range);
        }

        internal override void PaintOverride(C1PaintingContext context)
        {
            KeyValuePair<uint, Border> border;

            // Rebuilds when this presenter has no cached border or the cached one is from an older
            // layout generation.
            if (!_borders.TryGetValue(context.Presenter, out border) || border.Key != ViewManager.LayoutGeneration)
            {
                Border border2 = null;
                var targetTypes = new[] { typeof(C1TableCellView), typeof(C1TableRowView), typeof(C1TableView) };
                var background = default(Brush);
                
                // Walks from the cell to the row to the table, stopping at the first non-null
                // background or at any ancestor of another view type. At the table, the column
                // background for this cell's Column ends the walk.
                for (C1TextElementView item = this; item != null && background == null && targetTypes.Contains(item.GetType()); item = item.Parent)
                {
                    var tv = item as C1TableView;

                    if (tv != null)
                    {
                        if (tv.Table.Columns.Count <= Column)
                            break; // out of range

                        background = tv.Table.Columns[Column].Background;
                        break;
                    }

                    background = item.Element.Background;
                }

                // In collapsed mode the cell draws no border of its own, only its background.
                var borderBrush = _box.PaddingOnly ? null : Element.BorderBrush; // collapsed-border
                var borderThickness = _box.PaddingOnly ? new Thickness() : Element.BorderThickness.MakePositive();

                if (background.IsVisible() || (borderBrush.IsVisible() && borderThickness != default(Thickness)))
                {
                    var size = GetContainerSize(Origin.Y);
                    var margin = Element.Margin.MakePositive();

                    border2 = new Border
                    {
                        BorderThickness = borderThickness,
                        BorderBrush = borderBrush,
                        Background = background,
                        Width = Math.Max(0, size.Width - margin.Left - margin.Right),
                        Height = Math.Max(0, size.Height - margin.Top - margin.Bottom)
                    };

                    _borderPosition = new Point(Origin.X + margin.Left, Origin.Y + margin.Top);
                }

                // A null Border is cached too, so later paints in the same generation skip the
                // search.
                border = new KeyValuePair<uint, Border>(ViewManager.LayoutGeneration, border2);
                _borders[context.Presenter] = border;
            }

            if (border.Value != null)
                context.Presenter.Paint(_borderPosition.X, _borderPosition.Y, true, border.Value);

            Content.Paint(context);
        }

        private void UpdateBox()
        {
            IOEditor.C1TextElement item = Element.Parent;

            // Climbs past row and row-group elements to the nearest table. Any other ancestor
            // stops the climb, leaving table null and PaddingOnly false.
            while (item != null && !(item is IOEditor.C1Table) && (item is IOEditor.C1TableRow || item is IOEditor.C1TableRowGroup))
                item = item.Parent;

            IOEditor.C1Table table = item as IOEditor.C1Table;

            _box.PaddingOnly = (table != null && table.BorderCollapse); // collapsed mode?
        }
    }
}
