using System;
using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
#if !FENNORA
    // the presentation framework's Dock stands for it in the FennoRa build

    /// <summary>
    /// Defines the docking behavior at the screen.
    /// </summary>
    /// <QualityBand>Preview</QualityBand>
    public enum Dock : byte
    {
        /// <summary>
        /// Dock to the left at the screen.
        /// </summary>
        Left,

        /// <summary>
        /// Dock to the right at the screen.
        /// </summary>
        Right,
        
        /// <summary>
        /// Dock to the top at the screen.
        /// </summary>
        Top,

        /// <summary>
        /// Dock to the bottom at the screen.
        /// </summary>
        Bottom,
    }
#endif

    /// <summary>
    /// Provides extension methods for the <see cref="C1.Phone.Dock"/> enumeration.
    /// </summary>
    /// <QualityBand>Preview</QualityBand>
    public static class DockExtensions
    {
        /// <summary>
        /// Gets the <see cref="System.Windows.Controls.Orientation"/> from 
        /// a <see cref="C1.Phone.Dock"/> value.
        /// </summary>
        /// <param name="dock"><see cref="C1.Phone.Dock"/> value.</param>
        /// <returns>The <see cref="System.Windows.Controls.Orientation"/> value.</returns>
        public static Orientation GetOrientation(this Dock dock)
        {
            // This is a plain switch on the four named members. Any other value falls through to
            // the default case.
            switch (dock)
            {
                case Dock.Left:
                case Dock.Right:
                    return Orientation.Horizontal;
                case Dock.Top:
                case Dock.Bottom:
                    return Orientation.Vertical;
                default:
                    // This is reachable only for a value cast outside the four members. The
                    // exception carries no message or parameter name.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the opposite <see cref="C1.Phone.Dock"/> value.
        /// </summary>
        /// <param name="dock"><see cref="C1.Phone.Dock"/> value.</param>
        /// <returns>The opposite <see cref="C1.Phone.Dock"/> value.</returns>
        public static Dock GetOpposite(this Dock dock)
        {
            // Each member maps to the one across from it, so applying GetOpposite twice returns
            // the original value.
            switch (dock)
            {
                case Dock.Left:
                    return Dock.Right;
                case Dock.Top:
                    return Dock.Bottom;
                case Dock.Right:
                    return Dock.Left;
                case Dock.Bottom:
                    return Dock.Top;
                default:
                    // Like GetOrientation, values outside the four named members throw
                    // ArgumentException instead of mapping to a default.
                    throw new ArgumentException();
            }
        }
    }
}
