/*
 * Registers dependency properties whose values come from a calculate function and recomputes them
 * on demand. Register keeps each property's function in a shared static table and wraps the
 * caller's change handler. Update and GetValue later run that function and write the result back.
 * During each write, a key for the object and property sits in a second static table, so the
 * wrapped handler does not call onChanged for values produced here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace C1.Phone.RichTextBox
{
    internal static class CalculatedDependencyProperty
    {

        class Metadata
        {
            public Func<object, object> Calculate;
        }

        static Dictionary<DependencyProperty, Metadata> _metadata = new Dictionary<DependencyProperty, Metadata>();
        static Dictionary<UpdateKey, bool> _updating = new Dictionary<UpdateKey, bool>();

        /// <summary>
        /// Identifies one object and property during a recalculation. Equals compares both by
        /// reference, but the hash uses only the object, so keys for different properties of one
        /// object share a bucket yet stay distinct.
        /// </summary>
        class UpdateKey
        {
            public object Object { get; set; }
            public DependencyProperty Property { get; set; }
            public UpdateKey(object obj, DependencyProperty property)
            {
                Object = obj;
                Property = property;
            }
            public override bool Equals(object obj)
            {
                var p = obj as UpdateKey;
                return p != null && p.Object == Object && p.Property == Property;
            }
            public override int GetHashCode()
            {
                return Object.GetHashCode();
            }
        }

        public static DependencyProperty Register<Property, Owner>(string name, Action<Owner, Property> onChanged, Func<Owner, Property> calculate)
            where Owner : DependencyObject 
        {
            var m = new Metadata { Calculate = o => calculate((Owner)o) };
            var property = DependencyProperty.Register(name, 
                typeof(Property), 
                typeof(Owner), 
                new PropertyMetadata((s, e) =>
                    {
                        // Writes made inside Update find their key here and never reach onChanged;
                        // changes from any other source do.
                        if (!_updating.ContainsKey(new UpdateKey(s, e.Property)))
                            onChanged((Owner)s, (Property)e.NewValue);
                    }));
            _metadata[property] = m;
            return property;
        }

        public static void Update(DependencyObject obj, DependencyProperty property)
        {
            Update(obj, property, false);
        }

        /// <summary>
        /// The property must come from Register, because the metadata lookup below throws on an
        /// unknown key. With force, SetValue replaces any local value or binding; without it,
        /// SetCurrentValue is used.
        /// </summary>
        public static void Update(DependencyObject obj, DependencyProperty property, bool force)
        {
            // Without force, only recalculates when the property has no local value; a binding is
            // re-evaluated, and local values set by code are not overwritten.
            var local = obj.ReadLocalValue(property);
            if (!force && local is BindingExpressionBase)
                ((BindingExpressionBase)local).UpdateTarget();
            else if (force || local == DependencyProperty.UnsetValue)
            {
                var m = _metadata[property];
                var key = new UpdateKey(obj, property);
                // The flag is set before the write and removed after it, so that only this write
                // skips onChanged.
                _updating[key] = true;
                if (force)
                    obj.SetValue(property, m.Calculate(obj));
                else
                    obj.SetCurrentValue(property, m.Calculate(obj));
                _updating.Remove(key);
            }
        }

        /// <summary>
        /// Recalculates an unset property and re-evaluates a binding first; a set value is kept.
        /// </summary>
        public static Property GetValue<Property>(DependencyObject obj, DependencyProperty property)
        {    
            CalculatedDependencyProperty.Update(obj, property, false);
            return (Property)obj.GetValue(property);
        }
    }
}
