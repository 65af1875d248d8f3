using System;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Provides data for the single <see cref="C1HtmlNode"/> object converted event.
	/// Allows to cancel the process and modify converted node.
	/// </summary>
	public class ConvertedHtmlNodeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertedHtmlNodeEventArgs"/> class.
		/// </summary>
		internal ConvertedHtmlNodeEventArgs(C1HtmlNode node, C1TextElement element)
		{
			// Both values are fixed at construction and read-only to handlers.
			HtmlNode = node;
			TextElement = element;
		}

		/// <summary>
		/// Gets a converted html node.
		/// </summary>
		public C1HtmlNode HtmlNode { get; private set; }

		/// <summary>
		/// Gets a text element which is converted by a node.
		/// </summary>
		public C1TextElement TextElement { get; private set; }
	}
}
