/*
 * Orders grid rows by comparing their cells column by column from _col1 to _col2, stopping at the
 * first column that differs. Flags from the sort order, or from each column's own Sort when
 * UseColSort is set, decide case sensitivity, direction, and whether displayed text or raw values
 * are compared. Ties fall back to the row index, keeping the sort stable.
 */
using System;
using System.Collections;

namespace C1.Win.C1FlexGrid
{
	#region GridRowComparer
	internal class GridRowComparer : IComparer
	{
		internal GridModel	_grid;
		private int			_col1;
		private int			_col2;
		private SortFlags	_order;
		/// <summary>
		/// Once set by an incomparable pair of raw values, this stays on for every later comparison
		/// made by this instance, so from then on rows are compared by displayed text.
		/// </summary>
		private bool		_forceString;

		// convenience members
		private bool		_asDisplayed;
		private bool		_ignoreCase;
		private bool		_reverse;
		private bool		_noSort;

		internal GridRowComparer( GridModel grid, SortFlags order, int colFrom, int colTo )
		{
			_grid = grid;
			_col1 = colFrom;
			_col2 = colTo;
			_order = order;
			_forceString = false;
			_noSort = false;
		}

		internal void UpdateFlags( SortFlags order )
		{
			_ignoreCase	= ( order & SortFlags.IgnoreCase ) != 0;
			_asDisplayed= ( order & SortFlags.AsDisplayed ) != 0;
			_reverse	= ( order & SortFlags.Descending ) != 0;
			// A column with neither Ascending nor Descending set is skipped entirely.
			_noSort		= ( order & ( SortFlags.Ascending | SortFlags.Descending )) == 0;
		}

		public int Compare( object x, object y )
		{
			int rc = 0;
			Row r1 = (Row)x;
			Row r2 = (Row)y;
			
			if ( r1.Equals( r2 ) ) 
				return 0;

			UpdateFlags( _order );
			for ( int col = _col1; col <= _col2; col++ ) 
			{
				// eval ordering for col (only if SortUseCol )
				if ( ( _order & SortFlags.UseColSort ) != 0 ) 
					UpdateFlags( _grid._cols[col].Sort );

				// compare
				if ( ! _noSort ) 
				{
					if ( _asDisplayed || _forceString ) 
					{
						// displayed value, string comparison
						string s1 = _grid.GetDataDisplay( r1.Index, col );
						string s2 = _grid.GetDataDisplay( r2.Index, col );

						// optimize for numeric comparison for displayed values...
						if ( _forceString && Util.Types.IsNumeric( s1 ) && Util.Types.IsNumeric( s2 ) )
						{
							double d1 = Util.Types.ParseDouble( s1 );
							double d2 = Util.Types.ParseDouble( s2 );
							// Numeric text is compared as numbers, so "9" sorts before "10".
							rc = d1 > d2 ? 1 : d1 < d2 ? -1 : 0;
						}
						else
							rc = string.Compare( s1, s2, _ignoreCase );
					} 
					else 
					{
						// internal value, custom comparison
						object v1 = _grid.GetData( r1.Index, col );
						object v2 = _grid.GetData( r2.Index, col );
						rc = ( v1 is string && v2 is string )
							? string.Compare( (string)v1, (string)v2, _ignoreCase )
							: Util.Types.Compare( v1, v2 );

						// type check mismatch, compare as strings 
						if ( rc < -1 ) 
						{
							// this is ok, the comparer is sticky
							_forceString = true;
							// Restarts this pair from the first column, now in string mode.
							return Compare( x, y );
						}
					}

					// got the answer
					if ( rc != 0 ) 
						break;
				}
			}
			// Direction comes from the flags of the column where the loop stopped. It is applied
			// before the index tie-break, so equal rows keep their original order even in
			// descending sorts.
			if ( _reverse )
				rc = -rc;

			// stabilize sort
			if ( rc == 0 ) 
				rc = r1._index - r2._index;
		    
			return rc;
		}
	}
	#endregion
}
