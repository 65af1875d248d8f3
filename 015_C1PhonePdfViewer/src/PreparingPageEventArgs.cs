using System;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Provides the information about the event when PdfViewer just starts preparing a document page content.
	/// </summary>
	public class PreparingPageEventArgs : EventArgs
	{
		/// <summary>
		/// Carries no data; it only marks that preparing page content has begun.
		/// </summary>
		internal PreparingPageEventArgs()
		{

		}
	}
}
