/*
 * Makes two object-valued properties of the mosaic rule type expandable in the property grid and
 * gives MosaicMethod and MosaicOperation custom value editors.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using ESRI.ArcGIS.Client.Design.Editors;

namespace ESRI.ArcGIS.Client.Design
{
    internal class MosiacRuleMetadata : AttributeTableBuilder
    {
        public MosiacRuleMetadata()
        {
            AddCallback(
            PlatformTypes.MosaicRuleType,
            builder =>
			{
				// ExpandableObjectConverter lets the grid open SortValue and Viewpoint into their
				// own sub-properties.
				builder.AddCustomAttributes("SortValue", new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
				builder.AddCustomAttributes("Viewpoint", new TypeConverterAttribute(typeof(ExpandableObjectConverter)));

				// Both editors come from the imported Editors namespace and replace the grid's
				// default value entry.
				builder.AddCustomAttributes("MosaicMethod",
				   PropertyValueEditor.CreateEditorAttribute(typeof(MosaicMethodEditor))
				   );

				builder.AddCustomAttributes("MosaicOperation",
				   PropertyValueEditor.CreateEditorAttribute(typeof(MosaicOperationEditor))
				   );
			}
            );
        }
    }
}
