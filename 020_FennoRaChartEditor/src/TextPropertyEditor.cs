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
                    FieldValue = tb.Text;
                    OnValueChanged(this, EventArgs.Empty);
                };
            }
            // A null or non-string value clears the text box, which raises TextChanged and writes
            // "" back to FieldValue.
            tb.Text = val as string ?? "";
            editor.Content = tb;
        }
    }
}
