/*
 * Defines an inline editor for the property grid. Without arguments, it builds a DataTemplate in
 * code whose visual tree is a single TextBox. Its Text is bound two-way to the Value of the data
 * context, so edits flow back to the property. The other constructor takes a ready-made template
 * instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.WPF.Design.Common
{
    public class TextBoxEditor : PropertyValueEditor
    {
        public TextBoxEditor(DataTemplate inlineEditorTemplate)
            : base(inlineEditorTemplate)
        {
        }

        public TextBoxEditor()
        {
            FrameworkElementFactory textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
            Binding b = new Binding();
            b.Path = new PropertyPath("Value");
            b.Mode = BindingMode.TwoWay;
            textBoxFactory.SetBinding(TextBox.TextProperty, b);

            var inlineEditorTemplate = new DataTemplate();
            inlineEditorTemplate.VisualTree = textBoxFactory;

            this.InlineEditorTemplate = inlineEditorTemplate;
        }
    }
}
