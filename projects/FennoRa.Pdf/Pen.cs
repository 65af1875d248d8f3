using System.Windows.Media;

namespace FennoRa.Pdf
{
    /// <summary>
    /// How a line is dashed: solid, or by the pen's own <see cref="Pen.DashPattern"/>.
    /// </summary>
    public enum DashStyle
    {
        Solid,
        Custom
    }

    /// <summary>
    /// The colour, width (in points) and dashes of the lines that a <see cref="C1PdfDocument"/> draws.
    /// </summary>
    public class Pen
    {
        public Pen(Color color, double width)
        {
            Color = color;
            Width = width;
        }

        public Color Color { get; set; }

        public double Width { get; set; }

        public DashStyle DashStyle { get; set; }

        /// <summary>
        /// Dash and gap lengths in multiples of the pen's width, as a shape's stroke dash array
        /// gives them; used when <see cref="DashStyle"/> is Custom.
        /// </summary>
        public double[] DashPattern { get; set; }

        /// <summary>
        /// Where the dash pattern starts along the line, in points.
        /// </summary>
        public double DashOffset { get; set; }
    }
}
