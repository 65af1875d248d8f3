using System;
using Collections = System.Collections.Generic;
using Specialized = System.Collections.Specialized;

namespace FennoRa.Data
{
	/// <summary>
	/// A collection of <see cref="DataTable"/> objects.
	/// </summary>
	public class DataTableCollection : NamedObjectCollection<DataTable>
	{
		#region ** fields
		private DataSet _dataSet;
		#endregion

		#region ** initialization
		internal DataTableCollection(DataSet dataSet)
		{
			_dataSet = dataSet;
		}
		#endregion

		#region ** overrides
		protected override void OnCollectionChanged(Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case Specialized.NotifyCollectionChangedAction.Add:
					var table = e.NewItems[0] as DataTable;
					// Names are compared case-insensitively, so "Orders" and "orders" clash; the
					// new table is skipped since it may already be in the list.
					foreach (var tbl in _dataSet.Tables)
					{
						if (tbl != table && string.Compare(tbl.Name, table.Name, StringComparison.OrdinalIgnoreCase) == 0)
						{
							throw new ArgumentException("The DataSet already contains a table by that name.");
						}
					}
					// Link the table to this data set only after the name check passes.
					table.SetDataSet(_dataSet);
					break;
				case Specialized.NotifyCollectionChangedAction.Remove:
					var table2 = e.OldItems[0] as DataTable;
					table2.SetDataSet(null);
					break;
			}
			// The base raises the change event only after the table's data set link is updated.
			base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Each table is detached before the list is emptied, through any reference, so none keeps
		/// pointing at this data set.
		/// </summary>
		protected override void ClearItems()
		{
			foreach (var table in this)
			{
				table.SetDataSet(null);
			}
			base.ClearItems();
		}
		#endregion
	}
}
