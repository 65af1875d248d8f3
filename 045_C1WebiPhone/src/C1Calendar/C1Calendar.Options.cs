using System.Drawing.Design;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using System.Web.Script.Serialization;

namespace C1.Web.iPhone.C1Calendar
{
	/// <summary>
	/// Defines the month day rendering policy that should be applied to the C1Calendar's cells.
	/// </summary>
	public enum MonthDayFormat
	{
		/// <summary>
		/// The date numbers will no longer contain padding (preceding zeroes).
		/// </summary>
		NoPadding,
		/// <summary>
		/// The date numbers will be rendered zero padded, e.g 01, 02, etc.
		/// </summary>
		ZeroPadding
	}
}
