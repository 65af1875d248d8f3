/*
 * Thickness tool bound to the Margin of a text range: GetValue reads it and SetValue writes it,
 * with no conversion in between.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1MarginTool : C1ThicknessTool
    {
        // Setup the tool.
        public C1MarginTool()
        {
            // Its own style key lets its template differ from the padding tool, even though the
            // logic is the same.
            this.DefaultStyleKey = typeof(C1MarginTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_Margin);
        }

        protected override Thickness GetValue(C1TextRange range)
        {
            return range.Margin;
        }

        protected override void SetValue(C1TextRange range, Thickness value)
        {
            range.Margin = value;
        }
    }
}
