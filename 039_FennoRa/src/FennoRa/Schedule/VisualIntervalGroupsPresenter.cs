/*
 * Shows a scheduler group's visual interval groups and keeps them in step with the scheduler.
 * Attaching subscribes a listener to SchedulerGroup.VisualIntervalGroups; detaching drops it and
 * clears ItemsSource through C1BeginInvoke. Changes from that collection regenerate containers and
 * reapply the full-day selection, while other changes reach the base collection handling.
 */
using System.Collections.Specialized;
using System.Windows;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The VisualIntervalGroupsPresenter class represents the schedule part 
    /// integrated with C1Schedule component.
    /// </summary>
    public class VisualIntervalGroupsPresenter : VisualIntervalsPresenter, ICollectionChangedListener
    {
        /// <summary>
        /// Set at attach time; null when SchedulerGroup was null then, or after detaching.
        /// </summary>
        private WeakCollectionChangedListener _listener;

        #region Scheduler integration
        protected override void AttachSchedulerEvents()
        {
            if (SchedulerGroup != null)
            {
                VisualIntervalCollection col = SchedulerGroup.VisualIntervalGroups;
                _listener = WeakCollectionChangedListener.CreateIfNecessary(col, this);
            }
            base.AttachSchedulerEvents();
        }

        protected override void DetachFromScheduler(C1Scheduler scheduler)
        {
            if (SchedulerGroup != null && _listener != null)
            {
                _listener.Disconnect();
                _listener = null;
            }
            base.DetachFromScheduler(scheduler);
            if (scheduler != null)
            {
                // Runs only when a scheduler was actually passed in.
                this.C1BeginInvoke( 
                    () => 
                    {
                        ItemsSource = null;
                    });
            }
        }
        #endregion

        #region Selection

        protected override void UpdateSelection()
        {
            // Stops re-entry while a selection update is already running.
            if (_updatingSelection)
                return;
            if (Items.Count > 0)
            {
                DateTimeInterval si = Scheduler.SelectedDateTimeInterval;
                // Only a full-day selection on a selected group is mapped onto items; a null or
                // partial-day selection, or an unselected group, clears the selection.
                if (si != null && si.IsFullDay && SchedulerGroup.IsSelected)
                {
                    SelectItems( si.Start, si.End);
                }
                else
                {
                    ClearSelection();
                }
            }
        }
        #endregion

        void ICollectionChangedListener.OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A null Scheduler means the presenter is no longer attached, so the event triggers
            // detaching from the previous scheduler.
            if (Scheduler == null)
            {
                DetachFromScheduler(_prevScheduler);
                return;
            }
            if (SchedulerGroup != null && sender == SchedulerGroup.VisualIntervalGroups)
            {
                // Refreshes only when there is a non-null first item to regenerate.
                if (Items.Count > 0 && Items[0] != null)
                {
                    ItemContainerGenerator.Refresh();
                    UpdateSelection();
                }
            }
            else
            {
                OnCollectionChanged(sender, e);
            }
        }
    }
}
