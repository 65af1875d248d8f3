/*
 * Supplies the drag-and-drop overlay and the group chips for a grid's group panel. DragDropManager
 * is a transparent overlay that, once opened, adds itself to the outermost Panel above its owner
 * and takes the mouse capture. It draws a source rectangle and a target rectangle, raises Dragging
 * on each mouse move and Dropped on left-button up, and closes on capture loss or Escape.
 * GroupMarker is a chip for one PropertyGroupDescription with a label, an optional sort triangle
 * and an "x" button. A click on the "x" calls RemoveGroup, a click elsewhere calls SortGroup, and
 * a move past a small threshold while pressed calls StartDraggingGroup on the owning panel.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Stays collapsed until DoDragDrop opens it, then covers the root panel and draws its two
    /// indicator borders in root-panel coordinates.
    /// </summary>
    internal class DragDropManager : Grid
    {
        private FrameworkElement _owner, _focus;
        private Border _source, _target;
        /// <summary>
        /// Only the RGB channels are used: UpdateIndicatorColor replaces the alpha with 192 for
        /// borders and 64 for fills.
        /// </summary>
        private Color _clr = Color.FromArgb(128, 255, 215, 140);
        /// <summary>
        /// Returned by GetRect for a null element, so SetBounds shrinks the indicator to zero size.
        /// </summary>
        private static Rect _rcEmpty = new Rect(0, 0, 0, 0);

        #region ** ctor
        internal DragDropManager(FrameworkElement owner)
        {
            _owner = owner;
            Visibility = Visibility.Collapsed;
            // Oversized spans let the overlay cover every row and column when the root panel is a
            // Grid.
            SetValue(Grid.RowSpanProperty, 1000);
            SetValue(Grid.ColumnSpanProperty, 1000);
            // A fully transparent but non-null brush keeps the whole overlay hit-testable, so it
            // receives moves and the button-up during a drag.
            Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            _source = CreateIndicator();
            _target = CreateIndicator();
            MouseMove += (s, e) =>
            {
                // Border.Width starts as NaN and NaN > 0 is false, so the hand cursor shows only
                // after UpdateTargetRect has set a non-empty target.
                Cursor = _target.Width > 0 ? Cursors.Hand : null;
                OnDragging(e);
            };
            MouseLeftButtonUp += (s, e) =>
            {
                // Closing happens first, so Dropped handlers see the overlay already collapsed and
                // the Escape key hook removed.
                IsOpen = false;
                OnDropped(e);
            };
            // Losing capture closes the overlay without raising Dropped.
            LostMouseCapture += (s, e) =>
            {
                IsOpen = false;
            };
        }

        /// <summary>
        /// The stored color persists and is also used by later calls to the one-argument overload.
        /// </summary>
        public void DoDragDrop(UIElement e, Color indicatorColor)
        {
            _clr = indicatorColor;
            DoDragDrop(e);
        }

        public void DoDragDrop(UIElement e)
        {
            // The target indicator keeps whatever bounds it last had until UpdateTargetRect is
            // called.
            UpdateIndicatorColor(_source);
            UpdateIndicatorColor(_target);
            IsOpen = true;
            // Opening first puts the overlay into the tree and makes it visible before it takes
            // the capture.
            CaptureMouse();
            var rc = GetRect(e);
            SetBounds(_source, rc);
        }
        #endregion

        #region ** utilities
        /// <summary>
        /// Transforms the element's rendered rectangle into root-panel coordinates. For example, an
        /// 80x20 element at offset (100,30) in the root gives Rect(100,30,80,20).
        /// </summary>
        public Rect GetRect(UIElement e)
        {
            if (e == null)
            {
                return _rcEmpty;
            }
            var sz = e.RenderSize;
            var rc = new Rect(0, 0, sz.Width, sz.Height);
            var root = GetRootPanel();
            return e.TransformToVisual(root).TransformBounds(rc);
        }

        public Panel GetRootPanel()
        {
            Panel root = null;
            // Walks up through FrameworkElement parents and keeps the last Panel seen, so the
            // result is the outermost Panel, or null if there is none.
            for (var e = _owner; e != null; e = VisualTreeHelper.GetParent(e) as FrameworkElement)
            {
                if (e is Panel)
                {
                    root = e as Panel;
                }
            }
            return root;
        }

        public void UpdateSourceRect(FrameworkElement e)
        {
            var rc = GetRect(e);
            SetBounds(_source, rc);
        }

        public void UpdateTargetRect(Rect rc)
        {
            SetBounds(_target, rc);
        }
        #endregion

        #region ** properties
        /// <summary>
        /// The setter adds the overlay to the root panel on its first open, throws if no root panel
        /// exists, and moves the Escape hook to the currently focused element.
        /// </summary>
        private bool IsOpen
        {
            get
            {
                return Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value && Parent == null)
                {
                    var root = GetRootPanel();
                    if (root == null)
                    {
                        throw new Exception("Can't find root panel");
                    }
                    else
                    {
                        root.Children.Add(this);
                    }
                }
                Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (_focus != null)
                {
                    // A new delegate built from the same target and method compares equal, so this
                    // removes the earlier registration.
                    _focus.RemoveHandler(FrameworkElement.KeyDownEvent, new KeyEventHandler(HandleKeyDown));
                    _focus = null;
                }
                if (value)
                {
                    _focus = Keyboard.FocusedElement as FrameworkElement;
                    if (_focus != null)
                    {
                        // handledEventsToo is true so Escape still arrives when the focused
                        // control marks the key as handled.
                        _focus.AddHandler(FrameworkElement.KeyDownEvent, new KeyEventHandler(HandleKeyDown), true);
                    }
                }
            }
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the drag: the overlay closes, no Dropped is raised, and the cursor is
            // reset because MouseMove will no longer update it.
            if (e.Key == Key.Escape)
            {
                IsOpen = false;
                Cursor = null;
            }
        }
        #endregion

        #region ** events
        public event MouseEventHandler Dragging;

        /// <summary>
        /// Raised after the cursor update on every mouse move the overlay receives while open.
        /// </summary>
        protected void OnDragging(MouseEventArgs e)
        {
            if (Dragging != null)
            {
                Dragging(this, e);
            }
        }

        public event MouseEventHandler Dropped;

        protected void OnDropped(MouseEventArgs e)
        {
            if (Dropped != null)
            {
                Dropped(this, e);
            }
        }
        #endregion

        #region ** privates
        /// <summary>
        /// Indicators are added in creation order, so the target border is drawn above the source
        /// border.
        /// </summary>
        private Border CreateIndicator()
        {
            Border b = new Border();
            b.BorderThickness = new Thickness(2);
            Children.Add(b);
            return b;
        }
        
        private void UpdateIndicatorColor(Border b)
        {
            b.BorderBrush = new SolidColorBrush(Color.FromArgb(192, _clr.R, _clr.G, _clr.B));
            b.Background = new SolidColorBrush(Color.FromArgb(64, _clr.R, _clr.G, _clr.B));
        }

        /// <summary>
        /// Top-left alignment plus a left/top margin places the rectangle at its root-panel
        /// position inside the overlay; an empty rectangle collapses it to zero size.
        /// </summary>
        private void SetBounds(FrameworkElement e, Rect rc)
        {
            e.Width = rc.Width;
            e.Height = rc.Height;
            e.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            e.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            e.Margin = new Thickness(rc.Left, rc.Top, 0, 0);
        }
        #endregion
    }

    /// <summary>
    /// Uses two auto-width columns: column 0 holds the label and column 1 the close "x", while the
    /// border and sort glyph span both.
    /// </summary>
    internal class GroupMarker : Grid
    {
        internal static FontFamily BTNFONTFAMILY = new FontFamily("Arial");
        internal static Thickness MARGIN = new Thickness(0, 0, 6, 0);
        internal static Thickness PADDING = new Thickness(8, 3, 8, 3);
        /// <summary>
        /// Compared against the sum of horizontal and vertical movement, in pixels.
        /// </summary>
        internal static int THRESHOLD = 5; // to distinguish clicks from drags

        private C1FlexGridGroupPanel _gc;
        private UIElement _btnClose;
        private Point _ptDown;
        private bool _mouseDown;

        #region ** object model
        internal GroupMarker(C1FlexGridGroupPanel gc, PropertyGroupDescription pgd)
        {
            _gc = gc;
            PropertyGroupDescription = pgd;

            // style
            this.Margin = MARGIN;
            VerticalAlignment = VerticalAlignment.Top;

            // columns
            for (int i = 0; i < 2; i++)
            {
                var cd = new ColumnDefinition();
                cd.Width = new GridLength(1, GridUnitType.Auto);
                ColumnDefinitions.Add(cd);
            }

            // main border
            var bdr = new Border();
            bdr.CornerRadius = new CornerRadius(3);
            bdr.BorderThickness = new Thickness(1);
            bdr.SetValue(Grid.ColumnSpanProperty, ColumnDefinitions.Count);
            _gc.BindProperty(bdr, Border.BackgroundProperty, "ColumnHeaderBackground");
            _gc.BindProperty(bdr, Border.BorderBrushProperty, "HeaderGridLinesBrush");
            // Added first so it is drawn beneath the label, glyph and button.
            Children.Add(bdr);

            // text block
            var tbk = new TextBlock();
            // Starts from the property name with one pair of surrounding brackets removed. A
            // column bound to the untrimmed name with a non-empty Header replaces it, and the last
            // such column wins.
            var text = TrimBrackets(pgd.PropertyName);
            foreach (var col in _gc.FlexGrid.Columns)
            {
                if (col.BoundPropertyName == pgd.PropertyName && !string.IsNullOrEmpty(col.Header)) text = col.Header;
            }
            tbk.Text = text;
            tbk.VerticalAlignment = VerticalAlignment.Center;
            tbk.Margin = PADDING;
            _gc.BindProperty(tbk, TextBlock.FontFamilyProperty, "FontFamily");
            _gc.BindProperty(tbk, TextBlock.FontWeightProperty, "HeaderFontWeight");
            _gc.BindProperty(tbk, TextBlock.ForegroundProperty, "ColumnHeaderForeground", "Foreground");
            Children.Add(tbk);

            // sort triangle
            var dir = _gc.GetSortDirection(pgd);
            if (dir != null)
            {
                // Reads the label's foreground at construction time, so the glyph's brush is not
                // bound the way the label's is.
                var glyph = GetGlyphSort(dir.Value, tbk.Foreground);
                glyph.Opacity = .5;
                glyph.Margin = new Thickness(2);
                glyph.VerticalAlignment = VerticalAlignment.Top;
                glyph.HorizontalAlignment = HorizontalAlignment.Center;
                // Centered across both columns at the top, half transparent, over the label.
                glyph.SetValue(Grid.ColumnSpanProperty, 2);
                Children.Add(glyph);
            }

            //close button
            var btnC = new TextBlock()
            {
                Text = "x",
                FontFamily = BTNFONTFAMILY,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                MinWidth = 18
            };
            btnC.SetValue(Grid.ColumnProperty, 1);
            _gc.BindProperty(btnC, TextBlock.ForegroundProperty, "ColumnHeaderForeground", "Foreground");
            Children.Add(btnC);
            // Kept so the button-up handler can hit-test the "x" by position.
            _btnClose = btnC;

            // button events
            btnC.MouseEnter += (s, e) =>
            {
                btnC.FontWeight = FontWeights.Bold;
            };
            btnC.MouseLeave += (s, e) =>
            {
                btnC.FontWeight = FontWeights.Normal;
            };

            // marker events
            MouseLeftButtonDown += GroupMarker_MouseLeftButtonDown;
            MouseMove += GroupMarker_MouseMove;
            MouseLeftButtonUp += GroupMarker_MouseLeftButtonUp;
            LostMouseCapture += GroupMarker_LostMouseCapture;
        }
        public PropertyGroupDescription PropertyGroupDescription { get; set; }
        #endregion

        #region ** privates
        /// <summary>
        /// Coordinates read as x,y pairs make an 8 by 4 triangle; the two lists mirror each other
        /// vertically, putting the lone point at y=0 for ascending and at y=4 for descending.
        /// </summary>
        private FrameworkElement GetGlyphSort(ListSortDirection dir, Brush brush)
        {
            Brush br = brush;
            if (dir == ListSortDirection.Ascending)
            {
                return C1.Util.Util.CreatePolygon(br, 0, 4, 8, 4, 4, 0);
            }
            else
            {
                return C1.Util.Util.CreatePolygon(br, 0, 0, 8, 0, 4, 4);
            }
        }
        #endregion

        #region ** event handlers
        private void GroupMarker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _ptDown = e.GetPosition(this);
            // _mouseDown is true only if the capture succeeded; MouseMove and MouseLeftButtonUp
            // act only while it is set.
            _mouseDown = CaptureMouse();
        }

        private void GroupMarker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mouseDown)
            {
                try
                {
                    var ptClose = e.GetPosition(_btnClose);
                    var szClose = _btnClose.RenderSize;
                    // The bounds are inclusive: on an 18-wide button, a point at X=18 still counts
                    // as a hit and removes the group.
                    if (ptClose.X >= 0 && ptClose.Y >= 0 && ptClose.X <= szClose.Width && ptClose.Y <= szClose.Height)
                    {
                        _gc.RemoveGroup(PropertyGroupDescription);
                    }
                    else
                    {
                        _gc.SortGroup(PropertyGroupDescription);
                    }
                }
                catch
                {
                    // Any exception from removing or sorting is swallowed, and the markers are
                    // rebuilt instead.
                    _gc.RefreshGroupMarkers();
                }
            }
            // Runs even when no press was recorded, so a stray button-up just releases the
            // capture.
            _mouseDown = false;
            ReleaseMouseCapture();
        }

        private void GroupMarker_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Also fires after the ReleaseMouseCapture in MouseMove, which keeps a later button-up
            // from also sorting.
            _mouseDown = false;
        }

        private void GroupMarker_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseDown)
            {
                var pt = e.GetPosition(this);
                // For example, a press at (10,10) and a move to (13,13) gives 6 > 5 and starts a
                // drag, while a move to (13,12) gives exactly 5 and stays a click.
                if (Math.Abs(pt.X - _ptDown.X) + Math.Abs(pt.Y - _ptDown.Y) > THRESHOLD)
                {
                    _mouseDown = false;
                    // Capture is released before the hand-off so the panel's drag code can take
                    // the mouse.
                    ReleaseMouseCapture();
                    _gc.StartDraggingGroup(this);
                }
            }
        }

        private static string TrimBrackets(string s)
        {
            // "[Name]" becomes "Name"; only one outer pair is removed, and null is returned
            // unchanged.
            if (s == null) return s;
            if (s.StartsWith("[") && s.EndsWith("]"))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }
        #endregion
    }
}
