#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
	using System.Collections.Generic;
	using System.Windows;

	/// <summary>
	/// Provides a dictionary that is used to cache merged cells.
	/// </summary>
	internal class CellRangeDictionary : Dictionary<CellRange, FrameworkElement>
	{
	}
}
