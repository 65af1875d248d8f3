/*
 * Registers design-time metadata for the data grid filter controls by overriding the hook that the
 * base class's AttributeTable getter calls. The six filter controls appear in the toolbox only
 * when the host is not devenv.exe. The item, presenter and panel types are always hidden from it.
 * Every listed type also gets the shared feature attributes from the base class.
 */
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using FennoRa.Design;

namespace FennoRa.DataGrid.Filters.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        #region ** AttributeTableHook

        protected override void AttributeTableHook()
        {
            BasicBlendOnly<Filters.DataGridContentFilter>();
            BasicBlendOnly<Filters.DataGridFilterList>();
            BasicBlendOnly<Filters.DataGridComboBoxTextFilter>();
            BasicBlendOnly<Filters.DataGridMultiLineDateTimeFilter>();
            BasicBlendOnly<Filters.DataGridMultiLineNumericFilter>();
            BasicBlendOnly<Filters.DataGridMultiLineTextFilter>();

            NoBrowsable<DataGridFilterItem>();
            NoBrowsable<DataGridMultiLineCombinationsItem>();
            NoBrowsable<DataGridMultiLineDateTimeItem>();
            NoBrowsable<DataGridMultiLineFilter>();
            NoBrowsable<DataGridMultiLineItem>();
            NoBrowsable<DataGridMultiLineNumericItem>();
            NoBrowsable<DataGridMultiLineTextItem>();
            NoBrowsable<DataGridFilterRowHeaderPresenter>();
            NoBrowsable<DataGridFilterListPanel>();
        }
        #endregion
    }
}
