// Test helper, not a stand-in (see ../PresentationCore/Types.cs): the parser's Util keeps a
// TextBlock and a pool of Runs in static fields for the page renderer, and the phone parser keeps
// the text boxes of form fields; these empty types of the same names let Mono load those classes.
// The viewer assembly's ThemeInfo attribute is read when Mono looks for its friend assemblies.
namespace System.Windows
{
    public enum ResourceDictionaryLocation { None, SourceAssembly, ExternalAssembly }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation) { }
    }
}

namespace System.Windows.Controls
{
    public class TextBlock { }

    public class TextBox { }
}

namespace System.Windows.Documents
{
    public class Run { }
}
