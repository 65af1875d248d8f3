using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.Calendar
{
    /// <summary>
    /// Shows the days of the calendar's month, a week a row; picking one selects it.
    /// </summary>
    public class C1CalendarPresenter : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DaySlotPresenter();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DaySlotPresenter;
        }
    }

    /// <summary>
    /// One day of the month view; its content is the date.
    /// </summary>
    public class DaySlotPresenter : ListBoxItem
    {
    }

    /// <summary>
    /// Shows the names of the days of the week, from the calendar's first day of the week.
    /// </summary>
    public class DaysOfWeekPresenter : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DayOfWeekSlotPresenter();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is DayOfWeekSlotPresenter;
        }
    }

    /// <summary>
    /// The name of one day of the week.
    /// </summary>
    public class DayOfWeekSlotPresenter : ListBoxItem
    {
    }

    /// <summary>
    /// Shows the week number of each row of the month view.
    /// </summary>
    public class WeekNumbersPresenter : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new WeekNumberSlotPresenter();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is WeekNumberSlotPresenter;
        }
    }

    /// <summary>
    /// The number of one week of the year.
    /// </summary>
    public class WeekNumberSlotPresenter : ListBoxItem
    {
    }
}
