namespace FennoRa.Data
{
    /// <summary>
    /// Represents the method that will handle the <see cref="FennoRa.Data.DataTable"/> 
    /// class <see cref="DataTable.ColumnChanged"/> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="FennoRa.Data.DataColumnChangeEventArgs"/> that 
    /// contains the event data.</param>
    public delegate void DataColumnChangeEventHandler(object sender, DataColumnChangeEventArgs e);
}
