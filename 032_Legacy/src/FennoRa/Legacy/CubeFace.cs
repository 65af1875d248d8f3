/*
 * Names the six faces of a cube, one value per side.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Legacy
{
    public enum CubeFace { Front, Back, Left, Right, Top, Bottom }
}
