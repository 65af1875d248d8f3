using FennoRa.RichTextBox.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// The <see cref="FennoRa.RichTextBox.C1InsertTableGrid"/> control provides functionality to create 
	/// table in the <see cref="FennoRa.RichTextBox.C1RichTextBox"/> control.
	/// </summary>
	[TemplatePart(Name = TableGridElementName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = ConvertTextElementName, Type = typeof(ButtonBase))]
	public class C1InsertTableGrid : Control
	{
		#region ** fields

		/// <summary>
		/// Identifies the <see cref="RichTextBox"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RichTextBoxProperty =
			DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), typeof(C1InsertTableGrid), null);

		/// <summary>
		/// Identifies the <see cref="DropDown"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownProperty =
			DependencyProperty.Register("DropDown", typeof(C1DropDown), typeof(C1InsertTableGrid),
			new PropertyMetadata(OnDropDownPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="CellSize"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CellSizeProperty =
			DependencyProperty.Register("CellSize", typeof(double), typeof(C1InsertTableGrid), null);

		/// <summary>
		/// Identifies how many columns does the table contain.
		/// </summary>
		public static readonly DependencyProperty ColumnsProperty =
			DependencyProperty.Register("Columns", typeof(int), typeof(C1InsertTableGrid), null);

		/// <summary>
		/// Identifies how many rows does the table contain.
		/// </summary>
		public static readonly DependencyProperty RowsProperty =
			DependencyProperty.Register("Rows", typeof(int), typeof(C1InsertTableGrid), null);

		internal bool _isLoaded;
		#endregion ** fields

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="FennoRa.RichTextBox.C1InsertTableGrid"/> class.
		/// </summary>
		public C1InsertTableGrid()
		{
			DefaultStyleKey = typeof(C1InsertTableGrid);
			// Defaults are set in code so the control can take focus and receive arrow and Enter
			// keys on load.
			SetCustomDefaultValues();
		}
		#endregion ** ctor

		#region ** initialization

		private void SetCustomDefaultValues()
		{
			IsTabStop = true;
			Loaded += delegate(object sender, RoutedEventArgs e)
			{
				Focus();
			};
		}
		#endregion ** initialization

		#region ** ConvertTextPart

		private void InitializeConvertTextPart()
		{
			_elementConvertText.Click += delegate(object s, RoutedEventArgs e)
			{
				// The drop-down is closed before the null check so the click always dismisses it.
				if (DropDown != null)
					DropDown.IsDropDownOpen = false;
				if (RichTextBox == null)
					return;

				// The conversion and the caret move form one undo group, so a single undo reverts
				// both.
				using (DocumentHistoryGroup group = new DocumentHistoryGroup(RichTextBox.DocumentHistory))
				{
					C1Table table = RichTextBox.Selection.ConvertTextToTable();
					if (table != null)
					{
						// The caret goes to the first run in the new table; if the table has no
						// run, the selection is left as the conversion set it.
						C1Run r = ((C1TextElement)table).EnumerateSubtree().OfType<C1Run>().FirstOrDefault();
						if (r != null)
							RichTextBox.Selection = new C1TextRange(r.ContentStart);
					}
				}

				// ensure focus is inside rich text box
				RichTextBox.Focus();
			};
		}
		#endregion ** ConvertTextPart

		#region ** TableGridPart

		internal const string TableGridElementName = "TableGrid";

		internal FrameworkElement _elementTableGrid;

		private void InitializeTableGridPart()
		{
			// select cells under mouse
			_elementTableGrid.MouseMove += delegate(object s, MouseEventArgs e)
			{
				Point pos = e.GetPosition(_elementTableGrid);

				// update current cell position
				// rows and columns must be > 0
				Columns = Math.Max((int)(pos.X / CellSize + 1), 1);
				Rows = Math.Max((int)(pos.Y / CellSize + 1), 1);
			};

			// capture mouse until mouse button released
			_elementTableGrid.MouseLeftButtonDown += delegate
			{
				// Capture keeps MouseMove and MouseLeftButtonUp coming while the pointer leaves
				// the grid during a drag.
				_elementTableGrid.CaptureMouse();
			};

			// release the mouse and insert table into rich text box
			_elementTableGrid.MouseLeftButtonUp += delegate
			{
				ReleaseMouseCapture();
				InsertTable();
			};
		}

		/// <summary>
		/// Control receives keyboard events
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Left:
					// Left and Up stop at 1 so a keyboard size never drops below a one-by-one
					// table; Right and Down have no upper limit.
					Columns = Math.Max(Columns - 1, 1);
					break;
				case Key.Right:
					Columns = Columns + 1;
					break;
				case Key.Up:
					Rows = Math.Max(Rows - 1, 1);
					break;
				case Key.Down:
					Rows = Rows + 1;
					break;
				case Key.Enter:
					InsertTable();
					break;
			}
		}

		// insert regular table with specified Rows and Columns count
		private void InsertTable()
		{
			if (DropDown != null)
				DropDown.IsDropDownOpen = false;
			// Rows and Columns are 0 when the drop-down opened inside a table, and that state
			// blocks insertion here, including by Enter.
			if (RichTextBox == null || Rows < 1 || Columns < 1)
				return;

			// Deleting the selection and inserting the table form one undo group, so a single undo
			// restores the original text.
			using (DocumentHistoryGroup group = new DocumentHistoryGroup(RichTextBox.DocumentHistory))
			{
				// clear selection
				RichTextBox.Selection.Delete(true, false);

				// insert empty table
				C1Table table = RichTextBox.Selection.Start.InsertTable(Rows, Columns);

				// ensure selection in cell
				RichTextBox.Selection = new C1TextRange(((C1TextElement)table).EnumerateSubtree().OfType<C1Run>().First().ContentStart);
			}

			// ensure focus is inside rich text box
			RichTextBox.Focus();
		}
		#endregion ** TableGridPart

		/// <summary>
		/// Gets or sets the instance of <see cref="FennoRa.RichTextBox.C1RichTextBox"/> to insert table into.
		/// </summary>
		public C1RichTextBox RichTextBox
		{
			get
			{
				return (C1RichTextBox)GetValue(RichTextBoxProperty);
			}
			set
			{
				SetValue(RichTextBoxProperty, value);
			}
		}

		#region ** DropDown DependencyProperty

		/// <summary>
		/// Get or sets the drop down dialog if any.
		/// </summary>
		public C1DropDown DropDown
		{
			get
			{
				return (C1DropDown)GetValue(DropDownProperty);
			}
			set
			{
				SetValue(DropDownProperty, value);
			}
		}

		private static void OnDropDownPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGrid p = d as C1InsertTableGrid;
			C1DropDown oldValue = (C1DropDown)e.OldValue;
			p.OnDropDownChanged(oldValue);
		}

		/// <summary>
		/// Resets all handlers for new DropDown value.
		/// </summary>
		/// <param name="old"></param>
		private void OnDropDownChanged(C1DropDown old)
		{
			// Unhooking the old drop-down stops it from resetting this grid after it has been
			// replaced.
			if (old != null)
			{
				old.IsDropDownOpenChanged -= OnIsDropDownOpenChanged;
			}

			if (DropDown != null)
			{
				DropDown.IsDropDownOpenChanged += OnIsDropDownOpenChanged;
			}
		}

		// clear the table grid when dropdown opens
		private void OnIsDropDownOpenChanged(object sender,
			PropertyChangedEventArgs<bool> e)
		{
			// Only opening resets the grid; closing leaves the last size in place.
			if (DropDown.IsDropDownOpen)
			{
				// setup value for table mouse interactions..
				bool enabled = true;

				// ..if user select text..
				if (!RichTextBox.Selection.IsEmpty)
				{
					// ..analyze selection and prevent inserting table..
					for (
						C1TextPointer tp = RichTextBox.Selection.Start, end = RichTextBox.Selection.End;
						tp <= end;
						tp = tp.GetPositionAtOffset(1)
					)
					{
						// ..inside table or its parts
						if (tp.Element is C1Table
							|| tp.Element is C1TableRowGroup
							|| tp.Element is C1TableRow
							|| tp.Element is C1TableCell
						)
						{
							enabled = false;
							break;
						}
					}

					if (enabled)
					{
						// ..analyze selection context and prevent inserting table
						enabled = !RichTextBox.Selection.Start.Element.GetParents().Any(
							(el) => el is C1Table);
					}
				}

				// block/unblock cell mouse interactions
				_elementTableGrid.IsHitTestVisible = enabled;

				// reset table size to default
				if (!enabled)
				{
					// A zero size both shows no selected cells and makes InsertTable return early.
					Rows = Columns = 0;
				}
				else
				{
					Rows = Columns = 1;
					// Focus lets the arrow keys and Enter reach OnKeyDown as soon as the drop-down
					// opens.
					Focus();
				}
			}
		}
		#endregion ** DropDown DependencyProperty

		#region ** CellSize DependencyProperty

		/// <summary>
		/// Get or sets the size of the table grid cell.
		/// </summary>
		public double CellSize
		{
			get
			{
				return (double)GetValue(CellSizeProperty);
			}
			set
			{
				SetValue(CellSizeProperty, value);
			}
		}
		#endregion ** CellSize DependencyProperty

		#region ** Columns DependencyProperty

		/// <summary>
		/// Get or sets the number of table grid columns.
		/// </summary>
		public int Columns
		{
			get
			{
				return (int)GetValue(ColumnsProperty);
			}
			set
			{
				SetValue(ColumnsProperty, value);
			}
		}
		#endregion ** Columns DependencyProperty

		#region ** Rows DependencyProperty

		/// <summary>
		/// Get or sets the number of table grid rows.
		/// </summary>
		public int Rows
		{
			get
			{
				return (int)GetValue(RowsProperty);
			}
			set
			{
				SetValue(RowsProperty, value);
			}
		}
		#endregion ** Rows DependencyProperty

		#region ** template stuff

		internal const string ConvertTextElementName = "ConvertText";

		internal ButtonBase _elementConvertText;
		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes
		/// (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
		/// In simplest terms, this means the method is called just before a UI element displays 
		/// in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;
			base.OnApplyTemplate();
			// The flag is cleared again below if any required part is missing.
			_isLoaded = true;

			// safe to call twice (in case template is loaded twice) since it clears existing handlers
			_elementTableGrid = GetTemplateChild<FrameworkElement>(TableGridElementName, true, ref errors);
			if (_elementTableGrid != null)
				InitializeTableGridPart();
			// The convert button is optional, so templates without it still apply.
			_elementConvertText = GetTemplateChild<ButtonBase>(ConvertTextElementName, false, ref errors);
			if (_elementConvertText != null)
				InitializeConvertTextPart();

			// check for errors
			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;
				if (Template == null)
					return;
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
						"Template cannot be applied to C1InsertTableGrid.\nDetails: {0}", errors));
			}
		}

		private T GetTemplateChild<T>(
			string childName,
			bool required,
			ref string errors) where T : class
		{
			System.Windows.DependencyObject child = GetTemplateChild(childName);

			FennoRa.ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
			  "template part", childName, child, required, ref errors);

			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root,
			string resourceName,
			bool required,
			ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];

			FennoRa.ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
			  "resource", resourceName, resource, required, ref errors);

			return resource as T;
		}

		private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root,
		  string resourceName,
		  bool required,
		  ref string errors)
		{
			return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(
			  root, resourceName, required, ref errors);
		}
		#endregion ** template stuff
	}

	/// <summary>
	/// The <see cref="FennoRa.RichTextBox.C1InsertTableGridPanel"/> class represents
	/// panel with <see cref="FennoRa.RichTextBox.C1InsertTableGrid"/> control cells.
	/// </summary>
	public class C1InsertTableGridPanel : Panel
	{
		#region ** fields

		/// <summary>
		/// Identifies the Rows DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty RowsProperty =
			DependencyProperty.Register(
			"Rows", typeof(int), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnRowsPropertyChanged)
		);

		/// <summary>
		/// Identifies the Columns DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty ColumnsProperty =
			DependencyProperty.Register("Columns", typeof(int), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnColumnsPropertyChanged)
		);

		/// <summary>
		/// Identifies the CellSize DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty CellSizeProperty =
			 DependencyProperty.Register("CellSize", typeof(double), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnCellSizePropertyChanged)
		);

		/// <summary>
		/// Identifies the CellTemplate DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty CellTemplateProperty =
			 DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnCellTemplatePropertyChanged)
		);

		/// <summary>
		/// Identifies the SelectedCellTemplateProperty DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty SelectedCellTemplateProperty =
			DependencyProperty.Register("SelectedCellTemplate", typeof(DataTemplate), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnSelectedCellTemplatePropertyChanged)
		);

		/// <summary>
		/// Identifies the MinRows DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty MinRowsProperty =
			DependencyProperty.Register(
			"MinRows", typeof(int), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnMinRowsPropertyChanged)
		);

		/// <summary>
		/// Identifies the MinColumns DependencyProperty.
		/// </summary>
		public static readonly DependencyProperty MinColumnsProperty =
			 DependencyProperty.Register("MinColumns", typeof(int), typeof(C1InsertTableGridPanel),
			new PropertyMetadata(OnMinColumnsPropertyChanged)
		);

		private List<UIElement> _cells = new List<UIElement>();
		private List<UIElement> _selectedCells = new List<UIElement>();
		#endregion ** fields

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="FennoRa.RichTextBox.C1InsertTableGridPanel"/> class.
		/// </summary>
		public C1InsertTableGridPanel()
		{
		}
		#endregion ** ctor

		#region ** layout

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements 
		/// and determines a size for a. <see cref="FennoRa.RichTextBox.C1InsertTableGridPanel"/> derived class.
		/// </summary>
		/// <param name="availableSize">The available size that the parent element can give to the child elements.</param>
		/// <returns>The size that <see cref="FennoRa.RichTextBox.C1InsertTableGridPanel"/> determines it needs during layout, 
		/// based on its calculations of child element sizes. </returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// Selected and unselected cells are pooled apart; surplus elements are removed from
			// the end so the rest are reused.
			int selectedCount = Rows * Columns;
			while (_selectedCells.Count > selectedCount)
			{
				Children.Remove(_selectedCells.Last());
				_selectedCells.RemoveAt(_selectedCells.Count - 1);
			}

			// The grid always shows one row and column more than selected, or at least MinRows by
			// MinColumns; with 2 by 3 selected and minimums of 5, count is 25 and 19 unselected
			// cells remain.
			int count = ActualRows * ActualColumns;
			while (_cells.Count > count - selectedCount)
			{
				Children.Remove(_cells.Last());
				_cells.RemoveAt(_cells.Count - 1);
			}

			int selectedIndex = 0;
			int index = 0;
			for (int r = 0; r < ActualRows; r++)
			{
				for (int c = 0; c < ActualColumns; c++)
				{
					if (r < Rows && c < Columns)
					{
						if (selectedIndex >= _selectedCells.Count)
						{
							// The cell templates must be set before the first measure, since
							// LoadContent is called on them here.
							UIElement el = (UIElement)SelectedCellTemplate.LoadContent();
							_selectedCells.Add(el);
							Children.Add(el);
							el.Measure(new Size(CellSize, CellSize));
						}
						selectedIndex++;
					}
					else
					{
						if (index >= _cells.Count)
						{
							UIElement el = (UIElement)CellTemplate.LoadContent();
							_cells.Add(el);
							Children.Add(el);
							el.Measure(new Size(CellSize, CellSize));
						}
						index++;
					}
				}
			}

			// Half a cell is cut from each side so the outer row and column appear partly, hinting
			// that the grid grows; 5 cells of 20 give 90.
			return new Size(CellSize * ActualColumns - CellSize / 2, CellSize * ActualRows - CellSize / 2);
		}

		/// <summary>
		/// When overridden in a derived class, positions child elements 
		/// and determines a size for a <see cref="FennoRa.RichTextBox.C1InsertTableGridPanel"/> derived class. 
		/// </summary>
		/// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
		/// <returns>The actual size that is used after the element is arranged in layout.</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			int selectedIndex = 0;
			int index = 0;
			UIElement cell;
			for (int r = 0; r < ActualRows; r++)
			{
				for (int c = 0; c < ActualColumns; c++)
				{
					if (r < Rows && c < Columns)
					{
						// Arrange walks cells in the same order as measure, so the pools line up
						// with the indices filled there.
						cell = _selectedCells[selectedIndex++];
					}
					else
					{
						cell = _cells[index++];
					}

					cell.Arrange(new Rect(new Point(c * CellSize, r * CellSize), new Size(CellSize, CellSize)));
				}
			}

			Size size = new Size(CellSize * ActualColumns - CellSize / 2, CellSize * ActualRows - CellSize / 2);
			// The clip hides the half of the last row and column that lies past the returned size.
			Clip = new System.Windows.Media.RectangleGeometry() { Rect = new Rect(new Point(), size) };
			return size;
		}

		/// <summary>
		/// Gets total number of rows for cells.
		/// </summary>
		private int ActualRows
		{
			get
			{
				// Rows + 1 keeps one spare row beyond the selection for the pointer to move into.
				return Math.Max(MinRows, Rows + 1);
			}
		}

		/// <summary>
		/// Gets total number of coumns for cells.
		/// </summary>
		private int ActualColumns
		{
			get
			{
				return Math.Max(MinColumns, Columns + 1);
			}
		}
		#endregion ** layout

		#region ** properties

		#region ** Rows

		/// <summary>
		/// Get or sets the number of table grid rows.
		/// </summary>
		public int Rows
		{
			get
			{
				return (int)GetValue(RowsProperty);
			}
			set
			{
				SetValue(RowsProperty, value);
			}
		}

		private static void OnRowsPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			int oldValue = (int)e.OldValue;
			int value = (int)e.NewValue;
			// Every property change only invalidates measure; cells are rebuilt in
			// MeasureOverride, not here.
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** Rows

		#region ** Columns

		/// <summary>
		/// Get or sets the number of table grid columns.
		/// </summary>
		public int Columns
		{
			get
			{
				return (int)GetValue(ColumnsProperty);
			}
			set
			{
				SetValue(ColumnsProperty, value);
			}
		}

		private static void OnColumnsPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			int oldValue = (int)e.OldValue;
			int value = (int)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** Columns

		#region ** CellSize

		/// <summary>
		/// Gets or sets the size of the table grid cell.
		/// </summary>
		public double CellSize
		{
			get
			{
				return (double)GetValue(CellSizeProperty);
			}
			set
			{
				SetValue(CellSizeProperty, value);
			}
		}

		private static void OnCellSizePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			double oldValue = (double)e.OldValue;
			double value = (double)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** CellSize

		#region ** CellTemplate

		/// <summary>
		/// Gets or sets the table cell data visual template.
		/// </summary>
		public DataTemplate CellTemplate
		{
			get
			{
				return (DataTemplate)GetValue(CellTemplateProperty);
			}
			set
			{
				SetValue(CellTemplateProperty, value);
			}
		}

		private static void OnCellTemplatePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
			DataTemplate value = (DataTemplate)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** CellTemplate

		#region ** SelectedCellTemplate

		/// <summary>
		/// Gets or sets the table selected cell data visual template.
		/// </summary>
		public DataTemplate SelectedCellTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SelectedCellTemplateProperty);
			}
			set
			{
				SetValue(SelectedCellTemplateProperty, value);
			}
		}

		private static void OnSelectedCellTemplatePropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
			DataTemplate value = (DataTemplate)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** SelectedCellTemplate

		#region ** MinRows

		/// <summary>
		/// Get or sets minimum number of table grid rows.
		/// </summary>
		public int MinRows
		{
			get
			{
				return (int)GetValue(MinRowsProperty);
			}
			set
			{
				SetValue(MinRowsProperty, value);
			}
		}

		private static void OnMinRowsPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			int oldValue = (int)e.OldValue;
			int value = (int)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** MinRows

		#region ** MinColumns

		/// <summary>
		/// Get or sets minimum number of table grid columns.
		/// </summary>
		public int MinColumns
		{
			get
			{
				return (int)GetValue(MinColumnsProperty);
			}
			set
			{
				SetValue(MinColumnsProperty, value);
			}
		}

		private static void OnMinColumnsPropertyChanged(DependencyObject d,
			DependencyPropertyChangedEventArgs e)
		{
			C1InsertTableGridPanel p = d as C1InsertTableGridPanel;
			int oldValue = (int)e.OldValue;
			int value = (int)e.NewValue;
			if (value != oldValue)
				p.InvalidateMeasure();
		}
		#endregion ** MinColumns
		#endregion ** properties
	}
}
