using System;
using Microsoft.Windows.Design.Context;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;

/// <summary>
/// Provides design-time context menu showing current version and license type.
/// </summary>
/// <remarks>
/// The menu is supposed to be used for assemblies that don't support licensing and don't implement about boxes on their own.
/// </remarks>
class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
{
	/// <summary>
	/// Initializes a new instance of the <see cref="AboutContextMenuProvider"/> class.
	/// </summary>
	public AboutContextMenuProvider()
		: base()
	{
		MenuGroup menuGroup;
		var action = new MenuAction("About");
		action.Execute += ShowAboutBox;
		menuGroup = new MenuGroup("AboutGroup");
		menuGroup.Items.Add(action);
		Items.Add(menuGroup);
		// The caption is rebuilt for each selection, for example "About C1NumericBox...".
		UpdateItemStatus += (s, e) =>
		{
			action.DisplayName = String.Format("About {0}...", e.Selection.PrimarySelection.ItemType.Name);
		};
	}

	private void ShowAboutBox(object sender, MenuActionEventArgs e)
	{
		// The menu can fire with nothing selected; the box is then skipped.
		if (e.Selection != null && e.Selection.PrimarySelection != null)
		{
			// Passes the live control instance, not the model item, to the about box.
			C1.Util.Licensing.ProviderInfo.ShowAboutBox(e.Selection.PrimarySelection.GetCurrentValue());
		}
	}
}
