// Test helper, not a stand-in: Mono has no WPF, and it loads a class only when the types of all its
// fields load. The parser's PdfObject keeps its decoded image in WPF fields (ImageSource,
// WriteableBitmap) that the parser tests never touch; these empty types of the same names, in an
// assembly of the same name copied beside the tests, let Mono load PdfObject. Nothing creates them.
namespace System.Windows.Media
{
    public abstract class ImageSource { }
}

namespace System.Windows.Media.Imaging
{
    public class WriteableBitmap : System.Windows.Media.ImageSource { }
}
