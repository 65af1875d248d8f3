using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
	/// <summary>
	/// Event args used by the C1BookView.BookDragPageFinished event.
	/// </summary>
	public class BookDragPageFinishedEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor is internal, so only the library raises this event. TargetPage is fixed
		/// for the life of the object.
		/// </summary>
		internal BookDragPageFinishedEventArgs(int targetPage)
		{
			TargetPage = targetPage;
		}

		/// <summary>
		/// Gets the Page of which the turn animation has been completed.
		/// </summary>
		public int TargetPage
		{
			get;
			private set;
		}
	}
}
