/*
 * Shows one scheduler group's visual intervals as a grouped list and keeps that group's
 * VisualIntervalGroups in step with the generated containers. AttachSchedulerEvents copies the
 * scheduler's group descriptions and group styles onto the group's paged view, binds the item and
 * panel templates, updates the selection and subscribes to container-generation and
 * collection-change events. DetachFromScheduler undoes each of these steps and disposes the built
 * groups. The _isCleanup flag makes the status handler and nested detach calls return early during
 * teardown. _initialized stops a detach from running before any attach has found a group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Control for showing and editing groups and their appointments.
	/// </summary>
	public class C1SchedulerPresenter : VisualIntervalsPresenter, ICollectionChangedListener
	{
		#region Private Fields

		/// <summary>
		/// True only while DetachFromScheduler runs; it is reset at the end of that method.
		/// </summary>
		private bool _isCleanup;
		/// <summary>
		/// Set when an attach finds a SchedulerGroup and never cleared here, so every later detach
		/// does its cleanup.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Listens to SchedulerGroup.VisualIntervals; it is created on attach and disconnected and
		/// nulled on detach.
		/// </summary>
		WeakCollectionChangedListener _listener;
		#endregion

		#region Properties

		#endregion

		#region Generics

		#endregion

		#region Object model

		protected override void  AttachSchedulerEvents()
		{
			if (SchedulerGroup != null)
			{
				_initialized = true;

				PagedCollectionView view = SchedulerGroup.VisualIntervalsView;
				// Clearing first keeps descriptions from an earlier attach from stacking with the
				// copies added below.
				view.GroupDescriptions.Clear();
				view.Refresh();

				if (Scheduler.VisualIntervalGroupDescriptions != null)
				{
					foreach (VisualIntervalGroupDescription source in Scheduler.VisualIntervalGroupDescriptions)
					{
						// A new description carrying only PropertyName; its setter resolves the
						// property chain and throws on an unknown segment.
						VisualIntervalGroupDescription newDesc = new VisualIntervalGroupDescription();
						newDesc.PropertyName = source.PropertyName;
						view.GroupDescriptions.Add(newDesc);
					}
				}

				GroupStyle.Clear();
				if (Scheduler.VisualIntervalGroupStyles != null)
				{
					foreach (GroupStyle style in Scheduler.VisualIntervalGroupStyles)
					{
						GroupStyle.Add(style);
					}
				}

				// Assigned after grouping is set up, so containers are generated for the grouped
				// view.
				ItemsSource = view;

				//assign bindings
				if (ItemTemplateSelector == null)
				{
					// Bound only when no ItemTemplateSelector is set, so an existing selector is
					// not overridden by a bound template.
					Binding binding = new Binding { Source = Scheduler, Path = new PropertyPath("VisualIntervalTemplate"), Mode = BindingMode.OneWay };
					SetBinding(ItemsControl.ItemTemplateProperty, binding);
				}
				{
					// The bare block means the panel binding applies whether or not a selector
					// exists.
					Binding binding = new Binding { Source = Scheduler, Path = new PropertyPath("VisualIntervalPanel"), Mode = BindingMode.OneWay };
					SetBinding(GroupedListBox.PanelTemplateProperty, binding);
				}
			}
			// The base call runs even without a group; the selection and subscriptions below
			// require one.
			base.AttachSchedulerEvents();
			if (SchedulerGroup != null)
			{

				UpdateSelection();

				_listener = WeakCollectionChangedListener.CreateIfNecessary(SchedulerGroup.VisualIntervals, this);
				// Each status change can rebuild VisualIntervalGroups; see
				// ItemContainerGenerator_StatusChanged.
				this.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
			}
		}

		protected override void DetachFromScheduler(C1Scheduler scheduler)
		{
			// A nested detach triggered during cleanup, or a detach before any attach, does
			// nothing.
			if (_isCleanup || !_initialized)
			{
				return;
			}
			_isCleanup = true;

			if (ItemContainerGenerator != null)
			{
				ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
			}

			base.DetachFromScheduler(scheduler);

			// Removes the bindings that attach set.
			ClearValue(ItemsControl.ItemTemplateProperty);
			ClearValue(GroupedListBox.PanelTemplateProperty);
			ClearValue(Selector.SelectedItemProperty);

			if (_listener != null)
			{
				_listener.Disconnect();
				_listener = null;
			}

			//clear collection view groups
			//clear changed groups
			SchedulerGroupItem groupItem = DataContext as SchedulerGroupItem;
			// Uses the current DataContext rather than SchedulerGroup, so it cleans the group item
			// the presenter is bound to right now.
			if (groupItem != null)
			{
				groupItem.VisualIntervalsView.GroupDescriptions.Clear();
				groupItem.VisualIntervalsView.Refresh();
			}

			// Cleared after the descriptions are removed, so the view is already ungrouped when it
			// is released.
			ItemsSource = null;

			if (groupItem != null)
			{
				VisualIntervalCollection grps = groupItem.VisualIntervalGroups;
				grps.BeginUpdate();
				for (int i = grps.Count - 1; i >= 0; i--)
				{
					grps[i].Dispose();
				}
				grps.Clear();
				grps.EndUpdate();
			}

			// Cleared so a detach after the next attach can run.
			_isCleanup = false;
		}

		void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
		{
			if (_isCleanup || Scheduler == null)
			{
				return;
			}
			ItemContainerGenerator generator = sender as ItemContainerGenerator;
			if (generator != null)
			{
				if (SchedulerGroup != null)
				{
					// The rebuild waits until containers exist, because AdjustGroupDataContext
					// looks up each top-level group's container.
					if (generator.Status == GeneratorStatus.ContainersGenerated)
					{
						if (View.Groups != null)
						{
							IList<object> viewGroups = (IList<object>)View.Groups;
							VisualIntervalCollection grps = SchedulerGroup.VisualIntervalGroups;
							grps.BeginUpdate();
							// The old groups are disposed before the list is cleared and refilled
							// from View.Groups.
							for (int i = grps.Count - 1; i >= 0; i--)
							{
								VisualInterval group = grps[i];
								if (group != null)
								{
									group.Dispose();
								}
							}
							grps.Clear();

							foreach (CollectionViewGroup viewGroup in viewGroups)
							{
								// Only top-level groups get the generator; the result is null for
								// a group with no intervals.
								VisualInterval visualGroup = AdjustGroupDataContext(viewGroup, ItemContainerGenerator);
								if (grps != null)
								{
									grps.Add(visualGroup);
								}
							}
							grps.EndUpdate();
						}
					}
				}
			}
		}
		/// <summary>
		/// For a selected group, adds the intervals returned for start..end to _selectedItems. It
		/// then makes the first entry whose times equal the scheduler's SelectedVisualInterval the
		/// SelectedItem.
		/// </summary>
		protected override void SelectItems(DateTime start, DateTime end)
		{
			if (Scheduler == null)
			{
				return;
			}

			if (SchedulerGroup != null)
			{
				if (SchedulerGroup.IsSelected)
				{
					List<VisualInterval> list = SchedulerGroup.VisualIntervals[start, end];
					int count = list.Count;
					for (int i = 0; i < count; i++)
					{
						_selectedItems.Add(list[i]);
					}
					// This count includes entries already in _selectedItems, not just those added
					// above.
					count = _selectedItems.Count;

					if (Scheduler.SelectedVisualInterval != null && count > 0)
					{
						DateTime selectedStart = Scheduler.SelectedVisualInterval.StartTime;
						DateTime selectedEnd = Scheduler.SelectedVisualInterval.EndTime;

						for (int i = 0; i < count; i++)
						{
							VisualInterval item = _selectedItems[i] as VisualInterval;
							if (item.StartTime == selectedStart && item.EndTime == selectedEnd)
							{
								SelectedItem = item;
								break;
							}
						}//for
					}//if (count > 0)
				}
			}
		}

		/// <summary>
		/// Get visual interval based on group.
		/// </summary>
		/// <param name="group">Group</param>
		/// <param name="generator">Container generator, or null for nested groups.</param>
		/// <returns>Select Visual interval.</returns>
		VisualInterval AdjustGroupDataContext(CollectionViewGroup group, ItemContainerGenerator generator)
		{
			IList<object> groupItems = (IList<object>)group.Items;
			int itemsCount = groupItems.Count;

			//re-create the list
			List<VisualInterval> visualIntervals = new List<VisualInterval>(groupItems.Count);

			//visual element
			FrameworkElement visual = null;
			if (generator != null)
			{
				// Nested groups have no container of their own, so this lookup is top-level only.
				visual = generator.ContainerFromItem(group) as FrameworkElement;
			}

			// Bottom-level groups hold intervals directly; higher levels hold subgroups, which are
			// turned into VisualIntervalGroups recursively and used as intervals.
			if (group.IsBottomLevel)
			{
				for (int i = 0; i < itemsCount; i++)
				{
					visualIntervals.Add((VisualInterval)groupItems[i]);
				}
			}
			else
			{
				for (int i = 0; i < itemsCount; i++)
				{
					VisualInterval item = AdjustGroupDataContext((CollectionViewGroup)groupItems[i], null);
					if (item != null)
					{
						visualIntervals.Add(item);
					}
				}
			}

			int visualIntervalsCount = visualIntervals.Count;

			if (visualIntervalsCount == 0)
			{
				// An empty group yields no VisualIntervalGroup, and its container's DataContext is
				// left as it was.
				return null;
			}

			// The span runs from the first item's start to the last item's end.
			DateTime startTime = visualIntervals[0].StartTime;
			DateTime endTime = visualIntervals[visualIntervalsCount - 1].EndTime;
			TimeSpan duration = endTime - startTime;

			if (Scheduler.ShowWorkTimeOnly)
			{
				if (duration.TotalDays < 1)
				{
					// Example: items 08:00–18:00 with a 09:00–17:00 work day give a 10 h duration;
					// the start is before 09:00 and the end is after 17:00. The group therefore
					// becomes midnight of that day plus one day.
					if (startTime.TimeOfDay <= Scheduler.CalendarHelper.StartDayTime && endTime.TimeOfDay >= Scheduler.CalendarHelper.EndDayTime)
					{
						startTime = new DateTime(startTime.Year, startTime.Month, startTime.Day);
						duration = TimeSpan.FromDays(1);
						endTime = startTime.AddDays(1);
					}
				}
			}

			VisualIntervalGroup visualGroup = new VisualIntervalGroup(Scheduler, SchedulerGroup, startTime, duration, group);
			VisualIntervalCollection collection = visualGroup.VisualIntervals;
			for (int i = 0; i < visualIntervalsCount; i++)
			{
				collection.Add(visualIntervals[i]);
			}

			if (visual != null)
			{
				// Both DataContext and, for content controls, Content are set, so templates see
				// the VisualIntervalGroup.
				visual.DataContext = visualGroup;
				ContentControl cc = visual as ContentControl;
				if (cc != null)
				{
					cc.Content = visualGroup;
				}
			}

			return visualGroup;
		}

		#endregion

		void ICollectionChangedListener.OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Events from any collection other than SelectedItems or the group's intervals are
			// ignored.
			if (sender != SelectedItems && (SchedulerGroup == null || sender != SchedulerGroup.VisualIntervals))
			{
				return;
			}

			if (Scheduler == null)
			{
				// With the scheduler gone, cleanup uses the previous scheduler.
				DetachFromScheduler(_prevScheduler);
				return;
			}

			if (SchedulerGroup != null && sender == SchedulerGroup.VisualIntervals)
			{
				UpdateSelection();
			}
			else
			{
				OnCollectionChanged(sender, e);
			}
		}
	}
}
