/*
 * Registers design-time metadata for the simple marker symbol type. Its two offset properties are
 * hidden from the property grid, while Style, Color and Size are grouped under the shared
 * common-properties category.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design
{
    internal class SimpleMarkerSymbolMetadata : AttributeTableBuilder
    {
        public SimpleMarkerSymbolMetadata()
        {
            AddCallback(
            PlatformTypes.SimpleMarkerSymbolType,
            builder =>
            {
                // Browsable(false) removes OffsetX and OffsetY from the grid only, so markup can
                // still set them.
                builder.AddCustomAttributes("OffsetX", new BrowsableAttribute(false));
                builder.AddCustomAttributes("OffsetY", new BrowsableAttribute(false));
                builder.AddCustomAttributes("Style",
                                            new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Color",
                                            new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Size",
                                            new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
            }
            );
        }
    }
}
