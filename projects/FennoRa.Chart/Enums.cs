#if PHONE
namespace C1.Phone.Chart
#else
namespace FennoRa.Chart
#endif
{
    /// <summary>
    /// How a chart draws its data.
    /// </summary>
    public enum ChartType
    {
        /// <summary>Each series as a line through its points.</summary>
        Line,
        /// <summary>Each series as a line with a symbol at each point.</summary>
        LineSymbols,
        /// <summary>Each series as the area under its line.</summary>
        Area,
        /// <summary>Vertical bars, the series side by side.</summary>
        Column,
        /// <summary>Horizontal bars, the series side by side.</summary>
        Bar,
        /// <summary>One pie a series, a slice a point.</summary>
        Pie,
        /// <summary>A symbol at each point.</summary>
        XYPlot,
    }

    /// <summary>
    /// The set of colours that the series (or the slices of a pie) take in turn.
    /// </summary>
    public enum Palette
    {
        Default,
        Office2007,
    }

    /// <summary>
    /// The colours of the chart's background, text and plot area.
    /// </summary>
    public enum ChartTheme
    {
        /// <summary>The chart keeps the colours it inherits or is given.</summary>
        SameAsParent,
        /// <summary>Dark text on white.</summary>
        Light,
        /// <summary>Light text on a dark background.</summary>
        Dark,
    }

    /// <summary>
    /// How a series treats values that cannot be plotted (NaN).
    /// </summary>
    public enum SeriesDisplay
    {
        /// <summary>The point is left out and the line joins its neighbours.</summary>
        Default,
        /// <summary>The point is left out and the line is broken there, leaving a gap.</summary>
        SkipNaN,
    }

    /// <summary>
    /// Where a point's label stands relative to the point.
    /// </summary>
    public enum LabelAlignment
    {
        Auto,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    /// <summary>
    /// The direction of an axis.
    /// </summary>
    public enum AxisType
    {
        X,
        Y,
    }
}
