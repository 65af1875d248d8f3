/*
 * Toggle tools for paragraph layout. One switches wrapping between Wrap and NoWrap, and the other
 * switches between justified and left-aligned text. Each maps its checked and unchecked states to
 * fixed values through SetValue and GetValue.
 */
using FennoRa.RichTextBox.Documents;
using System.Windows;
using static FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1TextWrappingTool : C1ToggleButtonTool<TextWrapping>
    {
        public C1TextWrappingTool()
        {
            DefaultStyleKey = typeof(C1TextWrappingTool);
            ToolTipService.SetToolTip(this, Paragraph_TextWrapping);
        }
        /// <summary>
        /// Wrapping is a setting of the whole box: the range is ignored both when writing and when
        /// reading the state.
        /// </summary>
        protected override void SetValue(C1TextRange range, TextWrapping value)
        {
            RichTextBox.TextWrapping = value;
        }

        protected override TextWrapping GetValue(C1TextRange range)
        {
            return RichTextBox.TextWrapping;
        }

        protected override TextWrapping CheckedValue
        {
            get{return TextWrapping.Wrap;}
        }

        protected override TextWrapping UnCheckedValue
        {
            get { return TextWrapping.NoWrap; }
        }
    }

    public class C1JustifyTool : C1ToggleButtonTool<C1TextAlignment?>
    {
        public C1JustifyTool()
        {
            DefaultStyleKey = typeof(C1JustifyTool);
            ToolTipService.SetToolTip(this, Paragraph_Justify);
        }
        protected override void SetValue(C1TextRange range, C1TextAlignment? value)
        {
            range.TextAlignment = value;
        }

        protected override C1TextAlignment? GetValue(C1TextRange range)
        {
            return range.TextAlignment;
        }

        protected override C1TextAlignment? CheckedValue
        {
            get { return C1TextAlignment.Justify; }
        }

        protected override C1TextAlignment? UnCheckedValue
        {
            // Unchecking sets Left. Since this tool and the center tool write the same
            // TextAlignment property, turning one on replaces the other's alignment.
            get { return C1TextAlignment.Left; }
        }

    }
}
