/*
 * Provides the base form for small tool windows that float beside a designer-hosted control,
 * together with a drop shadow, a non-activating tool strip and a foreground-process check. Each
 * floatie built with a host joins a static list, and one shared timer, started on the first
 * registration and stopped when the last is disposed, calls OnTimerTick on each registered
 * floatie. Whether a floatie may appear is decided by CanShow, which combines focus, designer,
 * cursor and tracking tests. Window messages are handled so that the floatie never takes
 * activation. On each paint the floatie rebuilds its shadow through ShadowWindow, which removes
 * itself on any close, size or visibility change of the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Util.Design.Floaties
{
	/// <summary>
	/// Derived classes supply ToolStrip and may override IsMain, HasShadow, GetRectangles and
	/// OnTimerTick. They must call FloatieConstructed at the end of their constructor, after the
	/// strip exists.
	/// </summary>
	class FloatieBase : Form, FloatieDragState
	{
		/// <summary>
		/// Set from outside; while true the floatie counts as tracking even when the cursor is
		/// elsewhere.
		/// </summary>
		private bool _inOwnerDropDown = false;
		private const int TimerInterval = 100;
		/// <summary>
		/// A single Windows Forms timer shared by all floaties, so ticks arrive on the UI thread
		/// every TimerInterval milliseconds.
		/// </summary>
		private static Timer s_timer = null;
		private static List<FloatieBase> s_floaties = new List<FloatieBase>();
		/// <summary>
		/// The last floatie whose IsTracking returned true. It is cleared when that floatie reports
		/// false or is disposed.
		/// </summary>
		private static FloatieBase s_trackingFloatie = null;
	    private IFloatieHost _owner;
		private IFloatieTarget _ownerExt;
		private IDesignerEventService _des;

		static FloatieBase()
		{
			s_timer = new Timer();
			s_timer.Interval = TimerInterval;
			s_timer.Tick += new EventHandler(s_timer_Tick);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public FloatieBase(IFloatieHost owner)
		{
            // Double-buffered user painting, so the whole form is drawn in WM_PAINT without
            // flicker.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            _owner = owner;
			// A floatie without a host is never registered, so the timer and designer events never
			// reach it, and CreateParams and WndProc keep their default behavior.
			if (_owner == null)
			{
				return;
			}

            // The host may also implement IFloatieTarget. This supplies a target control and
            // component that CanShow checks in place of the host control.
            _ownerExt = _owner as IFloatieTarget;
            _des = _owner.DesignerEventService();
            if (_des != null)
            {
                _des.ActiveDesignerChanged += new ActiveDesignerEventHandler(_des_ActiveDesignerChanged);
            }

            // The timer runs only while at least one floatie is registered: it starts on the
            // transition from zero to one.
            s_floaties.Add(this);
            if (s_floaties.Count == 1)
            {
                s_timer.Start();
            }
        }
      
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The count is checked before Remove, so a count of 1 with this floatie registered
                // means this is the last floatie.
                if (s_floaties.Count == 1 && s_floaties.Contains(this))
                {
                    s_timer.Stop();
                }
                // Prevents the static reference from keeping a disposed form as the tracking
                // floatie.
                if (s_trackingFloatie == this)
                {
                    s_trackingFloatie = null;
                }
                s_floaties.Remove(this);
                if (_des != null)
                {
                    // Removing a new delegate instance works because delegates with the same
                    // target and method compare equal.
                    _des.ActiveDesignerChanged -= new ActiveDesignerEventHandler(_des_ActiveDesignerChanged);
                    _des = null;
                }
                if (ToolStrip != null)
                {
                    ToolStrip.Items.Clear();
                } 
            }
            base.Dispose(disposing);
        }
		/// <summary>
		/// Must call this method at the tail of the construct function.
		/// </summary>
		protected void FloatieConstructed()
		{
			// ToolStrip is null in this base class, so this does nothing unless a derived class
			// has already created its strip.
			if (ToolStrip == null)
			{
				return;
			}
			// Existing items are hooked now, and the ItemAdded/ItemRemoved handlers keep later
			// items hooked and unhooked.
			foreach (ToolStripItem tsi in ToolStrip.Items)
			{
			    _itemAdded(tsi);
			}
			ToolStrip.ItemAdded += new ToolStripItemEventHandler(ToolStrip_ItemAdded);
			ToolStrip.ItemRemoved += new ToolStripItemEventHandler(ToolStrip_ItemRemoved);
		}
		private void ToolStrip_ItemAdded(object sender, ToolStripItemEventArgs e)
		{
		    _itemAdded(e.Item);
		}

		private void ToolStrip_ItemRemoved(object sender, ToolStripItemEventArgs e)
		{
		    _itemRemoved(e.Item);
		}
        private void _itemAdded(ToolStripItem item)
        {
            if (item is ToolStripDropDownItem)
            {
                ((ToolStripDropDownItem)item).DropDownClosed += new EventHandler(_dropDownClosed);
            }
        }

        private void _itemRemoved(ToolStripItem item)
        {
            if (item is ToolStripDropDownItem)
            {
                ((ToolStripDropDownItem)item).DropDownClosed -= new EventHandler(_dropDownClosed);
            }
        }

        /// <summary>
        /// When an item's drop-down reports that it closed, the drop-down is closed again with
        /// reason ItemClicked.
        /// </summary>
        private void _dropDownClosed(object sender, EventArgs e)
        {
            if (sender is ToolStripDropDownItem)
            {
                ((ToolStripDropDownItem)sender).DropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
            }
        }

        /// <summary>
        /// Gets owner.
        /// </summary>
        public IFloatieHost FloatieOwner
        {
            get
            {
                return _owner;
            }
        }

       #region shows
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // The WS_POPUP style is added only for hosted floaties. The tool-window style is
                // always set.
                if (_owner != null)
                {
                    cp.Style |= unchecked((int)0x80000000); // WS_POPUP
                }
				cp.ExStyle |= 0x80;     // WS_EX_TOOLWINDOW
                return cp;
            }
        }
		protected override void OnLoad(EventArgs e)
		{
			// Making the host form the Owner keeps the floatie above that form in z-order.
			if (_owner != null && _owner.HostForm() != null)
			{
				Owner = _owner.HostForm();
			}
		}
		/// <summary>
		/// The form is shown without taking focus from the designer.
		/// </summary>
		protected override bool ShowWithoutActivation
        {
            get
            {
				return true;
            }
        }
        #endregion
		
		#region helper
		/// <summary>
		/// Null here. Most members check for null and return early or false, so a floatie without a
		/// strip never tracks and hooks no items.
		/// </summary>
		public virtual NonActivatingToolStrip ToolStrip
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// A main floatie does not give way to other tracking floaties in CanShow.
		/// </summary>
		protected virtual bool IsMain
		{
			get
			{
				return false;
			}
		}
		protected virtual bool HasShadow
		{
			get
			{
				return true;
			}
		}
		public bool InOwnerDropDown
		{
			get
			{
				return _inOwnerDropDown;
			}
			set
			{
				_inOwnerDropDown = value;
			}
		}
	    /// <summary>
	    /// Tracking means the user is working with the floatie. This holds when the owner drop-down
	    /// flag is set, when the cursor is over the form, or when any strip item is selected or has
	    /// its drop-down open.
	    /// </summary>
	    private bool _isTracking()
	    {
            if (_owner == null || ToolStrip == null || !this.Visible)
            {
                return false;
            }
			if (InOwnerDropDown)
			{
				return true;
			}
			// For a top-level form, Bounds is in screen coordinates, the same space as
			// Cursor.Position.
			if (Bounds.Contains(Cursor.Position))
			{
				return true;
			}
			foreach (ToolStripItem tsi in ToolStrip.Items)
			{
				if (tsi.Selected || tsi is ToolStripDropDownItem && ((ToolStripDropDownItem)tsi).DropDown.Visible)
				{
					return true;
				}
			}
			return false;
		}
		public bool IsTracking
		{
			get
			{
			    // Reading this property updates the shared TrackingFloatie. CanShow reads it on
			    // other floaties too, so that call can also change the shared value.
			    bool result = _isTracking();
				if (result)
				{
					s_trackingFloatie = this;
				}
			    else if (s_trackingFloatie == this)
			    {
			        s_trackingFloatie = null;
			    }
				return result;
			}
		}
		protected static FloatieBase TrackingFloatie
		{
			get
			{
				return s_trackingFloatie;
			}
		}
		#region FloatieDragState members
		/// <summary>
		/// Returning null makes ShadowWindow build the shadow shape from GetRectangles2.
		/// </summary>
		Region FloatieDragState.GetRegion()
		{
			return null;
		}
		Rectangle[] FloatieDragState.GetRectangles2()
		{
			return GetRectangles();
		}
		#endregion
		
		/// <summary>
		/// This reads ToolStrip.Bounds, so derived classes without a strip must override it.
		/// </summary>
		protected virtual Rectangle[] GetRectangles()
		{
			return new Rectangle[] { ToolStrip.Bounds };
		}
	    /// <summary>
	    /// Prefers the host form's handle. Otherwise it asks for the GA_ROOT ancestor of the host
	    /// control. It returns IntPtr.Zero when no handle exists yet or a call throws.
	    /// </summary>
	    protected IntPtr GetRootWindow()
	    {
            try
            {
                if (_owner == null || _owner.Control == null)
                {
                    return IntPtr.Zero;
                }
                if (_owner.HostForm() != null && _owner.HostForm().IsHandleCreated)
                {
                    return _owner.HostForm().Handle;
                }
				if (_owner.Control.IsHandleCreated)
				{
					return Win.NativeMethods.GetAncestor(_owner.Control.Handle, 2u /* GA_ROOT */);
				}
				return IntPtr.Zero;
            }
            catch
            {
                return IntPtr.Zero;
            }
        }
        /// <summary>
        /// Checks if the floatie position is visible.
        /// </summary>
        /// <param name="p">The position of the floatie.</param>
        private bool IsFloatiePositionVisible(Point p)
        {
            // Walks up the host control's parents to the first designer overlay control. It
            // converts the point, taken as a screen point, to that control's client space and
            // tests it against the client area.
            Control curControl = _owner.Control.Parent;
            while (curControl != null)
            {
                string strTypeFullName = curControl.GetType().FullName;
                if (strTypeFullName.Contains("DesignerFrame+OverlayControl"))
                {
                    Point pNew = curControl.PointToClient(p);
                    return curControl.ClientRectangle.Contains(pNew);
                }
                curControl = curControl.Parent;
            }
            // With no overlay among the ancestors, the position is treated as visible.
            return true;
        }
        /// <summary>
        /// Checks if the floatie can show now.
        /// </summary>
		public bool CanShow()
        {
            // The checks run in order, and the first one to fail returns false. Any exception also
            // returns false.
            try
            {
				// Floaties are suppressed while another application owns the foreground window.
				if (!ForegroundProcess.IsOwnProcessInForeground())
				{
					return false;
				}
				if (_owner == null || _owner.Control == null || !_owner.Control.IsHandleCreated)
                {
                    return false;
                }
                // With a designer event service, a floatie appears only while some designer is
                // active.
                if (_des != null && _des.ActiveDesigner == null)
				{
					return false;
				}
                // Tracking wins over the focus, position and component checks that follow.
                if (IsTracking)
                {
                    return true;
                }
                IntPtr focusHwnd = Win.NativeMethods.GetFocus();
				Control focusedControl = Control.FromHandle(focusHwnd);
				// Focus on any floatie is accepted. Otherwise the focused window must be the host
				// control or one of its ancestors, or the IFloatieTarget control or one of its
				// ancestors.
				if (!(focusedControl is FloatieBase))
                {
                    IntPtr h = _owner.Control.Handle;
                    bool b = false;
                    for (IntPtr hh = h; hh != IntPtr.Zero; hh = Win.NativeMethods.GetParent(hh))
                    {
                        if (hh == focusHwnd)
                        {
                            b = true;
                            break;
                        }
                    }
                    // maybe owner's parent control.
                    if (!b && _ownerExt != null && _ownerExt.TargetControl() != null)
                    {
                        for (IntPtr hh = _ownerExt.TargetControl().Handle; hh != IntPtr.Zero; hh = Win.NativeMethods.GetParent(hh))
                        {
                            if (hh == focusHwnd)
                            {
                                b = true;
                                break;
                            }
                        }
                    }
                    if (!b)
                    {
                        return false;
                    }
                }

                // A non-main floatie hides while any other floatie is tracking, so only one
                // secondary floatie is active at a time.
                if (!IsMain)
                {    
                    foreach (FloatieBase f in s_floaties)
                    {
                        if (f != this && f.IsTracking)
                        {
                            return false;
                        }
                    }
                }
                Point p = _owner.Location();
                if (!IsFloatiePositionVisible(p))
                {
                    return false;
                }
                // The component shown must belong to the active designer's container. Example: a
                // floatie for a control on a designer that is not active fails here.
                bool b1 = false;
                if (_des != null)
                {
				    Object obj;
                    if (_ownerExt != null && _ownerExt.TargetComponent() != null)
                    {
                        obj = _ownerExt.TargetComponent();
                    }
                    else
                    {
                        obj = _owner.Control;
                    }
                    foreach (Object objComponent in _des.ActiveDesigner.Container.Components)
                    {
                        if (objComponent == obj)
                        {
                            b1 = true;
                            break;
                        }
                    }
                    if (!b1)
                    {
                        return false;
                    }
                }
                
                // Final test: the cursor is over the visible floatie, or it is tracking, or the
                // host is active and the cursor is inside the host control's client area.
                b1 = Visible && Bounds.Contains(Cursor.Position) || IsTracking;
                if (!b1)
                {
                    b1 = _owner.IsActive() && _owner.Control.ClientRectangle.Contains(
					            _owner.Control.PointToClient(Cursor.Position));
                }
                return b1;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// On a switch to another designer, the floatie hides itself if it can no longer show.
        /// Errors are ignored.
        /// </summary>
        void _des_ActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
        {
            try
            {
                if (!CanShow())
                {
                    Hide();
                }
            }
            catch { }
        }
		public ToolStripItemCollection Items
		{
			get
			{
				if (ToolStrip != null)
				{
					return ToolStrip.Items;
				}
				return null;
			}
		}
        /// <summary>
        /// Exceptions from any floatie's tick are swallowed and end that tick's loop.
        /// </summary>
        private static void s_timer_Tick(object sender, EventArgs e)
        {
            try
            {
                foreach (FloatieBase f in s_floaties)
                {
                    f.OnTimerTick();
                }
            }
            catch { }
        }
		/// <summary>
		/// Does nothing here; derived classes use it for periodic show or hide logic.
		/// </summary>
		protected virtual void OnTimerTick()
		{
		}
		/// <summary>
		/// Copies location and opacity from the host before the window appears, then notifies the
		/// host.
		/// </summary>
		protected virtual void OnShowing()
		{
			if (_owner != null)
			{
				Location = _owner.Location();
				Opacity = _owner.Opacity();
				_owner.Show();
			}
		}
		protected virtual void OnHidden()
		{
			if (_owner != null)
			{
				_owner.Hide();
			}
		}
		/// <summary>
		/// Only a visible floatie with HasShadow gets a shadow window.
		/// </summary>
		protected void DrawShadow()
		{
			if (Visible && HasShadow)
			{
				ShadowWindow.Attach(this);
			}
		}
		protected void HideShadow()
		{
			ShadowWindow.Detach(this);
		}
		#region Control Overrides
        /// <summary>
        /// Make the floatie visible.
        /// </summary>
        /// <param name="value">The value indicates whether to show or hide the floatie.</param>
		protected override void SetVisibleCore(bool value)
		{
			// OnShowing runs before the base call so the window first appears already positioned.
			// OnHidden runs after it is hidden.
			if (value)
			{
                OnShowing();
            }
			base.SetVisibleCore(value);
			if (!value)
			{
                OnHidden();  
            }
		    // A floatie without an owner form is made topmost without being moved, sized or
		    // activated.
		    if (value && Owner == null)
			{
				C1.Util.Win.NativeMethods.SetWindowPos(Handle, C1.Util.Win.NativeMethods.WindowInsertAfter.TopMost,
					0, 0, 0, 0,
					0x13u /* SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE */);
			}
		}
		protected override void WndProc(ref Message m)
		{
			if (_owner == null)
			{
				base.WndProc(ref m);
				return;
			}

			switch (m.Msg)
			{
				// Attach replaces any existing shadow, so each paint recreates it at the current
				// bounds.
				case Win.NativeMethods.WindowMessages.Paint:
					DrawShadow();
					base.WndProc(ref m);
					return;
				// A WParam of zero means the application is being deactivated, and the floatie
				// then hides.
				case Win.NativeMethods.WindowMessages.ActivateApp:
					base.WndProc(ref m);
					if ((int)m.WParam == 0)
					{
						this.Hide();
					}
					break;
				// Sending WM_NCACTIVATE with TRUE to the root window keeps its frame drawn as
				// active while the floatie is activated.
				case Win.NativeMethods.WindowMessages.Activate:
					if ((((int)m.WParam) & 0x1111) != 0)
					{
						IntPtr h = GetRootWindow();
						if (h != IntPtr.Zero)
						{
							Win.NativeMethods.SendMessage(h, (uint)Win.NativeMethods.WindowMessages.NcActivate, (IntPtr)1, IntPtr.Zero);
						}
					}
					base.WndProc(ref m);
					return;
				// Clicks do not activate the floatie, so keyboard focus stays in the designer.
				case Win.NativeMethods.WindowMessages.MouseActivate:
					m.Result = (IntPtr)3; // MA_NOACTIVATE
					return;
				default:
					base.WndProc(ref m);
					break;
			}
		}
		#endregion
	}
	/// <summary>
	/// A layered, non-activating popup owned by a form that draws a soft shadow offset to the
	/// bottom right of the form's shape.
	/// </summary>
	class ShadowWindow : NativeWindow
	{
		internal const int ShadowSize = 4;
		internal const int ShadowTranslation = 3;
		/// <summary>
		/// Maps each form to its live shadow. This table holds the only reference kept here to each
		/// ShadowWindow.
		/// </summary>
		private static Hashtable m_dataTable = new Hashtable();
		private Form _form;
		private Rectangle _rect = Rectangle.Empty;

		public static void Attach(Form form)
		{
			Detach(form);
			m_dataTable[form] = new ShadowWindow(form);
		}
		public static void Detach(Form form)
		{
			ShadowWindow ws = m_dataTable[form] as ShadowWindow;
			if (ws != null)
			{
				ws.DoHide();
			}
		}

		private ShadowWindow(Form form)
		{
			_form = form;
			_form.Closed += new EventHandler(_form_Closed);
			_form.VisibleChanged += new EventHandler(_form_VisibleChanged);
			_form.SizeChanged += new EventHandler(_form_SizeChanged);

			// The window is the form's bounds grown by ShadowSize on the right and bottom to leave
			// room for the offset shadow.
			_rect = new Rectangle(_form.Left, _form.Top, _form.Width + ShadowSize, _form.Height + ShadowSize);
			
			CreateParams createParams = new CreateParams();
			createParams.Parent = _form.Handle;
			createParams.X = _rect.X;
			createParams.Y = _rect.Y;
			createParams.Width = _rect.Width;
			createParams.Height = _rect.Height;
			createParams.Style = unchecked((int)0x80000000);  // WS_POPUP   
			createParams.ExStyle = 0x08080080;     // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOOLWINDOW

			CreateHandle(createParams);

			// Passing the form handle as insert-after places the shadow directly below the form in
			// z-order.
			C1.Util.Win.NativeMethods.SetWindowPos(Handle, _form.Handle,
				createParams.X, createParams.Y, createParams.Width, createParams.Height,
				0x50u); // SWP_NOACTIVATE | SWP_SHOWWINDOW

			OnDraw();
		}
		void _form_Closed(object sender, EventArgs e)
		{
			DoHide();
		}

		void _form_SizeChanged(object sender, EventArgs e)
		{
			DoHide();
		}

		void _form_VisibleChanged(object sender, EventArgs e)
		{
			DoHide();
		}
		/// <summary>
		/// Unhooks the form events, forgets the form and destroys the window. A close, resize or
		/// visibility change of the form each ends that shadow.
		/// </summary>
		private void DoHide()
		{
			_form.Closed -= new EventHandler(_form_Closed);
			_form.VisibleChanged -= new EventHandler(_form_VisibleChanged);
			_form.SizeChanged -= new EventHandler(_form_SizeChanged);
			m_dataTable.Remove(_form);
			_form = null;

			C1.Util.Win.NativeMethods.ShowWindow(Handle, 0 /* SW_HIDE */);
			DestroyHandle();
		}
		/// <summary>
		/// Shadow shape for one offset: take the part of the form's shape that overlaps its own
		/// copy shifted by ShadowTranslation, move it by offset, then remove the form's own area.
		/// Example: form rectangle (0,0,100,20), offset 4: the overlap is x 3..100, y 3..20, which
		/// moves to x 7..104, y 7..24. Removing x 0..100, y 0..20 leaves a right strip and a bottom
		/// strip.
		/// </summary>
		private Region GetRegion(int offset)
		{
			Region r;
			FloatieDragState f = _form as FloatieDragState;
			if (f == null)
			{
				// Only a form with a Region reaches this path, because OnDraw returns early when a
				// form has neither a Region nor FloatieDragState.
				r = _form.Region.Clone();
			}
			else
			{
				r = f.GetRegion();
				if (r == null)
				{
					Rectangle[] rs = f.GetRectangles2();
					r = new Region();
					r.MakeEmpty();
					foreach (Rectangle rr in rs)
					{
						r.Union(rr);
					}
				}
			}
			Region ex = r.Clone();
			Region ri = r.Clone();
			ri.Translate(ShadowWindow.ShadowTranslation, ShadowWindow.ShadowTranslation);
			r.Intersect(ri);
			ri.Dispose();
			r.Translate(offset, offset);
			r.Exclude(ex);
			ex.Dispose();
			return r;
		}
		private void OnDraw()
		{
			if (_form.Region == null && !(_form is FloatieDragState))
			{
				return;
			}
			Bitmap b = new Bitmap(_rect.Width, _rect.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b);
			// The low-alpha brush is filled once per offset, so pixels covered by several offsets
			// build up a darker shadow near the form's edge.
			SolidBrush sb = new SolidBrush(Color.FromArgb(25, 0, 0, 16));
			for (int i = ShadowSize; i > 0; i--)
			{
				Region rgn = GetRegion(i);
				g.FillRegion(sb, rgn);
				rgn.Dispose();
			}
			sb.Dispose();
			SetLayeredWindow(b);
			g.Dispose();
		}
		/// <summary>
		/// Pushes the bitmap to the layered window with per-pixel alpha at _rect's top-left. It
		/// then restores and frees the GDI objects and disposes the bitmap.
		/// </summary>
		private void SetLayeredWindow(Bitmap bmp)
		{
			IntPtr hScreenDC = C1.Util.Win.NativeMethods.GetDC(IntPtr.Zero);
			IntPtr hMemoryDC = C1.Util.Win.NativeMethods.CreateCompatibleDC(hScreenDC);
			IntPtr hBitmap = bmp.GetHbitmap(Color.FromArgb(0));
			IntPtr hOldBitmap = C1.Util.Win.NativeMethods.SelectObject(hMemoryDC, hBitmap);

			C1.Util.Win.NativeMethods.PointOffset size;
			size.x = bmp.Width;
			size.y = bmp.Height;
			C1.Util.Win.NativeMethods.PointL topPos;
			topPos.x = _rect.Left;
			topPos.y = _rect.Top;
			C1.Util.Win.NativeMethods.PointL zeroPoint;
			zeroPoint.x = 0;
			zeroPoint.y = 0;
			C1.Util.Win.NativeMethods.BlendFunction blend = new C1.Util.Win.NativeMethods.BlendFunction();
			blend.BlendOp = 0;  //_AC_SRC_OVER
			blend.BlendFlags = 0;
			blend.SourceConstantAlpha = 255;
			blend.AlphaFormat = 1; //AC_SRC_ALPHA 
			C1.Util.Win.NativeMethods.UpdateLayeredWindow(Handle, hScreenDC, ref topPos, ref size, hMemoryDC, ref zeroPoint,
				0, ref blend, 2 /* ULW_ALPHA */);
			C1.Util.Win.NativeMethods.SelectObject(hMemoryDC, hOldBitmap);

			C1.Util.Win.NativeMethods.ReleaseDC(IntPtr.Zero, hScreenDC);
			C1.Util.Win.NativeMethods.DeleteObject(hBitmap);
			C1.Util.Win.NativeMethods.DeleteDC(hMemoryDC);

			bmp.Dispose();
		}
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case Win.NativeMethods.WindowMessages.EraseBackground:	// ignored, the layered window is drawn by OnDraw.
					break;
				case Win.NativeMethods.WindowMessages.MouseActivate:
					// Clicks on the shadow neither activate it nor pass on to other handling.
					m.Result = new IntPtr(4); // MA_NOACTIVATEANDEAT
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}
	}
	/// <summary>
	/// A tool strip whose clicks do not activate its window, matching the floatie's own behavior.
	/// </summary>
	internal class NonActivatingToolStrip : ToolStrip
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == C1.Util.Win.NativeMethods.WindowMessages.MouseActivate)
            {
                m.Result = (IntPtr)3 /* MA_NOACTIVATE */;
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
	class ForegroundProcess
    {
		/// <summary>
		/// Checks whether the foreground window belongs to the current process.
		/// </summary>
        public static bool IsOwnProcessInForeground()
        {
            // Compares the process that owns the foreground window with the current process.
            int currentProcessId = Win.NativeMethods.GetCurrentProcessId();
            IntPtr foregroundWindow = Win.NativeMethods.GetForegroundWindow();
            int processId=0;
            Win.NativeMethods.GetWindowThreadProcessId(foregroundWindow, ref processId);
            return currentProcessId == processId;
        }
    }
}
