/*
 * Registers design-time metadata for the layer type. It places the ID, resolution range, opacity
 * and visibility under the shared common-properties category and marks Effect as advanced. The
 * category text comes from a resource string, so the group's label follows the resource file
 * rather than being fixed here.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design
{
    internal class LayerMetadata : AttributeTableBuilder
    {
        public LayerMetadata()
        {
            AddCallback(
            PlatformTypes.LayerType,
            builder =>
            {
                builder.AddCustomAttributes("ID",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("MaximumResolution",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("MinimumResolution",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Opacity",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Visible",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                // Effect is the only property in this table given the advanced state, so it sits
                // behind the category's expander while the other five stay in the main list.
                builder.AddCustomAttributes("Effect", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
            }
            );
        }
    }
}
