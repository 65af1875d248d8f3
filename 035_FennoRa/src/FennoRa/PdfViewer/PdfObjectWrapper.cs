/*
 * Base for wrappers holding a PdfObject; Parser is null without one.
 */
namespace FennoRa.PdfViewer
{
    abstract class PdfObjectWrapper
    {
        public PdfParser Parser
        {
            get { return PdfObject == null ? null : PdfObject.Parser; }
        }
        internal PdfObject PdfObject { get; set; }
    }
}
