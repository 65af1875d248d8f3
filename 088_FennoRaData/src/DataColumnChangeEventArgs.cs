using System;

namespace FennoRa.Data
{
	/// <summary>
	/// Event args for a change to a column value in a row.
	/// </summary>
	public class DataColumnChangeEventArgs : EventArgs
	{
		public DataColumnChangeEventArgs(DataRow row, DataColumn column, object value)
		{
			Row = row;
			Column = column;
			ProposedValue = value;
		}

		/// <summary>
		/// Gets the column being changed. 
		/// </summary>
		public DataColumn Column { get; private set; }

		/// <summary>
		/// Gets or sets the proposed value. 
		/// </summary>
		public object ProposedValue { get; set; }

		/// <summary>
		/// Gets the row being changed. 
		/// </summary>
		public DataRow Row { get; private set; }
	}
}
