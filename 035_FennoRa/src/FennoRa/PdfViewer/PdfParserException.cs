using System;


#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
	/// <summary>
	/// This represents general errors in the PDF parsing mechanism
	/// </summary>
	public class PdfParserException : Exception
	{
		public PdfParserException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// This represents password errors in the PDF decryption
	/// </summary>
	public class PdfPasswordException : PdfParserException
	{
		/// <summary>
		/// Derives from PdfParserException, so a catch of the parser exception also takes password
		/// failures unless this type is caught first.
		/// </summary>
		public PdfPasswordException(string message) : base(message)
		{
		}
	}

}
