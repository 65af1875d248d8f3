/*
 * Weekday headers of the enclosing C1CalendarItem. When its template is applied,
 * DaysOfWeekPresenter rebuilds seven DayOfWeekSlot items in the order the calendar item returns.
 * It binds its panel, item template and container style one-way to the item's DaysOfWeekPanel,
 * DayOfWeekSlotTemplate and DayOfWeekSlotStyle. Each DayOfWeekSlot supplies culture-based day
 * names and a weekend flag.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FennoRa.Schedule;
using System.Windows.Input;
using FennoRa;

namespace FennoRa.Schedule
{
    public class DaysOfWeekPresenter : ListBox
    {
        public DaysOfWeekPresenter()
        {
            DefaultStyleKey = typeof(DaysOfWeekPresenter);
            KeyboardNavigation.SetTabNavigation(this, KeyboardNavigationMode.Once);
        }

        /// <summary>
        /// Walks the visual parents on every read, without caching.
        /// </summary>
        private C1CalendarItem Calendar
        {
            get { return VTreeHelper.GetParentOfType(this, typeof(C1CalendarItem)) as C1CalendarItem; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clearing first stops a reapplied template from adding duplicates; with no enclosing
            // calendar item the list stays empty.
            Items.Clear();
            if (Calendar != null)
            {
                DayOfWeek[] order = Calendar.GetOrderedWeekDays();
                // Reads exactly seven entries from GetOrderedWeekDays, so a shorter array throws.
                for (int i = 0; i < 7; i++)
                {
                    Items.Add(new DayOfWeekSlot(order[i], Calendar));
                }

                C1CalendarItem owner = Calendar;
                BindingOperations.SetBinding(this, ItemsControl.ItemsPanelProperty, 
                    new Binding() { Source = owner, Path = new PropertyPath("DaysOfWeekPanel"), Mode = BindingMode.OneWay });
                BindingOperations.SetBinding(this, ItemsControl.ItemTemplateProperty, 
                    new Binding() { Source = owner, Path = new PropertyPath("DayOfWeekSlotTemplate"), Mode = BindingMode.OneWay });
                BindingOperations.SetBinding(this, ItemContainerStyleProperty, 
                    new Binding() { Source = owner, Path = new PropertyPath("DayOfWeekSlotStyle"), Mode = BindingMode.OneWay });
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DayOfWeekSlotPresenter();
        }
    }

    public class DayOfWeekSlot : DependencyObject
    {
        private CultureInfo _culture;

        internal DayOfWeekSlot(DayOfWeek dayOfWeek, C1CalendarItem owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            Owner = owner;
            DayOfWeek = dayOfWeek;
        }

        /// <summary>
        /// Caches the helper's culture once one is available. Until then it falls back to the
        /// current culture without caching it, so a helper culture that appears later is still
        /// picked up.
        /// </summary>
        CultureInfo Culture
        {
            get
            {
                if (_culture == null && Owner.CalendarHelper != null)
                    _culture = Owner.CalendarHelper.Culture;
                return _culture == null ? CultureInfo.CurrentCulture : _culture;
            }
        }

        public DayOfWeek DayOfWeek { get; private set; }

        public string DayShortName
        {
            get { return Culture.DateTimeFormat.GetAbbreviatedDayName(DayOfWeek); }
        }

        public string DayShortestName
        {
            // ShortestDayNames is indexed by the DayOfWeek value, where Sunday is 0.
            get { return Culture.DateTimeFormat.ShortestDayNames[(int)DayOfWeek]; }
        }

        public string DayFullName
        {
            get { return Culture.DateTimeFormat.GetDayName(DayOfWeek); }
        }

        public bool IsWeekend
        {
            get
            {
                CalendarHelper helper = Owner.CalendarHelper;
                // With a helper, a day is weekend when it is not in WorkDays; without one,
                // Saturday and Sunday are weekend.
                return helper != null ? !helper.WorkDays.Contains(DayOfWeek) : DayOfWeek == DayOfWeek.Saturday || DayOfWeek == DayOfWeek.Sunday;
            }
        }

        public C1CalendarItem Owner { get; private set; }
    }
}
