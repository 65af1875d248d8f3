using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Windows.Forms.Design;
using C1.Web.iPhone.C1Calendar;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Provides custom design-time support for the C1Calendar control.
	/// </summary>
	[SupportsPreviewControl(true)]
	public class C1CalendarDesigner : System.Web.UI.Design.ControlDesigner
	{
		/// <summary>
		/// Set in Initialize; every template lookup depends on it.
		/// </summary>
		C1.Web.iPhone.C1Calendar.C1Calendar _calendar;

		internal System.ComponentModel.Design.DesignerActionUIService _designerActionUISvc;
		private System.Web.UI.Design.TemplateGroup _dayGroup;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CalendarDesigner"/> class
		/// </summary>
		public C1CalendarDesigner()
		{
		}

		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The control to associate with the designer.</param>
		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize(component);

			this._calendar = (C1.Web.iPhone.C1Calendar.C1Calendar)component;
			// Turns on template editing so the day templates below can be edited on the design
			// surface.
			SetViewFlags(ViewFlags.TemplateEditing, true);

			this._designerActionUISvc = this.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
		}

		#region ** properties

		/// <summary>
		/// Provides a collection of designer action lists.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection list = new DesignerActionListCollection();
				list.AddRange(base.ActionLists);
				list.Add(new C1CalendarActionList(this));
				return list;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the control can be resized.
		/// </summary>
		public override bool AllowResize
		{
			get { return false; }
		}

		/// <summary>
		/// Built once and cached; day templates added to the calendar after the first access do not
		/// show up until a new designer is created.
		/// </summary>
		private TemplateGroup DayGroup
		{
			get
			{
				if (_dayGroup == null)
				{
					_dayGroup = new TemplateGroup("Custom Days");
					foreach (C1CalendarDayTemplate template in _calendar.DayTemplates)
					{
						// Each day template becomes one editable template, named by its ID and
						// bound to its "Content" property.
						TemplateDefinition def = new TemplateDefinition(this, template.ID, template, "Content", true);
						_dayGroup.AddTemplateDefinition(def);
					}					
				}
				return _dayGroup;
			}
		}

		/// <summary>
		/// Gets a collection of <see cref="TemplateGroup"/>(s) supported by the control.
		/// </summary>
		public override TemplateGroupCollection TemplateGroups
		{
			get
			{
				TemplateGroupCollection templateGroups = base.TemplateGroups;
				// The base groups are cleared so that only the custom day group is offered.
				templateGroups.Clear();
				templateGroups.Add(DayGroup);
				return templateGroups;
			}
		}
		#endregion

		#region ** methods

		/// <summary>
		/// Called by the framework when the user control does not contain any HTML markup. It returns a default footprint that will be displayed in design time.
		/// </summary>
		protected override string GetEmptyDesignTimeHtml()
		{
			return CreatePlaceHolderDesignTimeHtml("VelteNor WebCalendar Control");
		}

		/// <summary>
		/// Called when an error occurs in retrieving the design-time HTML. This method returns error information about the control.
		/// </summary>
		/// <param name="e">An exception that represents the error that occurred.</param>
		/// <returns>
		/// The design-time HTML to display. This is typically information about the error.
		/// </returns>
		protected override string GetErrorDesignTimeHtml(Exception e)
		{
			return CreatePlaceHolderDesignTimeHtml(e.Message);
		}

		#endregion

	}
}
