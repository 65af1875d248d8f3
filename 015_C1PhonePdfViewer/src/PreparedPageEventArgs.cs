using System;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Provides the information about the event when PdfViewer just finished preparing a document page content.
	/// </summary>
	public class PreparedPageEventArgs : EventArgs
	{
		/// <summary>
		/// Carries no data; it only marks that page preparation has finished.
		/// </summary>
		internal PreparedPageEventArgs()
		{
		}
	}
}
