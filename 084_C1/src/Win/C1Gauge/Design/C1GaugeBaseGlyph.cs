/*
 * Design-time adorners for a gauge control: glyphs drawn on the designer's adorner layer, plus the
 * behaviors that turn clicks on them into selection changes. MoverGlyph paints a small move handle
 * next to the gauge. Its behavior is the designer's internal ContainerSelectorBehavior when
 * reflection finds its constructor, and MoverBehavior otherwise. GaugeSelectionGlyph frames the
 * gauge units. Its hit test tracks the unit and item under the cursor and stores them as the
 * current unit, hot item, status text and HotElement. GaugeMouseBehavior reads that hot state on
 * mouse down, up and double click to decide what the selection service selects, or to launch the
 * editor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;

namespace C1.Win.C1Gauge.Design
{
	#region MoverGlyph

	//------------------------------------------------------------------------------
	// MoverGlyph
	//------------------------------------------------------------------------------
	internal class MoverGlyph : Glyph
	{
		/// <summary>
		/// _image and _infoConstr are shared by all instances and set once by the static
		/// constructor. Either one stays null when its lookup finds nothing.
		/// </summary>
		private static Image	_image;
		private static ConstructorInfo _infoConstr;
		private GaugeDesignContext	_myBehavior;
		
		//------------------------------------------------------------------------
		static MoverGlyph()
		{
			// load the image
			Assembly assembly = Assembly.GetExecutingAssembly();
			// Takes the first manifest resource whose name ends with MoverGlyph.png, so any prefix
			// before the file name in the resource name does not matter.
			string[] ress = assembly.GetManifestResourceNames();
			for (int i=0; i<ress.Length; i++)
			{
				if (ress [i].EndsWith("MoverGlyph.png"))
				{
					Stream stream = assembly.GetManifestResourceStream(ress[i]);
					_image = Image.FromStream(stream);
					break;
				}
			}

			// get System.Windows.Forms.Design.Behavior.ContainerSelectorBehavior type
			assembly = typeof (BehaviorService).Assembly;
			// ContainerSelectorBehavior is not public, so its type and its non-public (Control,
			// IServiceProvider) constructor are found by name in the assembly that holds
			// BehaviorService. If either is not found, _infoConstr stays null and MoverBehavior is
			// used.
			Type cselType = assembly.GetType("System.Windows.Forms.Design.Behavior.ContainerSelectorBehavior");
			if (cselType != null)
			{
				_infoConstr = cselType.GetConstructor(
					BindingFlags.NonPublic|BindingFlags.Instance, null, new Type[] {typeof (Control), typeof (IServiceProvider)}, null);
			}
		}

		//------------------------------------------------------------------------
		public MoverGlyph(GaugeDesignContext behavior) 
			: base(_infoConstr != null ?
			(Behavior)_infoConstr.Invoke(new object[] { behavior.GetGauge(), behavior.GetDesignerHost() }) : new MoverBehavior(behavior))
		{
			// The base constructor argument is chosen before this body runs. It is the designer's
			// own behavior, built from the gauge and designer host, when that constructor was
			// found, and otherwise a MoverBehavior over the same context.
			_myBehavior = behavior;
		}

		//------------------------------------------------------------------------
		private Rectangle GetBounds()
		{
			// Returns a 15 by 15 square whose left edge is 7 pixels right of the adorner origin
			// and whose top is 7 pixels above it. An origin of (100, 50) gives (107, 43, 15, 15).
			Point pt = _myBehavior.GetAdornerOrigin();
			return new Rectangle(pt.X + 7, pt.Y - 7, 15, 15);
		}

		//------------------------------------------------------------------------
		public override void Paint(PaintEventArgs p)
		{
			// With the designer's behavior, the handle is drawn when IsSuppressUpdates is true or
			// GetGaugeBases is non-empty. With MoverBehavior, IsSuppressUpdates must be false and
			// GetGaugeBases non-empty.
			if (_infoConstr != null || !_myBehavior.IsSuppressUpdates())
				if (_myBehavior.IsSuppressUpdates() || _myBehavior.GetGaugeBases().Count > 0)
					p.Graphics.DrawImage(_image, GetBounds(), 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel);
		}

		//------------------------------------------------------------------------
		public override Cursor GetHitTest(Point p)
		{
			Cursor cursor = null;
			// Uses the same show conditions as Paint, so a handle that is not drawn is never hit.
			// The point must also lie inside GetBounds and pass IsPointUncovered. A null cursor
			// tells the BehaviorService that the glyph was not hit.
			if (_infoConstr != null || !_myBehavior.IsSuppressUpdates())
				if (_myBehavior.IsSuppressUpdates() || _myBehavior.GetGaugeBases().Count > 0)
					if (GetBounds().Contains(p) && _myBehavior.IsPointUncovered(p))
						cursor = Cursors.SizeAll;

			return cursor;
		}
	}
	#endregion

	#region MoverBehavior

	//------------------------------------------------------------------------
	// MoverBehavior
	//------------------------------------------------------------------------
	internal class MoverBehavior : Behavior
	{
		private GaugeDesignContext _myBehavior;

		//------------------------------------------------------------------------
		public MoverBehavior(GaugeDesignContext behavior)
		{
			_myBehavior = behavior;
		}

		//------------------------------------------------------------------------
		public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
		{
			// A press that includes the left button passes just the gauge to
			// SetSelectedComponents, unless IsSuppressUpdates is true. The base handler runs in
			// either case.
			if (!_myBehavior.IsSuppressUpdates() && (button & MouseButtons.Left) == MouseButtons.Left)
			{
				ISelectionService srv = _myBehavior.GetSelectionService();
				srv.SetSelectedComponents(new IComponent[] {_myBehavior.GetGauge()}, SelectionTypes.Auto);
			}
			return base.OnMouseDown(g, button, mouseLoc);
		}
	}
	#endregion

	#region GaugeSelectionGlyph
	//------------------------------------------------------------------------
	// GaugeSelectionGlyph
	//------------------------------------------------------------------------
	internal class GaugeSelectionGlyph : Glyph
	{
		/// <summary>
		/// Win32 GetWindow and GetWindowLong indexes and window style bits, used by the window scan
		/// in GetHitTest.
		/// </summary>
		private const int GW_HWNDNEXT = 2;
		private const int GW_OWNER = 4;
		private const int GW_CHILD = 0;
		private const int GWL_STYLE = -16;
		private const int GWL_EXSTYLE = -20;
		private const int WS_POPUP = unchecked((int)0x80000000);
		private const int WS_CLIPCHILDREN = 0x02000000;
		private const int WS_EX_TOPMOST = 0x00000008;

		private GaugeDesignContext _myBehavior;

		//------------------------------------------------------------------------
		public GaugeSelectionGlyph(GaugeDesignContext behavior) : base(new GaugeMouseBehavior(behavior))
		{
			_myBehavior = behavior;
		}

		//------------------------------------------------------------------------
		public override void Paint(PaintEventArgs p)
		{
			Graphics g = p.Graphics;
			bool hotVisible = false;
			// Every unit from GetGaugeBases gets a frame with resize handles. The current unit
			// gets a plain frame only when it is not among them, so no unit is drawn twice.
			for (int i = 0; i < _myBehavior.GetGaugeBases().Count; i++)
			{
				C1GaugeBase unit = _myBehavior.GetGaugeBases()[i];
				DrawSelection(g, unit, false);
				if (object.ReferenceEquals(unit, _myBehavior.GetCurrentGaugeBase()))
					hotVisible = true;
			}

			if (!hotVisible && _myBehavior.GetCurrentGaugeBase() != null)
				DrawSelection(g, _myBehavior.GetCurrentGaugeBase(), true);
		}

		//------------------------------------------------------------------------
		public override Cursor GetHitTest(Point p)
		{
			Cursor cursor = null;

			// Returning null here reports no hit, so no cursor, hot item or status update happens
			// while SuppressStatus is set.
			if (_myBehavior.GetGauge().SuppressStatus)
				return null;

			// checking for a rubber band window
			IntPtr hWnd = NativeMethods.GetActiveWindow();
			// Walks sibling handles with GW_HWNDNEXT, starting from GetWindow(hWnd, GW_CHILD),
			// until it reaches a zero handle or the active window itself. A window owned by the
			// active window with WS_POPUP, WS_CLIPCHILDREN and WS_EX_TOPMOST all set makes the hit
			// test report no hit, and the hot state is left as it was.
			if (hWnd != IntPtr.Zero)
			{
				// scaning child handles
				IntPtr hWndChild = NativeMethods.GetWindow(hWnd, GW_CHILD);
				while (hWndChild != IntPtr.Zero && hWndChild != hWnd)
				{
					if (NativeMethods.GetWindow(hWndChild, GW_OWNER) == hWnd)
					{
						int style = NativeMethods.GetWindowLong(hWndChild, GWL_STYLE);
						int exStyle = NativeMethods.GetWindowLong(hWndChild, GWL_EXSTYLE);
						
						if ((style & WS_POPUP) == WS_POPUP &&
							(style & WS_CLIPCHILDREN) == WS_CLIPCHILDREN &&
							(exStyle & WS_EX_TOPMOST) == WS_EX_TOPMOST)
						{
							// disable tooltips and status for rubber band mode
							return null;
						}
					}

					hWndChild = NativeMethods.GetWindow(hWndChild, GW_HWNDNEXT);
				}
			}

			C1GaugeBase hotUnit = null;

			// saving old hot unit
			C1GaugeBase oldUnit = _myBehavior.GetCurrentGaugeBase();

			C1Gauge gauge = _myBehavior.GetGauge();
			string strStatus = null;
			object hotElement = null;
			Point diffOffset = _myBehavior.GetAdornerOrigin();

			// The p argument is discarded: the current cursor position is converted to gauge
			// client coordinates instead. IsPointUncovered receives the point shifted by the
			// adorner origin, the same offset GetBounds and DrawSelection add. The shift is then
			// removed before comparing against unit and item bounds.
			p = gauge.PointToClient(Cursor.Position);

			p.X += diffOffset.X;
			p.Y += diffOffset.Y;

			// checking page borders
			if (_myBehavior.IsPointUncovered(p))
			{
				p.X -= diffOffset.X;
				p.Y -= diffOffset.Y;

				// looking through the gauges
				GaugeCollection rendColl = gauge.Gauges;
				// Scans from the last gauge to the first and stops at the first visible, sited
				// unit whose Bounds contain the point, so when units overlap, the later one in the
				// collection wins. A unit without a Site never becomes hot.
				for (int i = rendColl.Count - 1; i >= 0; i--)
				{
					C1GaugeBase unit = rendColl[i];
					if (unit.Visible && unit.Site != null)
					{
						Rectangle bounds = unit.Bounds;
						if (bounds.Contains(p.X, p.Y))
						{
							strStatus = unit.ToString();
							hotUnit = unit;
							cursor = Cursors.Arrow;
							break;
						}
					}
				}

				// checking gauge clientbounds
				if (gauge.ClientRectangle.Contains(p.X, p.Y))
				{
					// An item from GetItemAt overrides the unit found by bounds. The item's owning
					// unit becomes hotUnit, which is null when a shape's owner target is not a
					// C1GaugeBase, and the status shows the item. For any other item type, hotUnit
					// keeps the result from the bounds scan. With neither an item nor a unit, the
					// status falls back to GetDisplayName.
					hotElement = gauge.GetItemAt(p.X, p.Y);
					if (hotElement != null)
					{
						// finding hot unit
						if (hotElement is C1GaugeBaseShape)
							hotUnit = ((C1GaugeBaseShape)hotElement).GetOwnerTarget() as C1GaugeBase;
						else if (hotElement is C1GaugeDecorator)
							hotUnit = ((C1GaugeDecorator)hotElement).GetOwnerGauge();
						else if (hotElement is C1GaugePointer)
							hotUnit = ((C1GaugePointer)hotElement).GetGauge();
						else if (hotElement is C1GaugeCap)
							hotUnit = ((C1GaugeCap)hotElement).Gauge();

						strStatus = hotElement.ToString();
						cursor = Cursors.Arrow;
					}
					else if (hotUnit == null)
						strStatus = _myBehavior.GetDisplayName();
				}
			}

			// Runs only when the hot unit changes. Paint frames units in GetGaugeBases anyway, so
			// only a unit outside that list needs invalidating: the old one to erase its hot
			// frame, the new one to draw it.
			if (!object.ReferenceEquals(hotUnit, oldUnit))
			{
				bool oldExists = false, newExists = false;
				for (int i = 0; i < _myBehavior.GetGaugeBases().Count; i++)
				{
					C1GaugeBase unit = _myBehavior.GetGaugeBases()[i];
					if (object.ReferenceEquals(unit, oldUnit))
						oldExists = true;
					if (object.ReferenceEquals(unit, hotUnit))
						newExists = true;
				}

				// setting a hot unit for visual selection
				_myBehavior.SetCurrentGaugeBase(hotUnit);

				// if we leave the selected unit, it has to be redrawn
				if (oldUnit != null && !oldExists)
					_myBehavior.InvalidateGauge(oldUnit);

				// the new hot unit also has to be redrawn
				if (hotUnit != null && !newExists)
					_myBehavior.InvalidateGauge(hotUnit);
			}

			// setting HotItem in the Gauge control
			gauge.SetHotItem(hotElement);

			// setting Status for this control
			_myBehavior.SetStatusText(strStatus);

			// falling back to the unit or the gauge
			if (hotElement == null)
			{
				if (hotUnit != null)
					hotElement = hotUnit;
				else if (strStatus != null)
					hotElement = gauge;
			}
			// SetHotItem received the raw item, possibly null, while HotElement gets a fallback:
			// the hot unit, or else the gauge when a status was set. For example, a point in the
			// client area over no item and no unit sets the status to the display name and
			// HotElement to the gauge. A point that fails IsPointUncovered leaves HotElement null.
			// GaugeMouseBehavior reads HotElement on clicks.
			gauge.HotElement = hotElement;

			// Returns Arrow only when a unit or item was found; null otherwise reports no hit.
			return cursor;
		}

		
		//------------------------------------------------------------------------
		private void DrawSelection(Graphics g, C1GaugeBase unit, bool hotDrawing)
		{
			// Skips units owned by another gauge, hidden units and empty bounds. Bounds are moved
			// into adorner coordinates and grown by 2 pixels on each side: bounds (10, 10, 100,
			// 50) with origin (20, 30) become (30, 40, 100, 50) and then (28, 38, 104, 54). Frames
			// drawn only because a unit is hot get no handles.
			if (object.Equals(unit.Owner, this._myBehavior.GetGauge()) && unit.Visible)
			{
				Rectangle r = unit.Bounds;
				if (!r.IsEmpty)
				{
					// correcting drawing screen bounds
					Point diff = this._myBehavior.GetAdornerOrigin();
					r.Offset(diff.X, diff.Y);
					r.Inflate(2, 2);

					// draw selection
					ControlPaint.DrawFocusRectangle(g, r);
					if (!hotDrawing)
						DrawResizeLabels(g, r);
				}
			}
		}

		//------------------------------------------------------------------------
		private void DrawResizeLabels(Graphics g, Rectangle r)
		{
			// label top left
			r.X -= 1;
			r.Y -= 1;
			// label right
			int xBoundCenter = r.Width / 2;
			// The centers are taken from the size before width and height are reduced by 1.
			// Continuing the example (28, 38, 104, 54): the corner moves to (27, 37), the centers
			// are 52 and 27, and the size becomes 103 by 53. Handles therefore sit at x 27, 79 and
			// 130 and at y 37, 64 and 90.
			int yBoundCenter = r.Height / 2;

			// correct size
			r.Width -= 1;
			r.Height -= 1;

			// filling labels
			Brush brush = SystemBrushes.Window;
			// Eight 3 by 3 fills in the Window system color, at the four corners and the four edge
			// midpoints.
			g.FillRectangle(brush, r.X, r.Y, 3, 3);
			g.FillRectangle(brush, r.X + xBoundCenter, r.Y, 3, 3);
			g.FillRectangle(brush, r.X + r.Width, r.Y, 3, 3);
			g.FillRectangle(brush, r.X + r.Width, r.Y + yBoundCenter, 3, 3);

			g.FillRectangle(brush, r.X + r.Width, r.Y + r.Height, 3, 3);
			g.FillRectangle(brush, r.X + xBoundCenter, r.Y + r.Height, 3, 3);
			g.FillRectangle(brush, r.X, r.Y + r.Height, 3, 3);
			g.FillRectangle(brush, r.X, r.Y + yBoundCenter, 3, 3);

			// drawing framemark locations
			r.X -= 1;
			// Shifting one more pixel makes each 4 by 4 outline, which DrawRectangle draws across
			// 5 pixels per side, enclose its 3 by 3 fill. A fill covering x 27 to 29 gets an
			// outline covering x 26 to 30.
			r.Y -= 1;
			Pen pen = SystemPens.WindowFrame;
			g.DrawRectangle(pen, r.X, r.Y, 4, 4);
			g.DrawRectangle(pen, r.X + xBoundCenter, r.Y, 4, 4);
			g.DrawRectangle(pen, r.X + r.Width, r.Y, 4, 4);
			g.DrawRectangle(pen, r.X + r.Width, r.Y + yBoundCenter, 4, 4);

			g.DrawRectangle(pen, r.X + r.Width, r.Y + r.Height, 4, 4);
			g.DrawRectangle(pen, r.X + xBoundCenter, r.Y + r.Height, 4, 4);
			g.DrawRectangle(pen, r.X, r.Y + r.Height, 4, 4);
			g.DrawRectangle(pen, r.X, r.Y + yBoundCenter, 4, 4);
		}
	}
	#endregion

	#region GaugeMouseBehavior

	//------------------------------------------------------------------------
	// GaugeMouseBehavior
	//------------------------------------------------------------------------
	internal class GaugeMouseBehavior : Behavior
	{
		private GaugeDesignContext _myBehavior;
		/// <summary>
		/// _myDesignerDragObject records what OnMouseDown selected. OnMouseUp changes the selection
		/// only while it is still null, and clears it afterwards.
		/// </summary>
		private object _myDesignerDragObject;

		//------------------------------------------------------------------------
		public GaugeMouseBehavior(GaugeDesignContext behavior) : base()
		{
			this._myBehavior = behavior;
		}

		//------------------------------------------------------------------------
		public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
		{
			this._myDesignerDragObject = null;

			// retreiving modifier keys
			Keys modifierKeys = Control.ModifierKeys;

			// defines keyboard state affecting mouse selection
			bool isControlButton = (modifierKeys & Keys.Control) == Keys.Control;
			bool isShiftButton = (modifierKeys & Keys.Shift) == Keys.Shift;

			// defines mouse buttons state
			bool isLButton = (button & MouseButtons.Left) == MouseButtons.Left;
			bool isRButton = (button & MouseButtons.Right) == MouseButtons.Right;

			// define hot unit
			C1GaugeBase hUnit = _myBehavior.GetCurrentGaugeBase();

			// define selected signal
			if (hUnit != null)
			{
				bool isSelected = _myBehavior.ContainsGauge(hUnit);
				// With a hot unit, the unit is passed to SetSelectedComponents and recorded on a
				// left click with Ctrl or Shift, a left click on a unit ContainsGauge does not
				// report, or a right click on such a unit. A plain left click on a unit
				// ContainsGauge reports does nothing here.
				if ((isLButton && (isControlButton || isShiftButton || !isSelected)) || (isRButton && !isSelected))
				{
					ISelectionService srv = _myBehavior.GetSelectionService();
					srv.SetSelectedComponents(new IComponent[] {hUnit}, SelectionTypes.Auto);
					this._myDesignerDragObject = hUnit;
				}
			} else
			{
				if (_myBehavior.GetGauge().HotElement != null)
				{
					// Without a hot unit but with a gauge HotElement, the same rule applies to the
					// gauge, with !IsSuppressUpdates taking the place of the unit not being
					// contained.
					if ((isLButton && (isControlButton || isShiftButton || !_myBehavior.IsSuppressUpdates())) || (isRButton && !_myBehavior.IsSuppressUpdates()))
					{
						ISelectionService srv = _myBehavior.GetSelectionService();
						srv.SetSelectedComponents(new IComponent[] {_myBehavior.GetGauge()}, SelectionTypes.Auto);
						this._myDesignerDragObject = _myBehavior.GetGauge();
					}
				}
			}

			return base.OnMouseDown(g, button, mouseLoc);
		}

		//------------------------------------------------------------------------
		public override bool OnMouseUp(Glyph g, MouseButtons button)
		{
			C1GaugeBase hotUnit = _myBehavior.GetCurrentGaugeBase();
			// Example: on a plain left click on a unit that ContainsGauge reports, mouse down
			// selects nothing and leaves the drag object null, so mouse up passes just that unit
			// to SetSelectedComponents. Without a hot unit, the gauge is passed only when
			// HotElement is set and IsSuppressUpdates is true, which is the case mouse down
			// skipped for a plain left click.
			if (this._myDesignerDragObject == null && (button & MouseButtons.Left) == MouseButtons.Left)
			{
				if (hotUnit != null)
				{
					if (_myBehavior.ContainsGauge(hotUnit))
					{
						ISelectionService srv = _myBehavior.GetSelectionService();
						srv.SetSelectedComponents(new IComponent[] {hotUnit}, SelectionTypes.Auto);
					}
				} else
				{
					if (_myBehavior.GetGauge().HotElement != null && _myBehavior.IsSuppressUpdates())
					{
						ISelectionService srv = _myBehavior.GetSelectionService();
						srv.SetSelectedComponents(new IComponent[] {_myBehavior.GetGauge()}, SelectionTypes.Auto);
					}
				}
			}
			this._myDesignerDragObject = null;

			return base.OnMouseUp(g, button);
		}

		//------------------------------------------------------------------------
		public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
		{
			// A left double click on any hot element launches the gauge's editor and returns true
			// to mark the event handled, so the base behavior is skipped.
			if ((button & MouseButtons.Left) == MouseButtons.Left)
			{
				if (_myBehavior.GetGauge().HotElement != null)
				{
					_myBehavior.GetGauge().OnLaunchEditor();
					return true;
				}
			}
			return base.OnMouseDoubleClick(g, button, mouseLoc);
		}
	}

	#endregion
}
