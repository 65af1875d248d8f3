using System;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provide read-access to the find information.
    /// </summary>
    public class FindInfo
    {
        /// <summary>
        /// Current page index
        /// </summary>
        public int PageIndex
        {
            // Set only inside the library as searching moves; callers can read it but not change
            // it.
            get;
            internal set;
        }

        /// <summary>
        /// The number of keywords find from document
        /// </summary>
        public int FindCount
        {
            // Total matches for the current search text; 0 when nothing was found.
            get;
            internal set;
        }

        /// <summary>
        /// Index of keyword find from document
        /// </summary>
        public int FindNumber
        {
            // Position of the current match among FindCount matches.
            get;
            internal set;
        }
    }
}
