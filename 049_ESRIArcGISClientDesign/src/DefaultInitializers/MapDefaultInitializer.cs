/*
 * Sets up a newly created Map in the designer. It gives it a white background and a layer
 * collection holding one tiled service layer, and turns wrap-around on. It then clears the proxy,
 * token and credentials values on that first layer, so they return to their defaults.
 */
using ESRI.ArcGIS.Client.Design.Common;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Model;

namespace ESRI.ArcGIS.Client.Design.DefaultInitializers
{
    internal class MapDefaultInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            item.Properties[MyPlatformTypes.Control.BackgroundProperty].SetValue("White");

            var url =
                "http://services.arcgisonline.com/ArcGIS/rest/services/World_Street_Map/MapServer";
            item.Properties[MyPlatformTypes.Map.LayersProperty].SetValue(PlatformTypes.LayerCollectionWithTiledService(url));
            item.Properties[MyPlatformTypes.Map.WrapAroundProperty].SetValue(true);
            var layersProperty = item.Properties[MyPlatformTypes.Map.LayersProperty];
            var layers = layersProperty.Collection;
            // Index 0 assumes the collection built from the url above holds at least one layer.
            // That first layer is the tiled base layer.
            var baseLayer = layers[0];
            baseLayer.Properties[MyPlatformTypes.ArcGISTiledMapServiceLayer.ProxyURLProperty].ClearValue();
            baseLayer.Properties[MyPlatformTypes.ArcGISTiledMapServiceLayer.TokenProperty].ClearValue();
            baseLayer.Properties[MyPlatformTypes.ArcGISTiledMapServiceLayer.CredentialsProperty].ClearValue();
        }
    }
}
