/*
 * Two button tools that insert table columns to the right or left of the selection through the
 * shared C1ButtonTool click path. Both switch off run trimming, so the selection reaches the
 * insert unsplit. Both enable themselves only when the selection allows inserting columns or rows
 * and the box is enabled and writable.
 */
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
    public class C1InsertColumnsRightTool : C1ButtonTool, IUpdateableTool
    {
        public C1InsertColumnsRightTool()
        {
            DefaultStyleKey = typeof(C1InsertColumnsRightTool);
            TrimRuns = false;
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_InsertColumnsRight);
        }

        /// <summary>
        /// Reads RichTextBox without a null check, so a box must be attached before this runs.
        /// </summary>
        public void Update()
        {
            IsEnabled = RichTextBox.Selection.CanInsertColumnsOrRows() && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
        }

        protected override void Do(C1TextRange range)
        {
            range.InsertColumnsRight();
        }
    }

    public class C1InsertColumnsLeftTool : C1ButtonTool, IUpdateableTool
    {
        public C1InsertColumnsLeftTool()
        {
            DefaultStyleKey = typeof(C1InsertColumnsLeftTool);
            TrimRuns = false;
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_InsertColumnsLeft);
        }

        public void Update()
        {
            IsEnabled = RichTextBox.Selection.CanInsertColumnsOrRows() && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
        }
        protected override void Do(C1TextRange range)
        {
            range.InsertColumnsLeft();
        }

    }
}
