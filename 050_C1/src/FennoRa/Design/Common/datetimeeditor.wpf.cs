/*
 * Defines an inline date editor for the property grid. Without arguments, it builds a DataTemplate
 * in code holding a single DatePicker. Its SelectedDate is bound two-way to the data context's
 * Value, so picking a date writes back to the property. A caller may instead pass a ready-made
 * template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace FennoRa.Design.Common
{
    public class DateTimeEditor : PropertyValueEditor
    {
        public DateTimeEditor(DataTemplate inlineEditorTemplate)
            : base(inlineEditorTemplate)
        {
        }

        public DateTimeEditor()
        {
            FrameworkElementFactory datepickerFactory = new FrameworkElementFactory(typeof(DatePicker));
            Binding b = new Binding();
            b.Path = new PropertyPath("Value");
            b.Mode = BindingMode.TwoWay;
            datepickerFactory.SetBinding(DatePicker.SelectedDateProperty, b);

            var inlineEditorTemplate = new DataTemplate();
            inlineEditorTemplate.VisualTree = datepickerFactory;

            this.InlineEditorTemplate = inlineEditorTemplate;
        }
    }
}
