using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// Color interpolation, mainly used for surface zone charts
    /// </summary>
    internal interface IValueToBrush
    {
        /// <summary>
        /// The Step variants return the colour of the level band the value falls in, rather than a
        /// continuous blend.
        /// </summary>
        Brush ValueToBrush(double value);
        Brush ValueToBrushStep(double value);
        Color ValueToColor(double value);
        Color ValueToColorStep(double value);
        /// <summary>
        /// Returns the levels lying between min and max, used to draw contour lines or zone bands.
        /// </summary>
        double[] GetLevelsInRange(double min, double max);
    }
}
