// Test helper, not a stand-in: Mono has no WPF. The grid's rows and columns register dependency
// properties of these types when their classes load; these types of the same names, in an assembly
// of the same name copied beside the tests, let Mono load them. Nothing else of them runs.
namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
    public enum TextWrapping { WrapWithOverflow, NoWrap, Wrap }
    public enum TextTrimming { None, CharacterEllipsis, WordEllipsis }
}

namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject { }
}

namespace System.Windows
{
    public class UIElement : Media.Visual { }
}
