/*
 * Handles the scheduler's routed commands and the windows they open. Each static handler finds the
 * owning C1Scheduler, either the command target itself or its nearest ancestor of that type, and
 * compares the command against known instances to call an instance method for navigation,
 * appointment editing and deletion, recurrence, list selection, view switching, reminders, or
 * import and export. Appointment editing works on a copy shown in a floating window tracked in
 * _appointmentWindows, and only an OK close copies the values back to the original. All reminders
 * share one window. The Loaded and Unloaded handlers attach and detach storage and event
 * subscriptions, guarded by _attached so this happens once per load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using C1.C1Schedule;
using FennoRa.Schedule.Resources;

namespace FennoRa.Schedule
{
	/// <summary>
	/// This control represents a C1Scheduler scheduler user interface guardian.
	/// </summary>
	public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
	{
		#region Commands

		/// <summary>
		/// Commands that take no parameter, or at most an optional BaseObject, are handled here. A
		/// target that is not a C1Scheduler must be a DependencyObject inside one. If no scheduler
		/// is found, or the command is not one of those listed, nothing happens.
		/// </summary>
		static void OnSimpleCommand(object target, ExecutedRoutedEventArgs args)
		{
			C1Scheduler sched = (target is C1Scheduler) ? (C1Scheduler)target : VTreeHelper.GetParentOfType((DependencyObject)target, typeof(C1Scheduler)) as C1Scheduler;
			if (sched == null)
				return;

			ICommand cmd = args.Command;
			if (cmd == DecrementStartTimeSmallCommand)
				sched.DecrementStartTimeSmall();
			else if (cmd == DecrementStartTimeLargeCommand)
				sched.DecrementStartTimeLarge();
			else if (cmd == IncrementStartTimeSmallCommand)
				sched.IncrementStartTimeSmall();
			else if (cmd == IncrementStartTimeLargeCommand)
				sched.IncrementStartTimeLarge();
			else if (cmd == NavigateToPreviousAppointmentCommand)
				sched.NavigateToPreviousAppointment(args.Parameter as BaseObject);
			else if (cmd == NavigateToNextAppointmentCommand)
				sched.NavigateToNextAppointment(args.Parameter as BaseObject);
			else if (cmd == ImportCommand)
				sched.Import();
		}

		static void OnCommand(object target, ExecutedRoutedEventArgs args)
		{
			C1Scheduler sched = (target is C1Scheduler) ? (C1Scheduler)target : VTreeHelper.GetParentOfType((DependencyObject)target, typeof(C1Scheduler)) as C1Scheduler;
			if (sched == null)
				return;
			ICommand cmd = args.Command;
			var param = args.Parameter;
			// The parameter is converted to double with the invariant culture, so "0.5" becomes
			// 0.5 whatever the UI culture is. A null return from TryConvertToType is treated as
			// success, and only then is the converted value used.
			if (cmd == SetRelativeStartTimeCommand)
			{
				if (param != null
					&& DataValueUtils.TryConvertToType(ref param, typeof(double), CultureInfo.InvariantCulture) == null)
					sched.SetRelativeStartTime((double)param);
			}
			else if (cmd == EditAppointmentDialogCommand)
			{
				Appointment app = param as Appointment;
				bool silent = false;
				if (app == null)
				{
					var rem = param as Reminder;
					if (rem != null)
					{
						app = rem.ParentAppointment;
						silent = true;
					}
					else
					{
						var reminders = param as IList;
						if (reminders != null)
						{
							// Every usable item in the list gets its own dialog. The method
							// returns after the loop even if nothing matched, so the context
							// fallback below does not apply to lists.
							foreach (var r in reminders)
							{
								app = r as Appointment;
								if (app == null)
								{
									rem = r as Reminder;
									if (rem != null)
									{
										app = rem.ParentAppointment;
										silent = true;
									}
								}
								if (app != null)
								{
									if (silent)
										sched.EditSilentAppointmentDialog(app);
									else
										sched.EditAppointmentDialog(app);
								}
							}
							return;
						}
					}

				}
				if (app == null)
					app = GetAppointmentFromContext(args.OriginalSource);


				if (app != null)
				{
					if (silent)
						sched.EditSilentAppointmentDialog(app);
					else
						sched.EditAppointmentDialog(app);
				}
			}
			else if (cmd == NewAppointmentDialogCommand)
				sched.NewAppointmentCommand(param);
			else if (cmd == DeleteAppointmentCommand)
			{
				// With no parameter the parameterless overload is used. A parameter that is an
				// Appointment, or an IList whose non-Appointment items are skipped, deletes those
				// specific appointments.
				if (param == null)
					sched.DeleteAppointment();
				else
				{
					//delete appointment or list of appointments
					var app = param as Appointment;
					if (app == null)
					{
						var coll = param as IList;
						if (coll != null)
						{
							foreach (var o in coll)
							{
								app = o as Appointment;
								if (app != null)
									sched.DeleteAppointment(app);
							}
							return;
						}
					}
					if (app != null)
					{
						sched.DeleteAppointment(app);
					}
				}
			}
			else if (cmd == EditRecurrenceDialogCommand)
			{
				Appointment app = null;

				// An element whose Appointment property or DataContext holds a single occurrence
				// or exception is switched to show the whole series instead. Its pending edit is
				// cancelled, and it is replaced by its ParentRecurrence. If its Tag holds the
				// original appointment, which is how edit dialogs mark their copies, it is
				// replaced by an editing copy of the original's master, with Tag set to that
				// master, following the same copy pattern as the appointment window.
				var element = param as Control;
				if (element != null)
				{
					var prop = element.GetType().GetProperty("Appointment", typeof(Appointment));
					if (prop != null)
					{
						//get appointment from Appointment dependency property and replace it if can
						app = prop.GetValue(element, null) as Appointment;
						if (app != null && (app.RecurrenceState == RecurrenceStateEnum.Occurrence || app.RecurrenceState == RecurrenceStateEnum.Exception))
						{
							app.CancelEdit();
							if (app.Tag != null && app.Tag is Appointment)
							{
								var temp = (app.Tag as Appointment).ParentRecurrence;
								app = app.ParentRecurrence;
								if (temp != null)
								{
									var copy = temp.Copy();
									copy.BeginEdit();
									copy.Tag = temp;
									app = copy;
								}
							}
							else
								app = app.ParentRecurrence;
							prop.SetValue(element, app, null);
						}
					}
					else
					{
						//get appointment from usual DataContext and replace it if can
						app = element.DataContext as Appointment;
						if (app != null && (app.RecurrenceState == RecurrenceStateEnum.Occurrence || app.RecurrenceState == RecurrenceStateEnum.Exception))
						{
							app.CancelEdit();
							if (app.Tag != null && app.Tag is Appointment)
							{
								var temp = (app.Tag as Appointment).ParentRecurrence;
								app = app.ParentRecurrence;
								if (temp != null)
								{
									var copy = temp.Copy();
									copy.BeginEdit();
									copy.Tag = temp;
									app = copy;
								}
							}
							else
								app = app.ParentRecurrence;
							element.DataContext = app;
						}
					}
				}
				// Fallback order: the appointment resolved from the element, then the parameter
				// itself, then the DataContext of the command source.
				app = app ?? param as Appointment ?? GetAppointmentFromContext(args.OriginalSource);
				sched.EditRecurrenceDialog(app);
			}
			else if (cmd == SelectFromListDialogCommand)
			{
				var p = param as IList;
				string promptText = null;
				Appointment app = null;

				// Expected parameter layout is [input IList, output IList, item Type, Appointment,
				// optional prompt string]. With fewer than four entries, or wrong types in the
				// first three, the command does nothing.
				if (p != null && p.Count >= 4)
				{
					var inCollection = p[0] as IList;
					if (inCollection != null)
					{
						var outCollection = p[1] as IList;
						if (outCollection != null)
						{
							var colType = p[2] as Type;
							if (colType != null)
							{
								if (p.Count >= 4)
									app = p[3] as Appointment;
								if (p.Count >= 5)
									promptText = p[4] as string;
								sched.SelectFromListDialog(inCollection, outCollection, colType, app, promptText);
								return;
							}
						}
					}
				}
			}
			else if (cmd == ExportCommand)
			{
				sched.Export(param);
			}
		}

		static void OnChangeStyleCommand(object target, ExecutedRoutedEventArgs args)
		{
			C1Scheduler sched = (target is C1Scheduler) ? (C1Scheduler)target : VTreeHelper.GetParentOfType((DependencyObject)target, typeof(C1Scheduler)) as C1Scheduler;
			if (sched != null)
				sched.OnChangeStyleCommand(args);
		}

		/// <summary>
		/// Handle the buttons visual groups tab
		/// </summary>
		/// <param name="args">The command arguments.</param>
		protected virtual void OnChangeStyleCommand(ExecutedRoutedEventArgs args)
		{
			// The starting date is the current selection unless the command comes from a button
			// bound to a VisualInterval, in which case that interval's start is used and its group
			// is marked selected.
			if (this.HasFocus())
				Focus();

			Button btn = args.OriginalSource as Button;
			DateTime date = SelectedDateTime;
			if (btn != null)
			{
				VisualInterval interval = ((FrameworkElement)btn).DataContext as VisualInterval;
				if (interval != null)
				{
					date = interval.StartTime;
					// synchronize the different (cached) views
					interval.OwnerGroup.IsSelected = true;
				}
			}

			// The parameter may be a Style object or the name of one of the five built-in view
			// styles. Any other value is looked up among theme resources, and newStyle stays null
			// if that lookup also fails.
			System.Windows.Style newStyle = args.Parameter as System.Windows.Style;
			if (newStyle == null)
			{
				switch ((string)args.Parameter)
				{
					case "OneDayStyle":
						newStyle = OneDayStyle;
						break;
					case "WeekStyle":
						newStyle = WeekStyle;
						break;
					case "WorkingWeekStyle":
						newStyle = WorkingWeekStyle;
						break;
					case "MonthStyle":
						newStyle = MonthStyle;
						break;
					case "TimeLineStyle":
						newStyle = TimeLineStyle;
						break;
				}
			}

			// extra: check themed resources
			if (newStyle == null)
				newStyle = schedulerResources.TryFindThemeResource(args.Parameter) as System.Windows.Style;

			// Handlers of BeforeViewChange can cancel the switch by setting Handled, or replace
			// the style or dates. Only the first entry of Dates is used, and the original date is
			// used when Dates is set to null.
			var evArgs = new BeforeViewChangeEventArgs();
			evArgs.Style = newStyle;
			evArgs.Dates = new DateTime[] { date };

			OnBeforeViewChange(evArgs);
			if (evArgs.Handled)
				return;

			ChangeStyle(evArgs.Style, evArgs.Dates != null ? evArgs.Dates[0] : date);
		}

		static void OnReminderCommand(object target, ExecutedRoutedEventArgs args)
		{
			C1Scheduler sched = (target is C1Scheduler) ? (C1Scheduler)target : VTreeHelper.GetParentOfType((DependencyObject)target, typeof(C1Scheduler)) as C1Scheduler;
			if (sched == null)
				return;

			ICommand cmd = args.Command;
			if (cmd == DismissCommand)
			{
				sched.Dismiss(args.Parameter);
			}
			else if (cmd == SnoozeCommand)
			{
				var coll = args.Parameter as IList;
				if (coll != null && coll.Count > 0)
				{
					var param = coll[0];
					if (DataValueUtils.TryConvertToType(ref param, typeof(TimeSpan), CultureInfo.InvariantCulture)
						== null)
					{
						if (coll.Count > 1)
							sched.Snooze((TimeSpan)param, coll[1]);
						else
							sched.Snooze((TimeSpan)param, null);
					}
				}
			}
		}
		#endregion


		#region Handlers
		private void Import()
		{
			Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
			dialog.Filter = "Xml (*.xml)|*.xml|iCal (*.ics)|*.ics|All Files (*.*)|*.*";
			dialog.Multiselect = true;
			dialog.FilterIndex = 1;
			// The format is chosen from the extension of FileName. Any extension other than .xml
			// or .ics keeps the XML default.
			if (dialog.ShowDialog() == true)
			{

				FileFormatEnum format = FileFormatEnum.XML;
				string ext = Path.GetExtension(dialog.FileName).ToLower();
				switch (ext)
				{
					case ".xml":
						format = FileFormatEnum.XML;
						break;
					case ".ics":
						format = FileFormatEnum.iCal;
						break;
				}

				try
				{
					using (var file = dialog.OpenFile())
					{
						DataStorage.Import(file, format);
					}
				}
				catch (FileNotFoundException ex)
				{
					ShowErrorMessage(ex.Message);
				}
				catch (Exception)
				{
					ShowErrorMessage(C1_Schedule_Exceptions.ImportError);
				}
			}
		}

		private void Export(object parameter)
		{
			Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
			dialog.DefaultExt = "xml";

			// A single appointment is wrapped in a list so that the collection overload exports
			// only it. A null or non-list parameter exports the whole storage.
			var app = parameter as Appointment;
			if (app != null)
				parameter = new List<Appointment> { app };
 
			dialog.Filter = "Xml (*.xml)|*.xml|iCal (*.ics)|*.ics";
			dialog.FilterIndex = 1;

			// Cancelling the dialog returns before any file is opened or written.
			if (dialog.ShowDialog() != true)
				return;

			FileFormatEnum format = FileFormatEnum.XML;
			string ext = string.Empty;

			string fileName = dialog.SafeFileName;
			int p = fileName.LastIndexOf(".");
			if (p > 0)
				ext = fileName.Substring(p).ToLower();

			// An explicit .xml or .ics extension decides the format. Otherwise the chosen filter
			// decides: index 1 is XML and index 2 is iCal.
			switch (ext)
			{
				case ".xml":
					format = FileFormatEnum.XML;
					break;
				case ".ics":
					format = FileFormatEnum.iCal;
					break;
				default:
					switch (dialog.FilterIndex)
					{
						case 1:
							format = FileFormatEnum.XML;
							if (!fileName.EndsWith(".xml"))
								fileName = fileName + ".xml";
							break;
						case 2:
							format = FileFormatEnum.iCal;
							if (!fileName.EndsWith(".ics"))
								fileName = fileName + ".ics";
							break;
					}
					break;
			}

			IList<Appointment> coll = parameter as IList<Appointment>;

			using (var file = dialog.OpenFile())
			{
				if (coll != null)
					_dataStorage.Export(file, coll, format);
				else
					_dataStorage.Export(file, format);
			}
		}

		private void ShowErrorMessage(string message)
		{
			C1MessageBox.Show(message, "C1Scheduler", C1MessageBoxButton.OK);
		}

		#endregion Handlers

		#region Support

		/// <summary>
		/// Returns the Appointment in the element's DataContext, unwrapping an IntervalAppointment.
		/// It returns null for non-FrameworkElements or any other context.
		/// </summary>
		private static Appointment GetAppointmentFromContext(object element)
		{
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null)
			{
				var ctx = fe.DataContext;
				Appointment app = ctx as Appointment;
				if (app == null)
				{
					var intervalApp = ctx as IntervalAppointment;
					if (intervalApp != null)
						app = intervalApp.Appointment;
				}
				return app;
			}
			return null;
		}

		private static VisualInterval GetIntervalFromContext(object element)
		{
			FrameworkElement fe = element as FrameworkElement;
			if (fe != null)
			{
				return fe.DataContext as VisualInterval;
			}
			return null;
		}

		private void ShiftStartTime(TimeSpan amount)
		{
			// A negative amount moves the visible start earlier.
			VisualStartTime += amount;
		}

		private void Snooze(TimeSpan delay, object parameter)
		{
			// With no parameter every active reminder is snoozed. The loop runs from the end, so
			// if the snooze removes a reminder from _activeReminders, the indices still to be
			// visited stay valid.
			if (parameter == null)
			{
				for (int i = _activeReminders.Count - 1; i >= 0; i--)
				{
					SnoozeReminder(_activeReminders[i], delay);
				}
				return;
			}

			Reminder rem = parameter as Reminder;
			if (rem != null)
			{
				SnoozeReminder(rem, delay);
				return;
			}

			var coll = parameter as IList;
			if (coll != null)
			{
				for (int i = coll.Count - 1; i >= 0; i--)
				{
					rem = coll[i] as Reminder;
					if (rem != null)
						SnoozeReminder(rem, delay);
				}
			}
		}

		private void Dismiss(object parameter)
		{
			// Same parameter rules and reverse walk as Snooze: null means all active reminders,
			// and otherwise a single Reminder or an IList of them is used.
			if (parameter == null)
			{
				for (int i = _activeReminders.Count - 1; i >= 0; i--)
				{
					DismissReminder(_activeReminders[i]);
				}
				return;
			}

			Reminder rem = parameter as Reminder;
			if (rem != null)
			{
				DismissReminder(rem);
				return;
			}

			var coll = parameter as IList;
			if (coll != null)
			{
				for (int i = coll.Count - 1; i >= 0; i--)
				{
					rem = coll[i] as Reminder;
					if (rem != null)
						DismissReminder(rem);
				}
			}
		}

		private void DismissReminder(Reminder rem)
		{
			// The reminder is cleared from the active list first, with the flag true for dismissal
			// where SnoozeReminder passes false, and only then is the reminder's own Dismiss
			// called.
			ClearActiveReminder(rem, true);
			rem.Dismiss();
		}

		private void SnoozeReminder(Reminder rem, TimeSpan delay)
		{
			ClearActiveReminder(rem, false);
			rem.Snooze(delay);
		}
		#endregion

		#region events of app and reminders
		private void _activeRemindersInternal_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The shared reminders window closes as soon as the last active reminder goes away.
			if (_activeRemindersInternal.Count == 0 && _remindersWindow != null)
				_remindersWindow.Close();
		}
		#endregion events of  app and reminders

		#region reminders

		private void ShowReminder(Reminder reminder)
		{
			//do not want to open window with reminders if frame is unloaded or disposed
			if (!IsLoaded || _isDisposed)
				return;
			ShowReminderWindow(reminder);
		}

		private void ShowReminderWindow(Reminder reminder)
		{
			// Only one reminders window exists per scheduler. Later reminders reuse it and just
			// update Tag and make it visible again.
			if (_remindersWindow != null)
			{
				_remindersWindow.Tag = reminder;
				_remindersWindow.Visibility = Visibility.Visible;
				return;
			}
			_remindersWindow = CreateC1Dialog();
			_remindersWindow.ShowMinimizeButton = true;
			_remindersWindow.MaxHeight = 500;
			_remindersWindow.MaxWidth = 800;
			_remindersWindow.ContentTemplate = ShowRemindersTemplate;
			// The window name combines the scheduler's Name with its hash code, so several
			// schedulers with the same Name get different window names.
			_remindersWindow.Name = Name + "Reminders"+GetHashCode();
			_remindersWindow.DataContext = this;
			_remindersWindow.ApplyTemplate();
			_remindersWindow.Tag = reminder;
			// wnd_Closed clears _remindersWindow, so the next reminder builds a fresh window.
			_remindersWindow.Closed += wnd_Closed;            
			_remindersWindow.Show();
		}
		#endregion reminders

		#region appointment windows

		bool CanShowAppointment()
		{
			return true;
		}
		private void EditAppointmentInternal(Appointment appointment)
		{
			if (appointment == null)
				return;
			
			EditAppointmentInternalWindow(appointment);
		}

		private void EditAppointmentInternalWindow(Appointment appointment)
		{
			// An appointment that already has an open window is not opened twice. That window is
			// restored from minimized and brought to the front.
			C1Window appWnd = FindAppointmentWindow(appointment);
			if (appWnd != null)
			{
				if (appWnd.WindowState == C1WindowState.Minimized)
					appWnd.WindowState = C1WindowState.Floating;
				appWnd.BringToFront();
				return;
			}

			// The dialog edits a copy in edit mode whose Tag holds the original. The original
			// stays untouched until appWindow_Closed sees an OK result.
			Appointment app = appointment.Copy();
			app.BeginEdit();
			app.Tag = appointment;
			
			appWnd = CreateAppointmentWindow();
			appWnd.DataContext = app;
			
			appWnd.Content = app;
			appWnd.ContentTemplate = EditAppointmentTemplate;
			appWnd.Closed += appWindow_Closed;
			_appointmentWindows.Add(appWnd);
			appWnd.Show();
		}

		private void PropagatePropsToDialog(FrameworkElement window)
		{
			// Dialogs use the scheduler's language when one is found, otherwise the current
			// culture, and they inherit its flow direction.
			XmlLanguage language = DateTimeUtils.GetLanguage(this);
			if (language != null)
				window.Language = language;
			else
				window.Language = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
			window.FlowDirection = FlowDirection;
		}

		private C1Window CreateAppointmentWindow()
		{
			C1Window appWindow = new C1Window();
			PropagatePropsToDialog(appWindow);
			// The size comes from Settings, which appWindow_Closed updates. A window closed at
			// 600x400 makes the next dialog open at 600x400.
			appWindow.MinHeight = Settings.AppointmentDialogMinSize.Height;
			appWindow.MinWidth = Settings.AppointmentDialogMinSize.Width;
			appWindow.Height = Settings.AppointmentDialogSize.Height;
			appWindow.Width = Settings.AppointmentDialogSize.Width;
			appWindow.CenterOnScreen();
			System.Windows.Style style = GetC1WindowStyle(Theme);
			if (style != null)
				appWindow.Style = style;
			return appWindow;
		}

		private void appWindow_Closed(object sender, EventArgs e)
		{
			C1Window win = sender as C1Window;

			//remember dialog size
			if (win.ActualHeight > 0 && win.ActualWidth > 0)
				Settings.AppointmentDialogSize = new Size(win.ActualWidth, win.ActualHeight);
			else if (win.Height > 0 && win.Width > 0)
				Settings.AppointmentDialogSize = new Size(win.Width, win.Height);

			Appointment app = (Appointment)win.Content;
			win.Closed -= appWindow_Closed;

			if (_appointmentWindows.Contains(win))
				_appointmentWindows.Remove(win);

			// On any result other than OK, the copy is mapped back to its original through Tag
			// before UserClosingAppointment is raised, so handlers see the stored appointment.
			if (win.DialogResult != MessageBoxResult.OK)
			{
				if (app != null && app.Tag is Appointment)
					app = app.Tag as Appointment;
				AppointmentActionEventArgs evArgs = new AppointmentActionEventArgs(app);
				OnUserClosingAppointment(evArgs);
			}
			else
			{
				if (app != null)
				{
					//Need to ignore next appChanged event for occurrence in case if there is specific dialog reaction to this event.
					if (app.RecurrenceState == RecurrenceStateEnum.Occurrence || app.RecurrenceState == RecurrenceStateEnum.Exception)
						_skipAppChangedEvent = true;
					
					// An appointment without an original in Tag was edited in place, so ending the
					// edit commits it.
					if (app.Tag == null || !(app.Tag is Appointment))
					{
						app.EndEdit();
					}
					else
					{
						Appointment editingApp = (Appointment)app.Tag;
						// The copy takes over the original's Tag, so it no longer references the
						// original when its values are copied back.
						app.Tag = editingApp.Tag;
						editingApp.BeginEdit();
						editingApp.CopyFrom(app, false);
						if (editingApp.IsRecurring)
							editingApp.SetDirty();

						AppointmentActionEventArgs evArgs = new AppointmentActionEventArgs(editingApp);
						OnBeforeAppointmentSave(evArgs);

						// A handled BeforeAppointmentSave discards the changes on the original and
						// returns without saving.
						if (evArgs.Handled)
						{
							editingApp.CancelEdit();
							_skipAppChangedEvent = false;
							return;
						}


						editingApp.EndEdit();
							
						// After an occurrence is saved, its series master is marked dirty and
						// committed, opening an edit on it first if none is active.
						if (editingApp.ParentRecurrence != null)
						{
							//Edit ParentRecurrence and turn off ignoring next appChanged event
							_skipAppChangedEvent = false;
							if (!editingApp.ParentRecurrence.IsEdit)
							{
								editingApp.ParentRecurrence.BeginEdit();
							}
							editingApp.ParentRecurrence.SetDirty();
							editingApp.ParentRecurrence.EndEdit();
						}

						//check to see if it already exists
						if (!_appCollection.Contains(editingApp))
						{
							//add normal appointment
							if (editingApp.RecurrenceState == RecurrenceStateEnum.NotRecurring || editingApp.RecurrenceState == RecurrenceStateEnum.Master)
								_appCollection.Add(editingApp);
						}
					}
					_skipAppChangedEvent = false;
				}
			}
		}

		private void CloseAppointmentForms(Appointment app)
		{
			C1Window win = FindAppointmentWindow(app);
			if (win != null)
			{
				// Close raises appWindow_Closed, which already removes the window, so this Remove
				// just finds nothing left.
				win.Close();
				_appointmentWindows.Remove(win);
			}
		}
		#endregion appointment windows

		#region child win events

		private void wnd_Closed(object sender, EventArgs e)
		{
			C1Window win = sender as C1Window;
			if (win == _remindersWindow)
			{
				_remindersWindow = null;
			}
			// The handler unsubscribes itself so the closed window keeps no reference back to the
			// scheduler.
			win.Closed -= wnd_Closed;
		}

		#endregion child win events

		#region windows stuff
		/// <summary>
		/// Find first appointment window corresponding to app provided
		/// </summary>
		/// <param name="app">Appointment</param>
		private C1Window FindAppointmentWindow(Appointment app)
		{
			foreach (C1Window win in _appointmentWindows)
			{
				Appointment windowAppointment = (Appointment)win.Content;
				// A window matches when the given appointment is either its editing copy or the
				// original stored in the copy's Tag, so callers may pass either one.
				if (windowAppointment == app || windowAppointment.Tag == app)
				{
					return win;
				}
			}
			return null;
		}
		#endregion windows stuff

		#region EventHandlers

		private void C1Scheduler_Loaded(object sender, RoutedEventArgs e)
		{
			LayoutUpdated += C1Scheduler_LayoutUpdated;

			// _attached makes the full setup run only once until an unload detaches it. Each
			// subscription is removed before it is added, so repeated runs never register a
			// handler twice.
			if (_attached == false)
			{
				_attached = true;
				AttachToStorage();
				_visibleDates.CollectionChanged -= _visibleDates_CollectionChanged;
				_visibleDates.CollectionChanged += _visibleDates_CollectionChanged;
				_activeRemindersInternal.CollectionChanged -= _activeRemindersInternal_CollectionChanged;
				_activeRemindersInternal.CollectionChanged += _activeRemindersInternal_CollectionChanged;
				CalendarHelper.PropertyChanged -= CalendarHelper_PropertyChanged;
				CalendarHelper.PropertyChanged += CalendarHelper_PropertyChanged;

				_appCollection.RefreshData(true);
				if (Theme == null)
					SetValue(ThemeProperty, C1SchedulerResources.DefaultTheme);

				// check that view was not set from xaml
				object style = ReadLocalValue(StyleProperty);
				// The default month view is applied only when no Style was set locally, for
				// example from XAML.
				if (style == null || style == DependencyProperty.UnsetValue)
				{
					// if no user style at Local Value, set default one
					Style = this.MonthStyle;
				}

				if (string.IsNullOrEmpty(_groupBy) || _groupItems.Count <= 1)
					UpdateGroups();

				EndUpdate();

				SynchScrollBarWithScheduler();

				// double click implementation
				AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(DoubleClickMouseLeftButtonDown), true);

			}
			else
				Dispatcher.BeginInvoke(() => EndUpdate());
		}

		private void C1Scheduler_Unloaded(object sender, RoutedEventArgs e)
		{
			LayoutUpdated -= C1Scheduler_LayoutUpdated;
			// The check is queued on the dispatcher, and teardown happens only if the control is
			// still outside the visual tree and not on a live page. A control that is just being
			// moved keeps its storage and subscriptions.
			Dispatcher.BeginInvoke(() =>
			{
				if (!PlatformIndependent.IsInVisualTree(this) && !this.IsInAlivePage())
				{
					_attached = false;

					RemoveHandler(MouseLeftButtonDownEvent,
					              new MouseButtonEventHandler(DoubleClickMouseLeftButtonDown));

					DetachFromStorage();
					_visibleDates.CollectionChanged -= _visibleDates_CollectionChanged;
					_activeRemindersInternal.CollectionChanged -= _activeRemindersInternal_CollectionChanged;
					CalendarHelper.PropertyChanged -= CalendarHelper_PropertyChanged;
					ClearWindows();
				}
			});
		}

		#endregion EventHandlers

		#region ctor
		private void Initialize()
		{
			if (Theme == null)
				SetValue(ThemeProperty, C1SchedulerResources.DefaultTheme);
			Unloaded += this.C1Scheduler_Unloaded;
		}

		#endregion ctor

		#region Appointments CRUD

		private void DoubleClickMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DateTime now = DateTime.Now;
			Point pos = e.GetPosition(this);

			// A double click is two presses within 400 ms and at most 2 pixels apart, since the
			// squared distance is compared with 4. For example, (10,10) then (11,11) after 300 ms
			// gives 1+1=2, which opens a new appointment dialog for the VisualInterval under the
			// pointer.
			if (now.Subtract(_lastTime).TotalMilliseconds <= 400)
			{
				double dx = _lastPos.X - pos.X;
				double dy = _lastPos.Y - pos.Y;
				if (dx * dx + dy * dy <= 4)
				{
					var fe = e.OriginalSource as FrameworkElement;
					if (fe != null)
					{
						var vi = fe.DataContext as VisualInterval;
						if (vi != null)
							NewAppointmentDialog(vi);
					}
					return;
				}
			}

			// Only a press that does not complete a double click becomes the reference for the
			// next one.
			_lastTime = now;
			_lastPos = pos;
		}
		#endregion Appointments CRUD

		#region properties

		internal bool IsLoaded { get { return _isLoaded; } }

		/// <summary>
		/// Reports the same _isLoaded flag as IsLoaded.
		/// </summary>
		internal bool IsInitialized { get { return _isLoaded; } }

		#endregion properties

	}
}
