using System.IO;
using System.Text;
using System.Xml.Linq;

namespace FennoRa.Theming
{
	/// <summary>
	/// Reads a theme's XAML resource into text, for the XAML reader to parse.
	/// </summary>
	internal static class ResourceParser
	{
		/// <summary>
		/// Reads the whole stream as text (a byte order mark, such as the one a merged theme
		/// document starts with, picks the encoding and is left out). With
		/// <paramref name="requireResourceDictionary"/> the text must be XAML whose root element
		/// is a ResourceDictionary.
		/// </summary>
		public static string ParseXaml(Stream stream, bool requireResourceDictionary)
		{
			string xaml;
			using (var reader = new StreamReader(stream, Encoding.UTF8, true))
			{
				xaml = reader.ReadToEnd();
			}
			if (requireResourceDictionary && XDocument.Parse(xaml).Root.Name.LocalName != "ResourceDictionary")
			{
				throw new InvalidResourceException(Properties.Resources.ResourceParser_CanOnlyParseXAMLFilesWithResourceDictionaryAsTheRootElement);
			}
			return xaml;
		}
	}
}
