using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;

namespace FennoRa.Schedule
{
    /// <summary>
    /// The element of <see cref="NestedPropertySetterCollection"/>  collection
    /// that holds information helpful when using nested (dot-named) properties.
    /// </summary>
    public class NestedPropertySetter : FrameworkElement
    {
        /// <summary>
        /// Identifies <see cref="PropertyName"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(NestedPropertySetter), new PropertyMetadata(null, OnChanged));

        /// <summary>
        /// Identifies <see cref="Value"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(NestedPropertySetter), new PropertyMetadata(null, OnChanged));

        /// <summary>
        /// Set by NestedPropertySetterCollection to its owner on insert and reset to null on
        /// removal.
        /// </summary>
        private object _targetObject;

        /// <summary>
        /// Creates a new instance of the <see cref="NestedPropertySetter"/> class.
        /// </summary>
        public NestedPropertySetter()
        {
            // The setter is only a holder for a property name and value. It is never drawn or
            // hit-tested.
            Visibility = Visibility.Collapsed;
            IsHitTestVisible = false;
        }

        /// <summary>
        /// Gets or sets the property name to set on the <see cref="TargetObject"/>.
        /// </summary>
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to be set on the <see cref="TargetObject"/>'s property defined by the <see cref="PropertyName"/>.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets the object on which to set the <see cref="Value"/>.
        /// </summary>
        public object TargetObject
        {
            get
            {
                return _targetObject;
            }
            // Applies only when the target actually changes. Setting null applies nothing, and
            // values already written to the old target stay there.
            internal set
            {
                if (_targetObject != value)
                {
                    _targetObject = value;
                    Apply(_targetObject);
                }
            }
        }

        /// <summary>
        /// Applies the <see cref="NestedPropertySetter"/> to the specified <see cref="object"/>.
        /// </summary>
        /// <param name="targetObject">A <see cref="object"/>.</param>
        public void Apply(object targetObject)
        {
            if (PropertyName.EmptyOrSpaceString() || targetObject == null)
            {
                return;
            }

            // Only a locally set Value is written, so a setter whose Value was never set cannot
            // overwrite the target's property with null.
            if (ReadLocalValue(ValueProperty) == DependencyProperty.UnsetValue)
            {
                return;
            }

            // support nested properties
            var propChain = PropertyName.Split(new[] { '.' });
            SetPropChain(Value, targetObject, propChain);
        }

        /// <summary>
        /// Reads public instance properties by name through reflection. Returns null as soon as a
        /// link is null or a property is not found. A null or empty chain returns obj itself.
        /// </summary>
        internal static object EvaluatePropGetChain(object obj, params string[] propChain)
        {
            if (propChain == null)
            {
                return obj;
            }
            var val = obj;
            for (int i = 0; i < propChain.Length; i++)
            {
                if (val == null)
                {
                    // value not exist -> return null
                    return null;
                }
                PropertyInfo pi = val.GetType().GetProperty(propChain[i]);
                if (pi == null)
                {
                    // value not exist -> return null
                    return null;
                }
                val = pi.GetValue(val, null);
            }
            return val;
        }

        /// <summary>
        /// Does nothing when the target, the chain or any intermediate value is missing, or when
        /// the last property is not found. Reflection throws if the value does not fit the
        /// property's type.
        /// </summary>
        internal static void SetPropChain(object value, object obj, params string[] propChain)
        {
            if (obj == null || propChain == null || propChain.Length == 0)
            {
                return;
            }
            if (propChain.Length > 1)
            {
                var path = new string[propChain.Length - 1];
                Array.Copy(propChain, path, path.Length);
                obj = EvaluatePropGetChain(obj, path);
                if (obj == null)
                {
                    return;
                }
            }
            var lastProp = propChain[propChain.Length - 1];
            PropertyInfo propInfo = obj.GetType().GetProperty(lastProp);
            if (propInfo != null)
            {
                propInfo.SetValue(obj, value, null);
            }
        }

        /// <summary>
        /// A change to either PropertyName or Value reapplies the setter to the current target.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NestedPropertySetter nps = (NestedPropertySetter)d;
            nps.Apply(nps.TargetObject);
        }
    }

    /// <summary>
    /// The collection of <see cref="NestedPropertySetter"/> objects,
    /// that could be applied to a specified <see cref="object"/>.
    /// </summary>
    public class NestedPropertySetterCollection : ObservableCollection<NestedPropertySetter>
    {
        private readonly object _owner;

        /// <summary>
        /// Creates a new instance of the <see cref="NestedPropertySetterCollection"/> class.
        /// </summary>
        /// <param name="owner">An <see cref="object"/> to owns the collection.</param>
        public NestedPropertySetterCollection(object owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gets the owner for the collection.
        /// </summary>
        public object Owner
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Inserts an item to the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The <see cref="NestedPropertySetter"/> to insert.</param>
        protected override void InsertItem(int index, NestedPropertySetter item)
        {
            // The item is inserted and, for a C1Scheduler owner, made its logical child before the
            // target is assigned. Assigning the target then triggers Apply.
            base.InsertItem(index, item);
            C1Scheduler calendar = Owner as C1Scheduler;
            if (calendar != null)
                calendar.AddLogicalChildInternal(item);
            item.TargetObject = Owner;
        }

        /// <summary>
        /// Removes the item at the specified index of the collection.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        protected override void RemoveItem(int index)
        {
            // The target is detached before the item leaves the collection. Values it already set
            // on the owner are not restored.
            base[index].TargetObject = null;
            base.RemoveItem(index);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        protected override void ClearItems()
        {
            // Each item is detached before the base clears the collection.
            for (int i = 0; i < Count; i++)
            {
                base[i].TargetObject = null;
            }
            base.ClearItems();
        }
    }
}
