/*
 * Toggle tools that turn the selection into a list or remove list formatting. C1ListTool maps the
 * generic toggle onto lists: the checked value is the configured MarkerStyle and the unchecked
 * value is null. Writing null undoes the list, and reading reports a marker style only when every
 * list in the range shares it. C1BulletsTool fixes the style to Disc.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1ListTool : C1ToggleButtonTool<TextMarkerStyle?>
    {
        public TextMarkerStyle MarkerStyle
        {
            get;
            set;
        }

        protected override void SetValue(C1TextRange range, TextMarkerStyle? value)
        {
            if (value == null)
            {
                range.UndoList();
                return;
            }
            range.MakeList(value.Value);
        }

        /// <summary>
        /// Example: two Disc lists give Disc, while a Disc list with a Decimal list gives null, and
        /// so does a range with no lists.
        /// </summary>
        protected override TextMarkerStyle? GetValue(C1TextRange range)
        {
            var lists = range.Lists.ToList();
            TextMarkerStyle? val = lists.Any() ? lists.First().MarkerStyle : (TextMarkerStyle?)null;
            foreach (var l in lists)
            {
                if (val != l.MarkerStyle)
                    return null;
            }
            return val;
        }
        protected override TextMarkerStyle? CheckedValue
        {
            get
            {
                return MarkerStyle;
            }
        }

        protected override TextMarkerStyle? UnCheckedValue
        {
            get
            {
                return null;
            }
        }
    }

    public class C1BulletsTool : C1ListTool
    {
        public C1BulletsTool()
        {
            DefaultStyleKey = typeof(C1BulletsTool);
            MarkerStyle = TextMarkerStyle.Disc;
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_Bullets);
        }
    }


}
