/*
 * Button that inserts table rows above the selection and then selects the new rows. Update enables
 * it only when the selection allows inserting rows and the box is enabled and editable.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1InsertRowsAboveTool : C1ButtonTool, IUpdateableTool
    {
        // Setup the tool.
        public C1InsertRowsAboveTool()
        {
            this.DefaultStyleKey = typeof(C1InsertRowsAboveTool);
            TrimRuns = false;
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_InsertRowsAbove);
        }

        /// <summary>
        /// Update IsEnabled property.
        /// </summary>
        public void Update()
        {
            this.IsEnabled = this.RichTextBox.Selection.CanInsertColumnsOrRows() && this.RichTextBox.IsEnabled && !this.RichTextBox.IsReadOnly;
        }

        protected override void Do(C1TextRange range)
        {
            // ToList captures the inserted rows once, so Count, First and Last all read the same
            // list.
            var rows = range.InsertRowsAbove().ToList();
            if (rows.Count > 0)
            {
                // The new selection runs from the start of the first row's first cell to the end
                // of the last row's last cell, and RowRange widens it to whole rows. If either end
                // row has no cells, the selection is left unchanged.
                var left = rows.First().Cells.Count > 0 ? rows.First().Cells.First().ContentStart : null;
                var right = rows.Last().Cells.Count > 0 ? rows.Last().Cells.Last().ContentEnd : null;
                if (left != null && right != null)
                    this.RichTextBox.Selection = new C1TextRange(left, right).RowRange();
            }
        }
    }
}
