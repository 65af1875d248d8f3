using System;
using System.Collections;

namespace C1.Util.Localization
{
	/// <summary>
	/// Hashtables for string localization.
	/// </summary>
	internal class StringTables
	{

		/// <summary>
		/// Initialize hashtables that maps between the en-US and the specified locale.
		/// </summary>
		/// <param name="htDesc">Tables for C1Description</param>
		/// <param name="htCat">Tables for Category</param>
		/// <param name="htGetStr">Tables for the arguments of the GetString methods</param>
		/// <param name="locale">A locale for the localized strings</param>
		internal static void InitTables(Hashtable htDesc, Hashtable htCat, 
			Hashtable htGetStr, Hashtable htForms, string locale)
		{
			// Only cultures whose name starts with "ja" get entries; for every other culture all
			// four tables stay empty, so lookups return null and GetString returns the key.
			if (locale.StartsWith("ja"))
			{
				//
				// Descriptions
				//
				htDesc.Add("C1Description text",
					"***");
 
				//
				// Categories
				//
				htCat.Add("C1Category text",
					"***");
 
				//
				// GetString arguments
				//
				htGetStr.Add("An argument of GetString() function",
					"***"); 

				//
				// Forms
				//
				Hashtable ht = new Hashtable();

				// The inner table maps a form's current text to its localized text for every
				// control on that form.
				ht.Add("Item 1", 
					"***");

				ht.Add("Item 2",
					"***");

				// The key must equal the form's Name property for LocalizeForm, or the
				// namespace-stripped type name for base types in LocalizeInheritedForm.
				htForms.Add("Name of the Form to be localized", ht);
			}
		}
	}
}
