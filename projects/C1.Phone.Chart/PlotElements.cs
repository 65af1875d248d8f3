using System.Windows;

namespace C1.Phone.Chart
{
    /// <summary>
    /// The element that draws one value (or one series) of a chart.
    /// </summary>
    public class PlotElement : FrameworkElement
    {
    }

    /// <summary>A bar or column.</summary>
    public class Bar : PlotElement { }

    /// <summary>The lines of a series.</summary>
    public class Lines : PlotElement { }

    /// <summary>A slice of a pie.</summary>
    public class Pie : PlotElement { }

    /// <summary>A high-low-open-close mark.</summary>
    public class HLOC : PlotElement { }

    /// <summary>A high-low bar.</summary>
    public class HLBar : PlotElement { }

    /// <summary>The symbol of a data point.</summary>
    public class Symbol : PlotElement { }

    /// <summary>A square symbol.</summary>
    public class BoxSymbol : Symbol { }

    /// <summary>A round symbol.</summary>
    public class DotSymbol : Symbol { }

    /// <summary>A regular polygon symbol.</summary>
    public class RPolygon : Symbol { }

    /// <summary>A star symbol.</summary>
    public class Star : Symbol { }
}
