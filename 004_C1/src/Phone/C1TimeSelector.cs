/*
 * A time-of-day picker control. Once the template supplies two looping lists, it fills them with
 * "00"–"23" and "00"–"59" and registers them as one group owned by this control. It then keeps
 * them in step with SelectedTime in both directions. A change to SelectedTime moves the lists
 * through UpdateLists; a user pick builds a TimeSpan from the two indices, writes it back and
 * raises SelectedTimeChanged. The _updating flag keeps each direction from acting on changes the
 * other one makes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone
{
    /// <summary>
    /// Selects a time of day with two looping lists (hours and minutes) that form one group.
    /// </summary>
    [TemplatePart(Name = HourListName, Type = typeof(C1LoopingList))]
    [TemplatePart(Name = MinuteListName, Type = typeof(C1LoopingList))]
    public class C1TimeSelector : Control, ILoopingListGroupOwner
    {
        private const string HourListName = "HourList";
        private const string MinuteListName = "MinuteList";

        private C1LoopingList _hourList, _minuteList;
        private readonly List<C1LoopingList> _group = new List<C1LoopingList>();
        /// <summary>
        /// True while this control sets list contents or indices itself, so OnListSelectionChanged
        /// ignores those changes and UpdateLists does not re-enter.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// Identifies the <see cref="SelectedTime"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime",
            typeof(TimeSpan?), typeof(C1TimeSelector), new PropertyMetadata(null, (s, e) => ((C1TimeSelector)s).UpdateLists()));

        public C1TimeSelector()
        {
            DefaultStyleKey = typeof(C1TimeSelector);
        }

        /// <summary>
        /// Gets or sets the selected time of day, to the minute.
        /// </summary>
        public TimeSpan? SelectedTime
        {
            get { return (TimeSpan?)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        /// <summary>
        /// Occurs when the user picks another time.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<TimeSpan?>> SelectedTimeChanged;

        IList<C1LoopingList> ILoopingListGroupOwner.Group
        {
            get { return _group; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the lists of a previous template so a re-applied template leaves no handlers
            // on them and raises no doubled events.
            foreach (var list in _group)
                list.SelectionChanged -= OnListSelectionChanged;
            _group.Clear();
            _hourList = GetTemplateChild(HourListName) as C1LoopingList;
            _minuteList = GetTemplateChild(MinuteListName) as C1LoopingList;
            if (_hourList == null || _minuteList == null) return;
            // Setting ItemsSource can move a list's selection; the flag stops those interim
            // indices from being written to SelectedTime.
            _updating = true;
            _hourList.ItemsSource = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToList();
            _minuteList.ItemsSource = Enumerable.Range(0, 60).Select(m => m.ToString("00")).ToList();
            _updating = false;
            foreach (var list in new[] { _hourList, _minuteList })
            {
                list.GroupOwner = this;
                list.SelectionChanged += OnListSelectionChanged;
                _group.Add(list);
            }
            UpdateLists();
        }

        private void UpdateLists()
        {
            if (_updating || _hourList == null || _minuteList == null) return;
            // A null SelectedTime shows the current time without setting the property. For
            // example, 14:37:20 selects index 14 and index 37, and the seconds are dropped.
            var time = SelectedTime ?? DateTime.Now.TimeOfDay;
            _updating = true;
            _hourList.SelectedIndex = time.Hours;
            _minuteList.SelectedIndex = time.Minutes;
            _updating = false;
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A negative index means a list has no selection yet, so no time is built.
            if (_updating || _hourList.SelectedIndex < 0 || _minuteList.SelectedIndex < 0) return;
            var time = new TimeSpan(_hourList.SelectedIndex, _minuteList.SelectedIndex, 0);
            var old = SelectedTime;
            // A nullable comparison with a null old value is false. So the first pick, for example
            // indices 9 and 5 giving 09:05, raises the event with OldValue null.
            if (old == time) return;
            SelectedTime = time;
            if (SelectedTimeChanged != null)
                SelectedTimeChanged(this, new PropertyChangedEventArgs<TimeSpan?> { OldValue = old, NewValue = time });
        }
    }
}
