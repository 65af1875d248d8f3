using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;

namespace FennoRa.Toolbar
{
    /// <summary>
    /// Resolves an object bound to a C1ToolbarItem and returns an object of type C1ToolbarCommand
    /// if the item's command has been set giving priority to it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class C1ToolbarCommandConverter : IValueConverter
    {
        /// <summary>
        /// Resolves an object bound to a C1ToolbarItem and returns an object of type C1ToolbarCommand
        /// if the item's command has been set giving priority to it.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a FrameworkElement, or the cast throws. The result is the element's
            // command (a button's Command) when it is a C1ToolbarCommand, and otherwise the element itself.
            object command = ((FrameworkElement)value as ICommandSource)?.Command;
            return command is C1ToolbarCommand ? command : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so a two-way binding throws here.
            throw new NotImplementedException();
        }
    }
}
