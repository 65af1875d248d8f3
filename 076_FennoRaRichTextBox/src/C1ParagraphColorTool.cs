/*
 * Colour tool that paints backgrounds, choosing between the inline and the block background based
 * on what lies at the range's start and end.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.RichTextBox
{
    public class C1ParagraphColorTool : C1ColorTool
    {
        // Setup the tool.
        public C1ParagraphColorTool()
        {
            this.DefaultStyleKey = typeof(C1ParagraphColorTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_ParagraphColor);
        }

        protected override void SetValue(C1TextRange range, Brush brush)
        {
            // The inline background is considered only when a run sits at either end of the range;
            // otherwise the block background is set.
            if (range.Start.Element is C1Run || range.End.Element is C1Run)
            {
                // If an end run has no sibling on its outer side and the range lies within exactly
                // one cell, the brush goes to the block background of an empty range at offset 0
                // of that cell instead of to the run.
                if ((range.Start.Element.PreviousSibling == null || range.End.Element.NextSibling == null) && range.Cells.Count() == 1)
                {
                    range = new C1TextRange(new C1TextPointer(range.Cells.ToList()[0], 0), new C1TextPointer(range.Cells.ToList()[0], 0));
                    range.BlockBackground = brush;
                    return;
                }
                range.InlineBackground = brush;
            }
            else
                range.BlockBackground = brush;
        }
    }
}
