// Test helper, not a stand-in (see ../PresentationCore/Types.cs): the parser's Util keeps a
// TextBlock and a pool of Runs in static fields for the page renderer; these empty types of the
// same names let Mono load Util for the number parsing that the parser calls.
namespace System.Windows.Controls
{
    public class TextBlock { }
}

namespace System.Windows.Documents
{
    public class Run { }
}
