using System;
using System.Windows.Controls;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> which can be used to edit String objects. 
    /// </summary>
    public class TextPropertyEditor : PropertyEditor
    {
        protected override void UpdateEditor()
        {
            var tb = editor.Content as TextBox;
            var val = FieldValue;
            if (tb == null)
            {
                tb = new TextBox { Width = FieldWidth };
                tb.AcceptsReturn = true;
                tb.TextChanged += (s, e) =>
                {
                    if (_updating) return;
                    FieldValue = tb.Text;
                    OnValueChanged(this, EventArgs.Empty);
                };
            }
            // A null or non-string value clears the text box; the TextChanged this raises is
            // ignored, so FieldValue keeps its value.
            _updating = true;
            tb.Text = val as string ?? "";
            _updating = false;
            editor.Content = tb;
        }
    }
}
