using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using C1.Util;
using C1.Win.C1FlexGrid;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
    /// <summary>
    /// Provides the base class for a Windows control that can scroll child controls.
    /// </summary>
    public abstract class ScrollableControl : Control
    {
        // control properties
        /// <summary>
        /// The size of the scrollable surface of the control.
        /// </summary>
        protected Size _scrollSize;
        /// <summary>
        /// The border style of the control.
        /// </summary>
        protected BorderStyleEnum _borderStyle;
        /// <summary>
        /// The border width of the control.
        /// </summary>
        protected int _borderWidth;
        /// <summary>
        /// The orientation of the scroll bars.
        /// </summary>
        protected ScrollBars _scrollBars;
        /// <summary>
        /// The horizontal scrollbar control.
        /// </summary>
        protected HScrollBar _hScrollBar;
        /// <summary>
        /// The vertical scrollbar control.
        /// </summary>
        protected VScrollBar _vScrollBar;
        /// <summary>
        /// The cursor that is displayed for the selected cell.
        /// </summary>
        protected Cursor _userCursor;
        // auxiliary variables/flags
        /// <summary>
        /// Determines if the horizontal scroll bar is displayed.
        /// </summary>
        protected bool _sbHorz;
        /// <summary>
        /// Determines if the vertical scroll bar is displayed.
        /// </summary>
        protected bool _sbVert;
        /// <summary>
        /// Determines if the control has the track option started.
        /// </summary>
        protected bool _track;
        /// <summary>
        /// Determines if the <see cref="OnScroll">OnScroll</see> routine should be called when the scrollbars are changed.
        /// </summary>
        protected bool _fireOnScroll;
        /// <summary>
        /// A value of -1 means no press is waiting to be paired with a second one.
        /// </summary>
        private int _tickLast = -1;
        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollableControl"/> class.
        /// </summary>
        public ScrollableControl()
        {
            // create scroll bars
            _vScrollBar = new VScrollBar();
            // One arrow click scrolls 10 pixels.
            _vScrollBar.SmallChange = 10;
            _vScrollBar.ValueChanged += new EventHandler(_vScrollBar_ValueChanged);

            _hScrollBar = new HScrollBar();
            _hScrollBar.SmallChange = 10;
            _hScrollBar.ValueChanged += new EventHandler(_hScrollBar_ValueChanged);

            // The bars are child controls, so they sit above the painted content and receive their
            // own input.
            this.Controls.Add(_vScrollBar);
            this.Controls.Add(_hScrollBar);

            // defaults
            _userCursor = Cursors.Default;
            _borderStyle = BorderStyleEnum.Fixed3D;
            _borderWidth = 1;
            this.ScrollBars = ScrollBars.Both;
            this.ScrollSize = new Size(0, 0);
            this.ScrollTrack = true;

            // Runs once more after all defaults are set, because the property setters above ran
            // with partly set fields.
            UpdateScrollbars();
        }

        #region ** object model

        /// <summary>
        /// Gets or sets a value indicating which scroll bars should appear on an owning
        /// container control.
        /// </summary>
        [DefaultValue(ScrollBars.Both)]
        [Category("Behavior")]
        [C1Description("ScrollableControl.ScrollBars")]
        public ScrollBars ScrollBars
        {
            get { return _scrollBars; }
            set
            {
                // Setting the same value again does not reset the position or redo the layout.
                if (_scrollBars == value)
                    return;
                _scrollBars = value;

                // reset position
                Point pt = this.ScrollPosition;
                // An axis whose bar is turned off is scrolled back to 0, so content cannot stay
                // offset where it can no longer be scrolled.
                switch (_scrollBars)
                {
                    case ScrollBars.Vertical:
                        pt.X = 0;
                        break;
                    case ScrollBars.Horizontal:
                        pt.Y = 0;
                        break;
                    case ScrollBars.None:
                        pt.X = pt.Y = 0;
                        break;
                }
                this.ScrollPosition = pt;

                // update
                UpdateScrollbars();
            }
        }

        /// <summary>
        /// Determines whether to persist the value in the ScrollBars property.
        /// </summary>
        /// <returns>true if the value in the ScrollBars property should be persisted; otherwise, false.</returns>
        public bool ShouldSerializeScrollBars()
        {
            // The value is persisted only when it differs from the DefaultValue of Both.
            return ScrollBars != ScrollBars.Both;
        }

        /// <summary>
        /// Gets or sets the size of the scrollable area of the control.
        /// </summary>
        [Category("Behavior")]
        [C1Description("ScrollableControl.ScrollSize")]
        [Browsable(false), DefaultValue(typeof(Size), "0, 0")]
        internal Size ScrollSize
        {
            get { return _scrollSize; }
            set
            {
                _scrollSize = value;
                UpdateScrollbars();
            }
        }

        /// <summary>
        /// Gets or sets the location of the scrollable area of the control.
        /// </summary>
        [Browsable(false)]
        public Point ScrollPosition
        {
            // Scroll bar values are offsets into the content, so the position is their negation. A
            // horizontal value of 120 gives an X position of -120.
            get { return new Point(-_hScrollBar.Value, -_vScrollBar.Value); }
            set
            {
                Point pt = value;
                Rectangle rc = ClientRectangle;
                int hval = CheckScrollBarValue(-pt.X, _hScrollBar, rc.Width, _scrollSize.Width);
                int vval = CheckScrollBarValue(-pt.Y, _vScrollBar, rc.Height, _scrollSize.Height);
                // Nothing is assigned when both clamped values already match, so no ValueChanged
                // or OnScroll is raised.
                if (_hScrollBar.Value == hval && _vScrollBar.Value == vval)
                    return;
                // OnScroll is forced on while the bars are set, so programmatic moves notify
                // subclasses like user moves do. The caller's flag is restored afterwards.
                bool f = _fireOnScroll;
                _fireOnScroll = true;
                if (_hScrollBar.Value != hval)
                {
                    _hScrollBar.Value = hval;
                }
                if (_vScrollBar.Value != vval)
                {
                    _vScrollBar.Value = vval;
                }
                _fireOnScroll = f;
            }
        }

        /// <summary>
        /// If set to true the control will show the position of a scroll (thumb)
        /// bar repositioned as it is dragged instead of just when it is released.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [C1Description("ScrollableControl.ScrollTrack")]
        public bool ScrollTrack
        {
            get { return _track; }
            set { _track = value; }
        }

        /// <summary>
        /// Gets or sets the border style of the control.
        /// </summary>
        [DefaultValue(BorderStyleEnum.Fixed3D)]
        [Category("Appearance")]
        [C1Description("ScrollableControl.BorderStyle")]
        public BorderStyleEnum BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (_borderStyle == value)
                    return;
                _borderStyle = value;
                // Every style except None draws a 1 pixel frame, and the layout reserves space for
                // it.
                _borderWidth = (value == BorderStyleEnum.None) ? 0 : 1;
                UpdateScrollbars();
            }
        }

        /// <summary>
        /// Determines whether to persist the value in the BorderStyle property.
        /// </summary>
        /// <returns>true if the value in the BorderStyle property should be persisted; otherwise, false.</returns>
        public bool ShouldSerializeBorderStyle()
        {
            // The value is persisted only when it differs from the DefaultValue of Fixed3D.
            return BorderStyle != BorderStyleEnum.Fixed3D;
        }

        /// <summary>
        /// Retrieves the horizontal scroll bar used by the control.  
        /// This allows the user to customize the look and feel of the scroll bar.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Description("ScrollableControl.ScrollBarHorz")]
        internal HScrollBar ScrollBarHorz
        {
            get { return _hScrollBar; }
        }

        /// <summary>
        /// Retrieves the vertical scroll bar used by the control.  
        /// This allows the user to customize the look and feel of the scroll bar.
        /// </summary>
        [ReadOnly(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [C1Description("ScrollableControl.ScrollBarVert")]
        internal VScrollBar ScrollBarVert
        {
            get { return _vScrollBar; }
        }
        #endregion

        #region ** scrolling

        /// <summary>
        /// Calculates the proper scrollbar settings based on the scrollable view and document sizes.
        /// </summary>
        protected virtual void UpdateScrollbars()
        {
            // The base rectangle is used because the overriding ClientRectangle already takes off
            // whichever bars were shown last time.
            Rectangle rc = base.ClientRectangle;
            Rectangle rcScroll = rc;
            // Both the bar thickness and the border on both sides are taken off, giving the space
            // left when the other bar is shown.
            rcScroll.Width -= _vScrollBar.Width + _borderWidth * 2;
            rcScroll.Height -= _hScrollBar.Height + _borderWidth * 2;
            _sbHorz = _sbVert = false;

            // show a scroll bar where the content exceeds the view
            if (_scrollSize.Height > rc.Height)
                _sbVert = true;
            if (_scrollSize.Width > rc.Width)
                _sbHorz = true;
            // handle case that the other scroll bar is displayed
            if (!_sbHorz && _sbVert && _scrollSize.Width > rcScroll.Width)
                _sbHorz = true;
            if (_sbHorz && !_sbVert && _scrollSize.Height > rcScroll.Height)
                _sbVert = true;
            // unless specified by the developer
            switch (_scrollBars)
            {
                case ScrollBars.None:
                    _sbVert = _sbHorz = false;
                    break;
                case ScrollBars.Horizontal:
                    _sbVert = false;
                    break;
                case ScrollBars.Vertical:
                    _sbHorz = false;
                    break;
            }
            // size scroll bars appropriately
            _hScrollBar.Height = C1.Util.SystemInformation.HorizontalScrollBarHeight;
            _vScrollBar.Width = C1.Util.SystemInformation.VerticalScrollBarWidth;

            _hScrollBar.Visible = _sbHorz;
            _vScrollBar.Visible = _sbVert;
            _vScrollBar.Top = 0;
            _vScrollBar.Left = rc.Right - _vScrollBar.Width;
            // When both bars are shown, each bar stops short of the corner square, which
            // DrawBorders fills.
            _vScrollBar.Height = _sbHorz ? rc.Height - _hScrollBar.Height : rc.Height;
            _hScrollBar.Left = 0;
            _hScrollBar.Top = rc.Bottom - _hScrollBar.Height;
            _hScrollBar.Width = _sbVert ? rc.Width - _vScrollBar.Width : rc.Width;

            // The range is set from the subclass's scroll rectangle, which may be smaller than the
            // client area.
            rc = GetScrollRectangle();
            UpdateScrollbar(_hScrollBar, rc.Width, _scrollSize.Width);
            UpdateScrollbar(_vScrollBar, rc.Height, _scrollSize.Height);

            // After a layout pass, scroll bar changes raise OnScroll again.
            _fireOnScroll = true;
            this.Invalidate();
        }

        /// <summary>
        /// Gets the scrollable area of the control.
        /// </summary>
        /// <returns>The rectangle describing the scrollable view.</returns>
        protected virtual Rectangle GetScrollRectangle()
        {
            return ClientRectangle;
        }

        private int CheckScrollBarValue(int val, ScrollBar sb, int szview, int szdoc)
        {
            // The largest value this accepts is Maximum - LargeChange. With 1000 pixels of content
            // in a 300 pixel view, Maximum is 999 and LargeChange 300, so the value is held at 699
            // or below.
            int maxVal = sb.Maximum - sb.LargeChange;
            if (val > maxVal)
                val = maxVal;
            if (val < sb.Minimum)
                val = sb.Minimum;
            return val;
        }

        private void UpdateScrollbar(ScrollBar sb, int szview, int szdoc)
        {
            // A negative view size, as when the control is smaller than its borders and bars,
            // leaves the bar unchanged.
            if (szview < 0)
                return;

            // When the content fits, the range collapses to 0 so the bar cannot move, and the
            // offset becomes 0.
            if (szview >= szdoc)
            {
                // show all content, no scroll
                sb.Maximum = sb.Minimum = sb.Value = 0;
                return;
            }
            sb.Minimum = 0;
            // The range covers pixels 0 to szdoc - 1, and one page is the visible size. This gives
            // the limit used by CheckScrollBarValue.
            sb.Maximum = szdoc - 1;
            sb.LargeChange = szview;
            if (sb.Value < 0)
                sb.Value = 0;
        }

        private void _hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (_fireOnScroll) OnScroll(ScrollBars.Horizontal);
        }

        private void _vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (_fireOnScroll) OnScroll(ScrollBars.Vertical);
        }

        /// <summary>
        /// Occurs when scrolling.
        /// </summary>
        /// <param name="sb">The scrollbar cause the scroll action.</param>
        protected virtual void OnScroll(ScrollBars sb)
        {
            Invalidate();
        }

        /// <summary>
        /// Occurs when track is ongoing.
        /// </summary>
        /// <param name="newValue">The new value of the track.</param>
        protected virtual void OnScrollTip(int newValue)
        {
        }

        #endregion

        #region ** overrides

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Moves with no button pressed over the border or bars are dropped. Drags are always
            // passed on, even outside the content.
            if (e.Button == MouseButtons.None)
            {
                Point pt = new Point(e.X, e.Y);
                if (!this.ClientRectangle.Contains(pt.X, pt.Y))
                    return;
            }
            base.OnMouseMove(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Borders are drawn before base.OnPaint, so Paint handlers run with the content clip
            // already set.
            DrawBorders(e);
            base.OnPaint(e);
        }


        /// <summary>
        /// Fills the corner between the bars and draws the frame. It then clips the Graphics to the
        /// content area, so later painting cannot cover the bars or border.
        /// </summary>
        protected void DrawBorders(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (_sbHorz && _sbVert)
            {
                Rectangle rc = new Rectangle(
                    _hScrollBar.Right,
                    _vScrollBar.Bottom,
                    _vScrollBar.Width,
                    _hScrollBar.Height);
                g.FillRectangle(SystemBrushes.Control, rc);
            }

            if (_borderStyle != BorderStyleEnum.None)
            {
                // The size is reduced by one because DrawRectangle covers one pixel more than its
                // width and height. Without this, the right and bottom edges would fall outside
                // the control.
                Rectangle rc = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
                g.DrawRectangle(SystemPens.WindowFrame, rc);
            }

            SetClip(g, this.ClientRectangle);
        }


        protected override void OnResize(EventArgs e)
        {
            // Layout is refreshed before Resize handlers run, so they see the new bars and client
            // area.
            UpdateScrollbars();
            base.OnResize(e);
        }

        /// <summary>
        /// Gets the rectangle that represents the display area the control.
        /// </summary>
        /// <returns>A <see cref="Rectangle"/> that represents the client area of the control.</returns>
        public new Rectangle ClientRectangle
        {
            get
            {
                // The client area is reduced by the border on each side and by each visible bar
                // less one pixel. A 200 pixel width with a 1 pixel border and a 17 pixel bar gives
                // 200 - 2 - 16 = 182.
                Rectangle rc = base.ClientRectangle;
                rc.Inflate(-_borderWidth, -_borderWidth);

                if (_sbHorz)
                    rc.Height -= _hScrollBar.Height - 1;
                if (_sbVert)
                    rc.Width -= _vScrollBar.Width - 1;
                return rc;
            }
        }

        /// <summary>
        /// Excludes a rectangle from the clip path.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> to perform clipping.</param>
        /// <param name="rc">The <see cref="Rectangle"/> to exclude.</param>
        protected void ExcludeClip(Graphics g, Rectangle rc)
        {
            Region rg = g.Clip;
            // An empty or infinite clip is replaced with the whole control area first, so that
            // there is a finite region to exclude from.
            if (rg.IsEmpty(g) || rg.IsInfinite(g))
                rg = new Region(base.ClientRectangle);
            rg.Exclude(rc);
            g.Clip = rg;
        }

        /// <summary>
        /// Sets a <see cref="Rectangle"/> as the clip path.
        /// </summary>
        /// <param name="g">The <see cref="Graphics"/> to perform clipping.</param>
        /// <param name="rc">The <see cref="Rectangle"/> to use as the clip path.</param>
        protected void SetClip(Graphics g, Rectangle rc)
        {
            g.Clip = new Region(rc);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int tickNow = Environment.TickCount;
            // Two presses within the double-click time count as a pair. The second press resets
            // the tick to -1, so a third press starts a new pair and does not extend the first.
            if (_tickLast > 0)
            {
                int elapsed = tickNow - _tickLast;
                if (elapsed < System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    _tickLast = -1;
                    return;
                }
            }
            _tickLast = tickNow;
        }

        #endregion

        /// <summary>
        /// Retrieves whether the control is in the designer.
        /// </summary>
        internal new bool DesignMode
        {
            // Site is null outside a designer, and then this is false.
            get { return base.Site != null && base.Site.DesignMode; }
        }
    }
}
