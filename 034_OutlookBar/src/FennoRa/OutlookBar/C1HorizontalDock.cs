namespace FennoRa.OutlookBar
{
    /// <summary>
    /// Specifies whether the widget items are displayed to the left or to the right of the C1OutlookBarControl object.
    /// </summary>
    public enum C1HorizontalDock
    {
        /// <summary>
        /// Specifies that widget items are displayed on the left.
        /// </summary>
        Left = 0x00,
        /// <summary>
        /// Specifies that widget items are displayed on the right.
        /// </summary>
        Right = 0x01,
    }
}
