using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Markup;

namespace FennoRa.Extended
{
	/// <summary>
	/// Determines the sorting mode in the properties grid.
	/// </summary>
	public enum PropertySort
	{
		/// <summary>
		/// Properties in the grid are not sorted.
		/// </summary>
		NoSort = 0,

		/// <summary>
		/// Properties in the grid are sorted alphabetically.
		/// </summary>
		Alphabetical = 1,

		/// <summary>
		/// Properties in the grid are sorted by category.
		/// </summary>
		Categorized = 2,

		/// <summary>
		/// Properties in the grid are sorted by category and alphabetically.
		/// </summary>
		CategorizedAlphabetical = 3,

		/// <summary>
		/// Properties in the grid are sorted by the default category sort order.
		/// </summary>
		CategorizedCustom = 4,

		/// <summary>
		/// Properties in the grid are sorted by the default sort order.
		/// The ISupportInitialize.EndInit method is used for defining a sort order in the grid.
		/// </summary>
		Custom = 5
	}
}
