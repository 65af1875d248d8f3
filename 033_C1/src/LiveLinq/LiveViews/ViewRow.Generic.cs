/*
 * Typed row of a view: Item reads and writes the row's stored value cast to T, and ItemIs compares
 * it using the default equality comparer. Static expression parts describe row.Item, so
 * expressions over rows can be built from them. Property-change notifications take the property
 * name from a change's PropertyDescriptor when it has one, and use null otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// Represents a row wrapper for generic views.  Provides properties to retrieve the
    /// row's <see cref="Item">item</see> value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerDisplay("{Item}", Type = "ViewRow")]
    public abstract class ViewRow<T> : ViewRow
    {
        internal new ViewImpl<T> Owner
        {
            get { return (ViewImpl<T>)base.Owner; }
        }

        [SmartAssembly.Attributes.DoNotObfuscate]
        public T Item
        {
            get
            {
                return (T)ValueInternal;
            }
            set
            {
                ValueInternal = value;
            }
        }

        internal bool ItemIs(T item)
        {
            // The default comparer uses IEquatable<T> or Equals, so two distinct but equal objects
            // count as the same item.
            return EqualityComparer<T>.Default.Equals(this.Item, item);
        }

        #region Construction / Dispose

        internal ViewRow(T item, ViewImpl<T> owner)
            : base(owner, item)
        {
        }

        #endregion

        internal static PropertyInfo ItemPropertyInfo = typeof(ViewRow<T>).GetProperty("Item", typeof(T));
        internal static readonly ParameterExpression Parameter = Expression.Parameter(typeof(ViewRow<T>), "row");
        /// <summary>
        /// Parameter and ItemProperty together form the expression row.Item over a ViewRow&lt;T&gt;
        /// parameter named row.
        /// </summary>
        internal static readonly Expression ItemProperty = Expression.Property(Parameter, ItemPropertyInfo);


        private static string GetPropertyName(RowChange<T> change)
        {
            var propDescripor = change.AdditonalInfo as PropertyDescriptor;
            // A change without a PropertyDescriptor yields a null property name.
            if (propDescripor == null)
                return null;
            return propDescripor.Name;
        }

        internal void OnPropertyChanged(RowChange<T> change)
        {
            OnPropertyChanged(GetPropertyName(change));
        }
    }
}
