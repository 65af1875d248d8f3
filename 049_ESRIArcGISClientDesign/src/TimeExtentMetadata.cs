/*
 * Gives TimeExtent's Start and End properties the same date editor, and orders Start early so it
 * appears before End.
 */
using System.ComponentModel;
using ESRI.ArcGIS.Client.Design.Editors;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design
{
    internal class TimeExtentMetadata : AttributeTableBuilder
    {
        public TimeExtentMetadata()
        {
            AddCallback(PlatformTypes.TimeExtentType, b =>
            {
                // Start gets its editor through a plain EditorAttribute, with the editor type
                // passed as both arguments. End gets its editor through the designer helper
                // instead.
                b.AddCustomAttributes("Start", new PropertyOrderAttribute(PropertyOrder.Early), 
                    new EditorAttribute(typeof(TimeExtentDateEditor), typeof(TimeExtentDateEditor)));
                b.AddCustomAttributes("End", PropertyValueEditor.CreateEditorAttribute(typeof(TimeExtentDateEditor)));
            });
        }
    }
}
