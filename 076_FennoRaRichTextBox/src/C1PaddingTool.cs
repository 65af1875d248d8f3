/*
 * Thickness tool bound to a range's Padding: GetValue returns it and SetValue assigns it directly,
 * in the same way as the margin tool.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1PaddingTool : C1ThicknessTool
    {
        // Setup the tool.
        public C1PaddingTool()
        {
            // Its style key and tooltip are its only set-up, and it keeps no range state.
            this.DefaultStyleKey = typeof(C1PaddingTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_Padding);
        }

        protected override Thickness GetValue(C1TextRange range)
        {
            return range.Padding;
        }

        protected override void SetValue(C1TextRange range, Thickness value)
        {
            range.Padding = value;
        }
    }
}
