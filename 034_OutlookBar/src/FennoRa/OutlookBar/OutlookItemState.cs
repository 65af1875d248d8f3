namespace FennoRa.OutlookBar
{
    /// <summary>
    /// Defines the state of the item.
    /// </summary>
    internal enum OutlookItemState
    {
        /// <summary>
        /// Indicates this item is normal visual state.
        /// </summary>
        Expanded,
        // the state that the item reads for an expanded bar
        Normal = Expanded,
        /// <summary>
        /// Indicates this item is collapsed inside the visual panel in order to display as many items as possible.
        /// </summary>
        Collapsed,
        /// <summary>
        /// Indicates this item is pushed to overflow because the panel size is too small.
        /// </summary>
        Overflow,
    }

}
