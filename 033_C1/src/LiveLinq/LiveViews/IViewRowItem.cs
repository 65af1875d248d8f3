/*
 * Item hooks to get or set its ViewRow and announce property changes; hidden from IntelliSense.
 */
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IViewRowItem
	{
		ViewRow GetRow();

		void SetRow(ViewRow row);

		void OnPropertyChanged(string propertyName);
	}
}
