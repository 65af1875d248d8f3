/*
 * Registers the toolbar type and its tool, dialog, picker and menu-item types with the
 * ProvideAttributeTableBase helpers: one Main call for the toolbar, Part calls for most of the
 * others, PartGeneric for the two open generic tool types, and NoBrowsable for three dialog or
 * picker types.
 */
using System.Windows.Controls.Design;
using C1.Design;
using FennoRa.Design;

namespace FennoRa.RichTextBox.Toolbar.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        /// <summary>
        /// Override of the base-class hook; the class keeps no state of its own, so its work is
        /// only the registration calls below.
        /// </summary>
        protected override void AttributeTableHook()
        {
            this.Main<C1RichTextBoxToolbar>();

            this.Part<C1ButtonTool>();
            this.Part<C1ChangeCaseTool>();
            this.Part<C1ColorTool>();
            // An open generic type cannot be a type argument, so C1ComboTool<> is passed as a Type
            // to PartGeneric instead of using Part<T>.
            this.PartGeneric(typeof(C1ComboTool<>));
            // C1FindAndReplace goes to NoBrowsable, while the C1FindAndReplaceTool on the next
            // line goes to Part.
            this.NoBrowsable<C1FindAndReplace>();
            this.Part<C1FindAndReplaceTool>();
            this.NoBrowsable<C1HyperlinkDialog>();
            this.Part<C1InsertSymbolTool>();
            this.NoBrowsable<C1ThicknessPicker>();
            this.Part<C1ThicknessTool>();
            this.PartGeneric(typeof(C1ToggleButtonTool<>));
            this.Part<C1ZoomComboTool>();
            this.Part<C1ZoomSliderTool>();
            this.Part<C1InsertTableGridPanel>();
            this.Part<C1InsertTableGrid>();
            this.Part<C1LengthTool>();
            this.Part<C1ColorPickerMenuItem>();
            this.Part<C1InsertTableTool>();
            this.Part<C1BorderTool>();
            this.Part<C1ThicknessMenuItem>();
            this.Part<C1SelectTableTool>();
            this.Part<C1DeleteTableTool>();
            this.Part<C1BoldTool>();
            this.Part<C1BottomAlignTool>();
            this.Part<C1BulletsTool>();
            this.Part<C1CenterAlignTool>();
            this.Part<C1DraftViewTool>();
            this.Part<C1FontFamilyTool>();
            this.Part<C1FontSizeTool>();
            this.Part<C1FormatPainterTool>();
            this.Part<C1ImageDialog>();
            this.Part<C1ItalicTool>();
            this.Part<C1JustifyTool>();
            this.Part<C1LeftAlignTool>();
            this.Part<C1ListTool>();
            this.Part<C1NumberingTool>();
            this.Part<C1PrintViewTool>();
            this.Part<C1RightAlignTool>();
            this.Part<C1ShowGridlinesTool>();
            this.Part<C1SubscriptTool>();
            this.Part<C1SuperscriptTool>();
            this.Part<C1TextWrappingTool>();
            this.Part<C1TopAlignTool>();
            this.Part<C1UnderlineTool>();
            this.Part<C1VerticalCenterAlignTool>();
        }
    }
}
