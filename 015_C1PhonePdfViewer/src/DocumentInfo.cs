using System;
using System.Collections.Generic;
using System.Text;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Represent the document information.
	/// </summary>
	public class DocumentInfo
	{
		private PdfObject _pdfObject;

		/// <summary>
		/// The dictionary of the passed object is read on every property access; nothing is cached
		/// here.
		/// </summary>
		internal DocumentInfo(PdfObject PdfObject)
		{
			_pdfObject = PdfObject;
		}
		/// <summary>
		/// Gets the document's title.
		/// </summary>
		public string Title
		{
			get
			{
				//1. (Optional) The document’s title.
				object value = GetPdfObjectValue("/Title");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}
		/// <summary>
		/// Gets the name of the person who created the document.
		/// </summary>
		public string Author
		{
			get
			{
				//2. (Optional) The name of the person who created the document.
				object value = GetPdfObjectValue("/Author");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}
		/// <summary>
		/// Gets the subject of the document. 
		/// </summary>
		public string Subject
		{
			get
			{
				//3. (Optional) The subject of the document.
				object value = GetPdfObjectValue("/Subject");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}
		/// <summary>
		/// Gets the keywords associated with the document.
		/// </summary>
		public string Keywords
		{
			get
			{
				// (Optional) Keywords associated with the document
				object value = GetPdfObjectValue("/Keywords");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}
		/// <summary>
		/// Gets the name of the application that created the original document.
		/// </summary>
		public string Creator
		{
			get
			{
				// (Optional) If the document was converted to PDF from another
				// format, the name of the application (for example, Adobe
				// FrameMaker®) that created the original document from 
				// which it was converted.
				object value = GetPdfObjectValue("/Creator");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}
		/// <summary>
		/// Gets the name of the application that converted the document from its native format to PDF.
		/// </summary>
		public string Producer
		{
			get
			{
				// (Optional) If the document was converted to PDF from another
				// format, the name of the application (for example, Acrobat Distiller)
				// that converted it to PDF.
				object value = GetPdfObjectValue("/Producer");
				if (value == null)
				{
					return null;
				}
				return PdfEncoding.GetString((byte[])value);
			}
		}

		/// <summary>
		/// Gets the date and time the document was created.
		/// </summary>
		public DateTime? CreationDate
		{
			get
			{
				// (Optional)  The date and time the document was created
				object value = GetPdfObjectValue("/CreationDate");
				if (value == null)
				{
					return null;
				}
				return StringToDate(PdfEncoding.GetString((byte[])value));
			}
		}
		/// <summary>
		/// Gets the date and time the document was most recently modified.
		/// </summary>
		public DateTime? ModDate
		{
			get
			{
				// (Required if PieceInfo is present in the document catalogue
				// otherwise optional ; PDF 1.4) The date and time the document was
				// most recently modified.
				object value = GetPdfObjectValue("/ModDate");
				if (value == null)
				{
					return null;
				}
				return StringToDate(PdfEncoding.GetString((byte[])value));
			}
		}

		/// <summary>
		/// Gets information whether the document has been modified to include trapping information.
		/// </summary>
		public string Trapped
		{
			get
			{
				// (Optional; PDF 1.3) A name object indicating whether the document has been
				// modified to include trapping information (see Section 8.8.5, “Trapping Support”):
				//   True     The document has been fully trapped; no further
				//            trapping is necessary. This value should also be
				//            used if the document has been created by a
				//            system that does not interfere with trapping.
				//   False    The document has not yet been trapped; any
				//            necessary trapping has yet to be performed.
				// Unknown    Either it is unknown whether trapping has been
				//            applied to the document, or the document has not
				//            been fully trapped.
				object value = GetPdfObjectValue("/Trapped");
				// A name value such as "/True" comes back as a string; the leading slash is
				// dropped, giving "True".
				if (value is string)
				{
					// Reads the first character, so an empty string would throw here rather than
					// return empty.
					if (value.ToString()[0] != '/')
						return value.ToString();
					return value.ToString().Remove(0, 1);
				}
				else if (value is byte[])
				{
					return PdfEncoding.GetString((byte[])value);
				}
				return null;
			}
		}

		/// <summary>
		/// Returns null both when the key is missing and when the stored value is null, so callers
		/// cannot tell these apart.
		/// </summary>
		private object GetPdfObjectValue(string Key)
		{
			object val;
			if (_pdfObject.Dictionary.TryGetValue(Key, out val))
				return val;
			return null;
		}

		/// <summary>
		/// Needs at least "D:YYYY"; missing later fields take their earliest value, and a non-digit
		/// field makes int.Parse throw.
		/// </summary>
		private DateTime? StringToDate(string strDate)
		{
			// 3.8.2 Dates

			// D:YYYYMMDDHHmmSSOHH'mm'
			// D - Begining
// ReSharper disable StringLiteralTypo
			int year = int.Parse(strDate.Substring(2, 4)); // YYYY, both required
			int month = strDate.Length >= 8 ? int.Parse(strDate.Substring(6, 2)) : 1; // MM
			int day = strDate.Length >= 10 ? int.Parse(strDate.Substring(8, 2)) : 1; // DD
			int hour = strDate.Length >= 12 ? int.Parse(strDate.Substring(10, 2)) : 0; // HH
			int minute = strDate.Length >= 14 ? int.Parse(strDate.Substring(12, 2)) : 0; // mm
// ReSharper restore StringLiteralTypo
			int second = 0;
			// Seconds are optional; "D:20120315093045" yields 30 for minute and 45 for second, and
			// an unparsable pair leaves second at 0.
			if (strDate.Length >= 16)
				int.TryParse(strDate.Substring(14, 2), out second); // SS
			// Any timezone suffix after the seconds is ignored, so the result carries no offset;
			// an out-of-range month or day throws.
			DateTime? result = new DateTime(year, month, day, hour, minute, second); // month нумеруется с 1
			return result;
		}
	}
}
