/*
 * Week-number column of the enclosing C1CalendarItem. It binds the item's WeekNumbers as
 * WeekNumberSlot items, each shown in a WeekNumberSlotPresenter. Clicking a non-empty slot passes
 * its date to the calendar's DoMouseLeftButtonDown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FennoRa.Schedule
{
    public class WeekNumbersPresenter : ListBox
    {
        public WeekNumbersPresenter()
        {
            DefaultStyleKey = typeof(WeekNumbersPresenter);
            KeyboardNavigation.SetTabNavigation(this, System.Windows.Input.KeyboardNavigationMode.Once);
        }

        private C1CalendarItem Calendar
        {
            get { return VTreeHelper.GetParentOfType(this, typeof(C1CalendarItem)) as C1CalendarItem; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Clears the previous source, so with no enclosing calendar item the list is empty.
            ClearValue(ItemsControl.ItemsSourceProperty);
            if (Calendar != null)
            {
                ItemsSource = Calendar.WeekNumbers;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WeekNumberSlotPresenter();
        }
    }

    public class WeekNumberSlot : DependencyObject
    {
        internal WeekNumberSlot(System.DateTime date, bool isEmpty, C1CalendarItem owner)
        {
            if (owner == null)
                throw new System.ArgumentNullException("owner");

            Owner = owner;
            CalendarHelper helper = owner.CalendarHelper;
            Date = date;
            // Uses the culture's calendar and week rule, with the helper's WeekStart as first day
            // of week.
            WeekNumber = helper.Culture.Calendar.GetWeekOfYear(date, helper.Culture.DateTimeFormat.CalendarWeekRule, helper.WeekStart);
            // A week numbered above 52 whose date seven days later falls in week 2 is shown as
            // week 1. For example, week 53 followed by week 2 becomes 1.
            if (WeekNumber > 52)
            {
                if (helper.Culture.Calendar.GetWeekOfYear(date.AddDays(7), helper.Culture.DateTimeFormat.CalendarWeekRule, helper.WeekStart) == 2)
                    WeekNumber = 1;
            }

            IsEmpty = isEmpty;
        }

        public System.DateTime Date { get; private set; }
        public int WeekNumber { get; private set; }
        public bool IsEmpty { get; private set; }
        public C1CalendarItem Owner { get; private set; }

        public override string ToString()
        {
            return WeekNumber.ToString();
        }
    }

    public class WeekNumberSlotPresenter : ListBoxItem
    {
        public WeekNumberSlotPresenter()
        {
            DefaultStyleKey = typeof(WeekNumberSlotPresenter);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            WeekNumberSlot wn = WeekNumberSlot;
            if (wn != null && !wn.IsEmpty)
                wn.Owner.C1Calendar.DoMouseLeftButtonDown(wn.Date, 7);
            base.OnMouseLeftButtonDown(e);
        }

        public WeekNumberSlot WeekNumberSlot
        {
            get { return Content as WeekNumberSlot; }
        }
    }
}
