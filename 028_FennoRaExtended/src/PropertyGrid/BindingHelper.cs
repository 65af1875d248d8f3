/*
 * Binds a property grid editor's dependency property to the property or properties it edits,
 * handing groups of several properties to the group and binding a single property directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FennoRa.Extended.PropertyGrid
{
    internal static class BindingHelper
    {
        public static void BindEditor(Control editor, string DependencyPropertyName, DependencyProperty dp, PropertyGroup group, IValueConverter converter)
        {
            PropertyAttribute pa = group.Properties[0];
            if (group.Properties.Count > 1)
            {
                // Several properties share this one editor, so the group does the binding itself,
                // given the dependency property and its name.
                group.BindDataControl(editor, DependencyPropertyName, dp, converter);
                return;
            }
            BindEditor(editor, dp, group.Properties[0] , converter);
        }

        internal static void BindEditor(Control editor, DependencyProperty dp, PropertyAttribute pa, IValueConverter converter)
        {
            Binding bind = null;
            if (pa.PropertyBinding != null)
            {
                bind = pa.PropertyBinding;
                // A supplied binding with no Source resolves its path against the editor's
                // DataContext, so the selected object is placed there.
                if (pa.PropertyBinding.Source == null)
                    editor.DataContext = pa.SelectedObject;
            }
            else
            {
                // With no supplied binding, bind the member by name, two-way, reporting exceptions
                // and data errors as validation errors.
                bind = new Binding(pa.MemberName);
                bind.Mode = BindingMode.TwoWay;
                bind.NotifyOnValidationError = true;
                bind.ValidatesOnExceptions = true;
                bind.ValidatesOnDataErrors = true;
                bind.ValidatesOnNotifyDataErrors = true;
                bind.Converter = converter;
                bind.Source = pa.SelectedObject;
            }
            editor.SetBinding(dp, bind);
        }
    }
}
