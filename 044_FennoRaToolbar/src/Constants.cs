namespace FennoRa.Toolbar
{
    /// <summary>
    /// Enumeration representing how a <see cref="C1ToolbarGroup"/> behaves or what it does when its 
    /// size does not fit all of the <see cref="C1ToolbarItem"/> controls.
    /// </summary>
    public enum ToolbarOverflow
    {
        /// <summary>
        /// No toolbar overflow; this is the topmost level toolbar.
        /// </summary>
        None,

        /// <summary>
        /// Menu is used when a toolbar overflows.
        /// </summary>
        Menu,

        /// <summary>
        /// The panel will display a scroll viewer.        
        /// </summary>
        Panel
    }

    /// <summary>
    /// Enumeration representing size of a <see cref="C1ToolbarItem"/>. 
    /// </summary>
    public enum C1ToolbarControlSize
    {
        /// <summary>
        /// Large <see cref="C1ToolbarItem"/>.
        /// </summary>
        Large = 0,

        /// <summary>
        /// Medium <see cref="C1ToolbarItem"/>.
        /// </summary>
        Medium = 1,

        /// <summary>
        /// Small <see cref="C1ToolbarItem"/>.
        /// </summary>
        Small = 2
    }
}
