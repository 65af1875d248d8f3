/*
 * Presents one table cell by wrapping its content in a flow view inside a box view, then laying it
 * out, aligning it vertically and painting its background and border. The constructor makes the
 * box the only internal child, so every `First(Children)` call here returns that box. Layout is
 * cached and only redone when the layout is invalidated or the available size changes. Vertical
 * alignment is applied afterwards through the deferred origin callback. The painted `Border` is
 * cached per presenter and per layout generation. `UpdateBox` runs before every width query and
 * layout so the box follows the enclosing table's border-collapse setting.
 */
namespace C1.Phone.RichTextBox {
    public class C1TableCellView : C1TextElementView {
        private C1BoxView _box;
        private System.Windows.Point _borderPosition;
        internal int Row;
        internal int Column;
        internal bool ValidLayout;
        internal System.Windows.Size AvailableSize;
        /// <summary>
        /// Cache keyed by presenter: the uint is the layout generation the `Border` was built for,
        /// and the `Border` is null when there is nothing visible to draw, so that result is cached
        /// too.
        /// </summary>
        private System.Collections.Generic.Dictionary<global::C1.Phone.RichTextBox.C1RichTextPresenterSource, System.Collections.Generic.KeyValuePair<uint, System.Windows.Controls.Border>> _borders = new System.Collections.Generic.Dictionary<global::C1.Phone.RichTextBox.C1RichTextPresenterSource, System.Collections.Generic.KeyValuePair<uint, System.Windows.Controls.Border>>();
        public C1TableCellView(global::C1.Phone.RichTextBox.C1RichTextViewManager viewManager, global::C1.Phone.RichTextBox.Documents.C1TextElement element) : base(viewManager, element) {
            this.Content = new global::C1.Phone.RichTextBox.C1FlowView(viewManager, element);
            this._box = new global::C1.Phone.RichTextBox.C1BoxView(this.Content){ Expand = false };
            this.AddInternalChild(this._box);
            this.UpdateBox();
        }
        internal override double MinimumWidth {
            get {
                this.UpdateBox();
                return System.Linq.Enumerable.First<C1TextElementView>(this.Children).MinimumWidth;
            }
        }
        internal override double PreferredWidth {
            get {
                this.UpdateBox();
                return System.Linq.Enumerable.First<C1TextElementView>(this.Children).PreferredWidth;
            }
        }
        internal override void Layout(LayoutContext context) {
            System.Windows.Size a = this.GetAvailableSize(this.Origin.Y);
            // Returns early only while the layout is still valid and the size is unchanged;
            // `InvalidateLayout` clears `ValidLayout` to force a rerun.
            if (this.ValidLayout && a == this.AvailableSize) { return; }
            this.AvailableSize = a;
            this.UpdateBox();
            C1TextElementView b = System.Linq.Enumerable.First<C1TextElementView>(this.Children);
            b.Layout(context);
            // The origin is supplied as a delegate rather than a value, so vertical alignment can
            // use the container height once it is known.
            b.DeferredRelativeOrigin = this.CalcChildOrigin;
            DesiredSize = b.DesiredSize;
            this.ValidLayout = true;
        }
        internal override System.Windows.Size GetChildAvailableSize(C1TextElementView child, double height) {
            // At the cell's own top edge, children get the size cached by `Layout`; any other
            // height is resolved by the base view.
            if (height == this.Origin.Y) { return AvailableSize; }
            return base.GetChildAvailableSize(child, height);
        }
        private System.Windows.Point CalcChildOrigin() {
            C1TextElementView a = System.Linq.Enumerable.First<C1TextElementView>(this.Children);
            // When the first child's element is the table cell itself, its `Content` is used
            // instead, so alignment measures the inner content's height.
            if (a.Element is global::C1.Phone.RichTextBox.Documents.C1TableCell) { a = a.Content; }
            double height, h;
            switch (Element.VerticalAlignment) {
                case global::C1.Phone.RichTextBox.Documents.C1VerticalAlignment.Middle:
                    System.Windows.Size containerSize = GetContainerSize(Origin.Y);
                    height = containerSize.Height;
                    // Centres only when the container fits in the available height; for example,
                    // height 100 and content 40 give round(60/2) = 30. Otherwise it falls through
                    // to (0,0).
                    if (height <= AvailableSize.Height) {
                        return new System.Windows.Point(
                            0d,
                            System.Math.Max(System.Math.Round((height - a.DesiredSize.Height) / 2d), 0d));
                    }
                    break;
                case global::C1.Phone.RichTextBox.Documents.C1VerticalAlignment.Bottom:
                    System.Windows.Size gCS = GetContainerSize(Origin.Y);
                    h = gCS.Height;
                    if (h <= AvailableSize.Height) {
                        // Bottom alignment: 100 - 40 = 60; `Max` keeps the offset at 0 when the
                        // content is taller than the container.
                        return new System.Windows.Point(0d, System.Math.Max(h - a.DesiredSize.Height, 0d));
                    }
                    break;
            }
            // Top alignment, any other alignment, and containers taller than the available height
            // all place the content at the cell's origin.
            return new System.Windows.Point();
        }
        internal override double InvalidateLayout(global::C1.Phone.RichTextBox.Documents.C1TextRange range) {
            this.ValidLayout = false;
            return base.InvalidateLayout(range);
        }
        internal override void PaintOverride(C1PaintingContext context) {
            System.Collections.Generic.KeyValuePair<uint, System.Windows.Controls.Border> border;
            if (!this._borders.TryGetValue(context.Presenter, out border) || border.Key != this.ViewManager.LayoutGeneration) {
                System.Windows.Controls.Border b = null;
                System.Type[] backgroundViewTypes = new System.Type[] {
                    typeof (global::C1.Phone.RichTextBox.C1TableCellView),
                    typeof (global::C1.Phone.RichTextBox.C1TableRowView),
                    typeof (global::C1.Phone.RichTextBox.C1TableView)
                };
                System.Windows.Media.Brush background = null;
                // Walks up from the cell while each view is a cell, row or table view and no brush
                // has been found yet. A non-null brush on the cell's element wins over the row's.
                for (C1TextElementView backgroundView = this; backgroundView != null && background == null && System.Linq.Enumerable.Contains(backgroundViewTypes, backgroundView.GetType()); backgroundView = backgroundView.Parent) {
                    C1TableView ctv = backgroundView as C1TableView;
                    if (ctv != null) {
                        // At the table, the column's background is used only if this column index
                        // exists; the walk then stops either way.
                        if (ctv.Table.Columns.Count > this.Column) { background = ctv.Table.Columns[this.Column].Background; }
                        break;
                    }
                    background = backgroundView.Element.Background;
                }
                // With collapsed table borders the box is padding-only, so the cell draws no
                // border brush or thickness of its own.
                System.Windows.Media.Brush borderBrush = this._box.PaddingOnly ? null : this.Element.BorderBrush;
                System.Windows.Thickness borderThickness = (this._box.PaddingOnly ? new System.Windows.Thickness() : Extensions.MakePositive(this.Element.BorderThickness));
                if (Extensions.IsVisible(background) || (Extensions.IsVisible(borderBrush) && borderThickness != new System.Windows.Thickness())) {
                    System.Windows.Size gCS = GetContainerSize(Origin.Y);
                    System.Windows.Thickness margin = Extensions.MakePositive(this.Element.Margin);
                    b = new System.Windows.Controls.Border() {
                        BorderThickness = borderThickness,
                        BorderBrush = borderBrush,
                        Background = background,
                        Width = System.Math.Max(0d, gCS.Width - margin.Left - margin.Right),
                        Height = System.Math.Max(0d, gCS.Height - margin.Top - margin.Bottom)
                    };
                    // This position is shared by all presenters and is only rewritten when a
                    // visible `Border` is built.
                    this._borderPosition = new System.Windows.Point(this.Origin.X + margin.Left, this.Origin.Y + margin.Top);
                }
                border = new System.Collections.Generic.KeyValuePair<uint, System.Windows.Controls.Border>(this.ViewManager.LayoutGeneration, b);
                this._borders[context.Presenter] = border;
            }
            if (border.Value != null) {
                context.Presenter.Paint(this._borderPosition.X, this._borderPosition.Y, true, border.Value);
            }
            // The content is painted after the border on every call, whether or not a border
            // exists.
            this.Content.Paint(context);
        }
        private void UpdateBox() {
            C1.Phone.RichTextBox.Documents.C1TextElement te = this.Element.Parent;
            // Climbs through rows and row groups only; it stops at a table or at any other kind of
            // element.
            while (te != null && !(te is global::C1.Phone.RichTextBox.Documents.C1Table) && (te is global::C1.Phone.RichTextBox.Documents.C1TableRow || te is global::C1.Phone.RichTextBox.Documents.C1TableRowGroup)) {
                te = te.Parent;
            }
            global::C1.Phone.RichTextBox.Documents.C1Table t = te as global::C1.Phone.RichTextBox.Documents.C1Table;
            this._box.PaddingOnly = t != null && t.BorderCollapse;
        }
    }
}
