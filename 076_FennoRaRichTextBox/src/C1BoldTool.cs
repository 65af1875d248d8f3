/*
 * Bold toggle for the rich text toolbar. It gives the generic toggle tool over a nullable
 * FontWeight its accessors, which read and write the range's FontWeight. It also gives the two
 * states: Bold when checked and Normal when unchecked. The tooltip text comes from the toolbar
 * resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1BoldTool : C1ToggleButtonTool<FontWeight?>
    {
        public C1BoldTool()
        {
            DefaultStyleKey = typeof(C1BoldTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_Bold);
        }

        protected override void SetValue(C1TextRange range, FontWeight? value)
        {
            range.FontWeight = value;
        }
        
        protected override FontWeight? GetValue(C1TextRange range)
        {
            return range.FontWeight;
        }
        protected override FontWeight? CheckedValue
        {
            get 
            {
                return FontWeights.Bold;
            }
        }
        protected override FontWeight? UnCheckedValue
        {
            get
            {
                return FontWeights.Normal;
            }
        }
    }
}
