// Test helper, not a stand-in: Mono has no WPF. The grid's columns register dependency properties
// of these types when their classes load, and a bound column keeps its path in a Binding; these
// types of the same names, in an assembly of the same name copied beside the tests, let Mono load
// them (and read the grid's assembly attributes, which name the theme's). Nothing else of them runs.
namespace System.Windows
{
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public class Style { }
    public class DataTemplate { }
    public class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; set; }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter { }
    public class Binding
    {
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
    }
}

namespace System.Windows
{
    public class FrameworkElement : UIElement { }
    public struct Thickness
    {
        public Thickness(double uniformLength) { }
    }
    public enum ResourceDictionaryLocation { None, SourceAssembly, ExternalAssembly }
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation) { }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }
    public class ContentControl : Control { }
    public class Panel : FrameworkElement { }
    public class StackPanel : Panel { }
    public class ContentPresenter : FrameworkElement { }
}

namespace System.Windows.Controls.Primitives
{
    public class ScrollBar : Control { }
    public class Popup : FrameworkElement { }
}
