using System;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies whether and in which directions scrolling of the <see cref="C1FlexGrid"/>
    /// control is deferred.
    /// </summary>
    [Flags]
    public enum DeferScrolling
    {
        /// <summary>
        /// No deferred scrolling.
        /// </summary>
        None,
        /// <summary>
        /// Defer vertical scrolling.
        /// </summary>
        DeferVertical,
        /// <summary>
        /// Defer horizontal scrolling.
        /// </summary>
        DeferHorizontal,
        /// <summary>
        /// Defer vertical and horizontal scrolling.
        /// </summary>
        DeferBoth,
    }
}
