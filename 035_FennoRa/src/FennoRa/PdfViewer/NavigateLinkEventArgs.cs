using System;
using System.Collections.Generic;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// What a link annotation points at: a web address (Uri) or a page of this document
    /// (PageIndex, -1 when none, and TopOffset, the distance of the destination from the page top
    /// in screen units). Ported from the phone viewer's twin; the strings of an encrypted document
    /// are decrypted with the number of the object that holds them.
    /// </summary>
    internal class NavigateLinkEventArgs : EventArgs
    {
        internal NavigateLinkEventArgs(Dictionary<string, object> annot, List<PdfPage> pages, PdfObject annotObject, PdfParser parser)
        {
            PageIndex = -1;
            object obja;
            annot.TryGetValue("/A", out obja);
            var action = PdfObject.AsDict(obja);
            if (action != null)
            {
                var holder = obja as PdfObject ?? annotObject;
                object obj;
                if (action.TryGetValue("/S", out obj))
                {
                    ActionType = obj as string;
                }
                if (action.TryGetValue("/URI", out obj) && obj is byte[])
                {
                    var bytes = (byte[])obj;
                    if (parser != null && holder != null)
                    {
                        bytes = parser.Decrypt(bytes, holder.ID, holder.Generation, false);
                    }
                    Uri = PdfParser.UnquoteString(PdfEncoding.GetString(bytes));
                }
                if (action.TryGetValue("/D", out obj))
                {
                    SetDestination(PdfObject.AsList(obj), pages);
                }
            }

            object objd;
            // a direct /Dest is a jump inside the document and wins over the action's
            if (annot.TryGetValue("/Dest", out objd) && objd != null)
            {
                ActionType = "/GoTo";
                SetDestination(PdfObject.AsList(objd), pages);
            }
        }

        private void SetDestination(List<object> dest, List<PdfPage> pages)
        {
            if (dest == null || dest.Count == 0)
            {
                return;
            }
            var po = dest[0] as PdfObject;
            for (int i = 0; i < pages.Count; i++)
            {
                if (pages[i].PdfObject.Equals(po))
                {
                    PageIndex = i;
                    double top = 0.0;
                    // index 3 is the top of an explicit /XYZ destination, measured up from the
                    // page bottom; a missing or zero top means the page top
                    if (dest.Count > 3 && dest[3] != null)
                    {
                        Double.TryParse(dest[3].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out top);
                    }
                    if (top != 0.0)
                    {
                        TopOffset = (pages[i].PageRectangle.Height - top) * PlatformIndependent.DPI;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The action's /S name, such as /URI or /GoTo.
        /// </summary>
        public string ActionType { get; set; }
        public string Uri { get; set; }
        public int PageIndex { get; set; }
        public double TopOffset { get; set; }
    }
}
