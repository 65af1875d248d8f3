/*
 * Adds an "About" entry to the designer's context menu for the selected item. Each status update
 * relabels the entry with the item's type name, and choosing it passes the item's current value to
 * ProviderInfo.ShowAboutBox.
 */
using C1.Util.Licensing;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;

class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
{
    public AboutContextMenuProvider()
    {
        var action = new MenuAction("About");
        action.Execute += ShowAboutBox;
        var group = new MenuGroup("AboutGroup");
        group.Items.Add(action);
        Items.Add(group);

        UpdateItemStatus += (s, e) =>
        {
            action.DisplayName = string.Format("About {0}...", e.Selection.PrimarySelection.ItemType.Name);
        };
    }

    private void ShowAboutBox(object sender, MenuActionEventArgs e)
    {
        // The menu can run with nothing selected, so both levels are checked before use.
        if (e.Selection != null && e.Selection.PrimarySelection != null)
            ProviderInfo.ShowAboutBox(e.Selection.PrimarySelection.GetCurrentValue());
    }
}
