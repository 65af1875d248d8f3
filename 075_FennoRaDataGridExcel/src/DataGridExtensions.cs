/*
 * Adds Save extension methods to C1DataGrid that write the grid to a stream or to a named file,
 * using an exporter built by the options object.
 */
namespace FennoRa.DataGrid.Excel {
    using System.IO;

    public static class DataGridExtensions {
        // Methods
        public static void Save(this C1DataGrid datagrid, Stream stream, ExcelSaveOptions options) {
            // A null options argument is replaced by a default ExcelSaveOptions, so callers may
            // pass null.
            if(options == null) {
                options = new ExcelSaveOptions();
            }
            // The options object decides which exporter subclass handles the grid.
            ExporterBase exporter = options.CreateExporter(datagrid);
            exporter.Export(stream);
        }
        
        public static void Save(this C1DataGrid datagrid, string fileName, ExcelSaveOptions options) {
            if(options == null) {
                options = new ExcelSaveOptions();
            }
            ExporterBase exporter = options.CreateExporter(datagrid);
            exporter.Export(fileName);
        }
    }
}
