/*
 * A list item that displays a DayOfWeekSlot. When its template is applied, it binds Foreground
 * one-way to the owning calendar's WeekendBrush for weekend days, or to the calendar's Foreground
 * otherwise.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace FennoRa.Schedule
{
    public class DayOfWeekSlotPresenter : ListBoxItem
    {
        public DayOfWeekSlotPresenter()
        {
            DefaultStyleKey = typeof(DayOfWeekSlotPresenter);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clearing first drops any earlier binding, so a reapplied template binds anew.
            // Content that is not a DayOfWeekSlot keeps the inherited foreground.
            this.ClearValue(ForegroundProperty);
            DayOfWeekSlot slot = DayOfWeekSlot;
            if (slot != null)
            {
                Binding binding;
                if (slot.IsWeekend)
                    binding = FennoRa.Extensions.From<C1Calendar>(new Binding(), slot.Owner.C1Calendar, x => x.WeekendBrush, null);
                else
                    binding = FennoRa.Extensions.From<C1Calendar>(new Binding(), slot.Owner.C1Calendar, x => x.Foreground, null);
                binding.Mode = BindingMode.OneWay;
                SetBinding(ForegroundProperty, binding);
            }
        }

        public DayOfWeekSlot DayOfWeekSlot
        {
            get { return Content as DayOfWeekSlot; }
        }
    }
}
