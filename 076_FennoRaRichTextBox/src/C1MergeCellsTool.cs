/*
 * Button that merges the selected table cells and then selects the content of the merged cell.
 * Update enables it only when the selection can be merged and the box is enabled and not
 * read-only.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1MergeCellsTool : C1ButtonTool, IUpdateableTool
    {
        // Setup the tool.
        public C1MergeCellsTool()
        {
            this.DefaultStyleKey = typeof(C1MergeCellsTool);
            TrimRuns = false;
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_MergeCells);
        }

        /// <summary>
        /// Update IsEnabled property.
        /// </summary>
        public void Update()
        {
            this.IsEnabled = this.RichTextBox.Selection.CanMergeCells() && this.RichTextBox.IsEnabled && !this.RichTextBox.IsReadOnly;
        }

        protected override void Do(C1TextRange range)
        {
            // A null result leaves the selection as it was.
            var cell = range.MergeCells();
            if (cell != null)
                this.RichTextBox.Selection = cell.ContentRange;
        }
    }
}
