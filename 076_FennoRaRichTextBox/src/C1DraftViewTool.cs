/*
 * Toggle button that switches the rich text box between draft and print view. The checked state
 * maps to Draft and the unchecked state to Print, and GetValue and SetValue read and write the
 * box's ViewMode.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1DraftViewTool : C1ToggleButtonTool<TextViewMode?>
    {
        // Setup the tool.
        public C1DraftViewTool()
        {
            this.DefaultStyleKey = typeof(C1DraftViewTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.View_Draft);
        }

        protected override void SetValue(C1TextRange range, TextViewMode? value)
        {
            // The range is ignored because the view mode is set on the whole box, not on a span of
            // text.
            this.RichTextBox.ViewMode = value.Value;
        }

        protected override TextViewMode? GetValue(C1TextRange range)
        {
            return this.RichTextBox.ViewMode;
        }

        protected override TextViewMode? CheckedValue
        {
            get { return TextViewMode.Draft; }
        }

        protected override TextViewMode? UnCheckedValue
        {
            get { return TextViewMode.Print; }
        }
    }
}
