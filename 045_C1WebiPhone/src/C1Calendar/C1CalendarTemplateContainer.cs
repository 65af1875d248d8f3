namespace C1.Web.iPhone.C1Calendar
{
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	

	/// <summary>
	/// Contains the custom template for <see cref="C1Calendar.DayTemplates"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class C1CalendarTemplateContainer : Panel, INamingContainer
	{
		#region ** ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarTemplateContainer"/> class.
		/// </summary>
		public C1CalendarTemplateContainer()
			: base()
		{
		}
		#endregion
	}
}
