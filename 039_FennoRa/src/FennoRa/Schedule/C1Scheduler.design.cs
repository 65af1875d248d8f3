namespace FennoRa.Schedule
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using C1.C1Schedule;
    using C1.Util.Localization;
    using FennoRa.Schedule.Resources;

    /// <summary>Represents an Office inspired control that enables you to create an easy-to-use Calendar / Scheduler.</summary>
    public partial class C1Scheduler : Control, ICoverPaneHost, IDisposable
    {
        #region dialogues

        /// <summary>
        /// Edit recurrence properties for appointment in seperate window
        /// </summary>
        /// <param name="appointment"></param>
        public void EditRecurrenceDialog(Appointment appointment)
        {
            if (appointment == null || !CanShowDialog())
            {
                return;
            }
            // The flag is true when the appointment does not recur yet, so the pattern fields
            // below are seeded from its start; it is read before the switch to the parent
            // recurrence so it reflects the appointment actually passed in.
            bool isRecurring = appointment.RecurrenceState == RecurrenceStateEnum.NotRecurring;
            // An occurrence is replaced by its series master, so the dialog always edits the
            // pattern of the whole series.
            if (appointment.ParentRecurrence != null)
                appointment = appointment.ParentRecurrence;
            // The dialog works on a copy so that Cancel leaves the real appointment untouched; Tag
            // keeps the real appointment so recur_Closed can write the result back.
            Appointment copiedApp = new Appointment();
            copiedApp.CopyFrom(appointment, true);
            copiedApp.Tag = appointment;
            // The copy gets the same parent collection as the original, presumably so the pattern
            // editor can resolve collection data for it.
            copiedApp.ParentCollection = appointment.ParentCollection;
            RecurrencePattern recPattern = copiedApp.GetRecurrencePattern();
            // The pattern takes its info from the storage.
            recPattern.Info = DataStorage.Info;
            DateTime start;
            if (isRecurring)
            {
                start = copiedApp.Start;
                DayOfWeek weekDay = appointment.Start.DayOfWeek;
                recPattern.DayOfWeekMask = DateTimeUtils.ToWeekDaysEnum(weekDay);
                recPattern.DayOfMonth = start.Day;
                recPattern.MonthOfYear = start.Month;
                // Counts how many times the start weekday occurs in the month up to the start day
                // to find which week instance it is. Example: a start on Wednesday the 17th in a
                // month whose 1st is a Monday passes Wednesdays on the 3rd and 10th, so ind
                // becomes 3 and the instance is the third Wednesday.
                int ind = 1;
                DateTime monthStart = new DateTime(start.Year, start.Month, 1);
                // The loop stops before DayOfMonth, so the start day itself is not counted; ind
                // starts at 1 to stand for it.
                for (int i = 1; i < recPattern.DayOfMonth; i++)
                {
                    if (monthStart.DayOfWeek == weekDay)
                        ind++;
                    monthStart = monthStart.AddDays(1);
                }
                // The cast relies on WeekOfMonthEnum values matching the counts 1 to 5 that this
                // loop can produce.
                recPattern.Instance = (WeekOfMonthEnum)ind;
            }
            C1Window c1dialog = this.CreateC1Dialog();
            c1dialog.Content = recPattern;
            c1dialog.MaxHeight = 480;
            c1dialog.MaxWidth = 640;
            c1dialog.MinHeight = 440;
            c1dialog.MinWidth = 560;
            // Tag holds the series master, not the copy; the copy is reached through the pattern's
            // ParentAppointment when the dialog closes.
            c1dialog.Tag = appointment;
            c1dialog.Header = C1_Schedule_EditRecurrence.Title;
            c1dialog.ContentTemplate = EditRecurrenceTemplate;
            // IsOld tells the template whether the appointment already recurred before the dialog
            // opened.
            c1dialog.Resources.Add("IsOld", !isRecurring);

            // Changes are applied only in the Closed handler, once the user confirms with OK.
            c1dialog.Closed += this.recur_Closed;
            c1dialog.ShowModal();
        }

        void recur_Closed(object sender, System.EventArgs e)
        {
            C1Window dialog = sender as C1Window;
            if (dialog != null && dialog.DialogResult == MessageBoxResult.OK)
            {
                RecurrencePattern pattern = dialog.Content as RecurrencePattern;
                if (pattern != null)
                {
                    // src is the working copy made in EditRecurrenceDialog; its Tag was set to the
                    // real appointment there.
                    Appointment src = pattern.ParentAppointment;
                    Appointment dest = src.Tag as Appointment;

                    if (dest != null)
                    {
                        // The copy's Tag is given back the real appointment's own Tag before the
                        // pattern is copied, presumably so CopyPatternFrom does not carry the back
                        // reference into dest.
                        src.Tag = dest.Tag;

                        dest.CopyPatternFrom(src);
                        // Start and duration come from the edited pattern only while dest still
                        // recurs; if the user removed recurrence, dest keeps its own times.
                        if (dest.IsRecurring)
                        {
                            dest.Duration = pattern.Duration;
                            dest.Start = pattern.StartTime;
                            pattern = dest.GetRecurrencePattern();
                            // Marking the new pattern dirty makes it count as changed.
                            pattern.SetDirty(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a dialog window to select the specified items for appointment from the dataSource collection.
        /// </summary>
        /// <param name="sourceList">IList descendat with source data for selection from.(storage list of resources / contacts / categories)</param>
        /// <param name="targetList">Destination IList(appointment's list of resources / contacts / categories).</param>
        /// <param name="itemType">Type of selectable items.(<see cref="Contact"/> - for appointment contacts, <see cref="Resource"/> - for appointment resources, <see cref="Category"/> - for appointment categories)</param>
        /// <param name="app"><see cref="Appointment"/> to be selected items for.</param>
        /// <param name="windowTitle">Window title to be displayed.</param>
        public void SelectFromListDialog(IList sourceList, IList targetList, Type itemType, Appointment app, string windowTitle)
        {
            // The Settings flags for editing and multi-selection apply only to the three known
            // item types; any other type allows both.
            if (itemType == typeof(Contact))
            {
                SelectFromListDialog(sourceList, targetList, itemType, app, windowTitle, Settings.AllowContactsEditing, Settings.AllowContactsMultiSelection);
            }
            else if (itemType == typeof(Resource))
            {
                SelectFromListDialog(sourceList, targetList, itemType, app, windowTitle, Settings.AllowResourcesEditing, Settings.AllowResourcesMultiSelection);
            }
            else if (itemType == typeof(Category))
            {
                SelectFromListDialog(sourceList, targetList, itemType, app, windowTitle, Settings.AllowCategoriesEditing, Settings.AllowCategoriesMultiSelection);
            }
            else
            {
                SelectFromListDialog(sourceList, targetList, itemType, app, windowTitle, true, true);
            }
        }

        /// <summary>
        /// Opens a dialog window to select the specified items for appointment from the dataSource collection.
        /// </summary>
        /// <param name="sourceList">IList descendat with source data for selection from.(storage list of resources / contacts / categories)</param>
        /// <param name="targetList">Destination IList(appointment's list of resources / contacts / categories).</param>
        /// <param name="itemType">Type of selectable items.(<see cref="Contact"/> - for appointment contacts, <see cref="Resource"/> - for appointment resources, <see cref="Category"/> - for appointment categories)</param>
        /// <param name="app"><see cref="Appointment"/> to be selected items for.</param>
        /// <param name="windowTitle">Window title to be displayed.</param>
        /// <param name="allowEdit">If allow editing of the source collection.</param>
        /// <param name="allowMultipleSelection">If allow multiple items selection.</param>
        public void SelectFromListDialog(IList sourceList, IList targetList, Type itemType, Appointment app, string windowTitle, bool allowEdit, bool allowMultipleSelection)
        {
            if (!CanShowDialog())
            {
                return;
            }
            C1Window c1dialog = this.CreateC1Dialog();
            c1dialog.DataContext = this;
            c1dialog.ContentTemplate = SelectFromListTemplate;
            // The dialog template reads its data from these resource keys, so the key names must
            // match the ones used in SelectFromListTemplate.
            c1dialog.Resources.Add("SourceCollection", sourceList);
            c1dialog.Resources.Add("TargetCollection", targetList);
            c1dialog.Resources.Add("ItemType", itemType);
            c1dialog.Resources.Add("AllowEdit", allowEdit);
            c1dialog.Resources.Add("AllowMultipleSelection", allowMultipleSelection);
            // Only the three literal titles are replaced by localized headers; any other string is
            // shown as given.
            switch (windowTitle)
            {
                case "Resources":
                    c1dialog.Header = C1_Schedule_SelectFromListScene.Resources;
                    break;
                case "Contacts":
                    c1dialog.Header = C1_Schedule_SelectFromListScene.Contacts;
                    break;
                case "Categories":
                    c1dialog.Header = C1_Schedule_SelectFromListScene.Categories;
                    break;
                default:
                    c1dialog.Header = windowTitle;
                    break;
            }
            c1dialog.ShowModal();
        }
        /// <summary>
        /// Get a dialog window, initialize client area etc
        /// </summary>
        /// <returns></returns>
        private C1Window CreateC1Dialog()
        {
            C1Window win = new C1Window();

            // Props are propagated before the theme style is applied.
            this.PropagatePropsToDialog(win);

            Style st = this.GetC1WindowStyle(Theme);

            if (st != null)
            {
                win.Style = st;
            }

            win.ShowMaximizeButton = false;
            win.ShowMinimizeButton = false;
            win.IsResizable = false;
            // Every dialog is fixed in size and centered, without minimize or maximize buttons.
            win.CenterOnScreen();

            return win;
        }

        private bool CanShowDialog()
        {
            // Every dialog entry point calls this gate; it currently always allows the dialog.
            return true;
        }

        /// <summary>
        /// Opens the choice between one occurrence and the whole series; remove selects whether the
        /// result is handled as a delete or as an edit.
        /// </summary>
        private void ShowRecChoiceDialog(Appointment appointment, bool remove)
        {
            RecChoiceControl recUI = new RecChoiceControl(this, appointment, remove);
            C1Window dialog = this.CreateC1Dialog();
            dialog.Header = recUI.Title;
            dialog.Name = "RecChoice";
            dialog.Content = recUI;

            if (remove)
            {
                dialog.Closed += this.deleteChoice_Closed;
            }
            else
            {
                dialog.Closed += this.editChoice_Closed;
            }
            dialog.ShowModal();
        }

        void editChoice_Closed(object sender, System.EventArgs e)
        {
            C1Window win = sender as C1Window;
            // win is dereferenced without a null check, so this handler must only be attached to a
            // C1Window.
            if (win.DialogResult == MessageBoxResult.OK)
            {
                RecChoiceControl content = win.Content as RecChoiceControl;
                if (content != null)
                {
                    Appointment appointment = content.Appointment;
                    // Choosing the series edits the master appointment instead of the clicked
                    // occurrence.
                    if (!content.IsOccurrence)
                        appointment = appointment.ParentRecurrence;
                    this.EditAppointmentInternal(appointment);
                }
            }
        }

        void deleteChoice_Closed(object sender, System.EventArgs e)
        {
            C1Window win = sender as C1Window;
            if (win.DialogResult == MessageBoxResult.OK)
            {
                RecChoiceControl content = win.Content as RecChoiceControl;
                if (content != null)
                {
                    Appointment appointment = content.Appointment;
                    // Forms for the clicked appointment are closed before deleting.
                    this.CloseAppointmentForms(appointment);
                    if (!content.IsOccurrence)
                    {
                        appointment = appointment.ParentRecurrence;
                        // For a series delete, every open window tied to the series is closed,
                        // since they would show a deleted appointment.
                        CloseSeriesWindows(appointment);
                    }
                    appointment.Delete();
                }
            }
        }

        private void CloseSeriesWindows(Appointment app)
        {
            // Iterates backwards because matching windows are removed from the list inside the
            // loop.
            for (int i = _appointmentWindows.Count - 1; i >= 0; i--)
            {
                C1Window win = _appointmentWindows[i];
                // Every appointment window is assumed to hold an Appointment as Content; any other
                // content would throw here.
                Appointment content = (Appointment)win.Content;
                // looking for windows of appointments belonging to the same series
                if (content == app || content.Tag == app || content.ParentRecurrence == app ||
                   (content.Tag is Appointment && ((Appointment)content.Tag).ParentRecurrence == app))
                {
                    win.Close();
                    _appointmentWindows.Remove(win);
                }
            }
        }

        private void ClearWindows()
        {
            if (_remindersWindow != null)
            {
                _remindersWindow.Close();
                _remindersWindow = null;
            }
            // Closes from the end of the list; the whole list is cleared afterwards rather than
            // item by item.
            for (int i = _appointmentWindows.Count - 1; i >= 0; i--)
            {
                _appointmentWindows[i].Close();
            }
            _appointmentWindows.Clear();
        }

        /// <summary>
        /// Search Appointment in the _appointmentWindows collection.
        /// </summary>
        /// <param name="originalAppointment"></param>
        private Appointment FindAppointmentInAppointmentWindow(Appointment originalAppointment)
        {
            C1Window win = FindAppointmentWindow(originalAppointment);
            return win != null ? (Appointment)win.Content : null;
        }

        #endregion

        #region Drag'n'drop support

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "Microsoft recommendations")]
        protected override void OnDrop(DragEventArgs e)
        {
            IDataObject data = e.Data;
            // Only file drops are handled; other data is passed straight to the base handler.
            object fileData = data.GetData(DataFormats.FileDrop);

            if (fileData != null)
            {
                // Foreach file add it to the C1Scheduler
                FileInfo[] fis = (FileInfo[])fileData;
                foreach (FileInfo fi in fis)
                {
                    FileFormatEnum format;

                    // Files ending in .ics, in any letter case, are read as iCal; every other
                    // extension is tried as XML.
                    if (string.Equals(fi.Extension, ".ics", StringComparison.OrdinalIgnoreCase))
                    {
                        format = FileFormatEnum.iCal;
                    }
                    else
                    {
                        format = FileFormatEnum.XML;
                    }

                    // Each file is imported on its own, so one bad file shows an error but does
                    // not stop the rest from being imported.
                    try
                    {
                        using (Stream stream = fi.OpenRead())
                        {
                            DataStorage.Import(stream, format);
                        }

                        // The event is marked handled if any file imports successfully, even when
                        // others fail.
                        e.Handled = true;
                    }
                    catch
                    {
                        ShowErrorMessage(C1_Schedule_Exceptions.ImportError);
                    }
                }
            }

            // The base handler always runs, whether or not a file was imported.
            base.OnDrop(e);
        }
        #endregion

        #region DataSource events

        /// <summary> 
        /// Occurs when changes made to one of the DataStorage collections
        /// has been fully reflected in the storage underlying data source.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1Scheduler.DataSourceItemSynchronized",
            "Occurs when changes made to one of the DataStorage collections "
            + "has been fully reflected in the storage underlying data source.")]
        public event DataSourceItemSynchronizedEventHandler DataSourceItemSynchronized;

        /// <summary>
        /// Occurs when changes made to one of the DataStorage collections
        /// has been fully reflected in the storage underlying data source.
        /// </summary>
        /// <param name="e">The event arguments, contains information about event.</param>
        protected virtual void OnDataSourceItemSynchronized(ItemSynchronizedEventArgs e)
        {
            if (DataSourceItemSynchronized != null)
            {
                DataSourceItemSynchronized(this, e);
            }
        }

        // Forwards event from the DataStorage object
        void DataSourceItemSynchronized_EH(object sender, ItemSynchronizedEventArgs e)
        {
            OnDataSourceItemSynchronized(e);
        }

        #endregion

        #region View events
        /// <summary>
        /// Fired before the range of visible days or the view type is changed.
        /// </summary>
        [C1Category("UI")]
        [C1Description("C1Scheduler.BeforeViewChange",
            "Fired before the range of visible days or the view type is changed.")]
        public event EventHandler<BeforeViewChangeEventArgs> BeforeViewChange;

        /// <summary>
        /// Fired before the range of visible days or the view type is changed.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnBeforeViewChange(BeforeViewChangeEventArgs e)
        {
            if (BeforeViewChange != null)
            {
                BeforeViewChange(this, e);
            }
        }

        /// <summary> 
        /// Fired after the control style has been changed.
        /// </summary>
        [C1Category("UI")]
        [C1Description("C1Scheduler.StyleChanged",
            "Fired after the control style has been changed.")]
        public event EventHandler<RoutedEventArgs> StyleChanged;

        /// <summary>
        /// Fired after the control style has been changed.
        /// </summary>
        protected virtual void OnStyleChanged()
        {
            RoutedEventArgs e = new RoutedEventArgs();
            if (StyleChanged != null)
            {
                StyleChanged(this, e);
            }
        }
        #endregion

        #region Appointment events

        /// <summary>
        /// Fired before Appointment is resized by end-user.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.BeforeAppointmentResize",
            "Fired before Appointment is resized by end-user.")]
        public event EventHandler<AppointmentActionEventArgs> BeforeAppointmentResize;

        protected virtual void OnBeforeAppointmentResize(AppointmentActionEventArgs e)
        {
            if (BeforeAppointmentResize != null)
            {
                BeforeAppointmentResize(this, e);
            }
        }
        /// <summary>
        /// Fired before Appointment is dropped using drag-drop operation.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.BeforeAppointmentDrop",
        "Fired before Appointment is dropped.")]
        public event EventHandler<AppointmentActionEventArgs> BeforeAppointmentDrop;

        protected virtual void OnBeforeAppointmentDrop(AppointmentActionEventArgs e)
        {
            if (BeforeAppointmentDrop != null)
            {
                BeforeAppointmentDrop(this, e);
            }
        }

        /// <summary>
        /// Fired before Appointment is saved by end-user.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.BeforeAppointmentSave",
            "Fired before Appointment is saved by end-user.")]
        public event EventHandler<AppointmentActionEventArgs> BeforeAppointmentSave;

        protected virtual void OnBeforeAppointmentSave(AppointmentActionEventArgs e)
        {
            if (BeforeAppointmentSave != null)
            {
                BeforeAppointmentSave(this, e);
            }
        }

        /// <summary>
        /// Fires before Edit Appointment dialog appears on a screen
        /// for editing of an existent appointment.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.UserEditingAppointment",
            "Occurs before the Edit Appointment dialog will appear on a screen for editing of an existent appointment.")]
        public event EventHandler<AppointmentActionEventArgs> UserEditingAppointment;

        /// <summary>
        /// Fired before Edit Appointment dialog appears on a screen
        /// for editing of an existent appointment.
        /// </summary>
        protected virtual void OnUserEditingAppointment(AppointmentActionEventArgs e)
        {
            if (UserEditingAppointment != null)
            {
                UserEditingAppointment(this, e);
            }
        }
        /// <summary>
        /// Fires when user closes Edit Appointment dialog without saving.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.UserClosingAppointment",
            "Occurs when user closes Edit Appointment dialog without saving.")]
        public event EventHandler<AppointmentActionEventArgs> UserClosingAppointment;

        /// <summary>
        /// Fires when user closes Edit Appointment dialog without saving.
        /// </summary>
        protected virtual void OnUserClosingAppointment(AppointmentActionEventArgs e)
        {
            if (UserClosingAppointment != null)
            {
                UserClosingAppointment(this, e);
            }
        }
        /// <summary>
        /// Tells that Edit Appointment dialog is showing for adding a new appointment.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.UserAddingAppointment",
            "Occurs before the Edit Appointment dialog appears on a screen for adding a new appointment.")]
        public event EventHandler<AddingAppointmentEventArgs> UserAddingAppointment;

        /// <summary>
        /// Tells that Edit Appointment dialog is showing for adding a new appointment.
        /// </summary>
        protected virtual void OnUserAddingAppointment(AddingAppointmentEventArgs e)
        {
            if (UserAddingAppointment != null)
            {
                UserAddingAppointment(this, e);
            }
        }

        /// <summary>
        /// Fired before appointment is deleted.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.UserDeletingAppointment",
            "Occurs before the deleting an appointment by user.")]
        public event EventHandler<AppointmentActionEventArgs> UserDeletingAppointment;

        /// <summary>
        /// Fired before appointment is deleted.
        /// </summary>
        protected virtual void OnUserDeletingAppointment(AppointmentActionEventArgs e)
        {
            if (UserDeletingAppointment != null)
            {
                UserDeletingAppointment(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Designates that AppointmentAdded event happens when appointment is added.
        /// </summary>
        [C1Description("C1Scheduler.AppointmentAdded",
            "Occurs when appointment is added.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentActionEventArgs> AppointmentAdded;

        /// <summary>
        /// Raises AppointmentAdded event.
        /// </summary>
        protected virtual void OnAppointmentAdded(AppointmentActionEventArgs e)
        {
            if (AppointmentAdded != null)
            {
                AppointmentAdded(this, e);
            }
        }


        /// <summary>
        /// Designates that AppointmentDeleted happens when appointment is deleted.
        /// </summary>
        [C1Description("C1Scheduler.AppointmentDeleted", "Occurs when appointment is deleted.")]
        [C1Category("Appointment")]
        public event EventHandler<AppointmentActionEventArgs> AppointmentDeleted;

        /// <summary>
        /// Raises AppointmentDeleted event.
        /// </summary>
        protected virtual void OnAppointmentDeleted(AppointmentActionEventArgs e)
        {
            if (AppointmentDeleted != null)
            {
                AppointmentDeleted(this, e);
            }
        }


        /// <summary>
        /// Designates that AppointmentChanged happens when appointment is chanded.
        /// </summary>
        [C1Category("Appointment")]
        [C1Description("C1Scheduler.AppointmentChanged", "Occurs when appointment is changed.")]
        public event EventHandler<AppointmentActionEventArgs> AppointmentChanged;

        /// <summary>
        /// Raises AppointmentChanged event.
        /// </summary>
        protected virtual void OnAppointmentChanged(AppointmentActionEventArgs e)
        {
            if (AppointmentChanged != null)
            {
                AppointmentChanged(this, e);
            }
        }
    }
}
