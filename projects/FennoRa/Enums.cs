namespace FennoRa
{
    /// <summary>
    /// Direction in which an expandable control opens.
    /// </summary>
    public enum C1ExpandDirection
    {
        Down,
        Up,
        Left,
        Right,
    }

    /// <summary>
    /// Side of the header on which a drop-down opens.
    /// </summary>
    public enum DropDownDirection
    {
        /// <summary>
        /// Below, or above when there is no room below.
        /// </summary>
        BelowOrAbove,
        /// <summary>
        /// Above, or below when there is no room above.
        /// </summary>
        AboveOrBelow,
        ForceBelow,
        ForceAbove,
        /// <summary>
        /// Where there is the most room.
        /// </summary>
        Auto,
    }

    /// <summary>
    /// What happens to the content of the items that are not selected.
    /// </summary>
    public enum UnselectedContentMode
    {
        /// <summary>
        /// The content is removed from the visual tree.
        /// </summary>
        None,
        /// <summary>
        /// The content stays in the visual tree, hidden, so that it keeps its state.
        /// </summary>
        Cache,
    }

    /// <summary>
    /// State of a <see cref="C1Window"/>.
    /// </summary>
    public enum C1WindowState
    {
        Floating,
        Minimized,
        Maximized,
    }

    /// <summary>
    /// Icon of a <see cref="C1MessageBox"/>.
    /// </summary>
    public enum C1MessageBoxIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error,
    }

    /// <summary>
    /// Buttons of a <see cref="C1MessageBox"/>.
    /// </summary>
    public enum C1MessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel,
    }
}
