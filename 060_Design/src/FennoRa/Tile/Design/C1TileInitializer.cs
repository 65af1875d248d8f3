/*
 * Sets designer defaults for a new tile: it writes true to the PointerDownAnimation property
 * declared by C1TileService, then runs the base initializer.
 */
using System.Windows.Controls;
using Microsoft.Windows.Design.Model;

namespace FennoRa.Tile.Design
{
    internal class C1TileInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(Microsoft.Windows.Design.Model.ModelItem item, Microsoft.Windows.Design.EditingContext context)
        {
            // The identifier names C1TileService as the property's owner, not the item's own type.
            var pointerDownAnimation = item.Properties[new Microsoft.Windows.Design.Metadata.PropertyIdentifier(typeof(C1TileService), "PointerDownAnimation")];
            pointerDownAnimation.SetValue(true);
            base.InitializeDefaults(item, context);
        }
    }
}
