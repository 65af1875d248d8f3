/*
 * Loads the tables ControlLocalizer reads: the description, category, text and per-form tables,
 * which the caller passes in to be filled for a culture name.
 */
namespace C1.Util.Localization
{
	using System.Windows.Forms;
	using System.ComponentModel.Design;
	using System.Collections;
	using System.Globalization;
	using C1.Util;

	#region ** static class LocalizationTables
	internal class LocalizationTables
	{
		internal static void LoadTables(
			Hashtable HashDescription, Hashtable HashCategory,
			Hashtable HashText, Hashtable HashPrompts)
		{
			// Forwards CultureInfo.CurrentCulture.Name, the same name that
			// ControlLocalizer.Initialize passes directly.
			LoadTablesForCulture(HashDescription, HashCategory,
				HashText, HashPrompts,
				CultureInfo.CurrentCulture.Name);
		}

		internal static void LoadTablesForCulture(
			Hashtable HashDescription, Hashtable HashCategory,
			Hashtable HashText, Hashtable HashPrompts, string culture)
		{
		}
	}
	#endregion // static class LocalizationTables
}
