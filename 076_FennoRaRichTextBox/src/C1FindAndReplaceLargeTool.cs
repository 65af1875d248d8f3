/*
 * Larger variant of the find-and-replace drop-down that differs only in its own default style key
 * and inherits all other behaviour.
 */
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1FindAndReplaceLargeTool : C1FindAndReplaceTool
    {
        // Setup the tool.
        public C1FindAndReplaceLargeTool()
        {
            this.DefaultStyleKey = typeof(C1FindAndReplaceLargeTool);
        }
    }
}
