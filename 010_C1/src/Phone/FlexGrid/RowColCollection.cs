using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace C1.Phone.FlexGrid
{
	/// <summary>
	/// Represents a collection of <see cref="Row"/> or <see cref="Column"/> items.
	/// </summary>
	public abstract class RowColCollection<T> : ObservableCollection<T> where T : RowCol
	{
		#region ** fields

		private double _defSize;
		private double _minSize;
		private double _maxSize;
		private double _indent;
		private int _firstVisible;
		private int _maxLevel = -1;
		private int _updating;
		private int _frozen;
		private bool _dirty;
		private GridPanel _panel;

		#endregion

		#region ** ctor

		internal RowColCollection(GridPanel panel, int defaultSize)
		{
			_panel = panel;
			_defSize = defaultSize;
		}

		#endregion

		#region ** object model

		/// <summary>
		/// Gets or sets the default size of the rows or columns.
		/// </summary>
		public double DefaultSize
		{
			get { return _defSize; }
			set
			{
				if (value != _defSize)
				{
					if (value < 0)
					{
						throw new Exception("Default size cannot be negative.");
					}

					_defSize = value;

					OnCollectionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum size of the rows or columns.
		/// </summary>
		public double MinSize
		{
			get { return _minSize; }
			set
			{
				if (value != _minSize)
				{
					_minSize = value;
					OnCollectionChanged();
				}
			}
		}

		/// <summary>
		/// Gets a number that indicates the deepest group level row inside row collection.
		/// </summary>
		public int MaxGroupLevel
		{
			get
			{
				Update();
				return _maxLevel;
			}
		}

		/// <summary>
		/// Gets or sets the size of the largest (visible) row or column.
		/// </summary>
		public double MaxSize
		{
			get { return _maxSize; }
			set
			{
				if (value != _maxSize)
				{
					_maxSize = value;
					OnCollectionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of frozen rows or columns.
		/// </summary>
		public int Frozen
		{
			get { return _frozen; }
			set
			{
				if (value != _frozen)
				{
					_frozen = value;
					OnCollectionChanged();
				}
			}
		}

		/// <summary>
		/// Temporarily suspends layout, preventing rows from
		/// being repositioned after each addition or insertion.
		/// 
		/// The <see cref="IDisposable.Dispose"/> method should be called
		/// to resume layout after all (or most) of the rows are added.
		/// </summary>
		public IDisposable DeferNotifications()
		{
			return new DeferNotification(this);
		}
		private class DeferNotification : IDisposable
		{
			private RowColCollection<T> _parent;
			public DeferNotification(RowColCollection<T> parent)
			{
				_parent = parent;
				_parent.Updating++;
			}
			public void Dispose()
			{
				_parent.Updating--;
			}
		}
		#endregion

		#region ** internal methods and properties

		/// <summary>
		/// Gets the grid that owns this collection.
		/// </summary>
		internal GridPanel GridPanel
		{
			get
			{
				return _panel;
			}
		}
		internal C1FlexGrid Grid
		{
			get { return _panel.Grid; }
		}
		internal CellType CellType
		{
			get { return _panel.CellType; }
		}
		internal double Indent
		{
			get { return _indent; }
			set
			{
				if (value != _indent)
				{
					_indent = Math.Max(value, 0);
					OnCollectionChanged();
				}
			}
		}
		internal int FindVisibleCell(int index, SelMove move, double pageSize)
		{
			switch (move)
			{
				case SelMove.Next:
					for (var i = index + 1; i < Count; i++)
					{
						if (GetItemSize(i) > 0)
						{
							return i;
						}
					}
					break;

				case SelMove.Previous:
					for (var i = index - 1; i >= 0; i--)
					{
						if (GetItemSize(i) > 0)
						{
							return i;
						}
					}
					break;

				case SelMove.End:
					for (var i = Count - 1; i >= 0; i--)
					{
						if (GetItemSize(i) > 0)
						{
							return i;
						}
					}
					break;

				case SelMove.Home:
					for (var i = 0; i < Count; i++)
					{
						if (GetItemSize(i) > 0)
						{
							return i;
						}
					}
					break;

				case SelMove.NextPage:
					// A page move lands on whatever item sits one pageSize past the current
					// position. When that falls outside every item it moves to the last visible
					// item.
					var p1 = GetItemPosition(index);
					var inp = GetItemAt(p1 + pageSize);
					if (inp >= 0)
					{
						return inp;
					}

					return FindVisibleCell(index, SelMove.End, pageSize);

				case SelMove.PreviousPage:
					var p2 = GetItemPosition(index);
					var ipp = GetItemAt(p2 - pageSize);
					if (ipp >= 0)
					{
						return ipp;
					}

					return FindVisibleCell(index, SelMove.Home, pageSize);
			}

			// When no visible item exists in the requested direction the index stays the same, and
			// callers compare the result with the input to detect this.
			return index;
		}
		internal IEnumerable<int> EnumerateVisibleElements(int first, int last)
		{
			
			// Frozen items are always yielded first because they stay on screen whatever the
			// scroll range.
			for (var i = 0; i < Frozen && i < Count; i++)
			{
				if (GetItemSize(i) > 0)
				{
					yield return i;
				}
			}
			// Skip the frozen part of the scrolled range so frozen items are not returned twice.
			if (Frozen > first)
			{
				first = Frozen;
			}

			for (var i = first; i <= last && i < Count; i++)
			{
				if (GetItemSize(i) > 0)
				{
					yield return i;
				}
			}
		}
		internal bool IsFrozen(int index)
		{
			return index < Frozen;
		}
		internal double GetFrozenSize()
		{
			// The frozen area ends where the first non-frozen item starts. It is clamped to the
			// last index, so frozen counts larger than Count do not index out of range.
			var i = Math.Min(Frozen, Count - 1);
			return i <= 0 ? 0 : GetItemPosition(i);
		}
		internal double GetItemPosition(int index)
		{
			Update();
			return this[index].Position;
		}
		internal double GetItemSize(int index)
		{
			return GetItemSize(index, true);
		}
		internal int FirstVisibleIndex
		{
			get
			{
				// return index of first visible element
				return _firstVisible;
			}
		}
		/// <summary>
		/// Effective size: hidden items are 0, a negative Size means "use DefaultSize", then it is
		/// clamped to MinSize and, only when MaxSize is above 0, to MaxSize. With default 20, min
		/// 30 and Size -1 the result is 30.
		/// </summary>
		internal double GetItemSize(int index, bool includeIndent)
		{
			var item = this[index];
			if (!item.IsVisible)
			{
				return 0;
			}

			var size = item.Size;
			if (size < 0)
			{
				size = _defSize;
			}

			if (size < _minSize)
			{
				size = _minSize;
			}

			if (_maxSize > 0 && size > _maxSize)
			{
				size = _maxSize;
			}

			// Indent (the group outline space) is added only to the first visible item, so
			// hierarchy indentation widens just that row or column.
			if (index == _firstVisible)
			{
				if (includeIndent)
				{
					size += Indent;
				}
			}

			return size;
		}
		internal int GetItemAt(double position)
		{
			// we need this to do hit-testing
			Update();
			var index = BinarySearch(position);
			// A miss returns ~(index of the next item), so ~index - 1 is the item starting before
			// the position. A position of 45 with items at 0, 20 and 40 gives item 2.
			index = index < 0 ? ~index - 1 : index;
			// Hidden items have zero size and share a Position with the next item, so step back to
			// the nearest visible one. The result is -1 when nothing at or before the position is
			// visible.
			while (index > -1 && !this[index].IsVisible)
			{
				index--;
			}
			return index;
		}
		internal double GetTotalSize()
		{
			var count = Count;
			// The total is the end of the last item. A hidden last item adds 0 but its Position
			// still includes every earlier size.
			return count <= 0 ? 0 : GetItemPosition(count - 1) + GetItemSize(count - 1);
		}
		internal bool IsDirty
		{
			get { return _dirty; }
		}
		internal bool IsSelected(int index)
		{
			// checks if a row or column is fully selected
			if (index > -1 && index < Count)
			{
				var item = this[index];
				return item.Selected;
			}
			return false;
		}
		internal void MoveElement(int src, int dst)
		{
			// move new element to the appropriate position
			if (src != dst)
			{
				var elem = this[src];
				RemoveAt(src);
				Insert(dst, elem);
			}
		}
		internal void OnCollectionChanged()
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
		/// <summary>
		/// One pass assigns ItemIndex, DataIndex, the first visible index, the deepest group level
		/// and cumulative positions. It runs only when the collection is dirty.
		/// </summary>
		internal virtual void Update()
		{
			// get out if we don't need it
			if (!_dirty)
			{
				return;
			}

			// update flags
			_firstVisible = -1;
			_maxLevel = -1;

			// update item positions
			int dataIndex = 0;
			var pos = 0.0;

			var groupableItemPropInfo = Grid.GetChildItemsPropertyInfo();
			for (int i = 0; i < Count; i++)
			{
				var item = this[i];
				var row = item as Row;
				var groupItem = item as GroupRow;
				item.ItemIndex = i;

				// data item index
				if (row != null)
				{
					// With hierarchical data only top-level group rows map to data items.
					// Otherwise only bound rows do, excluding the new-row template. Every other
					// row gets DataIndex -1.
					if (groupableItemPropInfo != null)  // When IHierarchical interface		
					{
						item.DataIndex = (groupItem != null && groupItem.Level == 0)
							? dataIndex++
							: -1;
					}
					else
					{
						// add index to bound rows
						item.DataIndex = (row is BoundRow && !(row is NewRowTemplate))
							? dataIndex++ : -1;
					}
				}

				// find first visible element
				if (_firstVisible < 0 && item.IsVisible)
				{
					_firstVisible = i;
				}

				// find maximum group level
				if (groupItem != null && groupItem.Level > _maxLevel)
				{
					_maxLevel = groupItem.Level;
				}

				// update item positions
				item.Position = pos;
				// GetItemSize reads _firstVisible for the indent. That field is set for this item
				// before this line, so the first visible item's position range includes the
				// indent.
				pos += GetItemSize(i);
			}

			// we are done, no longer dirty
			_dirty = false;
		}
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// update item index
			if (e.NewItems != null)
			{
				// Setting List on new items gives them their owner, so property changes on an item
				// can be routed back through OnPropertyChanged.
				foreach (RowCol item in e.NewItems)
				{
					item.List = this;
				}
			}

			// invalidate
			_dirty = true;

			// honor deferred notifications
			if (_updating <= 0)
			{
				base.OnCollectionChanged(e);
			}
		}
		internal void OnPropertyChanged(object sender, string propName)
		{
			// During deferral a change only marks the collection dirty, and the final Reset covers
			// it.
			if (_updating > 0)
			{
				_dirty = true;
				return;
			}

			// handle row/col changes that may have been due to
			// changes in the properties object (Size, IsVisible, etc)
			switch (propName)
			{
				// Selection changes only restyle the item and do not affect positions, so they
				// skip the full Reset.
				case "Selected":
					var rowcol = sender as RowCol;
					if (rowcol != null)
					{
						rowcol.UpdateBrushes();
					}
					break;

				default:
					OnCollectionChanged();
					break;
			}
		}

		#endregion

		#region ** implementation
		private int BinarySearch(double position)
		{
			//
			// returns index of the element at the given position (or ~index of the element after it if there's no exact match)
			//
			var i1 = 0;
			var i2 = Count - 1;
			while (i1 <= i2)
			{
				var i = (i1 + i2) / 2;

				int d;
				{
					var row = this[i];
					d = Math.Sign(row.Position - position);
				}
				if (d == 0) return i;
				if (d < 0)
				{
					i1 = i + 1;
				}
				else
				{
					i2 = i - 1;
				}
			}

			return ~i1;
		}
		#endregion

		#region Properties
		internal int Updating
		{
			get
			{
				return this._updating;
			}
			set
			{
				this._updating = value;
				// A Reset is raised every time the counter reaches zero, so each
				// DeferNotifications must be disposed exactly once or the counter goes negative
				// and notifications stay suppressed.
				if (this._updating == 0)
				{
					this._dirty = true;
					this.OnCollectionChanged();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a collection of <see cref="Row"/> objects.
	/// </summary>
	public class RowCollection : RowColCollection<Row>
	{
		internal RowCollection(GridPanel panel, int defaultSize)
			: base(panel, defaultSize)
		{
		}

		/// <summary>
		/// Enumerates the data items contained in a cell range.
		/// </summary>
		/// <param name="rng">Range of cells to enumerate.</param>
		/// <returns>An enumerator for the data items in the range.</returns>
		public IEnumerable GetDataItems(CellRange rng)
		{
			// enumerate items in this range
			for (int r = rng.TopRow; r <= rng.BottomRow; r++)
			{
				Row row = this[r];
				if (!(row is GroupRow)) 
					yield return row.DataItem;
			}
		}

		/// <summary>
		/// Enumerates the rows that are selected.
		/// </summary>
		public List<Row> Selected
		{
			get
			{
				var rows = Grid.Rows;
				var sel = Grid.Selection;
				var rowSel = Grid.SelectionMode == SelectionMode.ListBox;
				var itemList = new List<Row>();
				for (int r = 0; r < rows.Count; r++)
				{
					// In ListBox mode only the rows' Selected flags count. In other modes any row
					// the selection range spans is included as well.
					if (rows[r].Selected || (!rowSel && sel.ContainsRow(r)))
					{
						itemList.Add(rows[r]);
					}
				}
				return itemList;
			}
		}
	}

	/// <summary>
	/// Represents a collection of <see cref="Column"/> objects.
	/// </summary>
	public class ColumnCollection : RowColCollection<Column>
	{
		double _starCount;
		double _availableSize;

		internal ColumnCollection(GridPanel panel, int defaultSize)
			: base(panel, defaultSize)
		{
		}

		/// <summary>
		/// Gets the <see cref="Column"/> whose column name is the specified name
		/// or the <see cref="Column"/> whose <see cref="Column.BoundPropertyName"/> is the specified name.
		/// </summary>
		/// <param name="colName">The name of the column to be returned.</param>
		/// <returns></returns>
		public Column this[string colName]
		{
			// An unknown name gives IndexOf -1, which makes the indexer throw.
			get { return this[IndexOf(colName)]; }
		}

		/// <summary>
		/// Determines whether the collection contains a <see cref="Column"/> whose 
		/// column name or the <see cref="Column.BoundPropertyName"/> is the specified name.
		/// </summary>
		/// <param name="colName">The column name or <see cref="Column.BoundPropertyName"/> of the column to locate.</param>
		/// <returns>true if the <see cref="Column"/> containing colName is found; otherwise, false.</returns>
		public bool Contains(string colName)
		{
			return IndexOf(colName) > -1;
		}

		/// <summary>
		/// Returns the zero-based index of the first occurrence of the <see cref="Column"/>
		/// whose column name is the specified name or the <see cref="Column"/> whose
		/// <see cref="Column.BoundPropertyName"/> is the specified name in the collection.
		/// </summary>
		/// <param name="colName">The column name or <see cref="Column.BoundPropertyName"/> of the <see cref="Column"/> to locate.</param>
		/// <returns>The zero-based index of the first occurrence of colName, if found; otherwise, –1.</returns>
		public int IndexOf(string colName)
		{
			// Column names are matched before bound property names, both case-insensitively, so a
			// name match always wins over a property match.
			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(colName, this[i].ColumnName, StringComparison.InvariantCultureIgnoreCase))
				{
					return i;
				}
			}

			for (int i = 0; i < Count; i++)
			{
				if (string.Equals(colName, this[i].BoundPropertyName, StringComparison.InvariantCultureIgnoreCase))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Enumerates the columns that are selected.
		/// </summary>
		public List<Column> Selected
		{
			get
			{
				var colList = new List<Column>();
				foreach (var c in this)
				{
					if (c.Selected)
					{
						colList.Add(c);
					}
				}
				return colList;
			}
		}

		#region ** Binding
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			var g = Grid;
			if (g != null)
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					foreach (Column column in e.NewItems)
					{
						// Explicit columns that have a Binding but no resolved property are bound
						// once the column is added, or after any Reset.
						if (!column.AutoGenerated && column.PropertyInfo == null && column.Binding != null)
							g.BindColumn(column);
					}
				}
				else if (e.Action == NotifyCollectionChangedAction.Reset)
				{
					foreach (Column column in this)
					{
						if (!column.AutoGenerated && column.PropertyInfo == null && column.Binding != null)
							g.BindColumn(column);
					}
				}
			}
			base.OnCollectionChanged(e);
		}
		#endregion ** Binding

		#region ** implementation

		// update star column widths to match available size
		internal void UpdateStarSizes(double sz)
		{
			// changed?
			if (_starCount > 0 && sz != _availableSize)
			{
				_availableSize = sz;
				OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}
		// sum size and widths of non-star columns, then compute star-widths
		internal override void Update()
		{
			if (IsDirty)
			{
				_starCount = 0;
				var nonStarSz = 0d;

				for (int i = 0; i < Count; i++)
				{
					var column = this[i];
					if (!column.IsVisible)
						continue;

					if (column.Width.IsStar)
					{
						// Star values add up as weights, so widths 1* and 2* give _starCount 3.
						_starCount += column.Width.Value;
						continue;
					}

					if (column.Width.IsAuto)
					{
						// Auto-width column gets default width
						var autoWid = Math.Max(column.MinWidth, Math.Min(column.MaxWidth, DefaultSize));
						column.SetSize(autoWid);
						nonStarSz += GetItemSize(i);
						continue;
					}

					// Fixed-width column gets specified width, bound by Min and Max
					var wid = Math.Max(column.MinWidth, Math.Min(column.MaxWidth, column.Width.Value));
					column.SetSize(wid);
					nonStarSz += GetItemSize(i);
				}

				if ((_starCount > 0) && (Grid != null) && (_availableSize > 0))
				{
					// Star columns share the width left over after the visible non-star columns.
					// For example, 400 available minus 100 fixed with 1* and 3* gives 75 and 225
					// before Min/Max clamping. Clamping can make the total differ from the space
					// available.
					var remainingWidth = _availableSize - nonStarSz;

					// discount indent when it's at a star column
					if (FirstVisibleIndex > -1)
					{
						if (this[FirstVisibleIndex].Width.IsStar)
						{
							// The indent is added to the first visible column's size, so take it
							// out of the star space when that column is a star column.
							remainingWidth -= Indent;
						}
					}

					// get width per star (<*> means '1 star')
					var starWidth = (remainingWidth > 0) ? (remainingWidth / _starCount) : 0;

					// scale star-width columns
					foreach (var column in this)
					{
						if (!column.IsVisible)
							continue;
						if (column.Width.IsStar)
						{
							var newWid = column.Width.Value * starWidth;
							newWid = Math.Max(column.MinWidth, Math.Min(column.MaxWidth, newWid));
							column.SetSize(newWid);
						}
					}
				}

				// do normal update
				base.Update();
			}
		}
		#endregion
	}

	public class DataTypeConverter : System.ComponentModel.TypeConverter
	{
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string);
		}

		public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			var typeName = (string)value;

			// Names are matched case-insensitively. Short names such as "int32" are retried with a
			// "System." prefix, and null is returned when neither resolves.
			var type = Type.GetType(typeName, false, true);
			if (type == null)
				type = Type.GetType("System." + typeName, false, true);

			return type;
		}
	}
}
