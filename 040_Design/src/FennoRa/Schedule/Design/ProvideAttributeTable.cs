/*
 * Builds the design-time metadata for the scheduler and calendar controls by overriding
 * AttributeTableHook, which registers attributes type by type and property by property. Controls
 * are first sorted into groups through the Main, NoBrowsable, Part and BasicBlendOnly helpers.
 * Then the DateTime type gets a converter, and CalendarHelper, C1Scheduler and C1Calendar
 * properties are hidden, grouped into categories, or given editors and converters. Category and
 * visibility attributes are created once as locals and reused for both controls, so the C1Calendar
 * region depends on locals declared in the C1Scheduler section.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using FennoRa.Schedule;
using Microsoft.Windows.Design.PropertyEditing;
using FennoRa.Design;
using FennoRa.Design.Common;
using Common = FennoRa.Design.Common;
using DayOfWeekConverter = C1.C1Schedule.DayOfWeekConverter;
using CustomDateTimeConverter = FennoRa.DateTimeEditors.DateTimeTypeConverter;
using C1.Util;
using C1.Util.Localization;
using System.ComponentModel;
using Microsoft.Windows.Design.Features;
using System.Windows.Markup;
using System.Globalization;

namespace FennoRa.Schedule.Design
{
    /// <summary>
    /// Adds no state of its own. All registration goes through the single hook override and the
    /// helpers and Builder it inherits.
    /// </summary>
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        #region implementation

        /// <summary>
        /// The attribute objects created below (commonCategory, viewCategory, browsable,
        /// advanced, calendarCategory) are single instances shared by every registration that uses
        /// them. Changing one of them changes every property it is attached to.
        /// </summary>
        protected override void AttributeTableHook()
        {
            //main controls
            Main<C1Scheduler>();
            // Both controls get the same top-level treatment. Their individual properties are
            // tuned further down in this method.
            Main<C1Calendar>();

            //not browsable non-templated controls
            NoBrowsable<GroupedListBox>();
            NoBrowsable<ReminderListBoxItem>();
            NoBrowsable<RemindersListBox>();
            NoBrowsable<IntervalAppointmentPresenter>();
            NoBrowsable<GroupedListBoxItem>();
			NoBrowsable<CoverElementChunk>();
			NoBrowsable<CoverElementsPane>();
			NoBrowsable<NestedPropertySetter>();
            NoBrowsable<RecChoiceControl>();
            NoBrowsable<VisualIntervalPresenter>();
            NoBrowsable<C1CalendarItem>();
            NoBrowsable<MonthSlotPresenter>();
            NoBrowsable<DaySlotPresenter>();
            NoBrowsable<DayOfWeekSlotPresenter>();
			NoBrowsable<WeekNumberSlotPresenter>();

            //templated parts
            Part<AppointmentsCoverPane>();
            Part<C1SchedulerPresenter>();
            Part<VisualIntervalGroupsPresenter>();
            Part<VisualIntervalsPresenter>();
            Part<C1ItemsPresenter>();
            Part<GroupItem>();
            Part<StretchingCanvas>();
            Part<C1CalendarPresenter>();
            Part<DaysOfWeekPresenter>();
            Part<WeekNumbersPresenter>();
            Part<C1CalendarItemPresenter>();
            Part<TimeRulerHelper>();
            Part<ShiftingCanvas>();

            //blend specific attributes
            BasicBlendOnly<AppointmentWrapPanel>();
            BasicBlendOnly<PilePanel>();
            BasicBlendOnly<EditAppointmentControl>();
            BasicBlendOnly<EditCollectionControl>();
            BasicBlendOnly<EditRecurrenceControl>();
            BasicBlendOnly<SelectFromListScene>();
            BasicBlendOnly<ShowRemindersControl>();
            //browsable DateTime properties
            Builder.AddCustomAttributes(typeof(DateTime),
                new TypeConverterAttribute(typeof(CustomDateTimeConverter)));

            // CalendarHelper attributes

            AddCustomAttributes((CalendarHelper i) => i.WorkDays, 
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                PropertyValueEditor.CreateEditorAttribute(typeof(Common.TextBoxEditor)),
                new DesignerSerializationOptionsAttribute(DesignerSerializationOptions.SerializeAsAttribute),
                new TypeConverterAttribute(typeof(WorkDaysConverter)));
            // Unlike WorkDays just above, WeekStart gets no value editor or attribute-style
            // serialization option. It only keeps its value in the serialized output and converts
            // text through DayOfWeekConverter. The object cast changes only the lambda's static
            // return type, not which property is selected.
            AddCustomAttributes((CalendarHelper i) => (object)i.WeekStart,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
                new TypeConverterAttribute(typeof(DayOfWeekConverter)));
            //not browsable properties
            AddCustomAttributes((CalendarHelper i) => i.Holidays,
                new BrowsableAttribute(false));
            // These collection and lookup members of CalendarHelper are hidden from the property
            // grid. WorkDays and WeekStart stay as the editable calendar settings when
            // CalendarHelper is expanded under a control.
            AddCustomAttributes((CalendarHelper i) => i.WeekendExceptions, 
                new BrowsableAttribute(false));
            AddCustomAttributes((CalendarHelper i) => (object)i.NoWorkingDays, 
                new BrowsableAttribute(false));
            AddCustomAttributes((CalendarHelper i) => i.Info, 
                new BrowsableAttribute(false));
            AddCustomAttributes((CalendarHelper i) => i.FullMonthNames,
                new BrowsableAttribute(false));
            AddCustomAttributes((CalendarHelper i) => i.FullDayNames,
                new BrowsableAttribute(false));

            //common properties of C1Scheduler
            //common browsable
            C1CategoryAttribute commonCategory = new C1CategoryAttribute("Common Properties");
            // FeatureAttribute binds the C1SchedulerDefaults provider type to C1Scheduler. The
            // designer runs that provider for the control, separately from the property attributes
            // added below.
            AddCustomAttributes<C1Scheduler>(new FeatureAttribute(typeof(C1SchedulerDefaults)));

            // Runtime collections and views that the scheduler fills itself are hidden so they
            // don't appear as editable values in the property grid.
            AddCustomAttributes((C1Scheduler i) => i.ActiveReminders, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.VisualIntervals, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.VisualIntervalGroups, new BrowsableAttribute(false));
            // This member is registered by its name as a string rather than through a lambda.
            // Renaming the member would not break the build, and the attribute would then no
            // longer be applied.
            Builder.AddCustomAttributes(typeof(C1Scheduler), "VisualIntervalsView", new BrowsableAttribute(false));

			// Selection, visible-range, grouping-state and comparison members reflect what the
			// control is showing at run time. Hiding them keeps design-time values from being set
			// or serialized for them.
			AddCustomAttributes((C1Scheduler i) => i.SelectedDateTime, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.SelectedDateTimeInterval, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.SelectedIntervalAppointment, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.SelectedAppointment, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualStartTime, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisibleDates, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualTimeSpan, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualEndTime, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualIntervalScale, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualIntervalGroupDescriptions, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualIntervalGroupStyles, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.ViewStyleSelector, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualIntervalTemplate, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.VisualIntervalPanel, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.LargeStartTimeChange, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.SmallStartTimeChange, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.HasVisibleAppointments, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.BoldedDates, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.SelectedVisualInterval, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.NestedSetters, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.IsGrouped, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.GroupItems, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.VisibleGroupItems, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.TotalGroupItem, new BrowsableAttribute(false));
            AddCustomAttributes((C1Scheduler i) => i.AppointmentComparison, new BrowsableAttribute(false));
			AddCustomAttributes((C1Scheduler i) => i.StatusComparison, new BrowsableAttribute(false));


			// Every property in this block shares the one commonCategory instance, so they all
			// appear together under the same category heading.
			AddCustomAttributes((C1Scheduler i) => i.Settings, commonCategory);

			// Value-type properties are cast to object in the lambda. This changes only the
			// expression's static type; the selected property is the same.
			AddCustomAttributes((C1Scheduler i) => (object)i.ShowWorkTimeOnly, commonCategory);
			AddCustomAttributes((C1Scheduler i) => (object)i.AllDayAreaHeight, commonCategory);
            AddCustomAttributes((C1Scheduler i) => (object)i.IsDragDropDisabled, commonCategory);
            AddCustomAttributes((C1Scheduler i) => (object)i.IsInPlaceEditingDisabled, commonCategory);

			// Text and grouping options sit in the same common category as the behavior switches
			// above.
			AddCustomAttributes((C1Scheduler i) => i.NextAppointmentText, commonCategory);
			AddCustomAttributes((C1Scheduler i) => i.PreviousAppointmentText, commonCategory);
			AddCustomAttributes((C1Scheduler i) => i.EmptyGroupName, commonCategory);
			AddCustomAttributes((C1Scheduler i) => i.GroupBy, commonCategory);
			AddCustomAttributes((C1Scheduler i) => (object)i.GroupPageSize, commonCategory);
			AddCustomAttributes((C1Scheduler i) => (object)i.ShowEmptyGroupItem, commonCategory);
            AddCustomAttributes((C1Scheduler i) => (object)i.IsTotalGroupItemEnabled, commonCategory);
			//theme category
            C1CategoryAttribute viewCategory = new C1CategoryAttribute("View");
            // Browsable(true) is added explicitly to Style and Theme, together with Visible
            // serialization. This keeps both shown in the property grid and written to the
            // serialized output.
            BrowsableAttribute browsable = new BrowsableAttribute(true);
			// Style is passed as an explicit attribute array, while Theme below lists the same
			// kinds of attributes one by one. Both carry the category, browsable and serialization
			// attributes.
			AddCustomAttributes((C1Scheduler i) => (object)i.Style, new Attribute[]{
                viewCategory, 
                browsable,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)});
			AddCustomAttributes((C1Scheduler i) => i.Theme, viewCategory, browsable,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));
            // Marking these members EditorBrowsableState.Advanced keeps the per-view styles and
            // templates in the View category but in its advanced part, apart from Style and Theme.
            EditorBrowsableAttribute advanced = new EditorBrowsableAttribute(EditorBrowsableState.Advanced);
            // Each view style and template reuses the same viewCategory and advanced instances. A
            // change to either local alters all of these registrations and the C1Calendar ones
            // below.
            AddCustomAttributes((C1Scheduler i) => i.MonthStyle, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.TimeLineStyle, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.WeekStyle, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.WorkingWeekStyle, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.OneDayStyle, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.EditAppointmentTemplate, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.EditRecurrenceTemplate, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.IntervalAppointmentTemplate, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.GroupHeaderTemplate, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.SelectFromListTemplate, new Attribute[] { viewCategory, advanced });
            AddCustomAttributes((C1Scheduler i) => i.ShowRemindersTemplate, new Attribute[] { viewCategory, advanced });
            // Template is grouped with the other templates rather than left in the default
            // category, so replacing the control template is found under View as well.
            AddCustomAttributes((C1Scheduler i) => i.Template, new Attribute[] { viewCategory, advanced });
			//calendar category
            C1CategoryAttribute calendarCategory = new C1CategoryAttribute("Calendar");
            // Placing CalendarHelper in the Calendar category groups it with Start and End. Its
            // own sub-properties get the visibility and converter attributes registered at the top
            // of this method.
            AddCustomAttributes((C1Scheduler i) => i.CalendarHelper, calendarCategory);
            
            // Start and End get a DateTimeEditor in the property window. Their text conversion
            // also falls under the converter registered for the whole DateTime type earlier in
            // this method.
            AddCustomAttributes((C1Scheduler i) => (object)i.Start, calendarCategory,
                PropertyValueEditor.CreateEditorAttribute(typeof(Common.DateTimeEditor)));
            AddCustomAttributes((C1Scheduler i) => (object)i.End, calendarCategory,
                PropertyValueEditor.CreateEditorAttribute(typeof(Common.DateTimeEditor)));
            // Header format strings carry only the category, so they are edited as plain text with
            // no editor or converter added here.
            AddCustomAttributes((C1Scheduler i) => i.DayViewDayHeaderFormat, calendarCategory);
            AddCustomAttributes((C1Scheduler i) => i.WeekViewDayHeaderFormat, calendarCategory);
            AddCustomAttributes((C1Scheduler i) => i.MonthViewDayHeaderMonthFormat, calendarCategory);
            AddCustomAttributes((C1Scheduler i) => i.MonthViewDayHeaderDayFormat, calendarCategory);
            AddCustomAttributes((C1Scheduler i) => i.MonthViewHeaderFormat, calendarCategory);


            #region C1Calendar
            // Year, Month and the selection members describe what the calendar is currently
            // showing, so they are kept out of the property grid like the scheduler's visual-state
            // members.
            AddCustomAttributes((C1Calendar i) => (object)i.Year, new BrowsableAttribute(false));
            AddCustomAttributes((C1Calendar i) => (object)i.Month, new BrowsableAttribute(false));
            AddCustomAttributes((C1Calendar i) => (object)i.SelectedDate, new BrowsableAttribute(false));
            AddCustomAttributes((C1Calendar i) => i.SelectedDates, new BrowsableAttribute(false));
            AddCustomAttributes((C1Calendar i) => i.BoldedDates, new BrowsableAttribute(false));

            // Theme on the calendar receives the same attribute instances as the scheduler's
            // Theme, so both appear in View, stay browsable and are serialized.
            AddCustomAttributes((C1Calendar i) => i.Theme, viewCategory, browsable,
                new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));

            // The panels, slot styles and templates of the calendar all get the View category and
            // Advanced state, as the scheduler's view styles do.
            AddCustomAttributes((C1Calendar i) => i.DaySlotStyle, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.DaysPanel, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.DaySlotTemplate, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.DaysOfWeekPanel, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.DayOfWeekSlotTemplate, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.DayOfWeekSlotStyle, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.MonthCalendarStyle, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.MonthSlotStyle, viewCategory, advanced);//style
            AddCustomAttributes((C1Calendar i) => i.MonthsPanel, viewCategory, advanced);//style
            // The calendar's Template ends the advanced View group, matching where the scheduler
            // places its Template.
            AddCustomAttributes((C1Calendar i) => i.Template, viewCategory, advanced);//style

            // The calendar exposes the same CalendarHelper, so the attributes registered for
            // CalendarHelper's own properties apply under both controls.
            AddCustomAttributes((C1Calendar i) => i.CalendarHelper, calendarCategory);
            // MinDate and MaxDate bound the calendar's range and use the same DateTimeEditor as
            // the scheduler's Start and End.
            AddCustomAttributes((C1Calendar i) => (object)i.MinDate, calendarCategory,
                PropertyValueEditor.CreateEditorAttribute(typeof(Common.DateTimeEditor)));
            AddCustomAttributes((C1Calendar i) => (object)i.MaxDate, calendarCategory,
                PropertyValueEditor.CreateEditorAttribute(typeof(Common.DateTimeEditor)));

            #endregion
        }
        #endregion
    }
}
