using System.Collections.Generic;
using System.Linq;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Represent bookmark in the pdf document.
	/// </summary>
	public class Bookmark
	{
		internal PdfOutlineNode Node;

		/// <summary>
		/// Gets the bookmark title.
		/// </summary>
		public string Title
		{
			get
			{
				return Node.Title;
			}
		}

		/// <summary>
		/// Gets bookmark's child bookmarks.
		/// </summary>
		public IEnumerable<Bookmark> Children
		{
			get
			{
				// Each access builds new Bookmark wrappers over the child nodes, so two
				// enumerations never yield the same instances.
				return from child in Node.Children 
					   select new Bookmark() { Node = child };
			}
		}

		/// <summary>
		/// Gets the number of the target page.
		/// </summary>
		public int Page
		{
			get
			{
				// Page indexes are zero-based; adding one gives the page number shown to users, so
				// index 0 is page 1.
				return Node.TargetPage.PageIndex + 1;
			}
		}
	}
}
