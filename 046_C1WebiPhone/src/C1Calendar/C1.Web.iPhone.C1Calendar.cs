using System;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Security.Permissions;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Globalization;
#if ASPNETMVC
using System.Web.UI.HtmlControls;
#endif

namespace C1.Web.iPhone.C1Calendar
{
	/// <summary>
	/// Represents the day in the C1Calendar control.
	/// </summary>
	public class C1CalendarDay
	{
		#region ** fields

		internal C1CalendarDayCollection cz;

		private DateTime _date;

		private string _class = string.Empty;

		private string _templateID = string.Empty;

		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		public C1CalendarDay()
			: base()
		{
			this._date = DateTime.Now;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		/// <param name="date">The DateTime of C1CalendarDay.</param>
		/// <param name="css">The CssClass of C1CalendarDay.</param>
		public C1CalendarDay(DateTime date, string css)
			: this(date, css, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDay"/> class.
		/// </summary>
		/// <param name="date">The DateTime of C1CalendarDay.</param>
		/// <param name="css">The CssClass of C1CalendarDay.</param>
		/// <param name="templateID">The template ID of C1CalendarDay.</param>
		public C1CalendarDay(DateTime date, string css, string templateID)
		{
			this._date = date.Date;
			this._class = css;
			this._templateID = templateID;
		}

		#endregion

		#region ** properties

		internal C1Calendar Calendar
		{
			get
			{
				return (cz == null) ? null : cz._calendar;
			}
		}

		/// <summary>
		/// Gets or sets the DateTime of the C1CalendarDay.
		/// </summary>
		[C1Description("C1CalendarDay.Date")]
		[NotifyParentProperty(true)]
		[DefaultValue(null)]
		[Json(true, true, null)]
		public DateTime Date
		{
			get
			{
				return this._date;
			}
			set
			{
				this._date = value;
			}
		}

		/// <summary>
		/// Gets or sets the CssClass of the C1CalendarDay.
		/// </summary>
		[C1Description("C1CalendarDay.ClassName")]
		[NotifyParentProperty(true)]
		[DefaultValue("")]
		[Json(true, true, "")]
		public string ClassName
		{
			get
			{
				return this._class;
			}
			set
			{
				this._class = value;
			}
		}

		/// <summary>
		/// Gets or sets the template ID of the C1CalendarDay.
		/// </summary>
		[C1Description("C1CalendarDay.TemplateID")]
		[NotifyParentProperty(true)]
		[DefaultValue("")]
		public string TemplateID
		{
			get
			{
				return this._templateID;
			}
			set
			{
				this._templateID = value;
			}
		}

		/// <summary>
		/// Gets the renderred string result of the specified C1CalendarDayTemplate.
		/// </summary>
		[Json(true, true, "")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Template
		{
			get
			{
				if (string.IsNullOrEmpty(this.TemplateID))
				{
					return string.Empty;
				}

				if (this.Calendar == null)
				{
					return string.Empty;
				}

				C1CalendarDayTemplate template = this.Calendar.DayTemplates[this.TemplateID];

				if (template == null || template.Content == null)
				{
					return string.Empty;
				}

				C1CalendarTemplateContainer container = new C1CalendarTemplateContainer();
				template.Content.InstantiateIn(container);
				container.ID = this.TemplateID;
				container.DataBind();
				return Calendar.GetControlContent(container);
			}
		}
		#endregion
	}

	[PersistChildren(false)]
	[ParseChildren(true)]
	[ToolboxItem(false)]
	public class C1CalendarDayTemplate : Control
	{
		#region ** fields

		private ITemplate _content;

		#endregion

		#region ** ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDayTemplate"/> class.
		/// </summary>
		public C1CalendarDayTemplate()
		{
		}

		#endregion

		#region ** properties

		/// <summary>
		/// Gets or sets the template.
		/// </summary>
		[C1Description("C1CalendarDayTemplate.Content")]
		[NotifyParentProperty(true)]
		[TemplateContainer(typeof(C1CalendarTemplateContainer))]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public virtual ITemplate Content
		{
			get
			{
				return this._content;
			}
			set
			{
				this._content = value;
			}
		}

		#endregion
	}

	/// <summary>
	/// Represents the container for Day template of C1Calendar control.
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

    public class C1Date : IComparable
    {
        #region ** fields

        private DateTime _date;
        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Date"/> class.
        /// </summary>
        public C1Date()
            : this(DateTime.Now)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Date"/> class.
        /// </summary>
        /// <param name="date">The DateTime of C1Date</param>
        public C1Date(DateTime date)
            : this(date.Year, date.Month, date.Day)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Date"/> class.
        /// </summary>
        /// <param name="year">Year of C1Date.</param>
        /// <param name="month">Month of C1Date.</param>
        /// <param name="day">Day of C1Date.</param>
        public C1Date(int year, int month, int day)
            : base()
        {
            this._date = new DateTime(year, month, day);
        }

        #endregion

        #region ** properties

        /// <summary>
        /// Gets or sets the date string.
        /// </summary>
        [C1Description("C1Date.Date")]
        [Json(true, true, null)]
        public DateTime Date
        {
            get
            {
                return this._date;
            }
            set
            {
                this._date = value.Date;
            }
        }

        #endregion

        #region ** interface implementations

        #region ** interface IComparable

        int IComparable.CompareTo(object obj)
        {
            C1Date date = obj as C1Date;
            if (date == null)
            {
                return -1;
            }
            return this.Date.CompareTo(date.Date);
        }

        #endregion

        #endregion

    }
}
