/*
 * Toolbar button that cuts to the clipboard, but falls back to a plain copy when the rich text box
 * is read-only.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1CutTool : C1ButtonTool
    {
        // Setup the tool.
        public C1CutTool()
        {
            this.DefaultStyleKey = typeof(C1CutTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_Cut);
        }

        protected override void Do(C1TextRange range)
        {
            // A read-only box must not lose text, so here a cut becomes a copy and the content
            // stays in place.
            if (this.RichTextBox.IsReadOnly)
                this.RichTextBox.ClipboardCopy();
            else
                this.RichTextBox.ClipboardCut();
        }
    }
}
