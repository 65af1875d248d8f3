using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The content of the dialog that picks items (contacts, resources, categories) for an
    /// appointment: the dialog window's resources "SourceCollection", "TargetCollection" and
    /// "AllowMultipleSelection" give the items to pick from, the list to fill and whether more than
    /// one may be picked; OK writes the picked items to the target list.
    /// </summary>
    [TemplatePart(Name = "PART_Available", Type = typeof(ListBox))]
    [TemplatePart(Name = "PART_Selected", Type = typeof(ListBox))]
    [TemplatePart(Name = "PART_AddButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_RemoveButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogOkButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DialogCancelButton", Type = typeof(ButtonBase))]
    public class SelectFromListScene : Control
    {
        private ListBox _available;
        private ListBox _selected;

        /// <summary>
        /// Creates the dialog content.
        /// </summary>
        public SelectFromListScene()
        {
            DefaultStyleKey = typeof(SelectFromListScene);
        }

        /// <summary>
        /// Fills the lists and hooks the buttons of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _available = GetTemplateChild("PART_Available") as ListBox;
            _selected = GetTemplateChild("PART_Selected") as ListBox;
            IList source = TryFindResource("SourceCollection") as IList;
            IList target = TryFindResource("TargetCollection") as IList;
            bool multiple = !(TryFindResource("AllowMultipleSelection") is bool) || (bool)TryFindResource("AllowMultipleSelection");
            if (_available != null && source != null)
                _available.ItemsSource = source;
            if (_selected != null && target != null)
            {
                foreach (object item in target)
                    _selected.Items.Add(item);
            }
            EditAppointmentControl.Hook(this, "PART_AddButton", delegate
            {
                if (_available == null || _selected == null || _available.SelectedItem == null || _selected.Items.Contains(_available.SelectedItem))
                    return;
                if (!multiple)
                    _selected.Items.Clear();
                _selected.Items.Add(_available.SelectedItem);
            });
            EditAppointmentControl.Hook(this, "PART_RemoveButton", delegate
            {
                if (_selected != null && _selected.SelectedItem != null)
                    _selected.Items.Remove(_selected.SelectedItem);
            });
            EditAppointmentControl.Hook(this, "PART_DialogCancelButton", delegate { EditAppointmentControl.CloseDialog(this, false); });
            EditAppointmentControl.Hook(this, "PART_DialogOkButton", delegate
            {
                if (target != null && _selected != null)
                {
                    target.Clear();
                    foreach (object item in _selected.Items)
                        target.Add(item);
                }
                EditAppointmentControl.CloseDialog(this, true);
            });
        }
    }
}
