// Test helper, not a stand-in: Mono has no WPF, and it loads a class only when the types of all its
// fields load. The spell checker's options keep the underline colour and brush in WPF fields (Color,
// Brush) that the tests never read; these types of the same names, in an assembly of the same name
// copied beside the tests, let Mono create the spell checker. Colors.Red is the options' default.
namespace System.Windows.Media
{
    public abstract class Brush { }

    public struct Color { }

    public static class Colors
    {
        public static Color Red
        {
            get { return new Color(); }
        }
    }
}
