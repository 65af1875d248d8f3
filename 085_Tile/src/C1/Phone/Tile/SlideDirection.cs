#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
    using System;

    /// <summary>
    /// Defines tiles direction.
    /// </summary>
    [Flags]
    public enum SlideDirection 
    { 
        Up = 1,
        Left = 2,
        Down = 4,
        Right = 8,
        /// <summary>
        /// All is the combination of the four single-bit directions.
        /// </summary>
        All = 15 
    }
}
