/*
 * Provides a design surface control that draws a page inside a larger scrollable panel, with
 * optional rulers and grid, and lets the user select, rubber-band, drag, nudge and align a
 * collection of elements. Element locations are kept in panel coordinates. The scroll offset
 * `_ptZero`, kept in step with the two scroll bars, is subtracted from them, and RulerSize is
 * added when rulers show, to get control coordinates. OnPaint fills the background, draws the
 * rulers and then, clipped to the view area, the page, the grid and each element under a
 * translated transform. Mouse handling picks drag or rubber-band from the cursor that OnMouseMove
 * set. Both modes preview with XOR lines in screen coordinates that are remembered in
 * `_reverseRects` so they can be erased by drawing them again. Layout requests can be suspended
 * and replayed, and a hatch brush for selections is shared across panels with a reference count.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32;
using C1.C1Flash.Util;

using System.Collections;

namespace C1.C1Flash.SlideDesigner
{
	internal class DesignPanel : Control
	{
		/// <summary>
		/// Padding added to the page size to form PanelSize; the default 550x400 page gives a
		/// 1950x1800 panel.
		/// </summary>
		private const int BorderX = 1400;
		private const int BorderY = 1400;
		private const int RulerSize = 20;
		
		private Size _pageSize;
		/// <summary>
		/// Scroll offset in panel coordinates: subtracting it from an element location scrolls the
		/// element; the first paint sets it to (-10,-10).
		/// </summary>
		private Point _ptZero = Point.Empty;
		private bool _showRuler;
		private bool _showGrid;
		internal decimal _delay = 3.0m;
		internal SlideMode _slideMode = SlideMode.Manual;


		private UIElementCollection _elements;

		/// <summary>
		/// The last requested layout target, kept so ResumeUILayout can replay a request that
		/// arrived while layout was suspended.
		/// </summary>
		private UIElement _affectedElement;
		private string _affectedProperty;
		private bool _layoutsuspend;
		/// <summary>
		/// Set while Layout handlers run, so a layout request raised from inside a handler is
		/// ignored.
		/// </summary>
		private bool _onlayouting;
		private event LayoutEventHandler _eventLayout;
		private event EventHandler _eventSelectionChanged;
 
		/// <summary>
		/// (-1,-1) marks that no press is in progress; in control coordinates during a drag or
		/// rubber-band.
		/// </summary>
		private Point _ptMouseDown = new Point(-1,-1);
		private bool _selecting;
		private bool _dragging;

		internal XpTheme _theme;
		internal VBar _vertSB;
		internal HBar _horzSB;
		/// <summary>
		/// Screen rectangles currently drawn on screen with reversible lines; the list must match
		/// exactly what is drawn, because erasing means drawing the same lines a second time.
		/// </summary>
		private ArrayList _reverseRects = new ArrayList();
		/// <summary>
		/// Number of live panels holding the shared selector brush; `_usesBrush` makes each panel
		/// give up its share once even if Dispose runs more than once.
		/// </summary>
		private static int _brushUsers;
		private bool _usesBrush;

		public event LayoutEventHandler Layout
		{
			add { _eventLayout += value; }
			remove {_eventLayout -= value; }
		}

		public event EventHandler SelectionChanged
		{
			add { _eventSelectionChanged += value; }
			remove { _eventSelectionChanged -= value; }
		}


		public DesignPanel()
			: this(new Size(550, 400))
		{
		}

		public DesignPanel(Size pageSize)
		{
			_pageSize = pageSize;
			SetStyle(ControlStyles.DoubleBuffer, true);

			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.StandardClick, true);
			SetStyle(ControlStyles.UserMouse, true);
			
			// The collection is bound to this panel; the paint, hit-test, selection and alignment
			// code all walk it in index order.
			_elements = new UIElementCollection(this);

			// The brush lives in a static field on UIElement and is shared by every element;
			// the Dispose of the last open panel releases it.
			if (UIElement._selectorBrush == null)
			{
				UIElement._selectorBrush = new HatchBrush(HatchStyle.Percent60, Color.Black, Color.Transparent);
			}
			_brushUsers++;
			_usesBrush = true;

			// Used by DrawButton to paint the themed button background.
			_theme = new XpTheme();
		}

		/// <summary>
		/// Paints the themed button face, then draws the text inside the rectangle inset by 2
		/// pixels. The horizontal part of `align` becomes Alignment and the vertical part becomes
		/// LineAlignment, so BottomRight gives Far and Far, and any value not listed keeps Center
		/// and Center.
		/// </summary>
		internal void DrawButton(Graphics g, Rectangle rect, string text, Font font, Color foreColor,
			ContentAlignment align, ButtonState bs)
		{
			_theme.DrawButton(g, rect, bs);

			// content
			rect.Inflate(-2, -2);
			
			StringAlignment alg = StringAlignment.Center;
			StringAlignment lineAlg = StringAlignment.Center;
			switch (align)
			{
				case ContentAlignment.TopLeft:
				{
					alg = StringAlignment.Near;
					lineAlg = StringAlignment.Near;
					break;
				}
				case ContentAlignment.TopCenter:
				{
					alg = StringAlignment.Center;
					lineAlg = StringAlignment.Near;
					break;
				}
				case ContentAlignment.TopRight:
				{
					alg = StringAlignment.Far;
					lineAlg = StringAlignment.Near;
					break;
				}
				case ContentAlignment.MiddleLeft:
				{
					alg = StringAlignment.Near;
					lineAlg = StringAlignment.Center;
					break;
				}
				case ContentAlignment.MiddleCenter:
				{
					alg = StringAlignment.Center;
					lineAlg = StringAlignment.Center;
					break;
				}
				case ContentAlignment.MiddleRight:
				{
					alg = StringAlignment.Far;
					lineAlg = StringAlignment.Center;
					break;
				}
				case ContentAlignment.BottomLeft:
				{
					alg = StringAlignment.Near;
					lineAlg = StringAlignment.Far;
					break;
				}
				case ContentAlignment.BottomCenter:
				{
					alg = StringAlignment.Center;
					lineAlg = StringAlignment.Far;
					break;
				}
				case ContentAlignment.BottomRight:
				{
					alg = StringAlignment.Far;
					lineAlg = StringAlignment.Far;
					break;
				}
			}

			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			format.Alignment = alg;
			format.LineAlignment = lineAlg;

			// draw the text
			SolidBrush brText = new SolidBrush(foreColor);
			g.DrawString(text, font, brText, rect, format);
			brText.Dispose();
		}

		/// <summary>
		/// Reads the two view flags from a key under the current user. A missing key or value
		/// leaves the field unchanged, and a value that is not a Boolean string makes Boolean.Parse
		/// throw.
		/// </summary>
		public void LoadProperties()
		{
			RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\VelteNor\Flash");
			if (sk != null)
			{
				object obj = sk.GetValue("ShowRuler");
				if (obj != null)
				{
					_showRuler = Boolean.Parse((string)obj);
				}

				obj = sk.GetValue("ShowGrid");
				if (obj != null)
				{
					_showGrid = Boolean.Parse((string)obj);
				}
			}
		}

		/// <summary>
		/// Writes the flags, creating the key when it is absent; SetValue stores a bool as its
		/// string form "True" or "False", which LoadProperties parses back.
		/// </summary>
		public void SaveProperties()
		{
			RegistryKey sk = Registry.CurrentUser.OpenSubKey(@"Software\VelteNor\Flash", true);
			if (sk == null)
			{
				sk = Registry.CurrentUser.CreateSubKey(@"Software\VelteNor\Flash");
			}
			if (sk != null)
			{
				sk.SetValue("ShowRuler", this._showRuler);
				sk.SetValue("ShowGrid", this._showGrid);
			}
		}

		/// <summary>
		/// Only the panel that still holds a brush share decrements the count, and the panel that
		/// brings it to zero disposes the shared brush and clears the static field so the next
		/// panel creates a new one.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _usesBrush)
			{
				_usesBrush = false;
				_brushUsers--;
				if (_brushUsers == 0 && UIElement._selectorBrush != null)
				{
					UIElement._selectorBrush.Dispose();
					UIElement._selectorBrush = null;
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Toggling rulers shifts every coordinate by RulerSize, so the scroll bars are placed
		/// again and the whole control, rulers included, is repainted.
		/// </summary>
		public bool ShowRuler
		{
			get
			{
				return _showRuler;
			}
			set
			{
				if (value != _showRuler)
				{
					_showRuler = value;
					DisplayScrollBars();
					Refresh();
				}
			}
		}

		/// <summary>
		/// The grid lies inside the page, so only the view area is invalidated.
		/// </summary>
		public bool ShowGrid
		{
			get
			{
				return _showGrid;
			}
			set
			{
				if (value != _showGrid)
				{
					_showGrid = value;
					RefreshView();
				}
			}
		}

		/// <summary>
		/// The scroll bars are created once the window handle exists; DisplayScrollBars does
		/// nothing until then.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			this._initScrollBars();

		}

		/// <summary>
		/// The bars are created hidden and only once; the Contains checks stop their controls from
		/// being added twice when the handle is created again.
		/// </summary>
		private void _initScrollBars()
		{
			if (this._vertSB == null)
			{
				this._vertSB = new VBar( this );
				this._vertSB.Visible = false;
			}
			if (this._horzSB == null)
			{
				this._horzSB = new HBar( this );
				this._horzSB.Visible = false;
			}

			if (!Controls.Contains(_vertSB.Control))
			{
				Controls.Add(_vertSB.Control);
			}
			if (!Controls.Contains(_horzSB.Control))
			{
				Controls.Add(_horzSB.Control);
			}
		}

		/// <summary>
		/// Called on resize, on ruler toggle and on the first paint; it shows both bars and then
		/// sets their geometry and ranges.
		/// </summary>
		internal void DisplayScrollBars()
		{
			if (_vertSB == null || _horzSB == null)
			{
				return;
			}

			// VScrollBar
			_vertSB.Visible = true;
			positionVertSB();
			setVBarPages();

			// HScrollBar
			_horzSB.Visible = true;
			positionHorizSB();
			setHBarPages();
		}

		/// <summary>
		/// Docks the vertical bar against the right edge, below the ruler when shown, and ends it
		/// above the horizontal bar. For a 600x400 control with 17-pixel bars and rulers on:
		/// location (583,20), height 400-17-20 = 363. Properties are set only when they change.
		/// </summary>
		internal void positionVertSB()
		{
			int top = 0;
			int height = this.Height - _horzSB.Height;
			if (_showRuler)
			{
				top = RulerSize;
				height -= RulerSize;
			}

			Point loc = new Point(this.Width - _vertSB.Width, top);
			if (!_vertSB.Location.Equals(loc))
			{
				_vertSB.Location = loc;
			}

			if (_vertSB.Height != height)
			{
				_vertSB.Height = height;
			}
		}

		/// <summary>
		/// Mirror of positionVertSB: the bar sits at the bottom edge, starts after the ruler, and
		/// stops at the vertical bar.
		/// </summary>
		internal void positionHorizSB()
		{
			int left = 0;
			int width = this.Width - _vertSB.Width;
			if (_showRuler)
			{
				left = RulerSize;
				width -= RulerSize;
			}

			Point loc = new Point(left, this.Height - _horzSB.Height);
			if (!_horzSB.Location.Equals(loc))
			{
				_horzSB.Location = loc;
			}

			if (_horzSB.Width != width)
			{
				_horzSB.Width = width;
			}
		}

		/// <summary>
		/// The range is centred on zero: with a 400-high page the panel is 1800 high, so Minimum is
		/// -900 and Maximum is 900 plus the visible height. LargeChange is one visible page, and
		/// Value is set from the current vertical offset.
		/// </summary>
		internal void setVBarPages()
		{
			int height = this.Height - _horzSB.Height;
			if (_showRuler)
			{
				height -= RulerSize;
			}

			int panelHeight = PanelSize.Height;

			// Vertical
			_vertSB.Minimum = -panelHeight / 2;
			_vertSB.Maximum = panelHeight / 2 +	height;
			_vertSB.LargeChange = height;
			_vertSB.SmallChange = 50;
			_vertSB.Value = _ptZero.Y;
		}

		/// <summary>
		/// Horizontal counterpart of setVBarPages: a 550-wide page gives a range from -975 to 975
		/// plus the visible width.
		/// </summary>
		protected virtual void setHBarPages()
		{
			int width = this.Width - _vertSB.Width;
			if (_showRuler)
			{
				width -= RulerSize;
			}

			int panelWidth = PanelSize.Width;

			// Horizontal
			_horzSB.Minimum = -panelWidth / 2;
			_horzSB.Maximum = panelWidth / 2 +	width;
			_horzSB.LargeChange = width;
			_horzSB.SmallChange = 50;
			_horzSB.Value = _ptZero.X;
		}

		/// <summary>
		/// Changing the page size repaints the control.
		/// </summary>
		public Size PageSize
		{
			get { return _pageSize; }
			set
			{
				if (value != _pageSize)
				{
					_pageSize = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Page rectangle in control coordinates: it starts at panel origin, is shifted by the
		/// negative scroll offset and then by the ruler. With `_ptZero` at (-10,-10) and rulers on,
		/// it starts at (30,30).
		/// </summary>
		private Rectangle PageRect
		{
			get
			{
				Rectangle rect = new Rectangle(Point.Empty, PageSize);
				rect.Offset(new Point(-_ptZero.X, -_ptZero.Y));
				if (_showRuler)
				{
					rect.Offset(RulerSize, RulerSize);
				}
				return rect;
			}
		}

		public Size PanelSize
		{
			get
			{
				return new Size(_pageSize.Width + BorderX, _pageSize.Height + BorderY);
			}
		}

		/// <summary>
		/// Offset only by the ruler, not by the scroll position.
		/// </summary>
		public Rectangle PanelRect
		{
			get
			{
				Rectangle rect = new Rectangle(Point.Empty, PanelSize);
				if (_showRuler)
				{
					rect.Offset(RulerSize, RulerSize);
				}

				return rect;
			}
		}

		/// <summary>
		/// Client area left after removing both scroll bars and, when shown, the ruler strips.
		/// </summary>
		private Size ViewSize
		{
			get
			{
				Size size = ClientSize;
				size.Width -= _vertSB.Width;
				size.Height -= _horzSB.Height;
				if (_showRuler)
				{
					size.Width -= RulerSize;
					size.Height -= RulerSize;
				}

				return size;
			}
		}

		/// <summary>
		/// The view begins after the ruler strips, so painting and hit tests exclude them.
		/// </summary>
		private Rectangle ViewRect
		{
			get 
			{
				Rectangle rect = new Rectangle(Point.Empty, ViewSize);
				if (_showRuler)
				{
					rect.Offset(RulerSize, RulerSize);
				}
				return rect;
			}
		}

		/// <summary>
		/// Each resize places the scroll bars again and recomputes their ranges.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			DisplayScrollBars();
		}

		public UIElementCollection Elements
		{
			get { return _elements; }
		}

		private bool sbdisplayed;
		/// <summary>
		/// `sbdisplayed` makes the first paint set the initial offset (-10,-10), which puts the
		/// page 10 pixels inside the view, and then lay out the bars.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);


			e.Graphics.Clear(Color.LightGray);
			if (!sbdisplayed)
			{
				_ptZero = new Point(-10, -10);
				DisplayScrollBars();
				sbdisplayed = true;
			}

			Rectangle rectView = ViewRect;
			Rectangle rectPage = PageRect;

			if (_showRuler)
			{
				// corner
				e.Graphics.FillRectangle(SystemBrushes.Control, new Rectangle(0, 0, RulerSize, RulerSize));
				DrawHRuler(e.Graphics);
				DrawVRuler(e.Graphics);

			}

			// Fills the small square between the two scroll bars.
			Rectangle rect = new Rectangle(this.Width - this._vertSB.Width, this.Height - this._horzSB.Height, this._vertSB.Width, this._horzSB.Height);
			e.Graphics.FillRectangle(SystemBrushes.Control, rect);

			
			// adjust clipping
			Rectangle rectClip = Rectangle.Round(e.Graphics.ClipBounds);
			rectClip.Intersect(rectView);
			if (rectClip.IsEmpty)
			{
				return;
			}
			e.Graphics.SetClip(rectClip);

			Rectangle rect1 = rectPage;
			SolidBrush brush = new SolidBrush( this.BackColor);
			e.Graphics.FillRectangle(brush, rect1);
			brush.Dispose();

			DrawGrid(e.Graphics, rect1);

			DrawElements(e, rectClip);
		}

		/// <summary>
		/// Draws grid lines every RulerSize pixels, starting one step inside the page edges; on a
		/// 550-wide page the vertical lines fall at left+20 up to left+540.
		/// </summary>
		private void DrawGrid(Graphics graphics, Rectangle page)
		{
			if (!_showGrid)
			{
				return;
			}
			for (int i = page.Top + RulerSize; i < page.Bottom; i += RulerSize)
			{
				graphics.DrawLine(Pens.LightGray, 
					page.Left, i, page.Right, i);
			}

			for (int i = page.Left + RulerSize; i < page.Right; i += RulerSize)
			{
				graphics.DrawLine(Pens.LightGray, 
					i, page.Top, i, page.Bottom);
			}
		}

		/// <summary>
		/// Panel to control: subtract the scroll offset, then add the ruler. An element at (100,50)
		/// with offset (-10,-10) and rulers on lands at (130,80).
		/// </summary>
		private Rectangle GetRectInCtrl(UIElement element)
		{
			Rectangle rect = new Rectangle(element.Location, element.Size);
			rect.Offset(new Point(-_ptZero.X, -_ptZero.Y));
			if (_showRuler)
			{
				rect.Offset(RulerSize, RulerSize);
			}
			return rect;
		}
		
		/// <summary>
		/// Inverse of RectPanelToCtrl; used to turn a rubber-band rectangle into panel coordinates
		/// before matching elements.
		/// </summary>
		private Rectangle RectCtrlToPanel(Rectangle rect)
		{
			if (_showRuler)
			{
				rect.Offset(-RulerSize, -RulerSize);
			}
			rect.Offset(_ptZero.X, _ptZero.Y);
			return rect;
		}

		private Rectangle RectPanelToCtrl(Rectangle rect)
		{
			if (_showRuler)
			{
				rect.Offset(RulerSize, RulerSize);
			}
			rect.Offset(-_ptZero.X, -_ptZero.Y);
			return rect;
		}

		/// <summary>
		/// Each element is clipped to its own rectangle, grown by 3 pixels when selected so the
		/// selection frame around it shows, and intersected with the paint clip. The transform is
		/// translated so the element paints from its own origin. Later elements paint over earlier
		/// ones, which is why HitTest scans from the end. The saved clip is restored after the
		/// loop.
		/// </summary>
		private void DrawElements(PaintEventArgs e, Rectangle rectClip)
		{		
			Region region = e.Graphics.Clip;

			foreach (UIElement element in _elements)
			{
				Rectangle rect = GetRectInCtrl(element);
				Rectangle rectSelected = rect;
				if (element._selected)
				{
					rectSelected.Inflate(3, 3);
				}

				// ajust clipping
				rectSelected.Intersect(rectClip);
				if (!rectSelected.IsEmpty)
				{
					e.Graphics.SetClip(rectSelected);
					e.Graphics.TranslateTransform(rect.X, rect.Y);
					element.OnPaint(e);
					e.Graphics.ResetTransform();
				}
			}

			e.Graphics.Clip = region;
		}
		
		/// <summary>
		/// Draws one tick slot per logical x coordinate across the visible width, starting at the
		/// scroll offset. Multiples of 50 get a full-height tick and a label to its right,
		/// multiples of 10 a quarter-height tick, and multiples of 5 a seventh-height tick: with a
		/// 19-high strip that is 19, 4 and 2 pixels. Ticks rise from the bottom line.
		/// </summary>
		private void DrawHRuler(Graphics graphics)
		{
			Rectangle rectClip = Rectangle.Round(graphics.ClipBounds);
			Rectangle rect = new Rectangle(RulerSize, 0, this.Width - RulerSize, RulerSize - 1);
			
			if (!rect.IntersectsWith(rectClip))
			{
				return;
			}
			
			graphics.FillRectangle(SystemBrushes.Control, rect);
			Point left = new Point(rect.Left, rect.Bottom);
			Point right = new Point(rect.Right, rect.Bottom);
			graphics.DrawLine(Pens.Black, left, right);

			int fullHeight = rect.Height;
			int halfHeight = rect.Height / 4;
			int otherHeight = rect.Height / 7;
			
			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			Font font = this.Font;
			int start = _ptZero.X;
			int end = _ptZero.X + this.Width - RulerSize;

			for (int i=start; i<end; i++)
			{
				// Maps logical coordinate i to control x: i = 0 with offset -10 gives x = 30,
				// matching PageRect.
				int newx = i - start + RulerSize;
				int height = fullHeight;
				bool bDraw = false;
				if ( i % 50== 0 )
				{
					height = fullHeight;
					Rectangle rectTemp = new Rectangle( newx + 2, 2, 40, RulerSize);
					graphics.DrawString(i.ToString(), font, Brushes.Black, rectTemp, format );
					bDraw = true;
				} 
				else if ( i%10 == 0 )
				{
					height = halfHeight;
					bDraw = true;
				}
				else if ( i%5 == 0 )
				{
					height = otherHeight;
					bDraw = true;
				}
				if (bDraw == true)
				{
					left = new Point(newx, rect.Bottom - height);
					right = new Point(newx, rect.Bottom);
					graphics.DrawLine( Pens.Black, left, right);
				}
				
			}

		}

		/// <summary>
		/// Rotates the drawing 270 degrees about the bottom-left corner so the horizontal ruler
		/// code can be reused: rotated x runs upward and rotated y becomes control x, so the
		/// strip's bottom edge lies against the view.
		/// </summary>
		private void DrawVRuler(Graphics graphics)
		{
			Rectangle rectClip = Rectangle.Round(graphics.ClipBounds);
			if (!rectClip.IntersectsWith(new Rectangle(0, RulerSize, RulerSize - 1, Height - RulerSize)))
			{
				return;
			}

			GraphicsContainer container=graphics.BeginContainer();

			graphics.TranslateTransform(0f,Height);
			graphics.RotateTransform(270f);
			Rectangle rect=new Rectangle(0,0,Height - RulerSize,RulerSize - 1);
				
			graphics.FillRectangle(SystemBrushes.Control,rect);
			Point left=new Point(rect.Left,rect.Bottom) ;
			Point right=new Point(rect.Right,rect.Bottom);
			graphics.DrawLine(Pens.Black,left,right);

			int fullHeight = rect.Height;
			int halfHeight = rect.Height / 4;
			int otherHeight = rect.Height / 7;
			
			StringFormat format = new StringFormat(StringFormat.GenericDefault);
			Font font = this.Font;
			int start = _ptZero.Y;
			int end = _ptZero.Y + Height - RulerSize;
			
			for (int i=end;i>start;i--)
			{

				// Rotated x = end - i becomes control y = Height - (end - i) = i - `_ptZero.Y` +
				// RulerSize, the same mapping as the horizontal ruler; with offset -10, coordinate
				// 0 lands at y = 30.
				int newy = end - i;
				int height=fullHeight;
				bool bDraw = false;
				
				if ( i % 50== 0 )
				{
					height = fullHeight;
					Rectangle rectTemp = new Rectangle( newy + 2, 2, 40, RulerSize);
					graphics.DrawString(i.ToString(), font, Brushes.Black, rectTemp, format );
					bDraw = true;
				} 
				else if ( i%10 == 0 )
				{
					height = halfHeight;
					bDraw = true;
				}
				else if ( i%5 == 0 )
				{
					height = otherHeight;
					bDraw = true;
				}
				
				if (bDraw==true)
				{
					left = new Point(newy, rect.Bottom - height);
					right= new Point(newy, rect.Bottom);
					graphics.DrawLine(Pens.Black, left, right);
				}
			}

			// Restores the transform that was in force before the rotation.
			graphics.EndContainer(container);
		}



		/// <summary>
		/// Only position-changing events move the offset; EndScroll and ThumbPosition are skipped,
		/// so the view follows ThumbTrack and step events. The new bar value becomes the offset
		/// directly.
		/// </summary>
		internal virtual void ScrollVertical(ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.EndScroll ||
				e.Type == ScrollEventType.ThumbPosition)
			{
				return;
			}

			_ptZero.Y = e.NewValue;
			Refresh();
		}

		internal virtual void ScrollHorizontal(ScrollEventArgs e)
		{
			if (e.Type == ScrollEventType.EndScroll ||
				e.Type == ScrollEventType.ThumbPosition)
			{
				return;
			}

			_ptZero.X = e.NewValue;
			Refresh();
		}

		protected virtual void OnUILayout(LayoutEventArgs e)
		{
			if (_eventLayout != null)
			{
				_eventLayout(this, e);
			}
		}

		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (_eventSelectionChanged != null)
			{
				_eventSelectionChanged(this, e);
			}
		}

		/// <summary>
		/// Requests layout without a target; a request made while suspended is not replayed by
		/// ResumeUILayout().
		/// </summary>
		[Browsable(false)]
		public virtual void PerformUILayout()
		{
			PerformUILayout(null, null);
		}

		/// <summary>
		/// The target is stored before the suspend check, so a suspended request is remembered;
		/// only the latest one is kept. After a layout runs, the memo is cleared.
		/// </summary>
		public virtual void PerformUILayout(UIElement affectedElement, string affectedProperty)
		{
			_affectedElement = affectedElement;
			_affectedProperty = affectedProperty;

			if (_layoutsuspend || _onlayouting)
			{
				return;
			}

			_onlayouting = true;
			OnUILayout(new LayoutEventArgs(affectedElement, affectedProperty));
			_onlayouting = false;
			_affectedElement = null;
			_affectedProperty = null;
		}

		internal bool LayoutSuspendStatus
		{
			get { return _layoutsuspend; }
			set { _layoutsuspend = value; }
		}

		[Browsable(false)]
		public virtual void SuspendUILayout()
		{
			_layoutsuspend = true;
		}

		/// <summary>
		/// Replays the remembered request only when it had an element.
		/// </summary>
		[Browsable(false)]
		public virtual void ResumeUILayout()
		{
			_layoutsuspend = false;
			if (_affectedElement != null)
			{
				PerformUILayout(_affectedElement, _affectedProperty);
			}
		}

		/// <summary>
		/// Unlike the overload without arguments, this ignores any remembered target and, when
		/// asked, lays out with no element.
		/// </summary>
		[Browsable(false)]
		public virtual void ResumeUILayout(bool performLayout)
		{
			_layoutsuspend = false;
			if (performLayout)
			{
				PerformUILayout();
			}
		}

		public void RefreshView()
		{
			Invalidate(ViewRect);
		}

		/// <summary>
		/// Paints the elements straight onto the window outside the paint cycle, clipped to the
		/// view; the page and grid underneath are not redrawn first.
		/// </summary>
		public void RefreshAllElements()
		{
			Rectangle rect = ViewRect;
			Graphics g = Graphics.FromHwnd(Handle);
			
			Region oldRegion = g.Clip;
			g.SetClip(rect);
			DrawElements(new PaintEventArgs(g, rect), rect);
			
			g.Clip = oldRegion;
			g.Dispose();
		}

		/// <summary>
		/// Repaints one element at once on the window, clipped to its rectangle (grown by 3 pixels
		/// when selected) within the view; it returns without drawing when the element is out of
		/// view.
		/// </summary>
		public void RefreshElement(UIElement element)
		{
			Rectangle rectEle = GetRectInCtrl(element);			
			Rectangle rectView = ViewRect;

			Rectangle rect = rectEle;
			if (element._selected)
			{
				rect.Inflate(3, 3);
			}

			rect.Intersect(rectView);
			if (rect.IsEmpty) { return; }

			Graphics g = Graphics.FromHwnd(Handle);

			Region oldRegion = g.Clip;
			g.SetClip(rect);
			g.TranslateTransform(rectEle.X, rectEle.Y);
			element.OnPaint(new PaintEventArgs(g, Rectangle.Empty));
			g.Clip = oldRegion;
			g.ResetTransform();

			g.Dispose();
		}

		/// <summary>
		/// Returns the last element in the collection whose rectangle holds the point, which is the
		/// topmost as painted. Points outside the view, such as on rulers or scroll bars, give
		/// null.
		/// </summary>
		private UIElement HitTest(Point point)
		{
			Rectangle rectView = ViewRect;
			if (!rectView.Contains(point))
			{
				return null;
			}

			int n = _elements.Count;
			for (int i = n-1; i >= 0; i--)
			{
				UIElement element = _elements[i];
				if (GetRectInCtrl(element).Contains(point))
				{
					return element;
				}
			}
				
			return null;
		}

		/// <summary>
		/// With the left button down, this updates the rubber-band or drag preview. Otherwise it
		/// shows the hand cursor over an element, and OnMouseDown reads that cursor to choose
		/// between dragging and rubber-banding.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			Point ptCurr = new Point(e.X, e.Y);
			if (e.Button == MouseButtons.Left)
			{
				if (_selecting)
				{
					// The old outline must be erased before the new one is drawn, or the XOR lines
					// would stay behind.
					EraseReverseRect();
					int x = Math.Min(_ptMouseDown.X, e.X);
					int y = Math.Min(_ptMouseDown.Y, e.Y);
					int w = Math.Abs(_ptMouseDown.X - e.X);
					int h = Math.Abs(_ptMouseDown.Y - e.Y);

					DrawReverseRect(new Rectangle(x, y, w, h));
					return;
				}
				if (_dragging)
				{
					Dragging(ptCurr);
					return;
				}
			}
			else
			{
				UIElement element = HitTest(ptCurr);
				if (element != null)
				{
					Cursor = Cursors.Hand;
				}
				else
				{
					Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Marks and repaints a single element; callers raise SelectionChanged.
		/// </summary>
		private void SelectElement(UIElement element)
		{
			if (element._selected)
			{
				return;
			}

			element._selected = true;

			RefreshElement(element);
		}

		/// <summary>
		/// Adds every element whose panel rectangle meets the given panel rectangle, and never
		/// deselects. The view is repainted and the event raised only when some element newly
		/// became selected.
		/// </summary>
		private void SelectRange(Rectangle rectangle)
		{
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				Rectangle rectEle = new Rectangle(element.Location, element.Size);
				if (rectEle.IntersectsWith(rectangle))
				{
					if (!element._selected)
					{
						selected = true;
					}
					element._selected = true;
				}
			}
			if (selected)
			{
				RefreshView();
				OnSelectionChanged(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clears every selection and reports whether anything was selected; repainting and the
		/// event happen only in that case.
		/// </summary>
		internal bool UnSelectAll()
		{
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					selected = true;
				}
				element._selected = false;
			}

			if (selected)
			{
				RefreshView();
				OnSelectionChanged(System.EventArgs.Empty);
			}

			return selected;
		}

		/// <summary>
		/// The press point is in control coordinates; since the offset does not change during a
		/// drag, mouse deltas equal panel deltas.
		/// </summary>
		private void StartDrag(Point point)
		{
			_ptMouseDown = point;
			_dragging = true;
		}

		/// <summary>
		/// Draws outlines at each selected element's location plus the mouse delta, converted to
		/// control and then screen coordinates; the elements do not move until EndDrag. With an
		/// element at (100,50), a press at (200,200) and the mouse at (215,190), the outline is at
		/// panel (115,40).
		/// </summary>
		private void Dragging(Point point)
		{
			if (point.Equals(_ptMouseDown))
			{
				return;
			}

			EraseReverseRect();
			
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
                    Point pt = element.Location;
					Rectangle rect = new Rectangle(pt.X + point.X - _ptMouseDown.X,
						pt.Y + point.Y - _ptMouseDown.Y, element.Width, element.Height);
					rect = RectPanelToCtrl(rect);
					DrawReverseRect(rect);
				}
			}
		}

		/// <summary>
		/// Applies the same delta to each selected element; a release at the press point moves
		/// nothing. The outline list is cleared without erasing because Invalidate repaints the
		/// whole control over the lines.
		/// </summary>
		private void EndDrag(Point point)
		{
			if (!point.Equals(_ptMouseDown))
			{
				bool dragged = false;
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						Point pt = element.Location;
						element.Location = new Point(pt.X + point.X - _ptMouseDown.X, 
							pt.Y + point.Y - _ptMouseDown.Y);
						dragged = true;
					}
				}
				_reverseRects.Clear();
				if (dragged)
				{
					Invalidate();
					OnSelectionChanged(System.EventArgs.Empty);
				}
			}
			_ptMouseDown = new Point(-1, -1);
			_dragging = false;
		}

		/// <summary>
		/// The hand cursor means the pointer was over an element at the last move. Clicking an
		/// unselected element adds it with Ctrl or replaces the selection otherwise. Clicking an
		/// already selected element keeps the whole selection so the group can be dragged. Either
		/// way a drag starts.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
			{
				return;
			}
			Point ptCurr = new Point(e.X, e.Y);
			if (Cursor == Cursors.Hand )
			{
				UIElement element = HitTest(ptCurr);
				if (element != null)
				{					
					if (!element._selected)
					{
						if ((ModifierKeys & Keys.Control) == Keys.Control)
						{
							SelectElement(element);							
						}
						else
						{
							UnSelectAll();
							SelectElement(element);							
						}
						// UnSelectAll raises its own SelectionChanged when it cleared something,
						// before this one.
						OnSelectionChanged(System.EventArgs.Empty);
					}
				}
				else
				{
					UnSelectAll();					
				}
				
				StartDrag(ptCurr);
				
				return;
			}
			else
			{
				// On empty space a rubber-band starts; holding Ctrl keeps the current selection so
				// the band adds to it.
				if ((ModifierKeys & Keys.Control) != Keys.Control)
				{
					UnSelectAll();
				}
			}
			_ptMouseDown = ptCurr;
			_selecting = true;
		}

		/// <summary>
		/// Reversible lines cancel when drawn twice in the same place, so drawing every stored
		/// rectangle again restores the screen.
		/// </summary>
		private void EraseReverseRect()
		{
			
			foreach (Rectangle rect in _reverseRects)
			{
				InternalDrawReverseRect(rect);
				InternalDrawRulerIndicator(rect);
			}
			_reverseRects.Clear();
		}

		/// <summary>
		/// ControlPaint draws reversible lines in screen coordinates, so the rectangle is converted
		/// and stored in that form for the later erase.
		/// </summary>
		private void DrawReverseRect(Rectangle rect)
		{
			rect = RectangleToScreen(rect);
			_reverseRects.Add(rect);
			InternalDrawReverseRect(rect);
			InternalDrawRulerIndicator(rect);
		}

		/// <summary>
		/// Marks each rectangle edge on the rulers as a short reversible line across the strip;
		/// edges outside the control are skipped, and nothing is drawn while rulers are hidden.
		/// </summary>
		private void InternalDrawRulerIndicator(Rectangle rect)
		{
			if (rect.IsEmpty || !_showRuler)
			{
				return;
			}
			
			Point screenLocation = PointToScreen(new Point(0, 0));
			Point screenBottom = PointToScreen(new Point(this.Width, this.Height));

			if (rect.Left >= screenLocation.X && rect.Left <= screenBottom.X)
			{
				ControlPaint.DrawReversibleLine(new Point(rect.Left, screenLocation.Y), 
					new Point(rect.Left, screenLocation.Y + RulerSize), Color.Black);
			}
			if (rect.Right >= screenLocation.X && rect.Right <= screenBottom.X)
			{
				ControlPaint.DrawReversibleLine(new Point(rect.Right, screenLocation.Y), 
					new Point(rect.Right, screenLocation.Y + RulerSize), Color.Black);
			}
			
			if (rect.Top >= screenLocation.Y && rect.Top <= screenBottom.Y)
			{
				ControlPaint.DrawReversibleLine(new Point(screenLocation.X, rect.Top), 
					new Point(screenLocation.X + RulerSize, rect.Top), Color.Black);
			}
			if (rect.Bottom >= screenLocation.Y && rect.Bottom <= screenBottom.Y)
			{
				ControlPaint.DrawReversibleLine(new Point(screenLocation.X,rect.Bottom), 
					new Point(screenLocation.X + RulerSize,rect.Bottom), Color.Black);
			}

		}

		/// <summary>
		/// Clips the outline to the view in screen coordinates. A vertical side is drawn only when
		/// its x lies inside the view, spanning the clipped top to bottom, and horizontal sides
		/// follow the same rule, so no line crosses the rulers or scroll bars.
		/// </summary>
		private void InternalDrawReverseRect(Rectangle rect)
		{
			if (rect.IsEmpty)
			{
				return;
			}
			Rectangle rectScreen = ViewRect;
			rectScreen = RectangleToScreen(rectScreen);
			
			int top = Math.Max(rect.Top, rectScreen.Top);
			int bottom = Math.Min(rect.Bottom, rectScreen.Bottom);
			int left = Math.Max(rect.Left,rectScreen.Left);
			int right = Math.Min(rect.Right,rectScreen.Right);
			if (top < bottom)
			{
				if (rect.Left >= rectScreen.Left && rect.Left <= rectScreen.Right)
				{
					ControlPaint.DrawReversibleLine(new Point(rect.Left,top), new Point(rect.Left,bottom), Color.Black);
				}
				if (rect.Right >= rectScreen.Left && rect.Right <= rectScreen.Right)
				{
					ControlPaint.DrawReversibleLine(new Point(rect.Right, top), 
						new Point(rect.Right,bottom), Color.Black);
				}
			}
			if (left < right)
			{
				if (rect.Top >= rectScreen.Top && rect.Top <= rectScreen.Bottom)
				{
					ControlPaint.DrawReversibleLine(new Point(left,rect.Top), 
						new Point(right,rect.Top), Color.Black);
				}
				if (rect.Bottom >= rectScreen.Top && rect.Bottom <= rectScreen.Bottom)
				{
					ControlPaint.DrawReversibleLine(new Point(left,rect.Bottom), 
						new Point(right,rect.Bottom), Color.Black);
				}
			}
		}

		/// <summary>
		/// A rubber-band is normalised, converted to panel coordinates and added to the selection;
		/// otherwise a pending drag is finished. The press state is reset in both cases.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
			{
				return;
			}

			if (_selecting)
			{
				EraseReverseRect();

				int x = Math.Min(_ptMouseDown.X, e.X);
				int y = Math.Min(_ptMouseDown.Y, e.Y);
				int w = Math.Abs(_ptMouseDown.X - e.X);
				int h = Math.Abs(_ptMouseDown.Y - e.Y);

				Rectangle rect = new Rectangle(x, y, w, h);
				rect = RectCtrlToPanel(rect);
				SelectRange(rect);
			}
			else
			{
				Point ptCurr = new Point(e.X, e.Y);
				if (_dragging)
				{
					EndDrag(ptCurr);
				}
			}

			_ptMouseDown = new Point(-1, -1);
			_selecting = false;
		}

		/// <summary>
		/// Each wheel notch moves 50 pixels. Scrolling down is capped at Maximum minus the visible
		/// height: with an 1800-high panel and a 363-high view, Maximum is 1263, so the value stops
		/// at 900.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			int delta = 50;
			int oldValue = _vertSB.Value;
			
			if (e.Delta > 0)
			{
				_vertSB.Value -= delta;
			}
			else
			{
				int height = Height - _horzSB.Height;
				if (_showRuler)
				{
					height -= RulerSize;
				}

				int v = _vertSB.Value + delta;
				if (v > _vertSB.Maximum - height)
				{
					v = _vertSB.Maximum - height;
				}
				_vertSB.Value = v;
			}

			// The actual change is passed on as a scroll event so the offset follows the bar; the
			// LargeDecrement type only serves to get past the filter in ScrollVertical.
			int offsetY = _vertSB.Value - oldValue;
			if (offsetY != 0)
			{
				ScrollVertical(new ScrollEventArgs(ScrollEventType.LargeDecrement, _ptZero.Y + offsetY));
			}
		}
		
		/// <summary>
		/// Moves every selected element to the smallest left edge among them: lefts 40 and 90 both
		/// become 40. With nothing selected, nothing moves.
		/// </summary>
		public void AliagnLeft()
		{
			int left = int.MaxValue;
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected && left != element.Left)
				{
					left = Math.Min(left, element.Left);
					selected = true;
				}
			}
			if (selected)
			{
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(left, element.Top);
					}
				}
				RefreshView();
			}
		}

		/// <summary>
		/// Moves every selected element so its right edge matches the largest right edge among
		/// them.
		/// </summary>
		public void AliagnRight()
		{
			int right = int.MinValue;
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					int temp = element.Left + element.Width;
					if (right != temp)
					{
						right = Math.Max(right, temp);
						selected = true;
					}
				}
			}
			if (selected)
			{
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(right - element.Width, 
							element.Top);
					}
				}
				RefreshView();
			}
		}

		/// <summary>
		/// Averages the horizontal centres, each computed with integer division. Centres 100 and
		/// 151 give 125, so a 30-wide element gets left 110.
		/// </summary>
		public void AlignVCenter()
		{
			int center = 0;
			int count = 0;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					center += (element.Left + element.Right) / 2;
					count++;
				}
			}
			if (count > 0)
			{
				center /= count;
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(center - element.Width / 2, 
							element.Top);
					}
				}
				RefreshView();
			}
		}
		
		/// <summary>
		/// Moves every selected element to the smallest top among them.
		/// </summary>
		public void AliagnTop()
		{
			int top = int.MaxValue;
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected && top != element.Top)
				{
					top = Math.Min(top, element.Top);
					selected = true;
				}
			}
			if (selected)
			{
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(element.Left, top);
					}
				}
				RefreshView();
			}
		}

		/// <summary>
		/// Moves every selected element so its bottom matches the largest bottom among them.
		/// </summary>
		public void AliagnBottom()
		{
			int bottom = int.MinValue;
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					int temp = element.Top + element.Height;
					if (bottom != temp)
					{
						bottom = Math.Max(bottom, temp);
						selected = true;
					}
				}
			}
			if (selected)
			{
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(element.Left, 
							bottom - element.Height);
					}
				}
				RefreshView();
			}
		}
		
		/// <summary>
		/// Same averaging as AlignVCenter, applied to vertical centres and tops.
		/// </summary>
		public void AlignHCenter()
		{
			int center = 0;
			int count = 0;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					center += (element.Top + element.Bottom) / 2;
					count++;
				}
			}
			if (count > 0)
			{
				center /= count;
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						element.Location = new Point(element.Left, 
							center - element.Height / 2);
					}
				}
				RefreshView();
			}
		}

		public int SelectedCount
		{
			get 
			{ 
				int count = 0;
				foreach (UIElement element in _elements)
				{
					if (element._selected)
					{
						count++;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Direction 0 moves left, 1 up, 2 right and 3 down, one pixel at a time; other values
		/// leave the elements in place but still count them as moved.
		/// </summary>
		private void ModeSelectedElements(int direction)
		{
			bool selected = false;
			foreach (UIElement element in _elements)
			{
				if (element._selected)
				{
					selected = true;
					switch (direction)
					{
						case 0:
						{
							element.Left--;
							break;
						}
						case 1:
						{
							element.Top--;
							break;
						}
						case 2:
						{
							element.Left++;
							break;
						}
						case 3:
						{
							element.Top++;
							break;
						}
					}
				}
			}
			if (selected)
			{
				RefreshView();
				OnSelectionChanged(System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Claims every key, so the arrow keys reach OnKeyDown instead of moving focus to another
		/// control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		/// <summary>
		/// Arrow keys nudge the selection one pixel; other keys are ignored.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			switch (e.KeyCode)
			{
				case Keys.Left:
					ModeSelectedElements(0);
					break;
				case Keys.Up:
					ModeSelectedElements(1);
					break;
				case Keys.Right:
					ModeSelectedElements(2);
					break;
				case Keys.Down:
					ModeSelectedElements(3);
					break;
			}
		}
	}
}
