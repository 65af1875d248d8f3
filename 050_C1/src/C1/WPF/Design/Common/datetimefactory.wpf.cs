/*
 * Creates each new value as today's date at midnight, ignoring the requested type.
 */
using System;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.WPF.Design.Common
{
    public class DateTimeFactory : NewItemFactory
    {
        public override object CreateInstance(Type type)
        {
            return DateTime.Today;
        }
    }
}
