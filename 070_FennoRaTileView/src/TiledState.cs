namespace FennoRa.TileView
{
    /// <summary>
    /// The state of a <see cref="C1TileViewItem"/> in its <see cref="C1TileView"/>: all tiles share the
    /// grid (<see cref="Tiled"/>), or one tile is <see cref="Maximized"/> and the others are
    /// <see cref="Minimized"/> in the strip beside it.
    /// </summary>
    public enum TiledState
    {
        /// <summary>The tile takes its cell of the grid.</summary>
        Tiled,
        /// <summary>The tile takes the space that the strip of minimized tiles leaves.</summary>
        Maximized,
        /// <summary>The tile stands in the strip beside the maximized tile.</summary>
        Minimized,
    }
}
