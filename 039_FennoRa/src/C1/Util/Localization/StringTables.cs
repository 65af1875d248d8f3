/*
 * Receives the four empty string tables that the localizer creates, together with the current UI
 * culture name, so they can be filled for that locale.
 */
using System.Windows;

namespace C1.Util.Localization
{
	using System.Collections.Generic;

	internal class StringTables
	{
		internal static void InitTables(
			Dictionary<string, string> htDesc,
			Dictionary<string, string> htCat,
			Dictionary<string, string> htGetStr,
			Dictionary<string, Dictionary<string, string>> htForms,
			string locale)
		{
			//the method for un-localized string tables
		}
	}
}
