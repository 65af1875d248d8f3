/*
 * Declares two option enums for drawing surfaces. CornerCurveMode is a bit set that picks which
 * corners of a rectangle are curved, and LinearGradientMode picks a gradient direction or none.
 */
using System;
using System.Drawing.Drawing2D;

namespace SampleExplorer.Controls
{
    /// <summary>
    /// Each corner owns one bit, so corners combine with bitwise OR. The named combinations are
    /// only those ORs, and All equals 0x0F.
    /// </summary>
    [Flags]
    public enum CornerCurveMode
    {
        None = 0,
        TopLeft = 0x01,
        TopRight = 0x02,
        TopLeft_TopRight = TopLeft | TopRight,
        BottomLeft = 0x04,
        TopLeft_BottomLeft = TopLeft | BottomLeft,
        TopRight_BottomLeft = TopRight | BottomLeft,
        TopLeft_TopRight_BottomLeft = TopLeft | TopRight | BottomLeft,
        BottomRight = 0x08,
        BottomRight_TopLeft = BottomRight | TopLeft,
        BottomRight_TopRight = BottomRight | TopRight,
        BottomRight_TopLeft_TopRight = BottomRight | TopLeft | TopRight,
        BottomRight_BottomLeft = BottomRight | BottomLeft,
        BottomRight_TopLeft_BottomLeft = BottomRight | TopLeft | BottomLeft,
        BottomRight_TopRight_BottomLeft = BottomRight | TopRight | BottomLeft,
        All = TopLeft | BottomRight | BottomLeft | TopRight
    }

    /// <summary>
    /// Because it is declared in this namespace, this type is found before the same-named
    /// System.Drawing.Drawing2D type that the using directive imports.
    /// </summary>
    public enum LinearGradientMode
    {
        Horizontal, // Left to right
        Vertical, // Top to bottom

        ForwardDiagonal, // Upper left corner to lower right corner
        BackwardDiagonal, // Upper right corner to lower left corner

        None,
    }
}
