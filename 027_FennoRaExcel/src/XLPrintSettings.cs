#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
    /// <summary>
    /// Page setup of an <see cref="XLSheet"/>: paper, orientation, scaling, margins (in inches),
    /// header and footer, and the print options.
    /// </summary>
    public class XLPrintSettings
    {
        /// <summary>
        /// Creates settings with the defaults: letter paper, portrait, 100% scale, first page 1,
        /// one copy, margins unset (negative), summary rows below and columns right.
        /// </summary>
        public XLPrintSettings()
        {
            PaperKind = 1;
            ScalingFactor = 100;
            StartPage = 1;
            Copies = 1;
            MarginLeft = MarginRight = MarginTop = MarginBottom = MarginHeader = MarginFooter = -1;
            Header = Footer = string.Empty;
            OutlinesBelow = OutlinesRight = true;
        }

        /// <summary>Gets or sets the paper size code (1 is letter).</summary>
        public short PaperKind { get; set; }
        /// <summary>Gets or sets whether the page is printed across.</summary>
        public bool Landscape { get; set; }
        /// <summary>Gets or sets the print scale in percent.</summary>
        public int ScalingFactor { get; set; }
        /// <summary>Gets or sets whether the sheet is fitted to FitPagesAcross by FitPagesDown pages.</summary>
        public bool AutoScale { get; set; }
        /// <summary>Gets or sets the pages across when the sheet is fitted to pages.</summary>
        public int FitPagesAcross { get; set; }
        /// <summary>Gets or sets the pages down when the sheet is fitted to pages.</summary>
        public int FitPagesDown { get; set; }
        /// <summary>Gets or sets the number of the first page.</summary>
        public int StartPage { get; set; }
        /// <summary>Gets or sets the number of copies.</summary>
        public int Copies { get; set; }
        /// <summary>Gets or sets whether pages are printed across, then down.</summary>
        public bool PrintPagesInRows { get; set; }
        /// <summary>Gets or sets whether the sheet is printed in black and white.</summary>
        public bool BlackAndWhite { get; set; }
        /// <summary>Gets or sets whether the sheet is printed in draft quality.</summary>
        public bool DraftQuality { get; set; }
        /// <summary>Gets or sets whether row and column headings are printed.</summary>
        public bool PrintHeaders { get; set; }
        /// <summary>Gets or sets whether grid lines are printed.</summary>
        public bool PrintGridlines { get; set; }
        /// <summary>Gets or sets whether the sheet is centered across the page.</summary>
        public bool CenterHorizontal { get; set; }
        /// <summary>Gets or sets whether the sheet is centered down the page.</summary>
        public bool CenterVertical { get; set; }
        /// <summary>Gets or sets the left margin in inches.</summary>
        public double MarginLeft { get; set; }
        /// <summary>Gets or sets the right margin in inches.</summary>
        public double MarginRight { get; set; }
        /// <summary>Gets or sets the top margin in inches.</summary>
        public double MarginTop { get; set; }
        /// <summary>Gets or sets the bottom margin in inches.</summary>
        public double MarginBottom { get; set; }
        /// <summary>Gets or sets the header margin in inches.</summary>
        public double MarginHeader { get; set; }
        /// <summary>Gets or sets the footer margin in inches.</summary>
        public double MarginFooter { get; set; }
        /// <summary>Gets or sets the page header text.</summary>
        public string Header { get; set; }
        /// <summary>Gets or sets the page footer text.</summary>
        public string Footer { get; set; }
        /// <summary>Gets or sets whether summary rows are below their detail rows.</summary>
        public bool OutlinesBelow { get; set; }
        /// <summary>Gets or sets whether summary columns are right of their detail columns.</summary>
        public bool OutlinesRight { get; set; }

        /// <summary>
        /// Returns a copy of these settings.
        /// </summary>
        public XLPrintSettings Clone()
        {
            return (XLPrintSettings)MemberwiseClone();
        }
    }
}
