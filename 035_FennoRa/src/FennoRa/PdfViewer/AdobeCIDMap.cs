namespace FennoRa.PdfViewer
{
    /// <summary>
    /// A font mapping file.
    /// </summary>
    internal class AdobeCIDMap
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AdobeCIDMap()
        {
        }
    }
}
