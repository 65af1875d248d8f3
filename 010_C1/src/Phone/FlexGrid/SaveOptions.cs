using System;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies what parts of the <b>FlexGrids</b> are saved/loaded by the <see cref="C1FlexGrid.Save"/> and <see cref="C1FlexGrid.Load"/> methods.
    /// </summary>
    [Flags]
    public enum SaveOptions
    {
        /// <summary>
        /// Specifies that no parts of the control are saved/loaded.
        /// </summary>
        None                    = 0,

        /// <summary>
        /// Specifies that the control saves/loads column headers.
        /// </summary>
        SaveColumnHeaders       = 0x01,

        /// <summary>
        /// Specifies that the control saves/loads column footers.
        /// </summary>
        SaveColumnFooters       = 0x02,

        /// <summary>
        /// Specifies that the control saves/loads row headers.
        /// </summary>
        SaveRowHeaders          = 0x04,

        /// <summary>
        /// Specifies that the control saves/loads all headers.
        /// E.g. both column and row headers as well as column footers.
        /// </summary>
        SaveHeaders             = 0x07,

        /// <summary>
        /// Specifies that only visible rows are saved.
        /// </summary>
        VisibleRows             = 0x08,

        /// <summary>
        /// Specifies that only visible columns are saved.
        /// </summary>
        VisibleColumns          = 0x10,

        /// <summary>
        /// Specifies that only visible rows and columns are saved.
        /// </summary>
        VisibleOnly             = VisibleColumns | VisibleRows,

        /// <summary>
        /// Specifies that the file should be saved with format values.
        /// </summary>
        /// <remarks>
        ///   <para>This option only applies when saving data, not when loading it.</para>
        /// </remarks>
        Formatted               = 0x20,
    }
}
