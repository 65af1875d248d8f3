using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The content of the recurrence dialog: its template edits the recurrence pattern that is its
    /// data context; OK closes the dialog with OK, Remove Recurrence takes the pattern away from the
    /// working copy and closes with OK, Cancel closes the dialog.
    /// </summary>
    [TemplatePart(Name = "PART_DialogOkButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogRemoveButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogCancelButton", Type = typeof(ButtonBase))]
    public class EditRecurrenceControl : Control
    {
        /// <summary>
        /// Creates the dialog content.
        /// </summary>
        public EditRecurrenceControl()
        {
            DefaultStyleKey = typeof(EditRecurrenceControl);
        }

        /// <summary>
        /// Hooks the buttons of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            EditAppointmentControl.Hook(this, "PART_DialogOkButton", delegate { EditAppointmentControl.CloseDialog(this, true); });
            EditAppointmentControl.Hook(this, "PART_DialogCancelButton", delegate { EditAppointmentControl.CloseDialog(this, false); });
            EditAppointmentControl.Hook(this, "PART_DialogRemoveButton", delegate
            {
                RecurrencePattern pattern = DataContext as RecurrencePattern;
                if (pattern != null && pattern.ParentAppointment != null)
                    pattern.ParentAppointment.ClearRecurrencePattern();
                EditAppointmentControl.CloseDialog(this, true);
            });
        }
    }
}
