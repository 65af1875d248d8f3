using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using FennoRa.Extended;

namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// Provides an editor for <see cref="DoubleCollection"/> used to specify Dash styles.
    /// </summary>
    public partial class DashesEditor : UserControl, ITypeEditorControl
    {
        #region fields

        PropertyAttribute _property;

        #endregion

        #region public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="DashesEditor"/> class.
        /// </summary>
        public DashesEditor()
        {
            InitializeComponent();

            // The first entry is empty. Clone turns an empty collection into null, so choosing it
            // writes null back to the bound property.
            cb.ItemsSource = new ObservableCollection<DoubleCollection>()
                {
                    new DoubleCollection() { },
                    new DoubleCollection() { 1, 1 },
                    new DoubleCollection() { 1, 2 },
                    new DoubleCollection() { 3, 3 },
                    new DoubleCollection() { 4, 1 },
                    new DoubleCollection() { 10, 2 },
                    new DoubleCollection() { 2, 10 },
                    new DoubleCollection() { 10, 10 }
                };
            // Re-raises the combo box selection as this control's own SelectionChanged event,
            // which Attach hooks to raise ValueChanged.
            cb.SelectionChanged += (s, a) =>
                {
                    if (SelectionChanged != null)
                    {
                        SelectionChanged(s, a);
                    }
                };
        }

        /// <summary>
        /// Gets the selected item from this instance.
        /// </summary>
        /// <returns></returns>
        public object GetSelectedItem()
        {
            // Returns a copy so callers cannot change the list entries. No selection, or the empty
            // entry, gives null.
            return DashesConverter.Clone(cb.SelectedItem as DoubleCollection);
        }

        /// <summary>
        /// Sets the foreground brush.
        /// </summary>
        /// <param name="brush">The brush.</param>
        public void SetForeground(Brush brush)
        {
            this.cb.Foreground = brush;
        }

        #endregion

        #region ITypeEditorControl Members

        /// <summary>
        /// Gets a value indicating whether this instance supports the specefied property.
        /// </summary>
        /// <param name="Property">The property.</param>
        /// <returns>A value indicating whether this instance supports the specefied property.</returns>
        public bool Supports(PropertyAttribute Property)
        {
            // Exact type comparison: a property declared as a base type or interface is not
            // supported.
            return Property.PropertyInfo.PropertyType == typeof(DoubleCollection);
        }

        /// <summary>
        /// Attaches the editor to the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        public void Attach(PropertyAttribute property)
        {
            _property = property;
            // Detach removes this handler. Attaching twice without detaching raises ValueChanged
            // twice for every change.
            this.SelectionChanged += DashEditor_SelectionChanged;
            // Two-way binding through DashesConverter copies the collection in both directions.
            // The combo box and the edited object therefore never share one DoubleCollection
            // instance.
            this.cb.SetBinding(Selector.SelectedItemProperty, new Binding(property.MemberName)
            {
                Source = property.SelectedObject,
                Converter = new DashesConverter(),
                Mode = BindingMode.TwoWay
            });
        }


        /// <summary>
        /// Detaches the editor from the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        public void Detach(PropertyAttribute property)
        {
            this.SelectionChanged -= this.DashEditor_SelectionChanged;
            // Removing the binding stops later selections from writing into the detached object.
            cb.ClearValue(Selector.SelectedItemProperty);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="DashesEditor"/> class.
        /// </summary>
        /// <returns></returns>
        public ITypeEditorControl Create()
        {
            // Each call returns a fresh, unattached editor, so every property gets its own
            // instance and binding.
            return new DashesEditor();
        }

        /// <summary>
        /// Occurs when the value of the property attached to this editor has changed
        /// due to its editing by this editor.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Occurs when editors value has changed by end-user.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        #endregion

        #region private methods

        void DashEditor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, new PropertyChangedEventArgs(_property.MemberName));
            }
        }
        #endregion
    }

    #region DashesConverter
    /// <summary>
    /// IValueConverter to convert DoubleCollection values to another instances and back.
    /// Needed for proper editor works.
    /// </summary>
    public class DashesConverter : IValueConverter
    {
        /// <summary>
        ///  Converts DoubleCollection value to another instance of the DoubleCollection class.
        /// </summary>
        /// <param name="value">The <see cref="DoubleCollection"/> value.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Converted <see cref="DoubleCollection"/> value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Clone(value as DoubleCollection);
        }

        /// <summary>
        /// Converts DoubleCollection value to another instance of the DoubleCollection class.
        /// </summary>
        /// <param name="value">The <see cref="DoubleCollection"/> value.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Converted <see cref="DoubleCollection"/> value.</returns>
        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            return Clone(value as DoubleCollection);
        }

        /// <summary>
        /// Clones the specified <see cref="DoubleCollection"/>.
        /// </summary>
        /// <param name="dc">The <see cref="DoubleCollection"/>.</param>
        /// <returns>New instance of the <see cref="DoubleCollection"/> with same values.</returns>
        public static DoubleCollection Clone(DoubleCollection dc)
        {
            DoubleCollection res = null;
            // Null and empty both map to null. Otherwise the values are copied in order, e.g. {3,
            // 3} becomes a new {3, 3}.
            if (dc != null && dc.Count > 0)
            {
                res = new DoubleCollection();
                for (int i = 0, l = dc.Count; i < l; i++)
                {
                    res.Add(dc[i]);
                }
            }
            return res;
        }
    }
    #endregion
}
