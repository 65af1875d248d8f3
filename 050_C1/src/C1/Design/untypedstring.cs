using System.Windows;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.Design
{
    /// <summary>
    /// Provides a custom inline editor for untyped string properties.
    /// </summary>
    public class UntypedStringEditor : PropertyValueEditor
    {
        public UntypedStringEditor()
        {
            // A missing key or a non-template entry leaves the inline template null, because "as"
            // yields null instead of throwing.
            this.InlineEditorTemplate = DesignResources.GetResources()["UntypedStringEditorTemplate"] as DataTemplate;
        }
    }

    /// <summary>
    /// Class for empty editor.
    /// </summary>
    public class EmptyEditor : PropertyValueEditor
    {
        /// <summary>
        /// Editor whose inline template comes from the shared resources under
        /// "EmptyEditorTemplate".
        /// </summary>
        public EmptyEditor()
        {
            this.InlineEditorTemplate = DesignResources.GetResources()["EmptyEditorTemplate"] as DataTemplate;
        }
    }
}
