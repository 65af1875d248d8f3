/*
 * Base for exporters of a C1DataGrid. The constructor stores the grid and options and builds a
 * shared source context from them. Subclasses write to a stream, and file export opens the file
 * and hands off to that stream method.
 */
namespace FennoRa.DataGrid.Excel {
    using System.IO;

    internal abstract class ExporterBase {
        // Fields
        private readonly C1DataGrid _dataGrid;
        private readonly SaveOptions _options;
        private readonly ExportSourceContext _sourceContext;

        // Methods
        public ExporterBase(C1DataGrid dataGrid, SaveOptions options) {
            this._dataGrid = dataGrid;
            this._options = options;
            // CreateSourceContext is virtual and runs inside this constructor, so any override
            // executes before the subclass constructor body sets its own fields.
            this._sourceContext = this.CreateSourceContext(dataGrid, options);
        }
        
        public abstract void Export(Stream stream);
        
        public void Export(string fileName) {
            // FileMode.Create replaces an existing file or makes a new one.
            FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Create);
            try {
                this.Export((Stream)fileStream);
            }
            finally {
                // Closing in finally releases the file handle even when the stream export throws.
                fileStream.Close();
            }
        }
        
        protected virtual ExportSourceContext CreateSourceContext(C1DataGrid dataGrid, SaveOptions options) {
            return new ExportSourceContext(dataGrid, options);
        }

        // Properties
        public C1DataGrid DataGrid {
            get {
                return this._dataGrid;
            }
        }
        
        public SaveOptions Options {
            get {
                return this._options;
            }
        }
        
        public ExportSourceContext SourceContext {
            get {
                return this._sourceContext;
            }
        }
    }
}
