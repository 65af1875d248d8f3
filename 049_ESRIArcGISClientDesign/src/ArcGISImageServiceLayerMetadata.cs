/*
 * Registers design-time property-grid metadata for the image service layer type, in the same
 * deferred-callback way as the other layer metadata builders. Band, compression, format,
 * interpolation, NoData, connection and credential properties are grouped under the common
 * category. Url gets an image-server-specific browsing editor. MosaicRule and RenderingRule become
 * expandable so their members can be edited in place. Fields and four service-derived properties
 * carry BrowsableAttribute(false), which keeps them out of the grid.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using ESRI.ArcGIS.Client.Design.Editors;
using ESRI.ArcGIS.Client.Design.Properties;

namespace ESRI.ArcGIS.Client.Design
{
    internal class ArcGISImageServiceLayerMetadata : AttributeTableBuilder
    {
        public ArcGISImageServiceLayerMetadata()
            : base()
        {
            // The lambda runs only when the designer requests attributes for the image service
            // layer type.
            AddCallback(ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.ArcGISImageServiceLayerType,
                b =>
                {
                    // General
                    b.AddCustomAttributes("BandIds",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("CompressionQuality",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("ImageFormat",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("Interpolation",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("NoData",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("ProxyURL",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("Token",
                        new CategoryAttribute(Resources.CommonProperties));
                    // The editor here is ServiceBrowserEditorImageServerLayer rather than the
                    // ServiceBrowserEditor used by the dynamic layer.
                    b.AddCustomAttributes("Url",
                        PropertyValueEditor.CreateEditorAttribute(typeof(ServiceBrowserEditorImageServerLayer)),
                            new CategoryAttribute(Resources.CommonProperties));
                    // Fields gets a category, but BrowsableAttribute(false) still keeps it out of
                    // the property grid.
                    b.AddCustomAttributes("Fields",
                        new CategoryAttribute(Resources.CommonProperties),
                        new BrowsableAttribute(false));
                    // ExpandableObjectConverter lets the grid open the mosaic rule object and show
                    // its own properties as nested rows.
                    b.AddCustomAttributes("MosaicRule",
                        new CategoryAttribute(Resources.CommonProperties),
                        new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
                    // RenderingRule is made expandable the same way, so its members can be edited
                    // without a separate dialog.
                    b.AddCustomAttributes("RenderingRule",
                        new CategoryAttribute(Resources.CommonProperties),
                        new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
                    b.AddCustomAttributes("Credentials",
                        new CategoryAttribute(Resources.CommonProperties));
                    // Hidden
                    b.AddCustomAttributes("CopyrightText",
                        new BrowsableAttribute(false));
                    b.AddCustomAttributes("Description",
                        new BrowsableAttribute(false));
                    b.AddCustomAttributes("ServiceDescription",
                        new BrowsableAttribute(false));
                    // TimeExtent is hidden on this layer, while the map metadata shows its own
                    // TimeExtent as an expandable property.
                    b.AddCustomAttributes("TimeExtent",
                        new BrowsableAttribute(false));
                });
        }
    }
}
