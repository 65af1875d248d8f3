using System;

namespace FennoRa.RichTextBox.Documents
{
	/// <summary>
	/// Provides data for the single <see cref="C1TextElement"/> object converting event.
	/// Allows to cancel the process and modify current element.
	/// </summary>
	public class ConvertingTextElementEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertingTextElementEventArgs"/> class.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="element">The element.</param>
		internal ConvertingTextElementEventArgs(C1HtmlElement parent, C1TextElement element)
		{
			// Parent is the HTML element the converted output goes under.
			Parent = parent;
			TextElement = element;
		}

		/// <summary>
		/// Gets the parent on created element.
		/// </summary>
		public C1HtmlElement Parent { get; private set; }

		/// <summary>
		/// Gets the converting text element.
		/// </summary>
		public C1TextElement TextElement { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether text element converting was already handled.
		/// If <see cref="Handled"/> value set to <b>true</b> in your event handler,
		/// the core event handler will ignore the text element.
		/// </summary>
		/// <value>
		/// <c>true</c> if <b>converting text element</b> event is handled; otherwise, <c>false</c>.
		/// </value>
		public bool Handled { get; set; }
	}
}
