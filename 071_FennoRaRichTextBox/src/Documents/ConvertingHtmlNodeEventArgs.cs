using System;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Provides data for the single <see cref="C1HtmlElement"/> object converting event.
	/// Allows to cancel the process and modify current node.
	/// </summary>
	public class ConvertingHtmlNodeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertingHtmlNodeEventArgs"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="node">The HTML element.</param>
		internal ConvertingHtmlNodeEventArgs(C1TextElement parent, C1HtmlNode node)
		{
			// Set only here; handlers may mark the node handled but cannot swap parent or node.
			Parent = parent;
			HtmlNode = node;
		}

		/// <summary>
		/// Gets the parent of converting html node.
		/// </summary>
		public C1TextElement Parent { get; private set; }

		/// <summary>
		/// Gets the converting html element.
		/// </summary>
		public C1HtmlNode HtmlNode { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether html node converting was already handled.
		/// If <see cref="Handled"/> value set to <b>true</b> in your event handler,
		/// the core event handler will ignore the node.
		/// </summary>
		/// <value>
		/// <c>true</c> if <b>converting html node</b> event is handled; otherwise, <c>false</c>.
		/// </value>
		public bool Handled { get; set; }
	}
}
