/*
 * Lets the smart-tag panel edit five settings of a C1Calendar, and supplies string converters that
 * offer drop-down lists of title format strings. Each action-list property reads the calendar
 * directly but writes through the component's property descriptor rather than a plain setter.
 * GetSortedActionItems binds panel entries to these properties by name, so each entry string must
 * match a property declared here.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Web.UI.Design;
using System.Globalization;
using C1.Web.iPhone.C1Calendar;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// C1CalendarDesigner.ActionLists builds a new instance each time that property is read.
	/// </summary>
	internal class C1CalendarActionList : BaseDesignerActionList
	{
		/// <summary>
		/// Set with an as cast from the designer's component, and every accessor below reads or
		/// writes through it.
		/// </summary>
		private C1.Web.iPhone.C1Calendar.C1Calendar _calendar;

		public C1CalendarActionList(C1CalendarDesigner designer ) : base(designer)
		{
  			_calendar = designer.Component as C1.Web.iPhone.C1Calendar.C1Calendar;
		}

		[DefaultValue(true)]
		public bool ShowOtherMonthDays
		{
			get
			{
				return _calendar.ShowOtherMonthDays;
			}
			set
			{
				// The descriptor is looked up by name on every write, and each setter below
				// follows the same path.
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_calendar)["ShowOtherMonthDays"];
				prop.SetValue(_calendar, value);
			}
		}

		public CultureInfo CultureInfo
		{
			get
			{
				return _calendar.CultureInfo;
			}
			set
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_calendar)["CultureInfo"];
				prop.SetValue(_calendar, value);
			}
		}

		[DefaultValue(MonthDayFormat.NoPadding)]
		public MonthDayFormat MonthDayFormat
		{
			get
			{
				return _calendar.MonthDayFormat;
			}
			set
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_calendar)["MonthDayFormat"];
				prop.SetValue(_calendar, value);
			}
		}


		[DefaultValue(true)]
		public bool ShowWeekDays
		{
			get
			{
				return _calendar.ShowWeekDays;
			}
			set
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_calendar)["ShowWeekDays"];
				prop.SetValue(_calendar, value);
			}
		}

		public DateTime DisplayDate
		{
			get
			{
				return _calendar.DisplayDate;
			}
			set
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(_calendar)["DisplayDate"];
				prop.SetValue(_calendar, value);
			}
		}


		/// <summary>
		/// Returns a new collection on each call: the date entry in the Dates category, then four
		/// Display entries, then whatever the base list adds. The first argument of each item names
		/// a property of this class, not of the calendar.
		/// </summary>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			items.Add(new DesignerActionPropertyItem("DisplayDate", C1Localizer.GetString("C1Calendar.SmartTag.DisplayDate"), "Dates"));
			items.Add(new DesignerActionPropertyItem("ShowOtherMonthDays", C1Localizer.GetString("C1Calendar.SmartTag.ShowOtherMonthDays"), "Display"));
			items.Add(new DesignerActionPropertyItem("ShowWeekDays", C1Localizer.GetString("C1Calendar.SmartTag.ShowWeekDays"), "Display"));
			items.Add(new DesignerActionPropertyItem("CultureInfo", C1Localizer.GetString("C1Calendar.SmartTag.Culture"), "Display"));
			items.Add(new DesignerActionPropertyItem("MonthDayFormat",
			   C1Localizer.GetString("C1Calendar.SmartTag.MonthDayFormat"), "Display"));
		    AddBaseSortedActionItems(items);
			return items;
		}
	}


	/// <summary>
	/// Until SetList runs, _common is null, so standard values report as unsupported and no
	/// drop-down appears. Subclasses call SetList from their constructors.
	/// </summary>
	internal abstract class StringListConverter : StringConverter
	{
		protected StandardValuesCollection _common;
		protected bool _exclusive;

		protected void SetList(bool exclusive, string[] values)
		{
			_common = new StandardValuesCollection(values);
			_exclusive = exclusive;
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext ctx)
		{
			return _common != null;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext ctx)
		{
			return _exclusive;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext ctx)
		{
			return _common;
		}
	}

	internal class CalendarTitleConverter: StringListConverter
	{
		public CalendarTitleConverter()
		{
			// Non-exclusive, so these six composite format strings are suggestions and any other
			// typed string is accepted. The last three use placeholders 1 and 2 instead of 0.
			SetList(false, new string[]{	 
			  "{0:MMMM yyyy}",
			  "{0:MMM yyyy}",
              "{0:MM-yyyy}",
			  "{1:MMM yyyy}-{2:MMM yyyy}",
              "{1:MMMM yyyy}-{2:MMMM yyyy}",
              "{1:MM-yyyy} to {2:MM-yyyy}"
			});
		}
	}

	internal class MonthViewTitleConverter: StringListConverter
	{
		public MonthViewTitleConverter()
		{
			SetList(false, new string[]{	 
			  "{0:MMMM yyyy}",
			  "{0:MMM yyyy}",
              "{0:MM-yyyy}"
			});
		}
	}
}
