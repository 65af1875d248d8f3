using System;
using System.Collections.Generic;
using System.Text;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Provides read-access to the information stored in the document trailer.
    /// </summary>
    public class DocumentInfo
    {
        /// <summary>
        /// Trailer info dictionary; every property reads from it on demand, so nothing is cached.
        /// </summary>
        PdfObject _pdfObject;

        internal DocumentInfo(PdfObject PdfObject)
        {
            this._pdfObject = PdfObject;
        }

        /// <summary>
        /// Gets the title of the document.
        /// </summary>
        public string Title
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Title");
                if (obj == null)
                    return null;

                // The text properties assume the stored value is a byte array; another type would
                // throw an InvalidCastException.
                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the name of the person who create the document.
        /// </summary>
        public string Author
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Author");
                if (obj == null)
                    return null;

                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the subject of the document.
        /// </summary>
        public string Subject
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Subject");
                if (obj == null)
                    return null;

                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the keywords associated with the document.
        /// </summary>
        public string Keywords
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Keywords");
                if (obj == null)
                    return null;

                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the name of the application that created to original document.
        /// </summary>
        public string Creator
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Creator");
                if (obj == null)
                    return null;

                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the name of the application that produces PDF.
        /// </summary>
        public string Producer
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Producer");
                if (obj == null)
                    return null;

                return PdfEncoding.GetString((byte[])obj);
            }
        }

        /// <summary>
        /// Gets the document's creation date and time.
        /// </summary>
        public DateTime? CreationDate
        {
            get
            {
                object obj = this.GetPdfObjectValue("/CreationDate");
                if (obj == null)
                    return null;

                // An absent key yields null, but a present value that is malformed throws from
                // StringToDate instead of returning null.
                return StringToDate(PdfEncoding.GetString((byte[])obj));
            }
        }

        /// <summary>
        /// Gets the the date and time the document was most recently modified.
        /// </summary>
        public DateTime? ModDate
        {
            get
            {
                object obj = this.GetPdfObjectValue("/ModDate");
                if (obj == null)
                    return null;

                return StringToDate(PdfEncoding.GetString((byte[])obj));
            }
        }

        /// <summary>
        /// Gets a name object indicating whether the document has been modified to include trapping information.
        /// </summary>
        public string Trapped
        {
            get
            {
                object obj = this.GetPdfObjectValue("/Trapped");
                if (obj is string)
                {
                    // A name value is stored with its leading slash, which is stripped; "/True"
                    // gives "True". An empty string would throw here.
                    if ((obj as string)[0] != '/')
                    {
                        return (obj as string);
                    }
                    return (obj as string).Remove(0, 1);
                }
                else if (obj is byte[])
                {
                    // A trapping value stored as a string of bytes is decoded like the other text
                    // entries.
                    return PdfEncoding.GetString((byte[])obj);
                }
                return null;
            }
        }

        private object GetPdfObjectValue(string Key)
        {
            object val;
            // Missing keys map to null, which every property treats as "not set".
            if (this._pdfObject.Dictionary.TryGetValue(Key, out val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a date in the form "D:YYYYMMDDHHmmSS" at fixed offsets, skipping the two-character
        /// prefix; "D:20240131093000" gives 2024-01-31 09:30:00. Any time zone suffix is ignored.
        /// </summary>
        private DateTime? StringToDate(string strDate)
        {
            // The year is required; a string shorter than 6 characters, or one with non-digits,
            // throws. Month and day default to 1, hour and minute to 0 when absent.
            int year = int.Parse(strDate.Substring(2, 4));
            int mouth = strDate.Length >= 8 ? int.Parse(strDate.Substring(6, 2)) : 1;
            int day = strDate.Length >= 10 ? int.Parse(strDate.Substring(8, 2)) : 1;
            int hour = strDate.Length >= 12 ? int.Parse(strDate.Substring(10, 2)) : 0;
            int minute = strDate.Length >= 14 ? int.Parse(strDate.Substring(12, 2)) : 0;

            int second = 0;
            // Seconds are optional and default to 0; an unparsable value leaves second at 0 as
            // well.
            if (strDate.Length >= 16)
            {
                int.TryParse(strDate.Substring(14, 2), out second);
            }

            // Out-of-range parts such as month 13 throw ArgumentOutOfRangeException. The kind is
            // Unspecified.
            DateTime dt = new DateTime(year, mouth, day, hour, minute, second);

            return dt;
        }
    }
}
