using System;
using System.Collections;
using System.ComponentModel;

namespace C1.Win.C1FlexGrid
{
	#region Row

	/// <summary>
	/// Row in a RowCollection; its Index and DataIndex are cached and refreshed by the collection's
	/// Update, so they are only valid after reading through the properties.
	/// </summary>
	public class Row : RowCol
	{

		internal ArrayList	_cellData;
		internal ArrayList	_cellInfo;
		internal short		_nodeLevel;
		/// <summary>
		/// Written only by RowCollection.Update; read Index instead, which refreshes it first.
		/// </summary>
		internal int		_index;
		
		#region Ctor

		internal Row( RowCollection coll )
		{
			_coll = coll;
		}

		#endregion

		#region Row Object Model

		/// <summary>
		/// Gets the y-coordinate of the top edge of the row.
		/// </summary>
		public int Top
		{
			get { return Beg; }
		}

		/// <summary>
		/// Gets the y-coordinate of the bottom edge of the row
		/// </summary>
		public int Bottom
		{
			get { return End; }
		}

		/// <summary>
		/// Gets or sets the height of the row before applying 
		/// transformation scalings or outline level modifications.
		/// </summary>
		public int Height
		{
			get { return Size; }
			set { Size = value; }
		}
		
		/// <summary>
		/// Gets or sets the height of the row 
		/// include transformation scalings or outline level modifications.
		/// </summary>
		public int HeightDisplay
		{
			get { return SizeDisplay; }
			set { SizeDisplay = value; }
		}

		/// <summary>
		/// Gets the ordinal position of the row that reflects the rows position according to scroll, group, or outline level.
		/// </summary>
		public override int Index 
		{ 
			get
			{
				if ( _coll == null )
					return -1;

				// Refresh cached indices first, since inserts, removes and moves only mark the
				// collection dirty.
				_coll.Update();
				return _index;
			}
		}	

		/// <summary>
		/// Gets the index of the row or throws an exception if the row is not bound to a grid.
		/// </summary>
		public virtual int SafeIndex
		{
			get 
			{ 
				int idx = Index;
				if ( idx < 0 )
					throw new Exception( "Row does not belong to grid." );
				
				return idx;
			}
		}

		/// <summary>
		/// Gets the underlying data source row number for this row. 
		/// Returns -1 if this row does not belong to a data source.
		/// </summary>
		public int DataIndex 
		{ 
			get 
			{
				if ( _coll == null )
					return -1;
				
				// Node rows and rows above the fixed count get -1 here, as assigned by
				// RowCollection.Update.
				_coll.Update();
				return _dataIndex;
			}
		}

		/// <summary>
		/// Gets or sets the (fixed) value in the first column of the row
		/// </summary>
		public string Caption
		{
			get 
			{
				if ( _coll == null )
					return string.Empty;

				GridModel grid = _coll._grid;
				// Caption lives in column 0 of this row, so it exists only when there is at least
				// one fixed column.
				if ( grid != null && grid._cols._fixed > 0 )
					return grid.GetDataDisplay( SafeIndex, 0 ); 
			
				return string.Empty;
			}
			set 
			{
				if ( _coll == null )
					return;

				GridModel grid = _coll._grid;
				if ( grid != null && grid._cols._fixed > 0 )
					grid.SetData( SafeIndex, 0, value, false ); 
			}
		}

		#endregion

		#region Clear

		/// <summary>
		/// Removes formatting, content, or all user-entered information from the row.
		/// </summary>
		public override void Clear( ClearFlags clear )
		{
			base.Clear( clear );

			if ( ( clear & ClearFlags.Content ) != 0 && _coll != null )
			{
				GridModel grid = _coll._grid;
				int row = Index;
				for ( int col = 0; col < grid._cols.Count; col ++ )
					grid.ClearCell( row, col, ClearFlags.Content );
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Gets or sets the data in the cell of this row at the given column.
		/// </summary>
		public object this[int col]
		{
			get { return _coll._grid.GetData( Index, col ); }
			set { _coll._grid.SetData( Index, col, value ); }
		}

		/// <summary>
		/// Gets the grid that contains the row.
		/// </summary>
		public C1FlexGridBase Grid
		{
			get { return _coll != null ? _coll._grid._view : null; }
		}

		#endregion

		#region Node Support

		/// <summary>
		/// Gets or sets a value determining whether a row is a subtotal row.
		/// </summary>
		public bool IsNode
		{
			get { return !( ( _flags & RowColFlags.Node ) == 0 ); }
			set
			{
				// Detached rows have no grid and no tree, so the change is ignored rather than
				// thrown.
				if ( IsNode == value || _coll == null )
					return;
				
				GridModel grid = _coll._grid;
				// Node rows are not allowed while bound to a data source.
				grid.AssertNotBound();

				// force collapsed off
				if ( ! value )
					Node.Collapsed = false;
				
				// Finally, set/detach the node
				grid._tree.SetIsNode( this, value );
			}
		}

		/// <summary>
		/// Gets row node.
		/// </summary>
		public Node Node
		{
			get 
			{
				if ( _coll != null )
					return _coll._grid._tree.GetNode( this );

				return null; 
			}
		}

		#endregion
		
		#region Selected

		/// <summary>
		/// Gets or sets a value indicating whether the row is selected
		/// </summary>
		public override bool Selected
		{
			get { return ( ( _flags & RowColFlags.Selected ) != 0 ); }
			set
			{
				// Skipping unchanged values avoids a repaint notification for no change.
				if ( Selected == value )
					return;
                
				SetFlags( RowColFlags.Selected, value );
				if ( _coll != null )
					_coll.NotifyViews( GridChangedTypeEnum.RowSelected, Index, -1 );
			}
		}

		#endregion
	}

	#endregion

	#region Column

	/// <summary>
	/// Column in a ColumnCollection; unlike Row, its Index is found by searching the list each time
	/// rather than cached.
	/// </summary>
	public class Column : RowCol
	{

		internal string _name;
		internal SortFlags _sort;

		#region Ctor

		internal Column( ColumnCollection coll, int index )
		{
			_coll = coll;
			// Unbound columns keep the position of their cell data in each row's arrays here;
			// ColumnCollection.RemoveAt shifts it down on removal.
			_dataIndex = index;
		}

		#endregion

		#region Column Object Model

		/// <summary>
		/// Gets the x-coordinate of the left edge of the column.
		/// </summary>
		public int Left
		{
			get { return Beg; }
		}

		
		/// <summary>
		/// Gets the x-coordinate of the right edge of the column.
		/// </summary>
		public int Right
		{
			get { return End; }
		}

		/// <summary>
		/// Gets or sets the horizontal measurement of the column.
		/// </summary>
		[DefaultValue(-1)]
		public int Width
		{
			get { return Size; }
			set { Size = value; }
		}
		
		/// <summary>
		/// Gets the width of the column include transformation 
		/// scalings or outline level modifications.
		/// </summary>
		public int WidthDisplay
		{
			get { return SizeDisplay; }
			set { SizeDisplay = value; }
		}

		/// <summary>
		/// Gets the index of the column or throws an exception if the column is not bound to a grid.
		/// </summary>
		public virtual int SafeIndex
		{
			get 
			{ 
				int idx = Index;
				if ( idx < 0 )
					throw new Exception( "Column does not belong to grid." );

				return idx;
			}
		}


		/// <summary>
		/// Gets the underlying data source column number for this column. 
		/// Returns -1 if this column does not belong to a data source.
		/// </summary>
		public int DataIndex 
		{ 
			get
			{
				if ( _coll == null )
					return -1;
				
				GridModel grid = _coll._grid;
				// When bound, the data column is looked up by name, so renaming a column changes
				// which field it maps to.
				if ( grid.IsDataBound() )
					return grid._dataSource.ColumnIndex( _name );
				
				// Unbound: data index is position past the fixed columns, e.g. index 3 with 1
				// fixed column gives 2; fixed columns give -1.
				int dataIndex = Index - _coll._fixed;
				if ( dataIndex >= 0 )
					return dataIndex;
				
				return -1;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a column can be sorted by clicking its header.
		/// </summary>
		[DefaultValue(true)]
		public bool AllowSorting
		{
			get { return ( _flags & RowColFlags.NoSort ) == 0; }
			set
			{
				if ( AllowSorting == value )
					return;
				SetFlags( RowColFlags.NoSort, ! value );
			}
		}

		/// <summary>
		/// Gets or sets the name associated with this column.
		/// </summary>
		[DefaultValue(null)]
		public string Name
		{
			get 
			{ 
				if ( _name == null ) 
					return string.Empty;

				return _name; 
			}
			set 
			{
				_name = value;
				if ( _coll != null )
					_coll.NotifyViews( GridChangedTypeEnum.RepaintGrid );
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates how to sort when a user clicks on the column header.
		/// </summary>
		public SortFlags Sort
		{
			get { return _sort; }
			set { _sort = value; }
		}

		/// <summary>
		/// Gets the ordinal position of the column that reflects the columns position according to scroll, group, or outline level.
		/// </summary>
		public override int Index 
		{
			get
			{
				if ( _coll == null )
					return -1;

				// Linear search of the grid's column list, so each read costs O(columns).
				return _coll._grid._cols._items.IndexOf( this );
			}
		}
		
		#endregion

		#region Selected

		/// <summary>
		/// Gets or sets a value indicating whether the column is selected
		/// </summary>
		public override bool Selected
		{
			get { return ( ( _flags & RowColFlags.Selected ) != 0 ); }
			set
			{
				if ( Selected == value )
					return;
                
				SetFlags( RowColFlags.Selected, value );
				if ( _coll != null )
					_coll.NotifyViews( GridChangedTypeEnum.ColSelected, -1, Index );
			}
		}

		#endregion

		#region Caption

		/// <summary>
		/// Gets or sets the (fixed) value in the first row of the column
		/// </summary>
		[DefaultValue(null)]
		public string Caption
		{
			get 
			{
				if ( _coll == null )
					return string.Empty;
				
				GridModel grid = _coll._grid;
				if ( grid != null && grid._rows._fixed > 0 )
					return grid.GetDataDisplay( 0, SafeIndex ); 
			
				return string.Empty;
			}
			set 
			{
				if ( _coll == null )
					return;
                
				GridModel grid = _coll._grid;
				if ( grid != null && grid._rows._fixed > 0 )
					grid.SetData( 0, SafeIndex, value, false ); 
			}
		}
		
		#endregion

		#region Clear

		/// <summary>
		/// Removes formatting, content, or all user-entered information from the column.
		/// </summary>
		public override void Clear( ClearFlags clear )
		{
			base.Clear( clear );

			if ( ( clear & ClearFlags.Content ) != 0 && _coll != null )
			{
				GridModel grid = _coll._grid;
				int col = Index;
				for ( int row = 0; row < grid._rows.Count; row ++ )
					grid.ClearCell( row, col, ClearFlags.Content );
			}
		}

		#endregion

		#region String Support

		/// <summary>
		/// Saves every read/write public property as "Name:value;" pairs, e.g.
		/// Name:"Amount";Width:80;. Tabs are turned into spaces because the collection uses tab to
		/// separate columns.
		/// </summary>
		internal string BuildString( bool includeDefault )
		{
			string str = string.Empty;
			System.Reflection.PropertyInfo[] pis = GetType().GetProperties();
			foreach( System.Reflection.PropertyInfo pi in pis )
			{
				if ( IsBrowsable( pi ) )
				{
					object v = pi.GetValue( this, null );
					if ( v == null )
						continue;
					if ( ! includeDefault && IsDefaultValue( pi, v ) )
						continue;
					if ( v is string )
					{
						string vs = (string)v;
						if ( vs.Length == 0 )
							continue;
						vs = vs.Replace( '\t', ' ' );
						// An already quoted value loses its outer quotes so it is not quoted
						// twice; inner quotes are then escaped with DOUBLEQUOTE.
						if ( vs.Length > 1 && vs.StartsWith( "\"" ) && vs.EndsWith( "\"" ) )
							vs = vs.Substring( 1, vs.Length - 2 );
						v = '"' + vs.Replace( "\"", DOUBLEQUOTE ) + '"';
					}
					str += string.Format( "{0}:{1};", pi.Name, Util.Types.ToString( v ) );
				}
			}
			return str;
		}

		/// <summary>
		/// Restores properties saved by BuildString; missing names are left unchanged and values
		/// that fail to convert or set are skipped one by one, so the result is always true.
		/// </summary>
		internal bool ParseString( string str )
		{
			System.Reflection.PropertyInfo[] pis = GetType().GetProperties();
			foreach( System.Reflection.PropertyInfo pi in pis )
			{
				if ( IsBrowsable( pi ) )
				{
					string strVal = GetColumnProperty( str, pi.Name );
					if ( strVal == null )
						continue;
					try
					{
						object val = Util.Types.FromString( strVal, pi.PropertyType );
						pi.SetValue( this, val, null );
					}
					catch{}
				}
			}

			return true;
		}
		
		// Returns true only for properties that should be persisted
		internal bool IsBrowsable( System.Reflection.PropertyInfo pi )
		{
			// for now we only persist properties that have a setter and a getter
			if (( ! pi.CanRead ) || ( ! pi.CanWrite ) )
				return false;
			// otherwise output anything
			return true;
		}

		/// <summary>
		/// A property without DefaultValueAttribute is never treated as default, so it is always
		/// written.
		/// </summary>
		internal bool IsDefaultValue( System.Reflection.PropertyInfo pi, object value )
		{
			if ( value == null )
				return true;
			object[] attrs = pi.GetCustomAttributes( typeof( System.ComponentModel.DefaultValueAttribute ), true );
			if ( attrs.Length == 0 )
				return false;
			System.ComponentModel.DefaultValueAttribute attr = (System.ComponentModel.DefaultValueAttribute)attrs[0];
			return value.Equals( attr.Value );
		}

		internal string GetColumnProperty( string str, string name )
		{
			// skip properties like "CaptionColor"
			int idx = IndexOfUnquoted( str, name + ":" );
			if ( idx < 0 )
				return null;
			// idx now points at the ':' after the name; the value starts one past it.
			idx += name.Length;
			// Search for the terminator only outside quotes, since a quoted value may contain ';'.
			int idxEnd = IndexOfUnquoted( str, ";", idx );
			if ( idxEnd < 0 )
				return null;
			str = str.Substring( idx + 1, idxEnd - idx - 1 );
			if ( str.Length > 1 && str.StartsWith("\"") && str.EndsWith("\"")) 
			{
				str = str.Substring(1, str.Length - 2);
				str = str.Replace(DOUBLEQUOTE, "\"");
			}
			return str;
		}

		internal int  IndexOfUnquoted( string str, string strFind )
		{
			return IndexOfUnquoted( str, strFind, 0 );
		}
		
		// find the first occurrence of strFind in str, starting at start. But it must not
		// be inside double quotes. (The part inside the double quotes can contain a ':' and a ';',
		// and we don't want to match that)
		internal int  IndexOfUnquoted( string str, string strFind, int start )
		{
			int i = str.IndexOf( strFind, start );
			while ( i > -1 )
			{
				bool bn = false;
				for ( int n = 0; n < i; n ++ )
					if ( str[n] == '"')
						bn = !bn;
				if ( ! bn )
					break;
				i = str.IndexOf( strFind, i + 1 );
			}
			return i;
		}
		#endregion

	}

	#endregion
}
