namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Determines the position of the group row.
    /// </summary>
    public enum GroupRowPosition
    {
        /// <summary>
        /// Insert the group row above the grouped data.
        /// </summary>
        AboveData,
        /// <summary>
        /// Insert the group row below the grouped data.
        /// </summary>
        BelowData,
        /// <summary>
        /// Do not generate group rows.
        /// </summary>
        None,
    }
}
