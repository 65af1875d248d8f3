/*
 * Sets the default style key and handles template application for the color picker menu item.
 * OnApplyTemplate runs the base template work, marks the item as loaded, and then builds the brush
 * icon through OnAfterApplyTemplate. If errors is non-empty, the item stays unloaded and, outside
 * design mode, an exception is thrown.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public partial class C1ColorPickerMenuItem
    {

        public C1ColorPickerMenuItem()
        {
            DefaultStyleKey = typeof(C1ColorPickerMenuItem);
        }

        public override void OnApplyTemplate()
        {
            string errors = "";
            // The base template work runs before the loaded flag is set and the icon is built.
            base.OnApplyTemplate();
            _isLoaded = true;
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (this.Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to {0}.\nDetails: {1}", new object[] { "C1ColorPickerMenuItem", errors }));
            }
            else
            {
                OnAfterApplyTemplate();
            }
        }
    }
}
