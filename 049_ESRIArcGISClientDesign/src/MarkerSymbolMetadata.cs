/*
 * Registers design-time metadata for the marker symbol type. Its OffsetX and OffsetY properties
 * are filed under the common properties category, so the two offsets appear together in the
 * designer's property grid.
 */
using ESRI.ArcGIS.Client.Design.Properties;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel;

namespace ESRI.ArcGIS.Client.Design
{
    internal class MarkerSymbolMetadata : AttributeTableBuilder
    {
        public MarkerSymbolMetadata()
            : base()
        {
            AddCallback(ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.MarkerSymbolType,
                b =>
                {
                    // Only the two offsets are registered, and neither is hidden or given a custom
                    // editor.
                    b.AddCustomAttributes("OffsetX",
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("OffsetY",
                        new CategoryAttribute(Resources.CommonProperties));
                });
        }
    }
}
