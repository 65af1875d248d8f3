namespace FennoRa.Imaging
{
    /// <summary>
    /// The formats of an image stream, as read from its first bytes by
    /// <see cref="C1Bitmap.GetImageFormat"/>.
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>None of the formats below.</summary>
        Unknown,
        /// <summary>Portable Network Graphics.</summary>
        Png,
        /// <summary>Graphics Interchange Format (decoded only).</summary>
        Gif,
        /// <summary>JPEG.</summary>
        Jpg,
    }

    /// <summary>
    /// The filter with which <see cref="C1Bitmap.Copy"/> resizes a bitmap.
    /// </summary>
    public enum InterpolationMode
    {
        /// <summary>A triangle (bilinear) filter; the default.</summary>
        Medium,
        /// <summary>A box filter: the nearest pixel, or the average of a block when shrinking.</summary>
        Fast,
        /// <summary>A cubic filter over two pixels each way.</summary>
        HighQuality,
    }

    /// <summary>
    /// What becomes of a frame of an animated GIF when the next one is drawn (the disposal method of
    /// the frame's graphic control extension).
    /// </summary>
    public enum FrameDisposal
    {
        /// <summary>Not specified: the next frame starts from a clear canvas.</summary>
        None = 0,
        /// <summary>The frame stays, and the next frame is drawn over it.</summary>
        Keep = 1,
        /// <summary>The frame's area is cleared to the background.</summary>
        RestoreBackground = 2,
        /// <summary>The canvas goes back to what it was before the frame was drawn.</summary>
        RestorePrevious = 3,
    }
}
