/*
 * Names the three chart axes, numbered 0 to 2 as X, Y, Z.
 */
using System.Windows.Controls;

namespace FennoRa.Chart3D
{
    internal enum AxisType
    {
        X = 0, Y = 1, Z = 2
    }
}
