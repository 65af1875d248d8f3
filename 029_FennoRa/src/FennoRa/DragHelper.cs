/*
 * Declares internal enums for a drag's direction, its input device and a byte of mode bits.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FennoRa
{
    enum C1DragDirection
    {
        Vertical,
        Horizontal,
        Diagonal,
        None
    }

    enum C1PointerDeviceType
    {
        Mouse,
        Touch,
        Pen
    }

    #region C1DragHelperMode
    enum C1DragHelperMode : byte
    {
        TranslateX = 0x01,
        TranslateY = 0x02,
        /// <summary>
        /// 0x3 equals TranslateX | TranslateY, so this value sets both translate bits.
        /// </summary>
        TranslateXY = 0x3,
        Inertia = 0x04,
        TranslateRailX = 0x08,
        TranslateRailY = 0x10,
    }
    #endregion
}
