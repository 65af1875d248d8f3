/*
 * Toolbar button that copies from the attached rich text box to the clipboard by calling the box's
 * own copy method.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1CopyTool : C1ButtonTool
    {
        // Setup the tool.
        public C1CopyTool()
        {
            this.DefaultStyleKey = typeof(C1CopyTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_Copy);
        }

        protected override void Do(C1TextRange range)
        {
            // The range passed in is not used; the copy is left entirely to the box.
            this.RichTextBox.ClipboardCopy();
        }
    }
}
