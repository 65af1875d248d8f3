using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace FennoRa.Design.Common
{
	/// <summary>
	/// Defines the type editor for editing <see cref="System.DateTime" /> types.
	/// </summary>
	public class DateTimeEditor : PropertyValueEditor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeEditor"/> class.
		/// </summary>
		public DateTimeEditor(DataTemplate inlineEditorTemplate)
			: base(inlineEditorTemplate)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DateTimeEditor"/> class.
		/// </summary>
		public DateTimeEditor()
		{
			// Builds the inline template in code instead of loading it from the shared designer
			// resources.
			var editor = new FrameworkElementFactory(typeof(DatePicker));
			// Two-way binding to the property value's Value so that a date picked in the designer
			// is written back to the property.
			var binding = new Binding { Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay };
			editor.SetBinding(DatePicker.SelectedDateProperty, binding);
			DataTemplate newTemplate = new DataTemplate();
			newTemplate.VisualTree = editor;
			this.InlineEditorTemplate = newTemplate;

		}
	}
}
