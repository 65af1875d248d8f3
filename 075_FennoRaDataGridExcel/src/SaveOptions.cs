namespace FennoRa.DataGrid.Excel
{
	/// <summary>
	/// Base for save settings; each concrete subclass builds the exporter that writes its own
	/// format.
	/// </summary>
	public abstract class SaveOptions
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SaveOptions"/> class.
		/// </summary>
		protected SaveOptions() { }

		internal abstract ExporterBase CreateExporter(C1DataGrid dataGrid);
	}
}
