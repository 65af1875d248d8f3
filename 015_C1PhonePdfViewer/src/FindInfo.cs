namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Provides the information about current search progress.
	/// </summary>
	public class FindInfo
	{
		/// <summary>
		/// Gets the page index where the given search text has just occured.
		/// </summary>
		public int PageIndex { get; internal set; }

		/// <summary>
		/// Gets how many times the given search text has occured on the current page.
		/// </summary>
		public int FindCount { get; internal set; }

		/// <summary>
		/// Gets the index of the current search text occurence on the current page.
		/// </summary>
		public int FindNumber { get; internal set; }
	}
}
