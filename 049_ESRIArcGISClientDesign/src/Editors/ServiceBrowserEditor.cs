using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design.Editors
{
    /// <summary>
    /// The editor of a layer's service address: the address is typed in the property grid (the map
    /// services are not browsed from here).
    /// </summary>
    public class ServiceBrowserEditor : PropertyValueEditor
    {
        public ServiceBrowserEditor()
        {
            InlineEditorTemplate = CreateTemplate(typeof(TextBox), TextBox.TextProperty);
        }

        /// <summary>A template of one element whose property is bound two-way to the edited value.</summary>
        internal static DataTemplate CreateTemplate(System.Type elementType, DependencyProperty property)
        {
            var element = new FrameworkElementFactory(elementType);
            element.SetBinding(property, new Binding("Value") { Mode = BindingMode.TwoWay });
            return new DataTemplate { VisualTree = element };
        }
    }

    /// <summary>The service address editor of a tiled map-service layer.</summary>
    public class ServiceBrowserEditorTiledLayer : ServiceBrowserEditor
    {
    }

    /// <summary>The service address editor of an image-service layer.</summary>
    public class ServiceBrowserEditorImageServerLayer : ServiceBrowserEditor
    {
    }

    /// <summary>The service address editor of a feature layer.</summary>
    public class ServiceBrowserEditorFeatureLayer : ServiceBrowserEditor
    {
    }

    /// <summary>The editor of a mosaic rule's method: its name is typed.</summary>
    public class MosaicMethodEditor : ServiceBrowserEditor
    {
    }

    /// <summary>The editor of a mosaic rule's operation: its name is typed.</summary>
    public class MosaicOperationEditor : ServiceBrowserEditor
    {
    }

    /// <summary>The editor of a time extent's start or end: a date picker.</summary>
    public class TimeExtentDateEditor : PropertyValueEditor
    {
        public TimeExtentDateEditor()
        {
            InlineEditorTemplate = ServiceBrowserEditor.CreateTemplate(typeof(DatePicker), DatePicker.SelectedDateProperty);
        }
    }
}
