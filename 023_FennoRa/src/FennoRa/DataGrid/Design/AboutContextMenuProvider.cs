/*
 * Puts an About entry on the design-time context menu for the primary selection, relabels it with
 * the selected item's type name on each status update, and shows the about box for that item's
 * current value when run.
 */
using C1.Util.Licensing;
using Microsoft.Windows.Design.Interaction;

namespace FennoRa.DataGrid.Design
{
    // the context menu provider
    internal class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
    {
        public AboutContextMenuProvider()
        {
            var action = new MenuAction("About");
            action.Execute += this.ShowAboutBox;
            this.Items.Add(action);

            this.UpdateItemStatus += (s, e) =>
            {
                action.DisplayName = string.Format("About {0}...", e.Selection.PrimarySelection.ItemType.Name);
            };
        }

        // the event handler for the above action
        private void ShowAboutBox(object sender, MenuActionEventArgs e)
        {
            // Does nothing when there is no selection or primary selection.
            if (e.Selection != null && e.Selection.PrimarySelection != null)
            {
                ProviderInfo.ShowAboutBox(e.Selection.PrimarySelection.GetCurrentValue());
            }
        }
    }
}
