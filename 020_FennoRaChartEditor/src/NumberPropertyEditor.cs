/*
 * Edits a double or int with a numeric box, applying the optional Min, Max, Increment and Format
 * settings, and offers an Auto button when HasAuto is set. NaN stands for Auto: the Auto button
 * sets the box to NaN, and the button is hidden whenever the value is NaN. Each edit writes the
 * box's value to FieldValue and raises ValueChanged. Any other FieldValue type is handed to the
 * base editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Chart;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> for editing <see cref="Double"/> and <see cref="Int32"/> values
    /// using a <see cref="C1NumericBox"/>.
    /// </summary>
    public class NumberPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Min, Max and Increment default to NaN, meaning "not set": UpdateEditor copies them to
        /// the box only when they are numbers, and otherwise the box keeps its own defaults.
        /// </summary>
        static readonly DependencyProperty MinProperty = DependencyProperty.Register(
            "Min", typeof(double), typeof(PropertyEditor), new PropertyMetadata(double.NaN));

        static readonly DependencyProperty MaxProperty = DependencyProperty.Register(
            "Max", typeof(double), typeof(PropertyEditor), new PropertyMetadata(double.NaN));

        static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(PropertyEditor), new PropertyMetadata(double.NaN));

        static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            "Format", typeof(string), typeof(PropertyEditor), null);

        /// <summary>
        /// Created in UpdateEditor only when HasAuto is true, which is why the value handler checks
        /// it for null before toggling it.
        /// </summary>
        Button _autoBtn;

        /// <summary>
        /// Gets or sets the minimum value for the numeric editor.
        /// </summary>
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        /// <summary>
        /// Gets or sets the maximum value for the numeric editor.
        /// </summary>
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
        /// <summary>
        /// Gets or sets the amount to increment the value of the numeric editor.
        /// </summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }
        /// <summary>
        /// Gets or sets the format to display the numeric editor's value.
        /// </summary>
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        protected override void UpdateEditor()
        {
            var val = FieldValue;
            if (val is double || val is int)
            {
                var nb = new C1NumericBox();
                nb.AllowNull = true;
                nb.Watermark = "Auto";
                // An int such as 5 becomes 5.0, and the handler later writes the box's double back
                // to FieldValue, not an int.
                var d = Convert.ToDouble(val);
                nb.Value = d;
                if (!double.IsNaN(Min)) nb.Minimum = Min;
                if (!double.IsNaN(Max)) nb.Maximum = Max;
                if (!double.IsNaN(Increment)) nb.Increment = Increment;
                if (!string.IsNullOrEmpty(Format)) nb.Format = Format;
                nb.ValueChanged += (s, e) =>
                {
                    FieldValue = nb.Value;
                    OnValueChanged(this, EventArgs.Empty);
                    if (_autoBtn != null)
                    {
                        if (double.IsNaN(nb.Value))
                        {
                            _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            _autoBtn.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                };
                // Column 0 holds the box and column 1, 36 units wide from CreateGrid, holds the
                // Auto button.
                var grid = CreateGrid();
                grid.Width = FieldWidth;
                grid.Children.Add(nb);
                if (HasAuto)
                {
                    _autoBtn = new Button
                    {
                        Content = "Auto"
                    };
                    // A value that is already NaN starts with Auto in effect, so the button begins
                    // hidden.
                    if (double.IsNaN(d))
                    {
                        _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    Grid.SetColumn(_autoBtn, 1);
                    _autoBtn.Click += (s, a) =>
                    {
                        // If the box raises ValueChanged for this, its handler stores NaN in
                        // FieldValue and raises ValueChanged; the button is also hidden here
                        // directly.
                        nb.Value = double.NaN;
                        _autoBtn.Visibility = System.Windows.Visibility.Collapsed;
                    };
                    grid.Children.Add(_autoBtn);
                }
                editor.Content = grid;
            }
            else
            {
                base.UpdateEditor();
            }
        }
    }
}
