/*
 * Base editor control that binds FieldValue two-way to PropertyPath on the DataContext. It builds
 * a field control to match the value's runtime type: a ComboBox for enums, a CheckBox for bools, a
 * numeric box for doubles and ints, and a TextBox for strings or null. Each control writes user
 * changes back to FieldValue and raises ValueChanged, and the binding then pushes the change to
 * the source. UpdateEditor runs from OnDataContextChanged, and the editor collapses while there is
 * no DataContext. Subclasses override UpdateEditor and reuse CreateGrid, HasAuto and the two
 * events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Chart;
using FennoRa.Extended;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// A user control surrounding another control which can be used to edit a
    /// target property. It includes the underlying field value editing control,
    /// as well as an optional label which is displayed to the left of the control.
    /// </summary>
    public partial class PropertyEditor : Editor
    {
        static readonly DependencyProperty PropertyPathProperty = DependencyProperty.Register(
            "PropertyPath", typeof(string), typeof(PropertyEditor), null);

        static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label", typeof(object), typeof(PropertyEditor), null);

        static readonly DependencyProperty LabelWidthProperty = DependencyProperty.Register(
            "LabelWidth", typeof(double), typeof(PropertyEditor), new PropertyMetadata(double.NaN));

        static readonly DependencyProperty FieldWidthProperty = DependencyProperty.Register(
            "FieldWidth", typeof(double), typeof(PropertyEditor), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Registered with no change callback, so assigning a new FieldValue does not by itself
        /// trigger UpdateEditor.
        /// </summary>
        static readonly DependencyProperty FieldValueProperty = DependencyProperty.Register(
            "FieldValue", typeof(object), typeof(PropertyEditor), null);

        /// <summary>
        /// Constructs a new PropertyEditor.
        /// </summary>
        public PropertyEditor()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(PropertyEditor_Loaded);
        }

        /// <summary>
        /// Gets or sets the path to the property bound to the editor.
        /// </summary>
        public string PropertyPath
        {
            get { return (string)GetValue(PropertyPathProperty); }
            set { SetValue(PropertyPathProperty, value); }
        }
        /// <summary>
        /// Gets or sets the label of the editor. The input can be a simple string
        /// or any user interface element.
        /// </summary>
        public object Label
        {
            get { return GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the label column.
        /// </summary>
        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the field column.
        /// </summary>
        public double FieldWidth
        {
            get { return (double)GetValue(FieldWidthProperty); }
            set { SetValue(FieldWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets the value of the field.
        /// This is a dependency property. It can be used to bind the editor to
        /// another control (such as a <see cref="Slider"/>).
        /// </summary>
        public object FieldValue
        {
            get { return GetValue(FieldValueProperty); }
            set { SetValue(FieldValueProperty, value); }
        }
        /// <summary>
        /// Subclasses read this to decide whether to add an Auto button beside the field.
        /// </summary>
        internal bool HasAuto { get; set; }

        /// <summary>
        /// True while UpdateEditor sets a text box's text, so the TextChanged handler ignores that
        /// change instead of writing it back.
        /// </summary>
        protected bool _updating;

        /// <summary>
        /// Every raise in these editors passes the editor itself as sender.
        /// </summary>
        internal event EventHandler AutoClicked;
        internal event EventHandler ValueChanged;

        protected void OnAutoClicked(object sender, EventArgs args)
        {
            if (AutoClicked != null)
            {
                AutoClicked(sender, args);
            }
        }
        protected void OnValueChanged(object sender, EventArgs args)
        {
            if (ValueChanged != null)
            {
                ValueChanged(sender, args);
            }
        }
        /// <summary>
        /// Reuses the control already in editor.Content when it has the right type, attaching
        /// handlers only when it creates a new control, so repeated calls do not stack handlers. A
        /// value of any other type leaves editor.Content unchanged.
        /// </summary>
        protected virtual void UpdateEditor()
        {
            var val = FieldValue;
            if (val is Enum)
            {
                var cb = editor.Content as ComboBox;
                if (cb == null)
                {
                    cb = new ComboBox { Width = FieldWidth };
                    cb.SelectionChanged += (s, e) =>
                    {
                        FieldValue = cb.SelectedItem;
                        OnValueChanged(this, EventArgs.Empty);
                    };
                }
                cb.ItemsSource = Utils.GetEnumValues(val.GetType());
                // The enum's numeric value is taken as the item index, so a value of 2 selects the
                // third item.
                cb.SelectedIndex = (int)val;
                editor.Content = cb;
            }
            else if (val is bool)
            {
                var cb = editor.Content as CheckBox;
                if (cb == null) {
                    cb = new CheckBox();
                    cb.Checked += (s, e) =>
                    {
                        FieldValue = true;
                        OnValueChanged(this, EventArgs.Empty);
                    };
                    cb.Unchecked += (s, e) =>
                    {
                        FieldValue = false;
                        OnValueChanged(this, EventArgs.Empty);
                    };
                }
                cb.IsChecked = (bool)val;
                editor.Content = cb;
            }
            else if (val is double || val is int)
            {
                var nb = editor.Content as FennoRa.C1NumericBox;
                if (nb == null)
                {
                    nb = new FennoRa.C1NumericBox
                    {
                        Width = FieldWidth,
                    };
                    nb.AllowNull = true;
                    nb.Watermark = "Auto";
                    nb.ValueChanged += (s, e) =>
                    {
                        FieldValue = nb.Value;
                        OnValueChanged(this, EventArgs.Empty);
                    };
                }
                // Ints are widened for the box; for example, 3 becomes 3.0.
                var double_val = Convert.ToDouble(val);
                nb.Value = double_val;
                editor.Content = nb;
            }
            else if (val == null || val is string)
            {
                var tb = editor.Content as TextBox;
                if (tb == null)
                {
                    tb = new TextBox { Width = FieldWidth };
                    tb.AcceptsReturn = true;
                    tb.TextChanged += (s, e) =>
                    {
                        // While FieldValue is null, an edit that leaves the box empty is ignored,
                        // so a null source does not turn into an empty string.
                        if (_updating || FieldValue == null && tb.Text.Length == 0) return;
                        FieldValue = tb.Text;
                        OnValueChanged(this, EventArgs.Empty);
                    };
                }
                // A null value clears the text the box already holds; the TextChanged this raises
                // is ignored.
                _updating = true;
                tb.Text = (string)val ?? string.Empty;
                _updating = false;
                editor.Content = tb;
            }
        }

        void PropertyEditor_Loaded(object sender, RoutedEventArgs e)
        {
            // Label may be text or any element, and the binding makes the label follow later Label
            // changes.
            label.SetBinding(ContentControl.ContentProperty,
             new System.Windows.Data.Binding().From(this, x => x.Label));
            // A width left at NaN sizes the column to its content, while a number such as 120
            // fixes the column at 120 units.
            if (double.IsNaN(LabelWidth)) {
              lCol.Width = GridLength.Auto;
            } else {
              lCol.Width = new GridLength(LabelWidth);
            }
            if (double.IsNaN(FieldWidth)) {
              fCol.Width = GridLength.Auto;
            } else {
              fCol.Width = new GridLength(FieldWidth);
            }
        }

        protected override void OnDataContextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
          base.OnDataContextChanged(obj, args);
          if (DataContext != null) {
                // Without a PropertyPath nothing is bound, and the control is built from whatever
                // FieldValue already holds.
                if (!string.IsNullOrEmpty(PropertyPath)) {
                  // The path is resolved against the new DataContext, and binding again on each
                  // change replaces the earlier binding on FieldValue.
                  var binding = new System.Windows.Data.Binding(PropertyPath) { Mode = System.Windows.Data.BindingMode.TwoWay };
                  SetBinding(FieldValueProperty, binding);
                }
                UpdateEditor();
            }
            // A null DataContext hides the editor and leaves its field control as it was.
            if (DataContext == null) {
                Visibility = System.Windows.Visibility.Collapsed;
            } else {
                Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Column 0 takes the remaining width, because a ColumnDefinition defaults to star sizing.
        /// Column 1 is a fixed 36 units, where the subclasses put their Auto button.
        /// </summary>
        protected static Grid CreateGrid()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            return grid;
        }
    }
}
