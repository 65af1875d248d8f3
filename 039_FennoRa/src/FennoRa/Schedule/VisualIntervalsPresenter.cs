/*
 * Lists one scheduler group's visual time intervals in VisualIntervalPresenter containers and
 * keeps list selection and the scheduler's selected date-time range in step in both directions.
 * Applying the template detaches from the scheduler recorded last time, then attaches to the
 * current one, taking the SchedulerGroupItem from DataContext and subscribing to three scheduler
 * events. While the list has focus, its selection changes are pushed to the scheduler under the
 * _updatingSelection flag. A scheduler range change clears the selection of an unfocused list, and
 * in a focused list it selects the items that lie inside the range. A style change, or losing the
 * scheduler when visible groups change, unsubscribes everything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.Specialized;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    public class VisualIntervalsPresenter : GroupedListBox
    {
        #region OwnerProperty
        /// <summary>
        /// Set from SchedulerGroup.Owner when the list attaches to a scheduler.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.Register("Owner", typeof(BaseObject), typeof(VisualIntervalsPresenter), null);

        public BaseObject Owner
        {
            get { return (BaseObject)GetValue(OwnerProperty); }
            set { SetValue(OwnerProperty, value); }
        }

        internal SchedulerGroupItem SchedulerGroup { get; set; }

        /// <summary>
        /// Looked up again on every access by searching the parent chain, so it becomes null once
        /// the list leaves a scheduler's tree.
        /// </summary>
        public C1Scheduler Scheduler
        {
            get { return (C1Scheduler)this.GetParentOfType(typeof(C1Scheduler)); }
        }
        #endregion

        public VisualIntervalsPresenter()
        {
            DefaultStyleKey = typeof(VisualIntervalsPresenter);
            // Extended mode allows the range selections made in HandleItemSelection.
            SelectionMode = SelectionMode.Extended;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new VisualIntervalPresenter() { Owner = this };
        }

        /// <summary>
        /// The scheduler attached to last time, kept so its handlers can still be removed after
        /// Scheduler has become null.
        /// </summary>
        [CLSCompliant(false)]
        protected C1Scheduler _prevScheduler;

        #region public methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Detaching first prevents handlers from being added twice when the template is
            // applied again.
            DetachFromScheduler(_prevScheduler);
            AttachToScheduler();
        }
        #endregion

        #region protected methods
        protected override void SetItemIsSelected(ListBoxItem item, bool isSelected)
        {
            base.SetItemIsSelected(item, isSelected);
            VisualIntervalPresenter interval = item as VisualIntervalPresenter;
            // Mirrors the container's selection onto its VisualInterval; the item is expected to
            // be a VisualIntervalPresenter.
            interval.Interval.IsSelected = isSelected;
        }

        protected override bool IsAboutToDispose()
        {
            // The list counts as about to be disposed once it has loaded but is no longer under a
            // scheduler.
            return IsLoaded && Scheduler == null;
        }

        protected override void DetachEvents()
        {
            DetachFromScheduler(_prevScheduler);
            base.DetachEvents();
        }

        protected override void HandleItemSelection(ListBoxItem item, bool isMouseSelection)
        {
            if (Scheduler != null)
                SchedulerGroup.IsSelected = true;

            // A range selection is made when the group is selected and either Shift is held or the
            // left button is down for a selection that did not come from the mouse; otherwise only
            // the item is selected.
            if (SchedulerGroup.IsSelected && (KeyboardUtil.Shift || (_leftButtonDown && !isMouseSelection)))
            {
                MakeRangeSelection(item, true);
            }
            else
            {
                MakeSingleSelection(item);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Only a focused list writes to the scheduler, so selection changes in other groups do
            // not overwrite its selected interval.
            if (Scheduler != null && this.HasFocus())
            {
                SchedulerGroup.IsSelected = true;

                if (base.SelectedItem != null)
                    Scheduler.SelectedVisualInterval = (VisualInterval)base.SelectedItem;

                // The flag makes UpdateSelection ignore the SelectedDateTimeIntervalChanged event
                // that this push may raise.
                _updatingSelection = true;
                Scheduler.UpdateSelectedDateTimeInterval(_selectedItems);
                _updatingSelection = false;
            }
            base.OnSelectionChanged(e);
        }
        #endregion
        #region private methods

        protected void AttachToScheduler()
        {
            // The current scheduler is recorded even when it is null, so a later detach has
            // nothing to unsubscribe.
            _prevScheduler = Scheduler;

            if (Scheduler == null)
                return;

            SchedulerGroup = this.DataContext as SchedulerGroupItem;

            if (SchedulerGroup != null)
                Owner = SchedulerGroup.Owner;

            AttachSchedulerEvents();
        }

        protected virtual void AttachSchedulerEvents()
        {
            Scheduler.VisibleGroupItems.CollectionChanged += 
                new NotifyCollectionChangedEventHandler(VisibleGroupItems_CollectionChanged);
            Scheduler.StyleChanged += 
                new EventHandler<RoutedEventArgs>(Scheduler_StyleChanged);
            Scheduler.SelectedDateTimeIntervalChanged +=
                new EventHandler(Scheduler_SelectedDateTimeIntervalChanged);
        }

        /// <summary>
        /// Visible group changes can remove this list from the scheduler; when that happens, the
        /// handlers on the recorded scheduler are removed.
        /// </summary>
        private void VisibleGroupItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Scheduler == null)
                DetachFromScheduler(_prevScheduler);
        }

        /// <summary>
        /// Removing handlers with new delegate instances works because delegates compare equal by
        /// target and method. SchedulerGroup is cleared even when no scheduler is given.
        /// </summary>
        protected virtual void DetachFromScheduler(C1Scheduler scheduler)
        {
            SchedulerGroup = null;
            if (scheduler != null)
            {
                scheduler.VisibleGroupItems.CollectionChanged -= 
                    new NotifyCollectionChangedEventHandler(VisibleGroupItems_CollectionChanged);
                scheduler.StyleChanged -=
                    new EventHandler<RoutedEventArgs>(Scheduler_StyleChanged);
                scheduler.SelectedDateTimeIntervalChanged -=
                    new EventHandler(Scheduler_SelectedDateTimeIntervalChanged);
                base.DetachEvents();
                _prevScheduler = null;
            }
        }

        //update current selection due to scheduler's SelectedDateTimeInterval
        protected virtual void UpdateSelection()
        {
            if (_updatingSelection)
                return;

            // The time scale of the first item stands for the whole list.
            if (Items.Count > 0 && Items[0] != null && Scheduler != null)
            {
                DateTimeInterval src = Scheduler.SelectedDateTimeInterval;
                TimeSpan visualIntervalsTimeScale = ((VisualInterval)Items[0]).TimeScale;

                // Stops when there is no range or the group is not selected. It also stops for a
                // full-day range with no selected visual interval while the items span less than a
                // day, for example hourly slots.
                if (src == null || 
                    !SchedulerGroup.IsSelected ||
                    (Scheduler.SelectedVisualInterval == null && 
                        src.IsFullDay && visualIntervalsTimeScale.TotalDays < 1))
                    return;

                DateTime startNew = src.Start;
                DateTime endNew = src.End;

                //max visual interval TimeScale:

                TimeSpan maxTimeScale = endNew - startNew;

                // For a same-day range, maxTimeScale is its length; for example, 09:00 to 11:00
                // gives 2 hours. A full-day range gives one day. For 22:00 Monday to 02:00
                // Tuesday, the end-day part gives 2 hours, and the start-day value of one day is
                // not smaller, so the result stays 2 hours.
                if (src.IsFullDay)
                {
                    maxTimeScale = TimeSpan.FromDays(1);
                }
                else if (endNew.Date != startNew.Date)
                {
                    if (endNew != endNew.Date)
                        maxTimeScale = endNew - endNew.Date;

                    if (startNew != startNew.Date)
                    {
                        TimeSpan toTomorrow = startNew.AddDays(1) - startNew;

                        if (toTomorrow < maxTimeScale)
                            maxTimeScale = toTomorrow;
                    }
                }

                VisualInterval selected = Scheduler.SelectedVisualInterval;

                // Reselects when there is no selected interval, when these items are at least as
                // coarse as the selected one, or when the selected one is longer than
                // maxTimeScale. For example, hourly items with a 30-minute selection satisfy 1h >=
                // 30min, so the range is reselected.
                if (selected == null || visualIntervalsTimeScale >= selected.TimeScale || maxTimeScale < selected.TimeScale)
                {
                    SelectItems(startNew, endNew);
                }
            }
        }

        /// <summary>
        /// Adds every item lying wholly inside the range to _selectedItems. If the group is
        /// selected and the scheduler has a selected interval, the item with exactly its start and
        /// end becomes SelectedItem.
        /// </summary>
        protected virtual void SelectItems(DateTime start, DateTime end)
        {
            int count = Items.Count;

            for (int i = 0; i < count; i++)
            {
                VisualInterval visualInterval = Items[i] as VisualInterval;

                if (visualInterval != null && visualInterval.StartTime >= start && visualInterval.EndTime <= end)
                {
                    _selectedItems.Add(visualInterval);
                }
            }

            if (Scheduler.SelectedVisualInterval == null || !SchedulerGroup.IsSelected)
                return;

            DateTime start2 = Scheduler.SelectedVisualInterval.StartTime;
            DateTime end2 = Scheduler.SelectedVisualInterval.EndTime;

            count = _selectedItems.Count;

            for (int i = 0; i < count; i++)
            {
                VisualInterval visualInterval = _selectedItems[i] as VisualInterval;

                if (visualInterval.StartTime == start2 && visualInterval.EndTime == end2)
                {
                    SelectedItem = visualInterval;
                    return;
                }
            }
        }

        protected override void ClearSelection()
        {
            // Resets the interval's own IsSelected flag, which SetItemIsSelected maintains, before
            // the base clears the list selection.
            if (SelectedItem != null)
                ((VisualInterval)SelectedItem).IsSelected = false;
            base.ClearSelection();
        }

        private void Scheduler_StyleChanged(object sender, RoutedEventArgs e)
        {
            DetachFromScheduler(_prevScheduler);
        }

        /// <summary>
        /// An unfocused list drops its selection so that only the focused group shows the
        /// scheduler's range; a focused list recomputes its selection from the range.
        /// </summary>
        private void Scheduler_SelectedDateTimeIntervalChanged(object sender, EventArgs e)
        {
            if (!this.HasFocus())
            {
                ClearSelection();
            }
            else
            {
                UpdateSelection();
            }
        }
        #endregion

    }
}
