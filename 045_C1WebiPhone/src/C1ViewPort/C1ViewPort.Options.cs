using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

namespace C1.Web.iPhone.C1ViewPort
{
	/// <summary>
	/// Specifies the type of the navigation bar.
	/// </summary>
	public enum C1NavigationBarType
	{
		/// <summary>
		/// Show simple title bar with text and buttons.
		/// </summary>
		TitleBar,

		/// <summary>
		/// Show segmented buttons bar.
		/// </summary>
		SegmentedButtons,
	}

	/// <summary>
	/// Specifies the visibility for the left button in the <see cref="C1ViewPort"/>'s navigation bar 
	/// on a per orientation basis.
	/// </summary>
	public enum C1LeftButtonVisibility
	{
		/// <summary>
		/// LeftButton will be visible in landscape and portrait orientation.
		/// </summary>
		Auto,

		/// <summary>
		/// LeftButton will be visible in defaulted orientation only.
		/// </summary>
		Visible,

		/// <summary>
		/// LeftButton will be hidden.
		/// </summary>
		Hidden
	}
}
