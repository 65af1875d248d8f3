using System;

namespace C1.Phone.PdfViewer
{
    /// <summary>
    /// The explicit values are fixed; Unsupported stands for any color space outside the other
    /// five.
    /// </summary>
    enum ColorSpace
    {
        Gray = 0,
        RGB = 1,
        CMYK = 2,
        Separation = 3,
        Pattern = 4,
        Unsupported = 5
    }
    /// <summary>
    /// Defines a set of values for the <see cref="PdfViewer.ViewMode"/> property.
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// Specifies whole document view with vertical orientation and natural page sizes.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Specifies one-page view with fitting page to view
        /// (only one page is rendered at a time)
        /// </summary>
        OnePage = 1,
        /// <summary>
        /// Specifies one-page view with page width fitted to view.
        /// (only one page is rendered at a time)
        /// This value is obsolete, use <see cref="Fitted"/> instead.
        /// </summary>
        [System.Obsolete("Please use Fitted instead.")]
        FitWidth = 2,
        /// <summary>
        /// Specifies one-page view with fitting page to view
        /// (only one page is rendered at a time)
        /// </summary>
        Fitted = 3,
    }

}
