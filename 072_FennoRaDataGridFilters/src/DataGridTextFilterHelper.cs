using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FennoRa.DataGrid.Filters;

namespace FennoRa.DataGrid.Filters
{

	/// <summary>
	/// Helper class for handling text based filtering in the DataGrid.
	/// </summary>
	public class DataGridTextFilterHelper
	{
		/// <summary>
		/// Builds a DataGridFilterState object based on specified text and column.
		/// </summary>
		public static DataGridFilterState BuildFilterState(DataGridColumn column, string text)
		{
			DataGridFilterState filterState = new DataGridFilterState();
			filterState.FilterInfo = new List<DataGridFilterInfo>();
            // Keeping the typed text lets GetTextFromState show it again for combo box columns,
            // whose filter values are stored values rather than text.
            filterState.Tag = text;
            
			DataGridFilterOperation filterOperation = DataGridFilterRow.GetFilterOperation(column);
			// Empty text means no filter, so null is returned. Any other text, including
			// whitespace, builds a state.
			if (text == string.Empty)
				return null;

			if (column is DataGridComboBoxColumn)
			{
				// The filter row's operation is applied while matching text to items. The values
				// found are then matched against the column with ContainsDistinct.
				filterState.FilterInfo.Add(new DataGridFilterInfo
				{
					FilterType = DataGridFilterType.Values,
					Value = GetMatchingValues(text, column as DataGridComboBoxColumn),
                    FilterOperation = DataGridFilterOperation.ContainsDistinct
				});
			}
			else
			{
				filterState.FilterInfo.Add(new DataGridFilterInfo
				{
					FilterType = DataGridFilterType.Text,
					Value = text,
					FilterOperation = filterOperation
				});
			}

			return filterState;
		}

		/// <summary>
		/// Gets the text value for the current filter in the specified column.
		/// </summary>
		public static string GetTextFromState(DataGridColumn column)
		{
			string res = "";
			
			if (column.FilterState != null && column.FilterState.FilterInfo != null && column.FilterState.FilterInfo.Count > 0)
			{
				if (column is DataGridComboBoxColumn)
				{
					// Display the filter text, since the underlying values won't be useful.
					if (column.FilterState.Tag is string)
					{
						res = column.FilterState.Tag.ToString();
					} 
				}
				else if (column.FilterState.FilterInfo[0].FilterOperation == DataGridFilterOperation.None)
				{
					// Only filters with operation None are turned back into text. Other operations
					// give an empty string.
					res = column.FilterState.FilterInfo[0].Value.ToString();
				}				
			}
			

			return res;
		}

		/// <summary>
		/// Gets the list of values whose display text matches the specified text.
		/// </summary>
		static List<object> GetMatchingValues(string text, DataGridComboBoxColumn column)
		{
            DataGridFilterOperation filterOperation = DataGridFilterRow.GetFilterOperation(column);
            return GetMatchingValues(text, column.ItemsSource, column.DisplayMemberPath, column.SelectedValuePath, filterOperation);
		}

		internal static List<object> GetMatchingValues(string text, IEnumerable items, string displayMemberPath, string valueMemberPath,
            DataGridFilterOperation operation)
		{
			if (items != null)
			{
				var itemsSource = items.Cast<object>();
				// An empty source gives an empty list, the same as a null source.
				if (itemsSource.Count() > 0)
				{
					// Both sides are lower-cased with the current culture, so the match ignores
					// case. Each item must give a non-null display value, because ToString is
					// called on it. For each matching item, the value from valueMemberPath is
					// returned, not the shown text.
					var matches = itemsSource.Where(item => CheckMatch(C1DataGridFilterHelper.GetPropertyValue<object>(item, displayMemberPath).ToString().ToLower(), operation)).Select(item => 
					C1DataGridFilterHelper.GetPropertyValue<object>(item, valueMemberPath));

					return matches.ToList();
				}
			}

			return new List<object>();

            bool CheckMatch(string s, DataGridFilterOperation o)
            {
                switch(o)
                {
                    case DataGridFilterOperation.Equals: return s.Equals(text.ToLower());
                    // NotContains keeps every item whose text does not contain the input.
                    case DataGridFilterOperation.NotContains: return !s.Contains(text.ToLower());
                    case DataGridFilterOperation.StartsWith: return s.StartsWith(text.ToLower());
                    case DataGridFilterOperation.EndsWith: return s.EndsWith(text.ToLower());
                    // Contains and every other operation not named above fall back to a substring
                    // match.
                    default: return s.Contains(text.ToLower());
                }
            }
		}
	}
}
