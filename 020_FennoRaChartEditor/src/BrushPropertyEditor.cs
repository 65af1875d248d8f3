/*
 * Shows a colour picker for a SolidColorBrush value, with an optional Auto button that clears the
 * value. UpdateEditor seeds the picker from FieldValue, writes each picked colour back as a brush
 * and raises ValueChanged, while the Auto button sets FieldValue to null and raises AutoClicked.
 * The Auto button is shown only while the picked colour differs from AutoColor.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> which can be used to edit <see cref="SolidColorBrush"/> objects.
    /// </summary>
    public class BrushPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Fully transparent colour that stands for "no brush"; picking exactly this colour in the
        /// picker also hides the Auto button.
        /// </summary>
        public static Color AutoColor = Color.FromArgb(0,0,0,0);

        Button _autoBtn;

        protected override void UpdateEditor()
        {
            var val = FieldValue;
            var cp = new AutoColorPicker { SelectedColor = AutoColor };
            // Any value that is not a SolidColorBrush, null included, starts the picker at
            // AutoColor.
            var b = val as SolidColorBrush;
            if (b != null) cp.SelectedColor = b.Color;
            else cp.SelectedColor = AutoColor;

            // The handler is attached after the initial colour so that setting up the picker does
            // not write back a value.
            cp.SelectedColorChanged += (s, e) =>
            {
                FieldValue = cp.SelectedBrush;
                OnValueChanged(this, EventArgs.Empty);
                if (_autoBtn != null)
                {
                    if (cp.SelectedColor != AutoColor)
                    {
                        _autoBtn.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            };

            var grid = CreateGrid();
            grid.Width = FieldWidth;
            grid.Children.Add(cp);

            if (HasAuto)
            {
                _autoBtn = new Button
                {
                    Content = "Auto"
                };
                Grid.SetColumn(_autoBtn, 1);
                _autoBtn.Click += (s, a) =>
                {
                    // If this raises SelectedColorChanged, that handler writes the picker's brush,
                    // so FieldValue is cleared on the next line to make null the final value.
                    cp.SelectedColor = AutoColor;
                    FieldValue = null;
                    OnAutoClicked(this, EventArgs.Empty);
                    _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                };
                if (cp.SelectedColor == AutoColor)
                {
                    _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                }
                grid.Children.Add(_autoBtn);
            }

            editor.Content = grid;
        }
    }
}
