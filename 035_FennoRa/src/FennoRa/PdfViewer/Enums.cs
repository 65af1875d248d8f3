namespace FennoRa.PdfViewer
{
	#region enum 'ViewMode'
	/// <summary>
	/// Defines the view modes of the document.
	/// </summary>
	public enum ViewMode
	{
		/// <summary>
		/// Display pages of the document as is (including zoom factor).
		/// </summary>
		Normal,
		/// <summary>
		/// Display single page of the document.
		/// </summary>
		OnePage,
		/// <summary>
		/// Display pages of the document fitted to width of the control.
		/// </summary>
		FitWidth,
		/// <summary>
		/// Displays two pages of the document side by side.
		/// </summary>
		TwoPages
	}
	#endregion

	#region enum 'ColorSpace'
	/// <summary>
	/// Values are set explicitly in groups, so any new member must keep the existing numbers
	/// unchanged.
	/// </summary>
	internal enum ColorSpace
	{
		Unknown = 0,
		YCbCr,
		YCbCrK,
		Gray = 10,
		RGB = 20,
		CMYK = 30,
		/// <summary>
		/// The members from Undefined onward take 101, 102 and 103 in order.
		/// </summary>
		Undefined = 100,
		Separation,
		Pattern,
		Unsupported,
	}
	#endregion
}
