/*
 * Hides the Children property of the element layer type from the designer's property grid. The
 * AddCallback lambda runs only when the designer builds this type's attribute table.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design
{
    internal class ElementLayerMetadata : AttributeTableBuilder
    {
        public ElementLayerMetadata()
        {
            AddCallback(
            PlatformTypes.ElementLayerType,
            builder =>
            {
                builder.AddCustomAttributes("Children", new BrowsableAttribute(false));
            }
            );
        }
    }
}
