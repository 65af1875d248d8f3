using System;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Provides the information about the event when PdfViewer catches
	/// the exception thrown during parsing the PDF document.
	/// </summary>
	public class ParsingErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Only the viewer creates these, wrapping the exception caught while parsing so handlers
		/// can inspect it.
		/// </summary>
		internal ParsingErrorEventArgs(Exception ex)
		{
			ParsingException = ex;
		}

		/// <summary>
		/// Gets the exception thrown during parsing the PDF document.
		/// </summary>
		public Exception ParsingException { get; internal set; }
	}
}
