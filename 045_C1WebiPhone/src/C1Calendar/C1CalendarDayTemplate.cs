namespace C1.Web.iPhone.C1Calendar
{
	using System.Web.UI;
	using System.ComponentModel;

	/// <summary>
	/// Defines the template of a day cell.
	/// </summary>
	[ToolboxItem(false)]
	[ParseChildren(true)]
	[PersistChildren(false)]
	public class C1CalendarDayTemplate : Control
	{
		/// <summary>
		/// Held in a field, not in view state, so the template must be supplied again on every
		/// request.
		/// </summary>
		private ITemplate _content;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDayTemplate"/> class.
		/// </summary>
		public C1CalendarDayTemplate()
		{
		}

		/// <summary>
		/// Gets or sets a <see cref="ITemplate"/> interface to use for the content (the user interface 
		/// (UI) for this template).
		/// </summary>
		[Browsable(false)]
		[TemplateContainer(typeof(C1CalendarTemplateContainer))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[C1Description("C1CalendarDayTemplate.Content")]
		public virtual ITemplate Content
		{
			get { return _content; }
			set { _content = value; }
		}
	}
}
