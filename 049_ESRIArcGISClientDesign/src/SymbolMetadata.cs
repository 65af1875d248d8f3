/*
 * Places the symbol type's ControlTemplate property under the shared common-properties category in
 * the designer's property grid, through one deferred AddCallback registration.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design
{
    internal class SymbolMetadata : AttributeTableBuilder
    {
        public SymbolMetadata()
        {
            AddCallback(
            PlatformTypes.SymbolType,
            builder => builder.AddCustomAttributes("ControlTemplate", new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties))
            );
        }
    }
}
