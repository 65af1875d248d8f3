/*
 * Tells the designer to show RenderingRule's RasterFunctionArguments as an expandable object, so
 * its members can be edited in place.
 */
using System.ComponentModel;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design
{
    internal class RenderingRuleMetadata : AttributeTableBuilder
    {
        public RenderingRuleMetadata()
        {
            AddCallback(PlatformTypes.RenderingRuleType, b =>
            {
                b.AddCustomAttributes("RasterFunctionArguments", new TypeConverterAttribute(
                    typeof (ExpandableObjectConverter))
                    );
            });
        }
    }
}
