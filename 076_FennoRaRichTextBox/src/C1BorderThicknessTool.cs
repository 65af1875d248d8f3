/*
 * Drop-down for the border thickness of a text range, plugged into C1ThicknessTool. That base
 * class applies each changed proxy value to every edit range of the selection and reloads the
 * proxy from the selection in Update.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1BorderThicknessTool : C1ThicknessTool
    {
        public C1BorderThicknessTool()
        {
            DefaultStyleKey = typeof(C1BorderThicknessTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_BorderThickness);
        }
        protected override Thickness GetValue(FennoRa.RichTextBox.Documents.C1TextRange range)
        {
            return range.BorderThickness;
        }

        protected override void SetValue(FennoRa.RichTextBox.Documents.C1TextRange range, Thickness value)
        {
            range.BorderThickness = value;
        }
    }
}
