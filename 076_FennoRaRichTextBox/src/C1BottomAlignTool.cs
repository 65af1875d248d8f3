using System.Linq;
using System.Windows.Controls;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
    /// <summary>Displays a toggle button that can be used to align text to the bottom of a table cell.
    /// </summary>
    public class C1BottomAlignTool : C1ToggleButtonTool<Documents.C1VerticalAlignment?>
    {
        /// <summary>Initializes a new instance of the <see cref="C1BottomAlignTool"/> class.
        /// </summary>
        public C1BottomAlignTool()
        {
            DefaultStyleKey = typeof(C1BottomAlignTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_BottomAlign);
        }

        /// <summary>Update the tool.
        /// </summary>
        public override void Update()
        {
            // The base call sets IsChecked first; enabling is decided afterwards.
            base.Update();
            // Enabled only when at least one edit range includes table cells and the editor is
            // both enabled and writable. With no RichTextBox the button is disabled.
            IsEnabled = RichTextBox == null ? false :
                RichTextBox.EditRanges.Any(r => r.Cells.Any()) && RichTextBox.IsEnabled
                && !RichTextBox.IsReadOnly ? true : false;
        }

        /// <summary>Sets the value of this tool over the given range.
        /// </summary>
        /// <param name="range">Specified <see cref="Documents.C1TextRange"/>.
        /// </param>
        /// <param name="value">Specified value.
        /// </param>
        protected override void SetValue(Documents.C1TextRange range, Documents.C1VerticalAlignment? value)
        {
            range.VerticalAlignment = value;
        }

        /// <summary>Gets the value of this tool over the given range.
        /// </summary>
        /// <param name="range">Specified <see cref="Documents.C1TextRange"/>.
        /// </param>
        /// <returns>Returned value.
        /// </returns>
        protected override Documents.C1VerticalAlignment? GetValue(Documents.C1TextRange range)
        {
            return range.VerticalAlignment;
        }

        /// <summary>Gets the value that this tool represents in a checked state.
        /// </summary>
        protected override Documents.C1VerticalAlignment? CheckedValue
        {
            get { return Documents.C1VerticalAlignment.Bottom; }
        }

        /// <summary>Gets the value that this tool represents in an unchecked state.
        /// </summary>
        protected override Documents.C1VerticalAlignment? UnCheckedValue
        {
            // Unchecking writes Top rather than null, so the alignment becomes explicit instead of
            // being cleared.
            get { return Documents.C1VerticalAlignment.Top; }
        }
    }
}
