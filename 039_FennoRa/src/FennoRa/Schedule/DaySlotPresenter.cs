using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Browser;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Specifies the visual container that represents a C1Calendar day.
    /// </summary>
    public class DaySlotPresenter : ListBoxItem
    {
        /// <summary>
        /// Defaults to true, so a presenter whose content is not a DaySlot counts as empty until
        /// OnContentChanged sets it.
        /// </summary>
        private static readonly DependencyProperty EmptyProperty = DependencyProperty.Register(
          "Empty", typeof(bool), typeof(DaySlotPresenter), new PropertyMetadata(true));

        private static readonly DependencyProperty DateProperty = DependencyProperty.Register(
          "Date", typeof(DateTime?), typeof(DaySlotPresenter), null);

        AutomationPeer _peer;
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and then reused. If the factory returns null, the base peer
            // is returned and the factory is tried again on the next call.
            if (_peer == null)
            {
                // This requires Content to be a DaySlot with an owner, because DaySlot is
                // dereferenced without a null check.
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(DaySlotPresenter), this.DaySlot.Owner.C1Calendar);
            }

            if (_peer == null)
            {
                return base.OnCreateAutomationPeer();
            }

            return _peer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DaySlotPresenter"/> class.
        /// </summary>
        public DaySlotPresenter()
        {
            DefaultStyleKey = typeof(DaySlotPresenter);

            // The foreground brush depends on IsEnabled, so the template logic is re-run to switch
            // to or from the disabled brush.
            this.IsEnabledChanged += (o, e) =>
            {
                OnApplyTemplate();
            };
        }

        /// <summary>
        /// Gets a value indicating whether this slot falls beyond Minimum or Maximum of a calendar.
        /// </summary>
        public bool Empty
        {
            get { return (bool)GetValue(EmptyProperty); }
        }

        /// <summary>
        /// Gets the represented slot.
        /// </summary>
        public DaySlot DaySlot
        {
            get { return Content as DaySlot; }
        }

        /// <summary>
        /// Gets the slot date.
        /// </summary>
        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
        }

        /// <summary>
        /// This method is invoked whenever the Content property of ContentControl changes.
        /// </summary>
        /// <param name="oldContent">The old value of the Content property.</param>
        /// <param name="newContent">The new value of the Content property.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            var daySlot = newContent as DaySlot;
            if (daySlot != null)
            {
                // The presenter's IsEnabled follows the slot's IsEnabled. When the content is not
                // a DaySlot, the local value is cleared so the default applies.
                var bnd = new Binding().From(daySlot, x => x.IsEnabled);
                SetBinding(IsEnabledProperty, bnd);
            }
            else
            {
                ClearValue(IsEnabledProperty);
            }

            SetValue(EmptyProperty, daySlot == null || daySlot.Empty);
            SetValue(DateProperty, daySlot == null ? (DateTime?)null : daySlot.Date);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Cleared first so that, without a DaySlot, the foreground falls back to the style or
            // inherited value instead of keeping an old binding.
            ClearValue(ForegroundProperty);

            var daySlot = DaySlot;
            if (daySlot != null)
            {
                Binding bnd;
                // The order sets the priority: disabled beats adjacent month, which beats weekend.
                // For example, a disabled Saturday uses DisabledDayBrush.
                if (!daySlot.IsEnabled)
                {
                    bnd = new Binding().From(daySlot.Owner.C1Calendar, x => x.DisabledDayBrush);
                }
                else if (daySlot.IsAdjacent)
                {
                    bnd = new Binding().From(daySlot.Owner.C1Calendar, x => x.AdjacentMonthDayBrush);
                }
                else if (daySlot.IsWeekend)
                {
                    bnd = new Binding().From(daySlot.Owner.C1Calendar, x => x.WeekendBrush);
                }
                else
                {
                    bnd = new Binding().From(daySlot.Owner.C1Calendar, x => x.Foreground);
                }

                bnd.Mode = BindingMode.OneWay;
                SetBinding(ForegroundProperty, bnd);
            }
        }

        /// <summary>
        /// Called when the <see cref="UIElement.KeyDown"/> event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!e.Handled)
            {
                // This assumes the content is a DaySlot; DaySlot is not checked for null here.
                DaySlot.Owner.C1Calendar.HandleKeyboardSelection(DaySlot, e);
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when the left mouse button is pressed over this day; passes the slot date to the calendar.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            DaySlot daySlot = DaySlot;
            // Slots beyond the calendar's Minimum or Maximum ignore clicks. Only a non-empty
            // slot's Date is read.
            if (daySlot != null && !daySlot.Empty)
            {
                daySlot.Owner.C1Calendar.DoMouseLeftButtonDown(daySlot.Date.Value, 1);
            }

            base.OnMouseLeftButtonDown(e);
        }
    }
}
