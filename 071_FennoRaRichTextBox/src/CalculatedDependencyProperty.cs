using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Dependency property, which value is calculated through the Calculate property on each getting, 
    /// if the property isn't set or has binding as value.
    /// If property has binding as a value, then it can't be calculated properly, but binding is still possible.
    /// </summary>
    static class CalculatedDependencyProperty
    {
        /// <summary>
        /// Calculate handlers keyed by property, filled in by Register and read by Update.
        /// </summary>
        static Dictionary<DependencyProperty, Metadata> _metadata = new Dictionary<DependencyProperty, Metadata>();
        /// <summary>
        /// Marks (object, property) pairs currently being recalculated, so the change callback can
        /// tell a recalculation apart from a user change.
        /// </summary>
        static Dictionary<UpdateKey, bool> _updating = new Dictionary<UpdateKey, bool>();

        class Metadata
        {
            public Func<object, object> Calculate;
        }
        class UpdateKey
        {
            public object Object { get; set; }
            public DependencyProperty Property { get; set; }
            public UpdateKey(object obj, DependencyProperty property)
            {
                this.Object = obj;
                this.Property = property;
            }
            public override bool Equals(object obj)
            {
                UpdateKey k = obj as UpdateKey;
                return k != null && k.Object == this.Object && k.Property == this.Property;
            }
            public override int GetHashCode()
            {
                // Hashes on the object alone, which stays consistent with Equals because equal
                // keys always share the same object.
                return Object.GetHashCode();
            }
        }

        /// <summary>
        /// Registers dependency property with the specified change and calculate handler.
        /// </summary>
        /// <typeparam name="Property">The type of the property.</typeparam>
        /// <typeparam name="Owner">The type of the owner.</typeparam>
        /// <param name="name">The name of the registered property.</param>
        /// <param name="onChanged">The value changed handler.</param>
        /// <param name="calculate">The property value calculation handler.</param>
        public static DependencyProperty Register<Property, Owner>(string name, 
            Action<Owner, Property> onChanged, Func<Owner, Property> calculate)
            where Owner : DependencyObject
        {
            Metadata md = new Metadata()
            {
                Calculate = (o) => { return calculate((Owner)o); },
            };
            DependencyProperty dp = DependencyProperty.Register(name, typeof(Property), typeof(Owner),
                new PropertyMetadata((s,e) =>
                {
                    // While Update is writing the calculated value, onChanged is suppressed so the
                    // recalculation does not look like an external change.
                    if (!_updating.ContainsKey(new UpdateKey(s, e.Property)))
                        onChanged((Owner)s, (Property)e.NewValue);
                }));
            _metadata[dp] = md;
            return dp;
        }

        /// <summary>
        /// Updates property of the specific object according to its calculate handler.
        /// </summary>
        /// <param name="obj">The object owning the property.</param>
        /// <param name="property">The property to update.</param>
        public static void Update(DependencyObject obj, DependencyProperty property)
        {
            Update(obj, property, false);
        }
        /// <summary>
        /// Updates property of the specific object according to its calculate handler.
        /// </summary>
        /// <param name="obj">The object owning the property.</param>
        /// <param name="property">The property to update.</param>
        /// <param name="force">if set to <c>true</c> it will force an update even if it is set.</param>
        public static void Update(DependencyObject obj, DependencyProperty property, bool force)
        {
            // Without force, recalculation happens only when there is no local value; a binding is
            // re-evaluated and a plain local value is left untouched.
            object local = obj.ReadLocalValue(property);
            if (!force && local is BindingExpressionBase)
                ((BindingExpressionBase)local).UpdateTarget();
            else if (force || local == DependencyProperty.UnsetValue)
            {
                // Throws KeyNotFoundException if the property was not registered through Register.
                Metadata md = _metadata[property];
                UpdateKey k = new UpdateKey(obj, property);
                // The key is set before SetValue because SetValue raises the changed callback
                // synchronously; it is removed afterwards so later real changes notify again.
                _updating[k] = true;
                if (force)
                    obj.SetValue(property, md.Calculate(obj));
                else
                    obj.SetCurrentValue(property, md.Calculate(obj));
                _updating.Remove(k);
            }
        }
        /// <summary>
        /// Gets the value of the specific property. If property value is binding it's evaluated first.
        /// </summary>
        /// <typeparam name="Property">The type of the property.</typeparam>
        /// <param name="obj">The object owning the property.</param>
        /// <param name="property">The property dependency.</param>
        /// <returns>Property value.</returns>
        public static Property GetValue<Property>(DependencyObject obj, DependencyProperty property)
        {
            //need to update or evaluate binding
            Update(obj, property, false);
            // Reads the value after a non-forced Update, so each get of an unset property runs
            // Calculate and writes its result first.
            return (Property)obj.GetValue(property);
        }
    }
}
