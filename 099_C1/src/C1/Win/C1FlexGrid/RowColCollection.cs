using System;
using System.Collections;
using System.ComponentModel;
using C1.Win.C1FlexGrid.Util.Styles;



namespace C1.Win.C1FlexGrid
{
	#region Row/Column Collection
	/// <summary>
	/// Abstract collection of Row or Column objects
	/// </summary>
	public abstract class RowColCollection : IEnumerable
	{
		/// <summary>
		/// Rows/columns in display order; index here is the visual position.
		/// </summary>
		internal ArrayList _items;
		internal int _fixed;
		internal int _frozen;
		
		/// <summary>
		/// Set by SetDirty when sizes, counts or order change; Update recomputes offsets only when
		/// set.
		/// </summary>
		internal bool _dirty;
		
		internal int _defaultSize;
		internal int _minSize;
		internal int _maxSize;

		internal int _lastVisible;

		internal GridModel _grid;

        /// <summary>
        /// Returns an enumerator object that can be used to iterate the collection (used by C#'s foreach statement).
        /// </summary>
        /// <returns>An IEnumerator object.</returns>
		public IEnumerator GetEnumerator() 
		{
			return _items.GetEnumerator();
		}

		internal RowCol this[int index]
		{
			get { return (RowCol)_items[index]; }
		}

		/// <summary>
		/// Gets or sets the number of items in the collection
		/// </summary>
		public virtual int Count
		{
			get { return _items.Count; }
			set { throw new ApplicationException( "Cannot set in base class." ); }
		}

		/// <summary>
		/// Gets or sets the number of non-scrollable, fixed rows or columns.
		/// </summary>
		[DefaultValue(1)]
		public virtual int Fixed
		{
			get { return _fixed; }
			set
			{
				if ( _fixed == value )
					return;
				
				_fixed = value;
				
				SetDirty();
				
				NotifyViews( GridChangedTypeEnum.LayoutChanged );
			}
		}

		/// <summary>
		/// Gets or sets the number of frozen rows or columns.
		/// </summary>
		[DefaultValue(0)]
		public virtual int Frozen
		{
			get { return _frozen; }
			set
			{
				if ( _frozen == value )
					return;
				
				_frozen = value;
				
				SetDirty();
				
				NotifyViews( GridChangedTypeEnum.LayoutChanged );
			}
		}

		/// <summary>
		/// Gets or sets the minimum width or height for a column or row, in pixels.
		/// </summary>
		[DefaultValue(0)]
		public int MinSize
		{
			get { return _minSize; }
			set
			{
				if ( _minSize == value )
					return;
				_minSize = value;
				
				SetDirty();
				NotifyViews( GridChangedTypeEnum.GridChanged ); 
			}
		}

		/// <summary>
		/// Gets or sets the maximum width or height for a column or row, in pixels.
		/// </summary>
		[DefaultValue(0)]
		public int MaxSize
		{
			get { return _maxSize; }
			set
			{
				if ( _maxSize == value )
					return;
				
				_maxSize = value;
				
				SetDirty();
				
				NotifyViews( GridChangedTypeEnum.GridChanged ); 
			}
		}

		/// <summary>
		/// Gets or sets the default width or height for a column or row, in pixels.
		/// </summary>
		public int DefaultSize
		{
			get { return _defaultSize; }
			set
			{
				if ( _defaultSize == value )
					return;

				if ( value < 0 )
					value = 0;

				_defaultSize = value;
				
				SetDirty();
				
				NotifyViews( GridChangedTypeEnum.GridChanged ); 
			}
		}

		/// <summary>
		/// Moves a row/column to another position.
		/// </summary>
		/// <param name="indexOld">The zero-based index of the row/column to be moved.</param>
		/// <param name="indexNew">The zero-based index of the row/column where the specified row/column is to be moved.</param>
		public virtual void Move( int indexOld, int indexNew )
		{
			if ( indexNew == indexOld )
				return;

			if ( indexNew < 0 || indexNew >= _items.Count )
				throw new ArgumentException( "Cannot move row/column, new index is out of range." );

			// get row & remove it
			RowCol item = this[indexOld]; 
			_items.RemoveAt( indexOld );

			// insert row at new position
			_items.Insert( indexNew, item );

			// mark as dirty and redraw
			SetDirty();
		}

		/// <summary>
		/// Moves a range of rows/columns to another position.
		/// </summary>
		/// <param name="index">The zero-based index of the first row/column to be moved.</param>
		/// <param name="count">Number of rows/columns to be moved.</param>
		/// <param name="indexNew">The zero-based index of the row/column where the first specified row/column is to be moved.</param>
		public virtual void MoveRange( int index, int count, int indexNew )
		{
			if ( index == indexNew || count < 1 )
				return;

			if ( index+count > _items.Count )
				throw new ArgumentException( 
					"Bad arguments in MoveRange command (index+count > list size)"
					);

			if ( indexNew < 0 || indexNew > _items.Count-count )
				throw new ArgumentException( 
					"Bad arguments in MoveRange command (indexNew is out of range)"
					);

			// get row
			ArrayList arr = new ArrayList( count );
			for ( int i = 0; i < count; i++ )
				arr.Add( _items[index+i] );

			// remove the rows to be moved
			_items.RemoveRange( index, count );

			// insert row at new position
			_items.InsertRange( indexNew, arr );

			// mark as dirty and redraw
			SetDirty();
		}

		/// <summary>
		/// Determines whether a row/column is within a collection.
		/// </summary>
		/// <param name="item">The row/column to locate in the collection. The item to locate can be null.</param>
		/// <returns>true if the item is found in the collection; otherwise, false.</returns>
		public bool Contains( RowCol item )
		{
			return _items.Contains( item );
		}

		/// <summary>
		/// Maps a pixel coordinate to an item index via binary search on cached offsets, which need
		/// Update to be current. Returns -1 for negative position or empty list and -100 past the
		/// last item's end.
		/// </summary>
		internal int GetItemAt( int pos )
		{
			int lo = 0;
			int hi = _items.Count;
			int m;
			int mPos;
			RowCol row;

			// empty collection or negative position
			if ( pos < 0 || hi == 0 )
				return -1;

			// position is past the end of collection
			row = this[hi - 1];
			if ( pos > row.End )
				return -100;					// 100 means 'after the end'...

			// position is last item
			if ( pos >= row.Beg )
				return hi-1;

			// position is before the last item, binary search
			while ( lo < hi )
			{
				// get next 
				m = ( lo + hi ) / 2;
				row = this[m];

				// get position of item
				mPos = row.Beg;

				// one of these will get us closer
				if ( mPos > pos )
					hi = m;
				else
					lo = m;

				// till there (must check all, no short circuit)
				if ( mPos <= pos && mPos + row.SizeDisplay > pos )
					return m;
			}

			// not found (rows were deleted?)
			return lo;


		}

		internal virtual void Update()
		{
			if ( ! _dirty )
				return;

			// Offsets accumulate only over visible items; a hidden item gets the offset of the
			// next visible one and takes no space.
			int offset = 0;
			RowCol row = null;
			
			foreach ( RowCol crow in _items )
			{
				// update offsets
				crow._offset = offset;

				// we don't store last invisible because visibility may change when we're called...
				if (( crow._flags & RowColFlags.Hidden ) == 0 )
				{
					offset += crow.SizeDisplay;
					row = crow;
				}
			}
		    
			// last visible may change when we call Update, don't store it!
			_lastVisible = row == null ? -1 : row.Index;

			// done!
			_dirty = false;
		}

		/// <summary>
		/// Clamps fixed and frozen into range, so fixed is 0..Count and frozen is 0..Count-fixed;
		/// e.g. 5 items with fixed 2 caps frozen at 3.
		/// </summary>
		internal void SetDirty()
		{
			// check that the fixed doesn't exceed the number of rows/columns
			// (theoretically this should never happen, because if we remove a row, the Fixed
			// property of the tree should be unset. However, if the grid is bound, we leave
			// it up to the client to set the Fixed rows however he wants)
			if ( _fixed < 0 )
				_fixed = 0;
				
			if ( _fixed > _items.Count )
				_fixed = _items.Count;
				
			if ( _frozen < 0 )
				_frozen = 0;
				
			if ( _frozen > _items.Count - _fixed )
				_frozen = _items.Count - _fixed;

			// set dirty
			_dirty = true;
		}

		internal int GetLastVisible()
		{
			if ( _dirty )
				Update();
			return _lastVisible;
		}

		internal bool IsFixed( int index )
		{
			return index < _fixed;
		}

		internal bool IsFrozen( int index )
		{
			// Frozen items follow the fixed ones, so the test covers both.
			return index < ( _fixed + _frozen );
		}

		internal Style AddStyle()
		{
			return _grid._styles.AddInternal();
		}

		internal Style GetStyle( CellStyleEnum se )
		{
			return _grid._styles[se]._style;
		}

		internal void NotifyViews( GridChangedTypeEnum action, int r1, int c1, int r2, int c2 )
		{
			if ( _grid != null )
				_grid.NotifyViews( action, r1, c1, r2, c2 );
		}

		internal void NotifyViews( GridChangedTypeEnum action, int row, int col )
		{
			NotifyViews( action, row, col, row, col );
		}

		internal void NotifyViews( GridChangedTypeEnum action )
		{
			NotifyViews( action, -1, -1, -1, -1 );
		}

	}
	
	#endregion

	#region Row Collection
	
	public class RowCollection : RowColCollection
	{
		internal int				_maxNodeLevel;
		internal int				_minNodeLevel;

		internal RowCollection( GridModel grid, int nItems, int nFixed, int defaultSize )
		{
			// initialize
			_grid				= grid;
			_fixed				= nFixed;
			_frozen				= 0;
			_defaultSize		= defaultSize;

			// add rows
			_items = new ArrayList( nItems );
			for ( int row = 0; row < nItems; row++ )
				_items.Add( new Row( this ) );

			// updates dirty
			SetDirty();
		}

		#region RowCollection Object Model

		/// <summary>
		/// Gets a row by index.
		/// </summary>
		public Row this[int index]
		{
			get { return (Row)_items[index]; }
		}

		/// <summary>
		/// Gets or sets the number of rows in the grid.
		/// </summary>
		[DefaultValue(50)]
		public override int Count
		{
			get { return _items.Count; }
			set 
			{ 
				if ( _items.Count == value )
					return;

				_grid.AssertNotBound();
				SetCount( value );
			}
		}

		/// <summary>
		/// Grows or shrinks the row list at the end without the bound check in Count; internal
		/// callers may resize while bound.
		/// </summary>
		internal void SetCount( int value )
		{
			SetCount( value, true );
		}

		internal void SetCount( int value, bool notify )
		{
			int itemCount = _items.Count;
			
			// adding them?
			if ( value > itemCount )
			{
				// Grow capacity once so adding many rows does not reallocate repeatedly.
				if ( _items.Capacity < value )
					_items.Capacity = value;
				for ( int i = itemCount; i < value; i++ )
					_items.Add( new Row( this ) );

				SetDirty();
				
				if ( notify )
					NotifyViews( GridChangedTypeEnum.RowAdded );
			}
			else if ( value < itemCount )
			{ 
				_items.RemoveRange( value, itemCount - value );

				SetDirty();

				if ( notify )
					NotifyViews( GridChangedTypeEnum.RowRemoved );
			}
		}

		/// <summary>
		/// Gets or sets the number of non-scrollable, fixed rows or columns.
		/// </summary>
		public override int Fixed
		{
			get { return _fixed; }
			set 
			{ 
				// When bound, each fixed row is a real unbound row inserted or removed at the
				// fixed/data boundary; _fixed changes first so the new row counts as fixed.
				if ( _grid.IsDataBound() )
				{
					while ( value > _fixed )
					{
						_fixed ++;
						InsertInternal( _fixed - 1, false, false );
					}
					
					while ( value < _fixed )
					{
						_fixed --;
						RemoveInternal( _fixed, false );
					}
				}
				else
					base.Fixed = value;
			}
		}

		/// <summary>
		/// Adds an element to the end of a collection of rows.
		/// </summary>
		/// <returns>An Row object that represents the new row to add.</returns>
		public Row Add() 
		{
			return InsertInternal( _items.Count, true, false );
		}	

		/// <summary>
		/// Inserts a single row into the list of rows.
		/// </summary>
		/// <param name="index">The index at which a row will be inserted.</param>
		/// <returns>The Row that was inserted.</returns>
		public Row Insert( int index )
		{
			return InsertInternal( index, true, false );
		}

		/// <summary>
		/// Inserts a Node inside the RowCollection.
		/// </summary>
		/// <param name="index">Index of the row where the new Node will be added.</param>
		/// <param name="level">Level of the new Node.</param>
		/// <returns>The Node that was inserted.</returns>
		/// <remarks>
		/// <para>Use the generic version of Insert (the one that receives only the index parameter) to add a regular row.</para>
		/// </remarks>
		public Node InsertNode( int index, int level )
		{
			Row row = InsertInternal( index, false, true );
			row._nodeLevel = (short)level;

			return row.Node;
		}

		/// <summary>
		/// When bound and useDataSource is set, the insert goes to the data source at the data
		/// position (index minus fixed), and the grid is expected to add the row; the row at index
		/// is returned.
		/// </summary>
		internal Row InsertInternal( int index, bool useDataSource, bool isNode )
		{
			if ( useDataSource && _grid.IsDataBound() )
			{
				_grid._dataSource.InsertAt( index - _fixed );
				return this[index];
			}

			// add row, set dirty
			Row row = new Row( this );
			_items.Insert( index, row );
			SetDirty();

			// if inserting into outlined tree, hide row by default
			bool calcTreeSize = false;
			for ( Node parent = row.Node; parent != null; parent = parent.GetNode( NodeTypeEnum.Parent ) )
			{
				if ( ! parent.Row.Visible || parent.Collapsed )
				{
					row._flags |= RowColFlags.Hidden;
					calcTreeSize = true;
					break;
				}
			}
			if ( isNode )
			{
				row._flags |= RowColFlags.Node;
				calcTreeSize = true;
			}
			// Node flag or hidden state was set after the first SetDirty; mark again so Update
			// sees it.
			if ( calcTreeSize )
				SetDirty();
			
			NotifyViews( GridChangedTypeEnum.RowAdded, index, -1 );

			// done, return the row
			return this[index];
		}

		/// <summary>
		/// Inserts a range of rows into the list of rows.
		/// </summary>
		/// <param name="index">The index at which the first row will be inserted.</param>
		/// <param name="count">Number of rows to insert in the collection.</param>
		public void InsertRange( int index, int count ) 
		{
			_grid.AssertNotBound();

			for ( int i = 0; i < count; i++ )
				_items.Insert( index, new Row( this ) );

			SetDirty();

			NotifyViews( GridChangedTypeEnum.RowAdded, index, -1 );
		}

		/// <summary>
		/// Removes the row at a specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the row to be removed.</param>
		public Row Remove( int index ) 
		{
			return RemoveInternal( index, true );
		}

		internal Row RemoveInternal( int index, bool useDataSource )
		{
			// get row to remove
			Row remove = this[index];

			// force node collapsed off
			if ( remove.IsNode )
				remove.Node.Collapsed = false;
			
			if ( useDataSource && _grid.IsDataBound() )
			{
				// Only data rows go to the data source; fixed and node rows fall through to a
				// plain removal.
				if ( remove.DataIndex > -1 )
				{
					_grid._dataSource.RemoveAt( remove.DataIndex );
					return remove.Detach() as Row;
				}
			}

			// remove it
			_items.RemoveAt( index );

			// invalidate layout, refresh
			SetDirty();

			// repaint region at flex
			NotifyViews( GridChangedTypeEnum.RowRemoved, index, -1 );

			return remove.Detach() as Row;
		}	

		/// <summary>
		/// Removes all rows in the specified range from the list of rows.
		/// </summary>
		/// <param name="index">The zero-based starting index of the range of rows to remove.</param>
		/// <param name="count">The number of rows to remove from collection.</param>
		public void RemoveRange( int index, int count )
		{
			_grid.AssertNotBound();
			
			for ( int i = 0; i < count; i++ )
			{
				((RowCol)_items[index]).Detach();
				_items.RemoveAt( index ); 
			}
			SetDirty();

			// repaint region at flex
			NotifyViews( GridChangedTypeEnum.RowRemoved, index, -1 );
		}

		/// <summary>
		/// Moves a row to another position.
		/// </summary>
		/// <param name="indexOld">The zero-based index of the row to be moved.</param>
		/// <param name="indexNew">The zero-based index of the row where the specified row is to be moved.</param>
		/// <remarks>
		/// <para>When the grid uses data binding (through VirtualMode, DataView or a DataSource), moving rows may fail.
		/// This happens when you try to move bound and unbound rows at the same time, like in the example below:
		/// <code>
		/// flex.Rows.Fixed = 1;
		/// flex.Rows.Move( 0, 3 ); 
		/// </code>
		/// <b>That will not work</b> because the first row in the example is unbound and the third is bound (unless 
		/// the binding row index is set to 2, which is not the case by default).
		/// </para>
		/// <para>To move rows that are bound to a DataView you should remember to make moves that keep the unbound fixed rows
		/// in the same position.
		/// In the example above the correct code would be:
		/// <code>flex.Rows.Fixed = 1;
		/// flex.Rows.Move( 1, 3 );
		/// </code>
		/// or, to bind to a row above the first row in the example:
		/// <code>flex.Rows.Fixed = 3;
		/// flex.Rows.Move( 0, 3 );
		/// </code>
		/// </para>
		/// </remarks>
		public override void Move( int indexOld, int indexNew )
		{
			MoveInternal( indexOld, indexNew, true );
		}

		internal void MoveInternal( int indexOld, int indexNew, bool useDataSource )
		{
			// Bound moves need both ends to be data rows (data source move) or both unbound (list
			// move); mixing them throws.
			if ( useDataSource && _grid.IsDataBound() )
			{
				int dataOld = this[indexOld].DataIndex;
				int dataNew = this[indexNew].DataIndex;
				if ( dataOld > -1 && dataNew > -1 )
				{
					_grid._dataSource.Move( dataOld, dataNew );
					NotifyViews( GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1 );
					return;
				}
				if ( dataOld > -1 || dataNew > -1 )
					throw new ArgumentException( "Invalid position for data row." );
			}
			
			// invoke base
			base.Move( indexOld, indexNew );

			// notify
			NotifyViews( GridChangedTypeEnum.RowMoved, indexOld, -1, indexNew, -1 );
		}

		/// <summary>
		/// Moves a range of rows to another position.
		/// </summary>
		/// <param name="index">The zero-based index of the first row to be moved.</param>
		/// <param name="count">Number of rows to be moved.</param>
		/// <param name="indexNew">The zero-based index of the position where the first specified row is to be moved.</param>
		public override void MoveRange( int index, int count, int indexNew )
		{
			_grid.AssertNotBound();

			// invoke base
			base.MoveRange( index, count, indexNew );

			// notify
			NotifyViews( GridChangedTypeEnum.RowMoved, index, -1, indexNew, -1 );
		} 

		/// <summary>
		/// Gets all selected rows in the grid (see <see cref="GetSelection"/>).
		/// </summary>
		public RowCollection Selected
		{
			get { return GetSelection(); }
		}

		/// <summary>
		/// Gets all selected rows in the grid.
		/// </summary>
		/// <returns>A RowCollection containing all Row objects that are Selected.</returns>
		public RowCollection GetSelection()
		{
			ArrayList sel = new ArrayList();
			foreach ( Row row in _items )
			{
				if ( row.Selected )
					sel.Add( row );
			}

			// save selected rows
			RowCollection rows = new RowCollection( _grid, 0, 0, _defaultSize );
			rows._items = sel;

			return rows;
		}

		#endregion

		#region Update
		
		/// <summary>
		/// Besides offsets, assigns each row's Index and DataIndex and the min/max node levels.
		/// Data indices count only non-node rows after the fixed ones, e.g. fixed 1 with rows
		/// [fixed, data, node, data] gives -1, 0, -1, 1.
		/// </summary>
		internal override void Update()
		{
			if ( ! _dirty )
				return;
			
			_maxNodeLevel = -1;
			// With no node rows the max stays -1 and min stays int.MaxValue.
			_minNodeLevel = int.MaxValue;
			_lastVisible = -1;
		    
			int offset = 0;
			int index = 0;
			int dataIndex = -_fixed;
			
			foreach ( Row row in _items )
			{
				// set row index
				row._index = index ++;

				// update offset
				row._offset = offset;
				offset += row.SizeDisplay;
				if ( ( row._flags & RowColFlags.Hidden ) == 0 )
					_lastVisible = row._index;
				
				// update node level
				if ( ( row._flags & RowColFlags.Node ) != 0 )
				{
					row._dataIndex = -1;
					if ( _maxNodeLevel < row._nodeLevel )
						_maxNodeLevel = row._nodeLevel;
					if ( _minNodeLevel > row._nodeLevel )
						_minNodeLevel = row._nodeLevel;
				}
				else
				{
					row._dataIndex = dataIndex < 0 ? -1 : dataIndex;
					dataIndex++;
				}
			}

			_dirty = false;
		}
		#endregion
	}
	#endregion

	#region Column Collection
	
	public class ColumnCollection : RowColCollection
	{
		internal string				_colDef;
		
		internal ColumnCollection( GridModel grid, int nItems, int nFixed, int defaultSize )
		{
			// initialize
			_grid				= grid;
			_fixed				= nFixed;
			_defaultSize		= defaultSize;
			_lastVisible		= -1;

			// add columns
			_items = new ArrayList( nItems );
			for ( int col = 0; col < nItems; col++ )
				_items.Add( new Column( this, col ) );

			// updates dirty
			SetDirty();
		}

		#region ColumnCollection Object Model

		/// <summary>
		/// Gets a column by index.
		/// </summary>
		public Column this[int index]
		{
			get { return (Column)_items[index]; }
		}

		/// <summary>
		/// Gets a column by column name.
		/// </summary>
		public Column this[string name]
		{
			get 
			{ 
				foreach ( Column col in _items )
				{
					if ( string.Compare( name, col.Name, true ) == 0 )
						return col;
				}
				return null; 
			}
		}

		/// <summary>
		/// Gets or sets the number of columns in the grid.
		/// </summary>
		[DefaultValue(10)]
		public override int Count
		{
			get { return _items.Count; }
			set 
			{
				if ( value < 0 )
					throw new ArgumentException( "Number of Columns must be positive" );

				int itemCount = _items.Count;
				
				// adding them?
				if ( value > itemCount )
				{
					for ( int i = itemCount; i < value; i++ )
						_items.Add( new Column( this, i ) );

					SetDirty();

					NotifyViews( GridChangedTypeEnum.ColAdded );
				}
				
				// removing them?
				if ( value < itemCount )
				{
					for (; value < itemCount; itemCount-- )
						RemoveAt( itemCount - 1 );

					SetDirty();

					NotifyViews( GridChangedTypeEnum.ColRemoved );
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of non-scrollable, fixed rows or columns.
		/// </summary>
		public override int Fixed
		{
			get { return _fixed; }
			set 
			{ 
				if ( _grid.IsDataBound() )
				{
					while ( value > _fixed )
					{
						_fixed ++;
						// Bound columns: fixed columns are added or removed at the fixed boundary
						// one at a time, as with rows.
						Insert( _fixed - 1 );
					}
					
					while ( value < _fixed )
					{
						_fixed --;
						Remove( _fixed );
					}
				}
				else
					base.Fixed = value;
			}
		}

		/// <summary>
		/// Adds an element to the end of a collection of columns
		/// </summary>
		/// <returns>An Column object that represents the new column to add.</returns>
		public Column Add() 
		{
			return Insert( Count );
		}	

		/// <summary>
		/// Inserts a column into the collection of columns
		/// </summary>
		/// <param name="index">The index at which a column will be inserted</param>
		/// <returns>The column that was inserted</returns>
		public Column Insert( int index )
		{
			// New data index is the count before insert, so its cell data goes after all existing
			// entries in each row's arrays.
			_items.Insert( index, new Column( this, Count ) );

			SetDirty();

			NotifyViews( GridChangedTypeEnum.ColAdded, -1, index );
			
			// done, return the column
			return this[index];
		}

		/// <summary>
		/// Inserts a range of columns into the collection of columns
		/// </summary>
		/// <param name="index">The zero-based index of the first column to be inserted</param>
		/// <param name="count">Number of columns to be inserted.</param>
		public void InsertRange( int index, int count ) 
		{
			for ( int i = 0; i < count; i++ )
				_items.Insert( index, new Column( this, Count ) );

			SetDirty();

			NotifyViews( GridChangedTypeEnum.ColAdded, index, -1 );
		}

		/// <summary>
		/// Removes the column at the specified index
		/// </summary>
		/// <param name="index">The zero-based index of the column to be removed</param>
		public Column Remove( int index ) 
		{
			Column col = this[index];

			RemoveAt( index );
			
			SetDirty();

			// repaint region at flex
			NotifyViews( GridChangedTypeEnum.ColRemoved, -1, index );

			return col.Detach() as Column;
		}	

		/// <summary>
		/// Removes a range of columns from the collection of columns.
		/// </summary>
		/// <param name="index">The zero-based index of the first column to be removed</param>
		/// <param name="count">Number of columns to be removed.</param>
		public void RemoveRange( int index, int count )
		{
			for ( int i = 0; i < count; i++ )
			{
				RowCol col = (RowCol)_items[index];
				RemoveAt( index ); 
				col.Detach();
			}
			SetDirty();

			// repaint region at flex
			NotifyViews( GridChangedTypeEnum.ColRemoved, index, -1 );
		}

		/// <summary>
		/// Moves a column to another position.
		/// </summary>
		/// <param name="indexOld">The zero-based index of the column to be moved.</param>
		/// <param name="indexNew">The zero-based index of the position where the specified column is to be moved.</param>
		public override void Move( int indexOld, int indexNew )
		{
			// invoke base
			base.Move( indexOld, indexNew );

			// notify
			NotifyViews( GridChangedTypeEnum.ColMoved, -1, indexOld, -1, indexNew );
		}

		/// <summary>
		/// Moves a range of columns to another position.
		/// </summary>
		/// <param name="index">The zero-based index of the first column to be moved.</param>
		/// <param name="count">Number of columns to be moved.</param>
		/// <param name="indexNew">The zero-based index of the position where the first specified column is to be moved.</param>
		public override void MoveRange( int index, int count, int indexNew )
		{
			// invoke base
			base.MoveRange( index, count, indexNew );

			// notify
			NotifyViews( GridChangedTypeEnum.ColMoved, -1, index, -1, indexNew );
		} 

		/// <summary>
		/// Gets all selected columns in the grid.
		/// </summary>
		/// <returns>A ColumnCollection containing all Column objects that are Selected.</returns>
		public ColumnCollection GetSelection()
		{
			ArrayList sel = new ArrayList();
			foreach ( Column col in _items )
			{
				if ( col.Selected )
					sel.Add( col );
			}

			// save selected columns
			ColumnCollection cols = new ColumnCollection( _grid, 0, 0, _defaultSize );
			cols._items = sel;

			return cols;
			}

		#endregion

		#region Internals

		/// <summary>
		/// Removes the column's cell data from every row and shifts higher data indices down by one
		/// so the columns still match the shorter arrays.
		/// </summary>
		internal void RemoveAt( int index )
		{
			int dataIndex = this[index]._dataIndex;

			// remove from data arrays
			if ( _grid != null )
			{
				ArrayList a;
				foreach ( Row row in _grid._rows )
				{
					a = row._cellData;
					// Row arrays may be shorter than the column count, so only existing entries
					// are removed.
					if ( a != null && a.Count > dataIndex )
						a.RemoveAt( dataIndex );

					a = row._cellInfo;
					if ( a != null && a.Count > dataIndex )
						a.RemoveAt( dataIndex );
				}
			}
		    
			// fixup ptr 
			foreach ( Column col in _items )
			{ 
				if ( col._dataIndex > dataIndex )
					col._dataIndex --;
			}

			// remove from column array
			_items.RemoveAt( index );
		}


		/// <summary>
		/// Initializes a new instance of the ColumnCollection class.
		/// </summary>
		public ColumnCollection( int nItems, int nFixed, int szMin, int szMax, int szDefault, string colDefs )
		{
			_grid				= null;
			_fixed				= nFixed;
			_frozen				= 0;
			_minSize			= szMin;
			_maxSize			= szMax;
			_defaultSize		= szDefault;
			_lastVisible		= -1;

			// add columns
			_items = new ArrayList( nItems );
			for ( int col = 0; col < nItems; col++ )
				_items.Add( new Column( this, col ) );

			// hold column definitions
			_colDef = colDefs;

			// updates dirty
			SetDirty();
		}

		/// <summary>
		/// Initializes a new instance of the ColumnCollection class.
		/// </summary>
		public ColumnCollection( int nItems, int nFixed, int nFrozen, int szMin, int szMax, int szDefault, string colDefs )
		{
			_grid				= null;
			_fixed				= nFixed;
			_frozen				= nFrozen;
			_minSize			= szMin;
			_maxSize			= szMax;
			_defaultSize		= szDefault;
			_lastVisible		= -1;

			// add columns
			_items = new ArrayList( nItems );
			for ( int col = 0; col < nItems; col++ )
				_items.Add( new Column( this, col ) );

			// hold column definitions
			_colDef = colDefs;

			// updates dirty
			SetDirty();
		}

		#endregion

		#region String Support

		/// <summary>
		/// One entry per column with non-empty settings as "i{...}" plus tab; the column number
		/// keeps positions when columns are skipped.
		/// </summary>
		internal string BuildString( bool includeDefault )
		{
			string str = string.Empty;
			for ( int i = 0; i < Count; i ++ )
			{
				string cs = this[i].BuildString( includeDefault );
				if ( cs != null && cs.Length > 0 )
					str += i.ToString() + '{' + cs + '}' + '\t';
			}
			return str;
		}

		internal bool ParseString( string str )
		{
			while ( true )
			{
				// Braces are found without respecting quotes, so a saved value containing '{' or
				// '}' breaks parsing.
				int idx = str.IndexOf( '{' );
				int idxEnd = str.IndexOf( '}' );
				if ( idx < 0 || idxEnd < 0 )
					break;
				int col = -1;
				try
				{
					col = int.Parse( str.Substring( 0, idx ).Trim() );
				}
				catch{}
				// Entries with an unparseable or out-of-range column number are skipped.
				if ( col >= 0 && col < Count )
				{
					string cs = str.Substring( idx + 1, idxEnd - idx - 1 ).Trim();
					this[col].ParseString( cs );
				}
				str = str.Substring( idxEnd + 1 );
			}
			SetDirty();
			return true;
		}

		#endregion
	}
	#endregion
}
