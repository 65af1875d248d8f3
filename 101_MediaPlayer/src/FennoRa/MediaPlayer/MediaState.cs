namespace FennoRa.MediaPlayer
{
    /// <summary>
    /// The state that a <see cref="C1MediaPlayer"/> shows (its MediaStates visual states), read from
    /// its current item and its media element.
    /// </summary>
    public enum MediaState
    {
        /// <summary>No item is current.</summary>
        NoMedia,
        /// <summary>The current item has not been played yet.</summary>
        Unstarted,
        /// <summary>The media is opening or buffering.</summary>
        Buffering,
        /// <summary>The media plays.</summary>
        Playing,
        /// <summary>The media is paused or stopped.</summary>
        Paused,
    }
}
