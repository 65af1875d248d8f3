/*
 * Registers design-time metadata for the geometry type. Its SpatialReference property is filed
 * under the common category and given an ExpandableObjectConverter, so the property grid shows the
 * spatial reference as an expandable node with its own editable members.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using ESRI.ArcGIS.Client.Design.Properties;

namespace ESRI.ArcGIS.Client.Design
{
    internal class GeometryMetadata : AttributeTableBuilder
    {
        public GeometryMetadata()
            : base()
        {
            AddCallback(ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.GeometryType,
                b =>
                {
                    // General
                    b.AddCustomAttributes("SpatialReference",
                        new CategoryAttribute(Resources.CommonProperties),
                        new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
                });
        }
    }
}
