using System;
using System.Collections.Generic;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Provides data for the single <see cref="C1TextElement"/> object converted event.
	/// Allows to cancel the process and modify converted node.
	/// </summary>
	public class ConvertedTextElementEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertedTextElementEventArgs"/> class.
		/// </summary>
		/// <param name="element">The rich text box element.</param>
		/// <param name="nodes">The html nodes.</param>
		internal ConvertedTextElementEventArgs(C1TextElement element, IEnumerable<C1HtmlNode> nodes)
		{
			// The nodes sequence is stored as given and is not copied.
			TextElement = element;
			HtmlNodes = nodes;
		}

		/// <summary>
		/// Gets a converted text element.
		/// </summary>
		public C1TextElement TextElement { get; private set; }

		/// <summary>
		/// Gets an html nodes which were converted into the text element.
		/// </summary>
		public IEnumerable<C1HtmlNode> HtmlNodes { get; private set; }
	}
}
