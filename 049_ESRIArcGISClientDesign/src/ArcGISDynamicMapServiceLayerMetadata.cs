/*
 * Registers design-time property-grid metadata for the dynamic map service layer type. The
 * constructor only queues a callback, and the designer's metadata system later uses it to attach
 * attributes. The connection, filtering and image settings all go into the shared
 * common-properties category. Url also gets a service-browsing value editor, and four properties
 * filled from the service are hidden. Properties are matched by string name, so each string must
 * match the runtime property name exactly.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using ESRI.ArcGIS.Client.Design.Editors;
using ESRI.ArcGIS.Client.Design.Properties;

namespace ESRI.ArcGIS.Client.Design
{
    internal class ArcGISDynamicMapServiceLayerMetadata : AttributeTableBuilder
    {
        public ArcGISDynamicMapServiceLayerMetadata()
            : base()
        {
            // AddCallback does not apply anything now. The lambda runs when the designer asks for
            // metadata on this platform type, with b scoped to that type.
            AddCallback(ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.ArcGISDynamicMapServiceLayerType,
                b =>
                {
                    // General
                    b.AddCustomAttributes("ProxyURL",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("Token",
                        new CategoryAttribute(Resources.CommonProperties));
                    // Url is the only property here with a custom value editor. The property grid
                    // offers ServiceBrowserEditor for picking the service address rather than only
                    // free text.
                    b.AddCustomAttributes("Url",
                        new CategoryAttribute(Resources.CommonProperties),
                        PropertyValueEditor.CreateEditorAttribute(typeof(ServiceBrowserEditor)));
                    b.AddCustomAttributes("DisableClientCaching",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("LayerDefinitions",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("VisibleLayers",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("ImageFormat",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("Credentials",
                        new CategoryAttribute(Resources.CommonProperties));
                    // Hidden
                    b.AddCustomAttributes("CopyrightText",
                        new BrowsableAttribute(false));
                    b.AddCustomAttributes("Description",
                        new BrowsableAttribute(false));
                    b.AddCustomAttributes("ServiceDescription",
                        new BrowsableAttribute(false));
                    b.AddCustomAttributes("Layers",
                        new BrowsableAttribute(false));
                });
        }
    }
}
