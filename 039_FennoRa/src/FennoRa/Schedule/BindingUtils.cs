/*
 * Helpers that wire a two-way WPF binding from a property of one dependency object to a property
 * of another. When asked, they attach PropagateNonDefaultConverter, which withholds the source
 * value while the source property still holds its registered default. On every source-to-target
 * update, that converter inspects the source object directly.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.Schedule
{
    internal static class BindingUtils
    {
        public static void SetupPropagationBinding(DependencyObject sourceObject, DependencyProperty sourceProperty, string sourcePropertyName,
            DependencyObject targetObject, DependencyProperty targProperty, bool propagateDefault)
        {

            Binding binding = new Binding(sourcePropertyName);
            binding.Mode = BindingMode.TwoWay;
            binding.Source = sourceObject;
            // With propagateDefault false, the target gets no converted value while the source
            // sits at its default; sourceProperty is used only for this check, because the binding
            // itself follows the path string.
            if (propagateDefault == false)
                binding.Converter = new PropagateNonDefaultConverter(sourceObject, sourceProperty);

            BindingOperations.SetBinding(targetObject, targProperty, binding);
        }

        #region DoNothing property
        /// <summary>
        /// WPF treats DependencyProperty.UnsetValue returned from a converter as "no result", so
        /// the bound property is not given a converted value for that update.
        /// </summary>
        public static object DoNothing = DependencyProperty.UnsetValue;
        #endregion

        #region PropagateNonDefaultConverter class
        public class PropagateNonDefaultConverter : IValueConverter
        {
            #region ctors
            public PropagateNonDefaultConverter(DependencyObject sourceObject, DependencyProperty sourceProperty)
            {
                if (sourceObject == null)
                    throw new ArgumentNullException("sourceObject");
                if (sourceProperty == null)
                    throw new ArgumentNullException("sourceProperty");

                _sourceObject = sourceObject;
                _sourceProperty = sourceProperty;
            }
            #endregion

            #region object model
            private DependencyObject SourceObject
            {
                get { return _sourceObject; }
            }
            private DependencyProperty SourceProperty
            {
                get { return _sourceProperty; }
            }
            #endregion

            #region IValueConverter interface
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Checks the source property's current value, not the incoming value, against the
                // metadata default for the source object's type; == on object operands compares
                // references.
                if (SourceProperty.GetMetadata(SourceObject.GetType()).DefaultValue == SourceObject.GetValue(SourceProperty))
                    return BindingUtils.DoNothing;
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Target edits flow back to the source unchanged.
                return value;
            }
            #endregion

            #region fields
            private readonly DependencyObject       _sourceObject;
            private readonly DependencyProperty     _sourceProperty;
            #endregion
        }
        #endregion
    }
}
