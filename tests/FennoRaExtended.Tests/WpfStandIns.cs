// Test helper, a stand-in for the WPF types (WindowsBase, PresentationCore, PresentationFramework)
// and plug-in types that the compiled sources name; only what they use. Mono's own WindowsBase is
// not used: it runs no property-changed callbacks and refuses null for an object property.
using System.Collections.Generic;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private DependencyProperty() { }

        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Metadata = typeMetadata ?? new PropertyMetadata(null) };
        }
    }

    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(object oldValue, object newValue) : this()
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            _values[dp] = value;
            if (!Equals(old, value) && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(old, value));
        }
    }

    public class FrameworkElement : DependencyObject
    {
    }

    public class DataTemplate
    {
    }
}

namespace System.Windows.Media
{
    public class DoubleCollection : List<double>
    {
    }
}

namespace System.Windows.Media.Animation
{
}

namespace System.Windows.Controls
{
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Browser
{
    /// <summary>The plug-in's HTML bridge, off as in the plug-in stand-in: no page hosts the tests.</summary>
    public static class HtmlPage
    {
        public static HtmlWindow Window
        {
            get { throw new InvalidOperationException("The HTML bridge is not enabled."); }
        }
    }

    public class HtmlWindow
    {
        public object Eval(string code)
        {
            throw new InvalidOperationException("The HTML bridge is not enabled.");
        }
    }
}

namespace FennoRa.Imaging
{
}

namespace FennoRa.Chart
{
    /// <summary>The chart's line plot element (a WPF shape in FennoRa.Chart).</summary>
    public class Lines
    {
    }
}

namespace FennoRa
{
    /// <summary>The suite's type extension (part 004's Extensions) that the property grid's type helper calls.</summary>
    internal static class Extensions
    {
        public static System.Type GetNonNullableType(this System.Type type)
        {
            return System.Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
