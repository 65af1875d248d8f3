using Microsoft.Windows.Design.PropertyEditing;
using System.Windows;
using System.Windows.Controls;

namespace C1.Design
{
	/// <summary>
	/// Represents untyped string type editor.
	/// </summary>
	public class UntypedStringEditor : PropertyValueEditor
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UntypedStringEditor"/> class.
		/// </summary>
		public UntypedStringEditor()
		{
			// Same shared dictionary as the empty editor; a missing key leaves the inline template
			// null.
			InlineEditorTemplate = DesignResources.GetResources()["UntypedStringEditorTemplate"] as DataTemplate;
		}
	}
}
