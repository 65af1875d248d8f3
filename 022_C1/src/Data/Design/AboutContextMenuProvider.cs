/*
 * Adds an About entry to the designer's context menu for the primary selection. Choosing the entry
 * takes the runtime type of the selected object and opens the licensing about box for that type.
 */
using System;
using System.Windows;
using Microsoft.Windows.Design.Interaction;
using C1.Util.Licensing;

namespace C1.Data.Design
{
  //adds about menu entry to the visual context menu in the designer
  class AboutContextMenuProvider : PrimarySelectionContextMenuProvider
  {
    public AboutContextMenuProvider()
    {
      const string AboutText = "About C1DataSource...";
      MenuAction aboutAction = new MenuAction(AppStatic.About);
      aboutAction.Execute += new EventHandler<Microsoft.Windows.Design.Interaction.MenuActionEventArgs>(ShowAboutBox);
      Items.Add(aboutAction);
      UpdateItemStatus += (s, e) =>
      {
        aboutAction.DisplayName = string.Format(AboutText, e.Selection.PrimarySelection.ItemType.Name);
      };
    }

    private void ShowAboutBox(object sender, Microsoft.Windows.Design.Interaction.MenuActionEventArgs e)
    {
      // Uses the type of the live instance rather than the model's ItemType, so the about box is
      // shown for the actual object.
      var current = e.Selection.PrimarySelection.GetCurrentValue();      
      Type t = current.GetType();
      ProviderInfo.ShowAboutBox(t, null, true);
    }
  }  
}
