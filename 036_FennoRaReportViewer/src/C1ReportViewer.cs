using FennoRa.PdfViewer;

namespace FennoRa.ReportViewer
{
    /// <summary>
    /// Shows a report: as the PDF viewer does for a PDF, and for a report rendered as HTML or
    /// MHTML through the rich text box's document model, as one flow or as pages
    /// (<see cref="HtmlDocumentSource"/>). It keeps the PDF viewer's template, toolbar, search,
    /// zoom and printing.
    /// </summary>
    public class C1ReportViewer : C1PdfViewer
    {
        /// <summary>
        /// Shows a report given as HTML or MHTML (text that starts with a MIME-Version header).
        /// </summary>
        public void LoadHtmlDocument(string html)
        {
            DocSource = new HtmlDocumentSource(html);
            if (PageCount > 0)
            {
                GoToPage(1);
            }
        }
    }
}
