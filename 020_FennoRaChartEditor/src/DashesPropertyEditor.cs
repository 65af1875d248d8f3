using System.Windows;
using System.Windows.Media;
using FennoRa.Chart;
using System.Windows.Controls;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> which can be used to edit <see cref="DoubleCollection"/>
    /// objects, particularly in the context of stroke dashes.
    /// </summary>
    public class DashesPropertyEditor : PropertyEditor
    {

        /// <summary>
        /// Gets or sets the brush used as the foreground of the dashes' combo items.
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke", typeof(Brush), typeof(DashesPropertyEditor), null);
        protected override void UpdateEditor()
        {
            var val = FieldValue;
            // The dashes editor only writes FieldValue and raises no ValueChanged event; the
            // current value is not pushed into the combo box.
            var de = new DashesEditor { Width = FieldWidth };
            de.SelectionChanged += (s, a) =>
            {
                FieldValue = de.GetSelectedItem();
            };
            editor.Content = de;

            // The combo items are drawn with the Stroke brush, so they keep following later
            // changes to Stroke.
            de.cb.SetBinding(ComboBox.ForegroundProperty,
                new System.Windows.Data.Binding()
                   .From(this, x => x.Stroke));

        }
    }
}
