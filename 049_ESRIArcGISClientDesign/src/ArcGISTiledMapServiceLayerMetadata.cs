/*
 * Adds designer metadata for the tiled map service layer type. The callback is deferred until the
 * designer asks for that type's attributes. It puts the proxy, token, url and credentials
 * properties in the shared common category, gives Url a service-browser value editor, and hides
 * three descriptive properties from the property grid.
 */
using System.ComponentModel;
using ESRI.ArcGIS.Client.Design.Editors;
using ESRI.ArcGIS.Client.Design.Properties;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design
{
    internal class ArcGISTiledMapServiceLayerMetadata : AttributeTableBuilder
    {
        public ArcGISTiledMapServiceLayerMetadata()
        {
            AddCallback(PlatformTypes.ArcGISTiledMapServiceLayerType, b =>
            {
                b.AddCustomAttributes("ProxyURL", new CategoryAttribute(Resources.CommonProperties));
                b.AddCustomAttributes("Token", new CategoryAttribute(Resources.CommonProperties));
                // Url is the only property here that gets both a category and a custom editor, so
                // the service browser opens from the common group.
                b.AddCustomAttributes("Url",
                                        new CategoryAttribute(Resources.CommonProperties),
                                        PropertyValueEditor.CreateEditorAttribute(
                                            typeof(ServiceBrowserEditorTiledLayer)));
                b.AddCustomAttributes("Credentials", new CategoryAttribute(Resources.CommonProperties));
                // A BrowsableAttribute of false hides these properties from the property grid,
                // though they stay on the type.
                b.AddCustomAttributes("CopyrightText", new BrowsableAttribute(false));
                b.AddCustomAttributes("Description", new BrowsableAttribute(false));
                b.AddCustomAttributes("ServiceDescription", new BrowsableAttribute(false));
            });
        }
    }
}
