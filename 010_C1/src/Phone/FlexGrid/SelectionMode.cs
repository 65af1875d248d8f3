namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the selection behavior of a <see cref="C1FlexGrid"/> control.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// A single cell is selected.  The selection is not cleared when focus is lost,
        /// so the grid still shows an active selection.
        /// </summary>
        Cell,
        /// <summary>
        /// A range of cells is selected.  The selection is not cleared when focus is lost,
        /// so the grid still shows an active selection.
        /// </summary>
        CellRange,
        /// <summary>
        /// A single row is selected. The selection is not cleared when focus is lost,
        /// so the grid still shows an active selection.
        /// </summary>
        Row,
        /// <summary>
        /// A  range of rows is selected. The selection is not cleared when focus is lost,
        /// so the grid still shows an active selection.
        /// </summary>
        RowRange,
        /// <summary>
        /// A single row is selected. The selection is cleared when focus is lost, so the
        /// grid does not show an active selection.
        /// Use this option to emulate the behavior of <see cref="System.Windows.Controls.ListBox"/> controls.
        /// </summary>
        ListBox,
    }
}
