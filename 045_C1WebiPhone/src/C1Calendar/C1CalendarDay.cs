namespace C1.Web.iPhone.C1Calendar
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Defines a day in <see cref="C1Calendar"/>.
	/// </summary>
	public class C1CalendarDay
	{
		#region ** fields

		/// <summary>
		/// Collection that owns this day.
		/// </summary>
		internal C1CalendarDayCollection _owner;
		private DateTime _date;
		private string _cssClass = string.Empty;
		private string _tpl = string.Empty;

		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		public C1CalendarDay()
		{			
			// Unlike the other constructors, this keeps the current time of day, so Date is not
			// truncated to midnight here.
			this._date = DateTime.Now;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		/// <param name="date">Date of this day.</param>
		/// <param name="css">CSS class of this day.</param>
		public C1CalendarDay(DateTime date, string css)
			: this(date, css, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		/// <param name="date">Date of this day.</param>
		/// <param name="css">CSS class of this day.</param>
		/// <param name="templateID">ID of the day template.</param>
		public C1CalendarDay(DateTime date, string css, string templateID)
		{
			// Truncated to midnight so equality lookups by DateTime in the owning collection match
			// a plain date.
			this._date = date.Date;
			this._cssClass = css;
			this._tpl = templateID;
		}

		#endregion

		#region ** public properties

		internal C1Calendar Calendar
		{
			get
			{
				// A day that was never inserted into a collection has no owner, so it has no
				// calendar and no templates.
				if (this._owner != null)
				{
					return this._owner._calendar;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets or sets the date value of this day.
		/// </summary>
		[Json(true, true, null)]
		[NotifyParentProperty(true)]
		[C1Description("C1CalendarDay.Date")]
		[DefaultValue(null)]
		public DateTime Date
		{
			get { return _date; }
			// The setter does not truncate the time, unlike the three-argument constructor, so a
			// value with a time part will not match date lookups.
			set { _date = value; }
		}

		/// <summary>
		/// Gets or sets the CSS class name to be added to this day.
		/// </summary>
		[Json(true, true, "")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		[C1Description("C1CalendarDay.ClassName")]
		public string ClassName
		{
			get { return _cssClass; }
			set { _cssClass = value; }
		}

		/// <summary>
		/// Gets or sets the ID of custom template for this day.
		/// </summary>
		[C1Description("C1CalendarDay.TemplateID")]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string TemplateID
		{
			get { return _tpl; }
			set { _tpl = value; }
		}

		/// <summary>
		/// Gets the HTML of this template.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Json(true, true, "")]
		public string Template
		{
			get
			{
				// An unset or empty TemplateID, a missing calendar or a template without content
				// all yield an empty string rather than throwing.
				if (string.IsNullOrEmpty(this.TemplateID))
				{
					return string.Empty;
				}
				if (this.Calendar == null)
				{
					return string.Empty;
				}

				// The template collection indexer throws ArgumentException when no template has
				// this ID, so an unknown TemplateID fails here instead of returning empty.
				C1CalendarDayTemplate tmpl = this.Calendar.DayTemplates[TemplateID];
				if (tmpl == null || tmpl.Content == null)
				{
					return string.Empty;
				}

				// A fresh container is built on every read, so each access instantiates and
				// data-binds the template again.
				C1CalendarTemplateContainer temp = new C1CalendarTemplateContainer();
				tmpl.Content.InstantiateIn(temp);
				temp.ID = TemplateID;
				temp.DataBind();

				return this.Calendar.GetTemplateHtml(temp);
			}
		}
		#endregion
	}
}
