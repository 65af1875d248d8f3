using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	/// <summary>
	/// Provides information about a hit test that determined which part of the 
	/// C1FlexGrid control is under a given point.
	/// </summary>
	public class HitTestInfo
	{
		C1FlexGrid _grid;
		GridPanel _panel;
		Point _pt;
		int _row, _col;
		RoutedEventArgs _me;

		//------------------------------------------------------------------------
		#region ** ctor

		internal HitTestInfo(C1FlexGrid grid, RoutedEventArgs e)
		{
			_me = e;
            Point pt = default(Point);
            pt = C1InputEventArgs.GetPosition(e, grid);
			Initialize(grid, pt); 
		}

		internal HitTestInfo(GridPanel panel, RoutedEventArgs e)
		{
			_me = e;
			Point pt = default(Point);
            pt = C1InputEventArgs.GetPosition(e, panel);
			Initialize(panel, pt);
		}

		internal HitTestInfo(C1FlexGrid grid, Point pt)
		{
			Initialize(grid, pt);
		}

		#endregion

		//------------------------------------------------------------------------
		#region ** object model

		/// <summary>
		/// Gets the type of cell that was being tested.
		/// </summary>
		public CellType CellType
		{
			get { return _panel == null ? CellType.None : _panel.CellType; }
		}

		/// <summary>
		/// Gets the <see cref="GridPanel"/> that contains the point being tested.
		/// </summary>
		public GridPanel Panel
		{
			get { return _panel; }
		}

		/// <summary>
		/// Gets the point being tested.
		/// </summary>
		public Point Point
		{
			get { return _pt; }
		}

		/// <summary>
		/// Gets the index of the row containing the cell being tested.
		/// </summary>
		public int Row
		{
			get { return _row; }
		}

		/// <summary>
		/// Gets the index of the column containing the cell being tested.
		/// </summary>
		public int Column
		{
			get { return _col; }
		}

		/// <summary>
		/// Gets the <see cref="CellRange"/> at the specified point.
		/// </summary>
		public CellRange CellRange
		{
			get { return new CellRange(_row, _col); }
		}

		/// <summary>
		/// Gets the bounds of the cell that was being tested.
		/// </summary>
		public Rect Rect
		{
			get 
			{
				if (_panel == null || _row < 0 || _col < 0)
					return Rect.Empty;
				return _panel.GetCellRect(_row, _col);
				}
		}

		/// <summary>
		/// Gets the original
		/// <see cref="MouseEventArgs"/> object that was used to create this object.
		/// </summary>
		public RoutedEventArgs MouseEventArgs
		{
			get { return _me; }
		}

		#endregion

		//------------------------------------------------------------------------
		#region ** implementation

		void Initialize(C1FlexGrid grid, Point pt)
		{
            _grid = grid;
			_pt = pt;
            _row = _col = -1;
            // Layout is forced so sizes and positions are current; a zero-size grid yields no hit.
            grid.UpdateLayout();
			if (grid.RenderSize.Width == 0 || grid.RenderSize.Height == 0)
				return;

			// test grid panel coordinates
			GridPanel panel = null;
			Point panelPt = pt;
			try
			{
                // FindElementsInHostCoordinates needs root coordinates (here those of the root of
                // the grid's window or popup); if the transform fails the local point is used as is.
                panelPt = grid.TransformToVisual(PresentationSource.FromVisual(grid).RootVisual).Transform(pt);
			}
			catch
			{
                // keep the untransformed point
			}
			var hitTestList = VisualTreeHelperExtensions.FindElementsInHostCoordinates(panelPt, grid);
			foreach (UIElement element in hitTestList)
			{
				panel = element as GridPanel;
				if (panel != null)
				{
					break;
				}
			}

			// found grid panel, initialize HitTestInfo off that
			if (panel != null)
			{
                // The point is converted into the found panel's own coordinates before cell
                // lookup.
                pt = grid.TransformToVisual(panel).Transform(pt);
				Initialize(panel, pt);
			}
		}

		void Initialize(GridPanel panel, Point pt)
		{
            _grid = panel.Grid;
			_panel = panel;
			_pt = pt;
            _row = _col = -1;


			// correct for frozen panels, scroll position
			double mxf = _panel.Columns.GetFrozenSize();
			double myf = _panel.Rows.GetFrozenSize();
			Point sp = _panel.ScrollPosition;
			// Points inside the frozen area are not shifted by scrolling; points outside or
			// negative are.
			if (pt.X < 0 || pt.X > mxf)
			{
				pt.X -= sp.X;
			}
			if (pt.Y < 0 || pt.Y > myf)
			{
				pt.Y -= sp.Y;
			}

			// get row and column indexes
			_row = _panel.Rows.GetItemAt(pt.Y);
			_col = _panel.Columns.GetItemAt(pt.X);
		}

		Point EnsurePointForLandscape(Point pt)
		{
			return pt;
		}

		#endregion
	}
}
