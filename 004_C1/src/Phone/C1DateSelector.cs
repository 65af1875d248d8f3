using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone
{
    /// <summary>
    /// Selects a date with three looping lists (day, month and year) that form one group: touching
    /// one list shows its neighbouring items and hides those of the others.
    /// </summary>
    [TemplatePart(Name = DayListName, Type = typeof(C1LoopingList))]
    [TemplatePart(Name = MonthListName, Type = typeof(C1LoopingList))]
    [TemplatePart(Name = YearListName, Type = typeof(C1LoopingList))]
    public class C1DateSelector : Control, ILoopingListGroupOwner
    {
        private const string DayListName = "DayList";
        private const string MonthListName = "MonthList";
        private const string YearListName = "YearList";

        private C1LoopingList _dayList, _monthList, _yearList;
        private readonly List<C1LoopingList> _group = new List<C1LoopingList>();
        private bool _updating;

        /// <summary>
        /// Identifies the <see cref="SelectedDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate",
            typeof(DateTime?), typeof(C1DateSelector), new PropertyMetadata(null, (s, e) => ((C1DateSelector)s).UpdateLists()));

        /// <summary>
        /// Identifies the <see cref="MinDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register("MinDate",
            typeof(DateTime), typeof(C1DateSelector), new PropertyMetadata(new DateTime(1900, 1, 1), (s, e) => ((C1DateSelector)s).FillLists()));

        /// <summary>
        /// Identifies the <see cref="MaxDate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register("MaxDate",
            typeof(DateTime), typeof(C1DateSelector), new PropertyMetadata(new DateTime(2099, 12, 31), (s, e) => ((C1DateSelector)s).FillLists()));

        public C1DateSelector()
        {
            DefaultStyleKey = typeof(C1DateSelector);
        }

        /// <summary>
        /// Gets or sets the selected date (its time of day is dropped).
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value.HasValue ? value.Value.Date : value); }
        }

        /// <summary>
        /// Gets or sets the first date that the year list offers.
        /// </summary>
        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the last date that the year list offers.
        /// </summary>
        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        /// <summary>
        /// Occurs when the user picks another date.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<DateTime?>> SelectedDateChanged;

        IList<C1LoopingList> ILoopingListGroupOwner.Group
        {
            get { return _group; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            foreach (var list in _group)
                list.SelectionChanged -= OnListSelectionChanged;
            _group.Clear();
            _dayList = GetTemplateChild(DayListName) as C1LoopingList;
            _monthList = GetTemplateChild(MonthListName) as C1LoopingList;
            _yearList = GetTemplateChild(YearListName) as C1LoopingList;
            foreach (var list in new[] { _dayList, _monthList, _yearList })
            {
                if (list == null) continue;
                list.GroupOwner = this;
                list.SelectionChanged += OnListSelectionChanged;
                _group.Add(list);
            }
            FillLists();
        }

        private void FillLists()
        {
            if (_dayList == null || _monthList == null || _yearList == null) return;
            _updating = true;
            _dayList.ItemsSource = Enumerable.Range(1, 31).ToList();
            _monthList.ItemsSource = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames.Take(12).ToList();
            _yearList.ItemsSource = Enumerable.Range(MinDate.Year, Math.Max(1, MaxDate.Year - MinDate.Year + 1)).ToList();
            _updating = false;
            UpdateLists();
        }

        private void UpdateLists()
        {
            if (_updating || _dayList == null || _monthList == null || _yearList == null) return;
            var date = SelectedDate ?? DateTime.Today;
            _updating = true;
            _dayList.SelectedIndex = date.Day - 1;
            _monthList.SelectedIndex = date.Month - 1;
            _yearList.SelectedIndex = Math.Min(Math.Max(date.Year - MinDate.Year, 0), _yearList.Items.Count - 1);
            _updating = false;
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_updating || _dayList.SelectedIndex < 0 || _monthList.SelectedIndex < 0 || _yearList.SelectedIndex < 0) return;
            int year = (int)_yearList.SelectedItem;
            int month = _monthList.SelectedIndex + 1;
            // a day past the month's end (the 31st in April) becomes its last day
            int day = Math.Min(_dayList.SelectedIndex + 1, DateTime.DaysInMonth(year, month));
            var date = new DateTime(year, month, day);
            if (date < MinDate.Date) date = MinDate.Date;
            if (date > MaxDate.Date) date = MaxDate.Date;
            var old = SelectedDate;
            if (old == date) return;
            SelectedDate = date;
            if (SelectedDateChanged != null)
                SelectedDateChanged(this, new PropertyChangedEventArgs<DateTime?> { OldValue = old, NewValue = date });
        }
    }
}
