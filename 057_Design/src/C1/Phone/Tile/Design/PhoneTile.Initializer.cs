/*
 * Sets the tile service's attached PointerDownAnimation property to true when the designer
 * initializes a new tile item, then applies the base designer defaults.
 */
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
namespace C1.Phone.Tile.Design
{
	class C1TileInitializer : DefaultInitializer
	{
		public override void InitializeDefaults(ModelItem item, Microsoft.Windows.Design.EditingContext context)
		{
			item.Properties[new PropertyIdentifier(typeof(C1TileService), "PointerDownAnimation")].SetValue(true);
			base.InitializeDefaults(item, context);
		}
	}
}
