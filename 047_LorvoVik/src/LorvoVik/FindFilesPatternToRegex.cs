using System.Text.RegularExpressions;

namespace LorvoVik
{
	/// <summary>
	/// Turns a file search pattern with the wildcards '*' (any characters) and '?' (one character)
	/// into a regular expression that matches a whole path, case ignored.
	/// </summary>
	public static class FindFilesPatternToRegex
	{
		public static bool HasWildcards(string pattern)
		{
			return pattern.IndexOfAny(new char[] { '*', '?' }) >= 0;
		}

		public static Regex Convert(string pattern)
		{
			string rx = Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
			return new Regex("^" + rx + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		}
	}

	/// <summary>
	/// Expands the environment variables (%NAME%) in the search paths of a product description.
	/// </summary>
	public static class MacroHelper
	{
		public static string ExpandMacros(string text)
		{
			return System.Environment.ExpandEnvironmentVariables(text);
		}
	}
}
