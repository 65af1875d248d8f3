using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.PropertyEditing;


namespace C1.Design
{
	/// <summary>
	/// Represents empty type editor.
	/// </summary>
	public class EmptyEditor : PropertyValueEditor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EmptyEditor"/> class.
		/// </summary>
		public EmptyEditor()
		{
			// Looks up the shared template by key; if the key is absent, the cast leaves the
			// inline template null.
			InlineEditorTemplate = DesignResources.GetResources()["EmptyEditorTemplate"] as DataTemplate;
		}
	}
}
