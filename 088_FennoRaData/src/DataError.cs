using System.Collections.Generic;
using System.Linq;

namespace FennoRa.Data
{
	/// <summary>
	/// Holds the errors of a <see cref="DataRow"/>: the row's own error text and one text for each
	/// column in error. An empty or null text means no error.
	/// </summary>
	internal class DataError
	{
		private readonly Dictionary<DataColumn, string> _columnErrors = new Dictionary<DataColumn, string>();
		private string _text = string.Empty;

		public DataError()
		{
		}

		public DataError(string text)
		{
			Text = text;
		}

		/// <summary>
		/// Gets or sets the error text of the row itself.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value ?? string.Empty; }
		}

		/// <summary>
		/// Gets whether the row or any of its columns has an error.
		/// </summary>
		public bool HasErrors
		{
			get { return _text.Length > 0 || _columnErrors.Count > 0; }
		}

		/// <summary>
		/// Gets the error text of a column, empty when it has none.
		/// </summary>
		public string GetColumnError(DataColumn column)
		{
			string error;
			return _columnErrors.TryGetValue(column, out error) ? error : string.Empty;
		}

		/// <summary>
		/// Sets the error text of a column; an empty or null text clears it.
		/// </summary>
		public void SetColumnError(DataColumn column, string error)
		{
			if (string.IsNullOrEmpty(error))
				_columnErrors.Remove(column);
			else
				_columnErrors[column] = error;
		}

		/// <summary>
		/// Gets the columns that have an error.
		/// </summary>
		public DataColumn[] GetColumnsInError()
		{
			return _columnErrors.Keys.ToArray();
		}

		/// <summary>
		/// Clears the row's error text and every column error.
		/// </summary>
		public void Clear()
		{
			_text = string.Empty;
			_columnErrors.Clear();
		}

		/// <summary>
		/// Clears the error of one column.
		/// </summary>
		public void Clear(DataColumn column)
		{
			_columnErrors.Remove(column);
		}
	}
}
