using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace FennoRa.Extended
{
	/// <summary>
	/// Determines whether a dogear panel is located and how it works.
	/// </summary>
	public enum PageFoldVisibility
	{
		/// <summary>
		/// The dogear panel will be shown when mouse is over it.
		/// </summary>
		OnMouseOver = 0,

		/// <summary>
		/// The dogear panel will be never shown.
		/// </summary>
		Never = 1,

		/// <summary>
		/// The dogear panel will be always shown.
		/// </summary>
		Always = 2
	}


	/// <summary>
	/// Determines which action will be executed when the dogear panel is clicked.
	/// </summary>
	public enum PageFoldAction
	{
		/// <summary>
		/// A page will turn after a single mouse click.
		/// </summary>
		TurnPageOnClick = 0,

		/// <summary>
		/// A page will turn after a double mouse click.
		/// </summary>
		TurnPageOnDoubleClick = 1,

		/// <summary>
		/// There are no actions.
		/// </summary>
		None = 2
	}

	/// <summary>
	/// Determines the number of pages displayed simultaneously in a book view.
	/// </summary>
	public enum PageMode
	{
		/// <summary>
		/// Only one page is displayed.
		/// </summary>
		OnePage = 0,

		/// <summary>
		/// Two pages are displayed simultaneously.
		/// </summary>
		TwoPage = 1
	}

	/// <summary>
	/// Determines if a cover page is displayed or not.
	/// </summary>
	public enum ApplyPageTemplate
	{
		/// <summary>
		/// A page is displayed.
		/// </summary>
		True = 0,

		/// <summary>
		/// A page is not displayed.
		/// </summary>
		False = 1
	}

	/// <summary>
	/// Determines if the mouse pointer is in the mouse turn zone. 
	/// </summary>
	/// <remarks>
	/// If it is true, pages change when the user clicks the zone.
	/// </remarks>
	public enum BookZone
	{
		/// <summary>
		/// The mouse pointer is out of turn zone.
		/// </summary>
		Out = 0,

		/// <summary>
		/// The mouse pointer is in the left bottom zone.
		/// </summary>
		BottomLeft = 1,

		/// <summary>
		/// The mouse pointer is in the left top zone.
		/// </summary>
		TopLeft = 2,

		/// <summary>
		/// The mouse pointer is in the center of zone.
		/// </summary>
		Center = 3,

		/// <summary>
		/// The mouse pointer is in the right top zone.
		/// </summary>
		TopRight = 4,

		/// <summary>
		/// The mouse pointer is in the right bottom zone.
		/// </summary>
		BottomRight = 5
	}

}
