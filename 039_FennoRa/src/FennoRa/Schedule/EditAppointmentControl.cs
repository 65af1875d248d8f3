using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The content of the appointment dialog: its template edits the appointment that is its data
    /// context (the scheduler's working copy, whose Tag is the appointment being edited); Save
    /// closes the dialog with OK, Delete deletes the edited appointment, Cancel closes the dialog.
    /// </summary>
    [TemplatePart(Name = "PART_DialogSaveButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogDeleteButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogCancelButton", Type = typeof(ButtonBase))]
    public class EditAppointmentControl : Control
    {
        /// <summary>
        /// Creates the dialog content.
        /// </summary>
        public EditAppointmentControl()
        {
            DefaultStyleKey = typeof(EditAppointmentControl);
        }

        /// <summary>
        /// Hooks the buttons of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Hook(this, "PART_DialogSaveButton", delegate { CloseDialog(this, true); });
            Hook(this, "PART_DialogCancelButton", delegate { CloseDialog(this, false); });
            Hook(this, "PART_DialogDeleteButton", delegate
            {
                Appointment app = DataContext as Appointment;
                CloseDialog(this, false);
                if (app != null)
                    (app.Tag as Appointment ?? app).Delete();
            });
        }

        internal static void Hook(Control control, string part, RoutedEventHandler handler)
        {
            ButtonBase button = control.Template == null ? null : control.Template.FindName(part, control) as ButtonBase;
            if (button != null)
                button.Click += handler;
        }

        /// <summary>
        /// Closes the dialog window that shows the element, with OK or without a result.
        /// </summary>
        internal static void CloseDialog(DependencyObject element, bool ok)
        {
            C1Window window = VTreeHelper.GetParentOfType(element, typeof(C1Window)) as C1Window;
            if (window == null)
                return;
            if (ok)
                window.DialogResult = MessageBoxResult.OK;
            window.Close();
        }
    }
}
