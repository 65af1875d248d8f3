/*
 * Groups one property across several selected objects so that a single editor control can show and
 * edit it for all of them. BindDataControl stores the editor and pushes the current value into it.
 * It then subscribes to the PropertyBox's ValueChanged and creates hidden BindingData elements
 * that watch each object's property. Edits flow from the control into every writable property
 * through ValueChanged, and source changes flow back through OnBindingDataChanged, with two flags
 * keeping each direction from triggering the other.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using FennoRa.Extended.PropertyGrid;
using System.Collections.Generic;
using System;
using System.Reflection;

namespace FennoRa.Extended
{
    /// <summary>
    /// The <see cref="PropertyGroup"/> class is used to group or ungroup properties that are bound to the same type.
    /// </summary>
    public class PropertyGroup
    {
        /// <summary>
        /// Gets a list of PropertyAttributes.
        /// </summary>
        public PropertyAttribute[] PropertyAttributes
        {
            get { return Properties.ToArray(); }
        }
        internal Action<bool, object> OnValChanged;
        internal Control EditorControl;
        internal DependencyProperty EditorProperty;
        internal IValueConverter ValueConverter;
        /// <summary>
        /// Gets or sets a value indicating whether data in the control is updating when the editor dependency property is changed.
        /// </summary>
        private bool _updateControlValue = false;

        /// <summary>
        /// Gets or sets a value indicating whether data in the property is updating.
        /// </summary>
        private bool _updatePropertyValue = false;

        /// <summary>
        /// The constructor copies these keys from the first attribute, and IsBelongtoGroup compares
        /// them when deciding whether another attribute joins the group.
        /// </summary>
        internal string MemberName = default(string);
        internal string DisplayName = default(string);
        internal Type PropertyInfoType = default(Type);
        internal string Category = default(string);
        internal object DefaultValue = default(object);
        internal bool Browsable;
        internal double MinimumValue = default(double);
        internal double MaximumValue = default(double);
        internal string Format;

        private List<BindingData> listdata = new List<BindingData>();

        internal List<PropertyAttribute> Properties
        {
            get;
            set;
        }
        internal string EditControlPropertyName
        {
            get;
            set;
        }
        internal PropertyBox PropertyBox
        {
            get;
            set;
        }
        internal PropertyGroup()
        {
            Properties = new List<PropertyAttribute>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGroup"/> class.
        /// </summary>
        internal PropertyGroup(PropertyAttribute prop)
            : this()
        {
            // prop.PropertyInfo must resolve, so prop needs a SelectedObject whose type has the
            // member, or this dereference throws.
            MemberName = prop.MemberName;
            DisplayName = prop.DisplayName;
            PropertyInfoType = prop.PropertyInfo.PropertyType;
            Category = prop.Category;
            Browsable = prop.Browsable;
            MinimumValue = prop.MinimumValue;
            MaximumValue = prop.MaximumValue;
            DefaultValue = prop.DefaultValue;
            Properties.Add(prop);
        }

        private void InitialBindingData()
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; detaching
            // the callback and clearing the binding stop an old element from calling back into
            // this group.
            for (int i = listdata.Count - 1; i >= 0; i--)
            {
                listdata[i].OnBindingDataChanged = null;
                listdata[i].ClearValue(BindingData.DataProperty);
                listdata.RemoveAt(i);
            }
            if (Properties.Count > 0)
            {
                foreach (var p in Properties)
                {
                    // Read-only properties get no watcher. The OneWay binding copies each change
                    // of the source property into BindingData.Data, whose callback then refreshes
                    // the editor.
                    if (p.PropertyInfo.CanWrite)
                    {
						var binding = new Binding(p.PropertyInfo.Name);
						binding.Mode = BindingMode.OneWay;
						binding.Source = p.SelectedObject;                      
                        var bindata = new BindingData();
                        bindata.SetBinding(BindingData.DataProperty, binding);
                        listdata.Add(bindata);
						bindata.OnBindingDataChanged = new Action<object>(OnBindingDataChanged);
                    }
                }
            }
        }

        private void OnBindingDataChanged(object obj)
        {
            // While ValueChanged is writing into the objects, the resulting source notifications
            // are ignored, so the control is not rebound to the value it just produced.
            if (_updatePropertyValue)
                return;
            UpdatePropertyValueToControl();
        }

      
        /// <summary>
        /// Validate all properties contained in this group have the same value.
        /// </summary>
        private bool ValidateSameValue(out object val, out bool isReadOnly)
        {
            val = null;
            // Needs at least one property, since index 0 is read unconditionally. Values are
            // compared by their ToString text, so 5 and "5" count as equal; two nulls match, but a
            // null against a value does not. Read-only status comes from the first property only.
            var firstValue = Properties[0].PropertyInfo.GetValue(Properties[0].SelectedObject, null);
            isReadOnly = !Properties[0].PropertyInfo.CanWrite;
            for (int i = 1; i < Properties.Count; i++)
            {
                var otherValue = Properties[i].PropertyInfo.GetValue(Properties[i].SelectedObject, null);
                if (firstValue != null && otherValue != null)
                {
                    if (firstValue.ToString() != otherValue.ToString())
                        return false;
                }
                else if (firstValue == null ^ otherValue == null)
                    return false;
            }
            val = firstValue;
            return true;

        }
        internal void BindDataControl(Control editorControl, string DependencyPropertyName, DependencyProperty editorProperty, IValueConverter converter)
        {
            EditControlPropertyName = DependencyPropertyName;
            EditorControl = editorControl;
            EditorProperty = editorProperty;          
            ValueConverter = converter;
            // The value is pushed before subscribing, and the -= before += keeps a repeated call
            // from adding the handler twice.
            UpdatePropertyValueToControl();
            PropertyBox.ValueChanged -= ValueChanged;
            PropertyBox.ValueChanged += ValueChanged; 
            InitialBindingData();
        }
       
        private void ValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Updates all PropertyAttributes that are bound to this instance of the 
            // PropertyGroup. 
            if (!_updateControlValue)
            {
                // Set before writing so the notifications raised by SetValue are ignored by
                // OnBindingDataChanged.
                _updatePropertyValue = true;

                // Retrieves the edit control value.
                var value = EditorControl.GetType().
                                        GetProperty(EditControlPropertyName).
                                        GetValue(EditorControl, null);

                try
                {
                    // Unsubscribed during the writes so a change raised while setting properties
                    // does not re-enter this handler; finally restores the subscription even when
                    // a write throws.
                    PropertyBox.ValueChanged -= ValueChanged;
                    foreach (var property in Properties)
                    {
                        if (property.PropertyInfo.CanWrite)
                        {
                            var realValue = ConvertControlValueToPropertyValue(
                                    property.PropertyInfo,
                                    value);
                            property.PropertyInfo.SetValue(property.SelectedObject, realValue, null);
                        }
                    }
                }
                catch
                {
                    // A failed conversion or setter leaves the remaining properties unwritten and
                    // puts the control in its invalid visual state instead of propagating the
                    // exception.
                    VisualStateManager.GoToState(EditorControl, "InvalidUnfocused", false);
                }
                finally
                {
                    // Enables ValueChanged.
                    PropertyBox.ValueChanged += ValueChanged;
                }
                _updatePropertyValue = false;



            }
        }

      

        /// <summary>
        /// Translates the value of one the <see cref="PropertyAttribute"/> listed in the <see cref="Properties"/> property
        /// into its equivalent property-value.
        /// </summary>
        /// <param name="property">PropertyInfo of the <see cref="PropertyAttribute"/></param>
        /// <param name="obj">Property object that has been changed</param>
        private object ConvertControlValueToPropertyValue(PropertyInfo property, object obj)
        {
            // Checks run in order and the first match wins: bool, Brush (matched by type name) and
            // ColorPalette values pass through unchanged.
            if (property.PropertyType == typeof(bool))
                return obj;
            if (property.PropertyType.Name == "Brush")
                return obj;
            if (property.PropertyType == typeof(ColorPalette))
                return obj;
            // Enums are parsed case-insensitively from the value's text, against the underlying
            // type for nullable enums; the text "left" yields a member named Left if one exists.
            if (property.PropertyType.IsEnum)
                return Enum.Parse(property.PropertyType.GetNonNullableType(), obj.ToString(), true);

            // Chosen by the editor type rather than the property type, and ahead of the Double
            // check; the string becomes an absolute URI for a new BitmapImage.
            if (EditorControl is ImageSourceEditor)
                return new BitmapImage(Extensions.GetAbsoluteUri(obj as string));

            if (property.PropertyType.GetNonNullableType().Name == "Double")
            {
                // NaN from the editor means no value for a nullable double, so the property is set
                // to null; for a plain double, NaN passes through.
                if (property.PropertyType.IsNullableType() && ((double)obj).Equals(double.NaN))
                    return null;
                return obj;
            }
                
            if (property.PropertyType == typeof(System.Windows.Thickness))
            {
                try
                {
                    // Wraps the value's text in a Thickness XAML element, so text such as
                    // "1,2,3,4" parses into a Thickness; on a parse failure the raw value is
                    // returned.
                    string e = string.Format("<Thickness xmlns='http://schemas.microsoft.com/" +
                        "winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/" +
                        "winfx/2006/xaml'>{0}</Thickness>", obj);
                    return XamlReader.Parse(e);
                }
                catch
                {
                }
                return obj;
            }
            // Any other property type receives a string unchanged and anything else as null.
            if (obj is string)
                return obj;
            return null;
        }

        /// <summary>
        /// Update the value of the <see cref="PropertyAttribute"/>. Updates the PropertyGroup's
        /// DependencyProperty with the value(s) of all of the <see cref="PropertyAttribute"/> 
        /// listed in the <see cref="Properties"/> property.
        /// </summary>
        private void UpdatePropertyValueToControl()
        {
            object val = null;
            bool isReadOnly = false;
            bool sameValue = ValidateSameValue(out val, out isReadOnly);
            // While set, ValueChanged ignores the editor's changes, so setting the binding does
            // not write back into the objects.
            _updateControlValue = true;
            // Only an agreed, writable, non-null value is shown, read once through the converter
            // from the first object by a OneTime binding.
            if (sameValue && !isReadOnly && val != null)
            {
                var binding = new Binding(Properties[0].MemberName);
                binding.Converter = ValueConverter;
                binding.Source = Properties[0].SelectedObject;
                binding.Mode = BindingMode.OneTime;
                EditorControl.SetBinding(EditorProperty, binding);
            }
            else
            {               
                // Mixed, read-only or null values make the current editor show its default
                // instead.
                var typeEditor = PropertyBox.CurrentEditor as ITypeMutipleEditorControl;
                typeEditor.SetDefaultValue();
                        
            }
            _updateControlValue = false;
        }
       
    }
    #region Implemented classes
    /// <summary>
    /// Invisible element used only as a binding target: Data receives the source value, and the
    /// static callback forwards each change to OnBindingDataChanged when one is attached.
    /// </summary>
    internal class BindingData: FrameworkElement
    {
        private static PropertyChangedCallback CallBack = (s, e) =>
            {
                var dp = s as BindingData;
                if (dp.OnBindingDataChanged != null)
                    dp.OnBindingDataChanged(dp.Data);
            };
        internal Action<object> OnBindingDataChanged;
        internal static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data",
                                        typeof(object),
                                        typeof(BindingData),
                                        new PropertyMetadata(null,CallBack));
        internal object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }

    #endregion
}
