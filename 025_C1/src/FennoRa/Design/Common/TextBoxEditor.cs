using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace FennoRa.Design.Common
{
	/// <summary>
	/// Defines the type editor for editing <see cref="System" /> types.
	/// </summary>
	public class TextBoxEditor : PropertyValueEditor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TextBoxEditor"/> class.
		/// </summary>
		public TextBoxEditor(DataTemplate inlineEditorTemplate)
			: base(inlineEditorTemplate)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TextBoxEditor"/> class.
		/// </summary>
		public TextBoxEditor()
		{
			// Builds the inline template in code so it does not depend on the shared designer
			// resources.
			var editor = new FrameworkElementFactory(typeof(TextBox));
			var binding = new Binding { Path = new PropertyPath("Value"), Mode = BindingMode.TwoWay };
			// Two-way binding of Text to the property value's Value, so edits in the text box are
			// written back to the property.
			editor.SetBinding(TextBox.TextProperty, binding);
			DataTemplate newTemplate = new DataTemplate();
			newTemplate.VisualTree = editor;
			this.InlineEditorTemplate = newTemplate;

		}
	}
}
