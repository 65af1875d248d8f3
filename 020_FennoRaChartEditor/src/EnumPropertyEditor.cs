/*
 * Edits an enum value with a ComboBox whose items are either every value of the enum or only those
 * named in the comma-separated Values string. Choosing an item writes it to FieldValue and raises
 * ValueChanged. A FieldValue that is not an enum falls back to the base editor.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using FennoRa.Chart;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> for editing <see cref="Enum">enum</see> values which
    /// using <see cref="ComboBox"/> with only specified values.
    /// </summary>
    public class EnumPropertyEditor : PropertyEditor
    {
        static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
            "Values", typeof(string), typeof(PropertyEditor), null);

        /// <summary>
        /// Gets or sets the values of <see cref="Enum"/> types should be contained in the ComboBox.
        /// </summary>
        public string Values
        {
            get { return (string)GetValue(ValuesProperty); }
            set { SetValue(ValuesProperty, value); }
        }
        protected override void UpdateEditor()
        {
            var val = FieldValue;
            if (val is Enum)
            {
                var cb = new ComboBox { Width = FieldWidth };
                if (string.IsNullOrEmpty(Values))
                {
                    cb.ItemsSource = Utils.GetEnumValues(val.GetType());
                }
                else
                {
                    var items = new List<object>();
                    // Each name is matched ignoring case, and names that fail to parse are
                    // dropped, so a list of three names with one misspelt yields two items.
                    var enumValues = Values.Split(',');
                    for (var i = 0; i < enumValues.Length; ++i)
                    {
                        try
                        {
                            items.Add(Enum.Parse(val.GetType(), enumValues[i], true));
                        }
                        catch
                        {
                            // Ignore error when a value is invalid.
                        }                        
                    }
                    cb.ItemsSource = items;
                }
                
                // With the full list, the enum's numeric value is used directly as the item index.
                // With a filtered list, the value is looked up instead, giving -1 (no selection)
                // when it is not among the listed names.
                cb.SelectedIndex = string.IsNullOrEmpty(Values) ? (int)val : cb.Items.IndexOf(val);
                cb.SelectionChanged += (s, e) =>
                {
                    FieldValue = cb.SelectedItem;
                    OnValueChanged(this, EventArgs.Empty);
                };
                editor.Content = cb;
            }
            else
            {
                base.UpdateEditor();
            }
        }
    }
}
