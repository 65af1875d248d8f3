using System;
using System.Windows.Controls;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Provides the information about the event when PdfViewer has just created a new TextBlock object.
	/// </summary>
	public class TextBlockAddedEventArgs : EventArgs
	{
		/// <summary>
		/// Only the viewer creates these; the TextBlock is filled in after construction.
		/// </summary>
		internal TextBlockAddedEventArgs()
		{

		}

		/// <summary>
		/// Gets the created TextBlock object.
		/// </summary>
		public TextBlock TextBlock { get; internal set; }
	}
}
