/*
 * Supplies the fixed English texts of the strings dialog and of its error and question messages,
 * grouped in nested static classes after the part that shows them. Each property returns a literal
 * on every read. A text holding {0} or {1} is a composite format string, so the caller passes it
 * through string.Format with that many arguments, and a brace typed into one of these texts must
 * be doubled.
 */
namespace C1.C1Preview.Design.Localization
{
	/// <summary>
	/// The strings designer's own texts.
	/// </summary>
	internal static class DesignLocalizationStrings
	{
		public static string Error { get { return "Error"; } }
		public static string Question { get { return "Question"; } }

		internal static class Localizer
		{
			public static string DesignActionCaption { get { return "Localize..."; } }
			public static string CantCreateLocalizedFolder { get { return "Cannot create the folder \"{0}\" in the project:\n{1}"; } }
			public static string LoadResXStringsException { get { return "Cannot load the strings from \"{0}\":\n{1}"; } }
		}

		internal static class RootResourceGroup
		{
			public static string ReadOnlyFile { get { return "The file \"{0}\" is read-only. Make it writable and save it?"; } }

			internal static class Errors
			{
				public static string SaveToFile { get { return "Cannot save \"{0}\":\n{1}"; } }
			}
		}

		internal static class StringsDesigner
		{
			public static string AllStringsCaption { get { return "All Strings"; } }
			/// <summary>
			/// StringsDesigner's constructor fills {0} with the name from
			/// ReferenceResourceInfo.GetAssemblyName to make the window title.
			/// </summary>
			public static string Caption { get { return "Localize Strings - {0}"; } }
			public static string NameColumn { get { return "Name"; } }
			public static string DefaultColumn { get { return "Default Value"; } }
			public static string AddCulture { get { return "Add Culture"; } }
			public static string Save { get { return "Save"; } }
			public static string Close { get { return "Close"; } }
			public static string NoProject { get { return "Translations are saved to a project; no project is open, so they can be viewed and edited but not saved."; } }
		}
	}
}
