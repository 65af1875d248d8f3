using System.Reflection;
using System.Windows;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.Design
{
    /// <summary>
    /// Zoom editor.
    /// </summary>
    public class ZoomEditor : PropertyValueEditor
    {
        /// <summary>
        /// Initializes a new instance of the ZoomEditor class.
        /// </summary>
        public ZoomEditor()
        {
            // The template is looked up by the key "ZoomEditor" in the resource dictionary
            // compiled into this assembly; a missing key leaves the inline editor template null.
            this.InlineEditorTemplate = DesignResources.GetResources(Assembly.GetExecutingAssembly(), @";component/PropertyEditors/DesignResources.xaml")["ZoomEditor"] as DataTemplate;
        }
    }
}
