// Test helper, a stand-in for WPF's PresentationCore/PresentationFramework, which Mono lacks: only
// the members the schedule engine's sources use, so that its plain logic runs under Mono.
namespace System.Windows.Media
{
    public static class Colors
    {
        /// <summary>
        /// Alpha 0 with white channels. White below has the same channels with alpha 255.
        /// </summary>
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    /// <summary>
    /// Adds nothing to TypeConverter; it only has to exist under this name.
    /// </summary>
    public class ColorConverter : System.ComponentModel.TypeConverter
    {
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }
        /// <summary>
        /// The color is settable after construction as well as through the constructor.
        /// </summary>
        public Color Color { get; set; }
    }

    public class GradientStop
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    /// <summary>
    /// A plain List, so Add, indexing and enumeration all come from List&lt;T&gt;.
    /// </summary>
    public class GradientStopCollection : Collections.Generic.List<GradientStop>
    {
    }

    public enum GradientSpreadMethod { Pad, Reflect, Repeat }

    public enum BrushMappingMode { Absolute, RelativeToBoundingBox }

    /// <summary>
    /// Only holds its settings; nothing here draws with them.
    /// </summary>
    public class LinearGradientBrush : Brush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
        public GradientStopCollection GradientStops { get; set; }
        public GradientSpreadMethod SpreadMethod { get; set; }
        public BrushMappingMode MappingMode { get; set; }
    }
}

namespace System.Windows.Media.Animation { }
namespace System.Windows.Ink { }
namespace System.Windows.Resources { }
namespace System.Windows.Controls.Primitives { }
namespace FennoRa.DateTimeEditors { }

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// Always null, so code that reads Application.Current finds no running application.
        /// </summary>
        public static Application Current { get { return null; } }
    }
}

namespace System.Windows.Controls
{
    public class Border : DependencyObject
    {
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>
        /// Always false, whatever element is passed.
        /// </summary>
        public static bool GetIsInDesignMode(System.Windows.DependencyObject element)
        {
            return false;
        }
    }
}

namespace FennoRa.Schedule
{
    // the control that owns a C1ScheduleStorage; the engine only keeps the reference
    public class C1Scheduler
    {
    }
}
