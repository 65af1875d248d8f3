using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Represents a <see cref="ListBox"/> used by an <see cref="C1CalendarItem"/> control.
    /// </summary>
    public class C1CalendarItemPresenter : ListBox
    {
        /// <summary>
        /// Cached parent calendar. DetachFromCalendar resets it to null.
        /// </summary>
        private C1CalendarItem _prevCalendar;

        /// <summary>
        /// Creates a new instance of the <see cref="C1CalendarItemPresenter"/>.
        /// </summary>
        public C1CalendarItemPresenter()
        {
            DefaultStyleKey = typeof(C1CalendarItemPresenter);
        }

        /// <summary>
        /// Gets the parent <see cref="C1CalendarItem"/> control.
        /// </summary>
        public C1CalendarItem Calendar
        {
            // The lookup walks the visual tree only while no calendar is cached. Each access
            // registers this presenter with the calendar.
            get
            {
                if (_prevCalendar == null)
                    _prevCalendar = (C1CalendarItem)VTreeHelper.GetParentOfType(this, typeof(C1CalendarItem));
                if (_prevCalendar != null)
                    _prevCalendar._presenter = this;
                return _prevCalendar;
            }
        }
        
        /// <summary>
        /// Creates or identifies the element used to display the given item.
        /// </summary>
        /// <returns>Always returns a <see cref="DaySlotPresenter"/>.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each DaySlot item is shown in a DaySlotPresenter.
            return new DaySlotPresenter();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code 
        /// or internal processes (such as a rebuilding layout pass) call ApplyTemplate.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            AttachToCalendar(Calendar);
        }

        private void AttachToCalendar(C1CalendarItem calendar)
        {
            // All settings from any previous calendar are cleared before the new one is attached,
            // so nothing carries over.
            DetachFromCalendar(_prevCalendar);

            _prevCalendar = calendar;

            if (calendar != null)
            {
                var c1Calendar = calendar.C1Calendar;

                ItemsSource = calendar.DaySlots;
                // Extended selection is used only when the calendar allows more than one
                // selection; otherwise the Single mode set by DetachFromCalendar remains.
                if (c1Calendar != null && c1Calendar.MaxSelectionCount > 1)
                    SelectionMode = SelectionMode.Extended;
                // One-way bindings with the calendar as source keep the template, panel and
                // container style in step with the calendar's properties.
                SetUpBinding(calendar, "DaySlotTemplate", ItemTemplateProperty);
                SetUpBinding(calendar, "DaysPanel", ItemsPanelProperty);
                SetUpBinding(calendar, "DaySlotStyle", ItemContainerStyleProperty);
            }
        }

        /// <summary>
        /// Sets the focus to the day specified.
        /// </summary>
        /// <param name="day">The <see cref="DateTime"/> specifying the day to be focused on.</param>
        /// <returns>Returns true if successful; otherwise, false.</returns>
        internal bool SetFocusToDay(DateTime day)
        {
            // Returns true whenever month and year match, even if no slot was found or no
            // container has been generated. Dates are compared exactly, so the time part must
            // match too.
            if (Calendar.Month == day.Month && Calendar.Year == day.Year)
            {
                foreach (DaySlot ds in Items)
                {
                    if (ds.Date != null)
                    {
                        if (ds.Date.Value == day)
                        {
                            var slot = ItemContainerGenerator.ContainerFromItem(ds) as DaySlotPresenter;
                            if (slot != null)
                                slot.Focus();
                        }
                    }
                }
                return true;
            }
            return false;
        }

        internal void DetachFromCalendar(C1CalendarItem calendar)
        {
            _prevCalendar = null;
            ItemsSource = null;
            SelectionMode = SelectionMode.Single;
            ClearValue(ItemTemplateProperty);
            ClearValue(ItemsPanelProperty);
            ClearValue(ItemContainerStyleProperty);
        }

        private void SetUpBinding(C1CalendarItem calendar, string path, DependencyProperty targProp)
        {
            Binding bind = new Binding(path);
            bind.Mode = BindingMode.OneWay;
            bind.Source = calendar;
            BindingOperations.SetBinding(this, targProp, bind);
        }
    }
}
