/*
 * One day cell of a C1CalendarItem month. It holds a fixed date and day of week, flags derived
 * from them, and IsSelected, IsBolded and IsEnabled dependency properties that are publicly
 * readable but set only through internal setters. A slot without a date is a padding cell:
 * disabled, never today, adjacent or weekend, and shown as empty text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
    public class DaySlot : DependencyObject
    {
        private readonly CalendarHelper _helper;

        /// <summary>
        /// The day of week is taken from the date itself.
        /// </summary>
        internal DaySlot(DateTime date, C1CalendarItem owner) : this(date, date.DayOfWeek, owner) 
        {
        }

        // Date is empty
        internal DaySlot(DayOfWeek dayOfWeek, C1CalendarItem owner) : this(null, dayOfWeek, owner) 
        {
        }

        /// <summary>
        /// Throws when owner is null. IsToday and IsAdjacent are computed once here, so they do not
        /// follow a later change of day. For example, 31 January in an owner whose Month is 2 gives
        /// IsAdjacent true.
        /// </summary>
        private DaySlot(DateTime? date, DayOfWeek dayOfWeek, C1CalendarItem owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            Date = date;
            DayOfWeek = dayOfWeek;
            Owner = owner;

            if (date != null)
            {
                DateTime time = Date.Value.Date;
                IsToday = (time == DateTime.Today);
                IsAdjacent = (time.Month != owner.Month);
            }
            else
            {
                SetIsEnabled(false);
                IsToday = IsAdjacent = false;
            }
            _helper = owner.CalendarHelper;
        }

        #region DaySlot Properties

        #region Public

        public DateTime? Date { get; private set; }
        public DayOfWeek DayOfWeek { get; private set; }

        #endregion

        #region Internal

        public bool Empty
        {
            get
            {
                return Date == null;
            }
        }

        public bool IsWeekend
        {
            get
            {
                // A day counts as weekend when the helper's Info says it is not a working day; an
                // empty slot is never weekend.
                return Date == null ? false : !_helper.Info.IsWorkingDay(Date.Value);
            }
        }

        public bool IsAdjacent { get; private set; }

        public bool IsToday { get; private set; }

        #endregion

        #endregion


        #region IsSelected DependencyProperty

        /// <summary>
        /// Private and paired with a getter only, so it changes only through SetIsSelected.
        /// </summary>
        private static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(DaySlot),
            new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
        }

        internal void SetIsSelected(bool isSelected)
        {
            SetValue(IsSelectedProperty, isSelected);
        }

        #endregion // IsSelected DependencyProperty

        #region IsBolded DependencyProperty

        private static readonly DependencyProperty IsBoldedProperty =
            DependencyProperty.Register("IsBolded", typeof(bool), typeof(DaySlot),
            new PropertyMetadata(false));

        public bool IsBolded
        {
            get { return (bool)GetValue(IsBoldedProperty); }
        }

        internal void SetIsBolded(bool isBolded)
        {
            SetValue(IsBoldedProperty, isBolded);
        }

        #endregion // IsBolded DependencyProperty

        #region IsEnabled DependencyProperty

        /// <summary>
        /// Defaults to true; the constructor sets it false for empty slots.
        /// </summary>
        private static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(DaySlot),
            new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
        }

        internal void SetIsEnabled(bool isEnabled)
        {
            SetValue(IsEnabledProperty, isEnabled);
        }

        #endregion // IsEnabled DependencyProperty

        public C1CalendarItem Owner { get; private set; }

        public override string ToString()
        {
            // Two-digit day of month, so 5 March gives "05"; an empty slot gives an empty string.
            return Date == null ? "" : Date.Value.ToString("dd");
        }
    }
}
