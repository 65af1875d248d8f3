/*
 * Length tool for the table column width of a text range: it supplies the getter, which returns a
 * nullable length, and the setter that the generic C1LengthTool works through.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1ColumnWidthTool : C1LengthTool
    {
        public C1ColumnWidthTool()
        {
            DefaultStyleKey = typeof(C1ColumnWidthTool);
        }

        protected override void SetValue(FennoRa.RichTextBox.Documents.C1TextRange range, FennoRa.RichTextBox.Documents.C1Length value)
        {
            range.TableColumnWidth = value;
        }
        protected override FennoRa.RichTextBox.Documents.C1Length? GetValue(FennoRa.RichTextBox.Documents.C1TextRange range)
        {
            return range.TableColumnWidth;
        }
    }
}
