/*
 * Wraps the grid's existing cell factory and adds a filter drop-down glyph to column headers in
 * the sort-symbol row. Clicking a glyph opens a ColumnFilterEditor in a popup placed under that
 * header, and the grid filter is applied when the editor closes without being cancelled. The popup
 * closes when the grid resizes or scrolls, when the root content resizes or loses mouse capture,
 * or when focus leaves the editor. A glyph is visible only while its filter is active, the pointer
 * is over its header, or its editor is open.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.ComponentModel;


namespace FennoRa.FlexGrid
{
	internal class FilterCellFactory : CellFactory
	{
		/// <summary>
		/// Images are loaded once from embedded resources and shared by every glyph.
		/// </summary>
		private static BitmapImage _bmpActiveFilter;
		private static BitmapImage _bmpInactiveFilter;
		/// <summary>
		/// A single transform shared by all sort symbols, shrinking them to 70% height so they fit
		/// above the header text.
		/// </summary>
		private static ScaleTransform _sortGlyphTransform;

		static FilterCellFactory()
		{
			_bmpActiveFilter = LoadImage(".ActiveFilter.png");
			_bmpInactiveFilter = LoadImage(".InactiveFilter.png");

			_sortGlyphTransform = new ScaleTransform();
			_sortGlyphTransform.ScaleY = 0.7;
		}

		C1FlexGrid _flex;
		/// <summary>
		/// Cell creation, editing and disposal are delegated to this factory, and this class only
		/// adds the glyphs on top.
		/// </summary>
		ICellFactory _baseCellFactory;
		C1FlexGridFilter _gridFilter;
		ColumnFilterEditor _editor;
		Popup _popup;
		/// <summary>
		/// Largest editor width measured so far; it is kept across openings so the editor never
		/// gets narrower than on an earlier opening.
		/// </summary>
		double _minWidth;

		public FilterCellFactory(C1FlexGridFilter filter, C1FlexGrid flex)
		{
			_flex = flex;
			_gridFilter = filter;
			_baseCellFactory = flex.GetCellFactory();

			// Both a resize and a scroll would leave the popup away from its header, so both close
			// it.
			_flex.SizeChanged += _flex_ScrollPositionChanging;
			_flex.ScrollPositionChanging += _flex_ScrollPositionChanging;

			this.Editor = new ColumnFilterEditor();
		}

		internal ColumnFilterEditor Editor
		{
			get { return _editor; }
			set
			{
				// Handlers are removed from the previous editor so that it no longer closes the
				// popup or applies the filter.
				if (_editor != null)
				{
					_editor.LostFocus -= editor_LostFocus;
					_editor.CloseEditor -= _editor_CloseEditor;
				}

				_editor = value;

				if (_editor != null)
				{
					_editor.LostFocus += editor_LostFocus;
					_editor.CloseEditor += _editor_CloseEditor;
				}
			}
		}

		internal void ShowFilterEditor(Column col)
		{
			// Commits any cell edit and scrolls the column into view, and the layout pass makes
			// sure its header element exists to anchor the popup.
			_flex.FinishEditing();
			_flex.ScrollIntoView(-1, col.Index);
			_flex.UpdateLayout();

			// create popup
			if (_popup == null)
			{
				// The popup is created on first use only and reused afterwards.
				_popup = new Popup();
				_popup.Language = _flex.Language;
				_popup.Child = _editor;
				Canvas canvas = GetRootVisual(_flex) as Canvas;
				// Resizing the root content or losing mouse capture there also closes the popup.
				if (canvas != null && canvas.Children.Count > 0 && canvas.Children[0] is FrameworkElement)
				{
					FrameworkElement fe = canvas.Children[0] as FrameworkElement;
					fe.SizeChanged += _flex_ScrollPositionChanging;
					fe.LostMouseCapture += _flex_ScrollPositionChanging;
				}
			}

			// position popup
			_editor.Filter = _gridFilter.GetColumnFilter(col);
			_flex.UpdateLayout();
			var element = GetAnchorElement(col);
			if (element != null)
			{
				_popup.Opened += (s, e) =>
				{
					_editor.Focus();
				};

				this.ShowPopup(element);
				this.UpdateHeaderGlyphs();
			}
		}

		/// <summary>
		/// Returns the header cell in the last header row for the column, or null if none is found.
		/// </summary>
		internal FrameworkElement GetAnchorElement(Column col)
		{
			var p = _flex.ColumnHeaders;
			int last = p.Rows.Count - 1;

			// get FlexGrid sort elements (Border elements that contain the columm sort symbols)
			var element = p.GetCellElement(new CellRange(last, col.Index));
			if (element == null)
			{
				// Fallback for when the direct lookup finds nothing, such as a merged header: the
				// first Border whose cell range covers both the column and the last header row is
				// used.
				foreach (UIElement elem in p.Children)
				{
					var bdr = elem as Border;
					if (bdr != null)
					{
						var rng = new CellRange(bdr);
						if (rng.ContainsColumn(col.Index) && rng.ContainsRow(last))
						{
							element = bdr;
							break;
						}
					}
				}
			}
			return element;
		}

		public override FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			// create base cell
			FrameworkElement element = _baseCellFactory.CreateCell(grid, cellType, rng);

			// add filter glyphs
			if (cellType == CellType.ColumnHeader)
			{
				Border bdr = element as Border;
				if (bdr != null)
				{
					this.CreateColumnHeaderContent(grid, bdr, rng);
				}
			}

			// done
			return element;
		}

		public override FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange rng)
		{
			return _baseCellFactory.CreateCellEditor(grid, cellType, rng);
		}

		public override void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell)
		{
			if (cellType == CellType.ColumnHeader)
			{
				var bdr = cell as Border;
				bdr.MouseEnter -= bdr_MouseEnter;
				bdr.MouseLeave -= bdr_MouseLeave;

				var img = this.GetFilterGlyph(bdr);
				if (img != null)
				{
					img.MouseLeftButtonDown -= img_MouseLeftButtonDown;
				}
			}

			_baseCellFactory.DisposeCell(grid, cellType, cell);
		}

		/// <summary>
		/// Rebuilds the header as a two-column grid: column 0 (star width) holds the original
		/// content with the sort symbol laid over it, and column 1 (auto width) holds the filter
		/// glyph.
		/// </summary>
		public override void CreateColumnHeaderContent(C1FlexGrid grid, Border bdr, CellRange rng)
		{
			if (this.IsSortSymbolRow(grid, rng))
			{
				// get current element and sort symbol
				FrameworkElement sortSymbol = null;
				FrameworkElement currentChild = bdr.Child as FrameworkElement;
				Grid currentGrid = currentChild as Grid;
				// The sort symbol is taken out of the old content so it can be placed in the new
				// grid, top-centered above the text.
				if (currentGrid != null && currentGrid.Children.Count == 2 && currentGrid.Children[1] is Polygon)
				{
					sortSymbol = currentGrid.Children[1] as Polygon;
					currentGrid.Children.RemoveAt(1);
				}

				// create new element
				bdr.Child = null;
				currentGrid = new Grid();
				currentGrid.Background = null;
				currentGrid.ColumnDefinitions.Add(new ColumnDefinition());
				currentGrid.ColumnDefinitions.Add(new ColumnDefinition());
				currentGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Auto);
				bdr.Child = currentGrid;

				// add old content
				if (currentChild != null)
				{
					currentChild.VerticalAlignment = System.Windows.VerticalAlignment.Center;
					currentGrid.Children.Add(currentChild);
				}

				// add sort symbol
				if (sortSymbol != null)
				{
					sortSymbol.RenderTransform = _sortGlyphTransform;
					Grid.SetColumn(sortSymbol, 0);
					sortSymbol.VerticalAlignment = System.Windows.VerticalAlignment.Top;
					sortSymbol.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
					currentGrid.Children.Add(sortSymbol);
				}

				// add drop-down
				var col = grid.Columns[rng.Column];
				var filter = _gridFilter.GetColumnFilter(col);
				var filterGlyph = CreateDropDown(filter);
				filterGlyph.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				Grid.SetColumn(filterGlyph, 1);
				currentGrid.Children.Add(filterGlyph);
				// Hovering over the header shows the glyph even when its filter is inactive.
				bdr.MouseEnter += bdr_MouseEnter;
				bdr.MouseLeave += bdr_MouseLeave;
			}
		}

		private FrameworkElement CreateDropDown(ColumnFilter filter)
		{
			Image img = new Image();
			img.Tag = filter;
			img.Stretch = Stretch.None;
			img.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			img.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			img.MouseLeftButtonDown += new MouseButtonEventHandler(img_MouseLeftButtonDown);
			// The glyph starts with mouseOver false, so an inactive filter's glyph stays hidden
			// until the header is hovered.
			this.UpdateGlyphImage(img, false);

			return img;
		}

		void bdr_MouseEnter(object sender, MouseEventArgs e)
		{
			this.UpdateHeaderGlyph(sender, true);
		}
		void bdr_MouseLeave(object sender, MouseEventArgs e)
		{
			this.UpdateHeaderGlyph(sender, false);
		}
		void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A horizontal resize cursor means a column is being resized, so the click is ignored.
			if (_flex.Cursor == Cursors.SizeWE)
			{
				// column being resized? don't show editor
				return;
			}

			e.Handled = true;
			Image img = sender as Image;
			ColumnFilter filter = img.Tag as ColumnFilter;
			// Clicking the glyph of the filter whose editor is already open closes it instead of
			// reopening it.
			if (_popup != null && _popup.IsOpen && _editor.Filter == filter)
			{
				this.ClosePopup();
				// The image's parent is the header grid, whose parent is the Border; the glyph is
				// refreshed as hovered because the pointer is still over it.
				var bdr = ((FrameworkElement)img.Parent).Parent;
				this.UpdateHeaderGlyph(bdr, true);
			}
			else
			{
				this.ShowFilterEditor(filter.Column);
			}
		}
		void _editor_CloseEditor(object sender, CancelEventArgs e)
		{
			this.ClosePopup();
			// Closing always hides the popup, but the filter is applied only when the close is not
			// cancelled.
			if (e.Cancel == false)
			{
				_gridFilter.Apply();
			}
		}
		void editor_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!ContainsFocus(_editor))
			{
				this.ClosePopup();
			}
		}
		void _flex_ScrollPositionChanging(object sender, EventArgs e)
		{
			this.ClosePopup();
		}
		private void UpdateHeaderGlyphs()
		{
			foreach (UIElement element in _flex.ColumnHeaders.Children)
			{
				this.UpdateHeaderGlyph(element, false);
			}
		}
		private void UpdateHeaderGlyph(object e, bool mouseOver)
		{
			var img = this.GetFilterGlyph(e);
			if (img != null && img.Tag is ColumnFilter)
			{
				this.UpdateGlyphImage(img, mouseOver);
			}
		}
		/// <summary>
		/// A filter of type None never shows a glyph. Otherwise the glyph is visible and clickable
		/// when its editor is open, the header is hovered, or the filter is active.
		/// </summary>
		private void UpdateGlyphImage(Image img, bool mouseOver)
		{
			// update image src
			var filter = img.Tag as ColumnFilter;
			img.Source = filter.IsActive ? _bmpActiveFilter : _bmpInactiveFilter;

			// update visibility
			if (filter.FilterType == FilterType.None)
			{
				img.Opacity = 0;
				img.IsHitTestVisible = false;
			}
			else if (_popup != null && _popup.IsOpen && _editor.Filter == filter || mouseOver || filter.IsActive)
			{
				img.Opacity = 1;
				img.IsHitTestVisible = true;
			}
			else
			{
				img.Opacity = 0;
				img.IsHitTestVisible = false;
			}
		}
		/// <summary>
		/// Returns the last child of the Border's grid if it is an Image, which is where
		/// CreateColumnHeaderContent places the glyph.
		/// </summary>
		private Image GetFilterGlyph(object e)
		{
			Border bdr = e as Border;
			if (bdr != null)
			{
				Grid grid = bdr.Child as Grid;
				if (grid != null)
				{
					Image img = grid.Children[grid.Children.Count - 1] as Image;
					if (img != null)
					{
						return img;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Walks up from the focused element and returns true on reaching the editor or any
		/// ComboBoxItem, so that focus moving into a combo box item does not count as leaving the
		/// editor.
		/// </summary>
		private static bool ContainsFocus(FrameworkElement e)
		{
			FrameworkElement focused = Keyboard.FocusedElement as FrameworkElement;
			while (focused != null)
			{
				ComboBoxItem cbi = focused as ComboBoxItem;
				if (cbi != null)
				{
					return true;
				}
				if (focused == e)
				{
					return true;
				}
				focused = VisualTreeHelper.GetParent(focused) as FrameworkElement;
			}
			return false;
		}
		private void ShowPopup(FrameworkElement anchor)
		{
			// The popup is opened before measuring so that the editor has a live layout to size
			// against.
			_popup.IsOpen = true;

			// set initial size
			_editor.Width = _editor.Height = double.NaN;
			_editor.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			_editor.UpdateLayout();
			// Example: if the first opening measures 220 and a later one 180, the editor stays 220
			// wide.
			_minWidth = Math.Max(_minWidth, Math.Max(_editor.Width, _editor.Width));
			_editor.Width = _minWidth;
			_editor.UpdateLayout();

			// get position on screen
			UIElement rootVisual = System.Windows.Application.Current.RootVisual();
			GeneralTransform gt = anchor.TransformToVisual(rootVisual);
			var pt = gt.Transform(new Point(0, 0));

			// calculate position to fit on the screen
			var screenPoint = pt;
			screenPoint.Y += anchor.ActualHeight;
			if (screenPoint.Y + _editor.ActualHeight > rootVisual.RenderSize.Height)
			{
				// If it does not fit below, it moves above the header. With a root 160 high,
				// Y=45-(25+150)=-130, which is clamped to 0, and the height is fixed at its
				// measured value.
				screenPoint.Y -= anchor.ActualHeight + _editor.ActualHeight;
				if (screenPoint.Y < 0)
				{
					screenPoint.Y = 0;
				}
				_editor.Height = _editor.ActualHeight;
			}
			screenPoint.X += anchor.ActualWidth - _editor.ActualWidth;
			if (screenPoint.X < 0)
			{
				screenPoint.X = 0;
			}

			// show editor (the offsets are in root coordinates)
			_popup.PlacementTarget = rootVisual;
			_popup.Placement = PlacementMode.Relative;
			_popup.HorizontalOffset = screenPoint.X + 1;
			_popup.VerticalOffset = screenPoint.Y;

			// notify subclasses
			_gridFilter.OnEditorOpened(EventArgs.Empty);
		}
		private void ClosePopup()
		{
			// Acts only while the popup is open, so the many close triggers can fire repeatedly
			// without raising OnEditorClosed more than once.
			if (_popup != null && _popup.IsOpen)
			{
				_popup.IsOpen = false;
				_gridFilter.OnEditorClosed(EventArgs.Empty);
				// Refreshes every glyph so the glyph of the filter just edited hides again if it
				// is inactive.
				this.UpdateHeaderGlyphs();
			}
		}

		#region ** utilities

		/// <summary>
		/// Uses the first manifest resource whose name ends with the given suffix, ignoring case.
		/// If none matches, the returned image has no source.
		/// </summary>
		private static BitmapImage LoadImage(string imageName)
		{
			BitmapImage bmpImg = new BitmapImage();
			bmpImg.CreateOptions = BitmapCreateOptions.None;

			// locate asset stream
			Assembly a = Assembly.GetExecutingAssembly();
			foreach (string name in a.GetManifestResourceNames())
			{
				if (name.EndsWith(imageName, StringComparison.OrdinalIgnoreCase))
				{
					bmpImg.SetSource(a.GetManifestResourceStream(name));
					break;
				}
			}

			// done
			return bmpImg;
		}
		/// <summary>
		/// Climbs the visual tree until an element has no parent and returns that topmost element.
		/// </summary>
		private static UIElement GetRootVisual(DependencyObject obj)
		{
			for (DependencyObject parent = obj; parent != null; parent = VisualTreeHelper.GetParent(obj))
			{
				obj = parent;
			}
			return obj as UIElement;
		}

		#endregion
	}
}
