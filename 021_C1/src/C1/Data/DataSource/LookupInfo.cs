/*
 * Describes a lookup for a single-valued navigation property or for an entity type. It holds the
 * client view of the target table's items, a collection view sorted by the chosen display
 * property, and the display, key and foreign key properties. The static GetFrom methods resolve
 * the table group through the scope's database and pick the display property through the entity
 * type; they return null when any step fails. FillDataMap turns the table's entities into a
 * dictionary from entity to display text that enumerates in display-text order.
 */
using System.Collections;
using System.ComponentModel;
using C1.Data.ClientDb;
using System.Collections.Generic;
using System.Linq;
using System;
using SmartAssembly.Attributes;
using C1.Data.ClientDb.Metadata;

namespace C1.Data.DataSource
{
    [DoNotObfuscateType, DoNotPruneType]
    internal class LookupInfo
    {
        public LookupInfo(IClientView itemsSource, ClientTable table, ClientEntityProperty displayProperty,
            ClientEntityProperty idProperty, ClientEntityProperty foreignKeyProperty, string sortPath)
        {
            ItemsSource = itemsSource;
            ItemsSourceView = ItemsSource.CreateCollectionView();
            // Sorted ascending by the display property's name only when one was chosen; otherwise
            // no sort description is added.
            if (displayProperty != null)
            {
                ItemsSourceView.SortDescriptions.Add(new SortDescription(displayProperty.Name, ListSortDirection.Ascending));
            }
            Table = table;
            DisplayProperty = displayProperty;
            IdProperty = idProperty;
            ForeignKeyProperty = foreignKeyProperty;
            SortPath = sortPath;
        }

        /// <summary>
        /// Maps each entity in the table to its display text, falling back to ToString when there
        /// is no display property or its value converts to null or an empty string. Entities are
        /// the keys, so equal display texts are allowed, but the same entity appearing twice would
        /// make Add throw.
        /// </summary>
        internal IDictionary FillDataMap()
        {
            var map = new DictionarySortedByValue();
            foreach (var item in Table)
            {
                string displayValue = null;
                if (DisplayProperty != null)
                {
                    displayValue = Convert.ToString(DisplayProperty.GetValue(item));
                }
                if (String.IsNullOrEmpty(displayValue))
                {
                    displayValue = item.ToString();
                }
                map.Add(item, displayValue);
            }
            return map;
        }

        /// <summary>
        /// A plain hash dictionary whose enumeration, Keys, Values and CopyTo present entries
        /// ordered by value. Each such call sorts again, while lookups, Add and Remove go straight
        /// to the inner dictionary.
        /// </summary>
        private class DictionarySortedByValue : IDictionary
        {   // The simplest (albeit not the most efficient) implementation of ordered dictionary we probably can get.
            
            // NOTE: Sorting is slow and should be performed when no changes to dictionary are expected.
            //       (but delaying sorting until it's really necessary is too complicated)

            private Dictionary<object, object> _dic = new Dictionary<object, object>();
            /// <summary>
            /// Exposes the inner dictionary through the non-generic IDictionary interface, which
            /// the pass-through members below use.
            /// </summary>
            private IDictionary _idic { get { return _dic; } }

            public void CopyTo(Array array, int index) 
            {   // copy entities to the array
                _idic.CopyTo(array, index);
                // sort the range
                Array.Sort(array, index, Count, ValueComparer.Instance);
            }

            private IEnumerable<KeyValuePair<object,object>> OrderedPairs()
            {
                // Orders by value with the default comparer for object, which suits the string
                // values FillDataMap stores; the ordering is re-evaluated on every enumeration.
                return _dic.OrderBy(p => p.Value);
            }

            private class ValueComparer : IComparer
            {
                public static readonly ValueComparer Instance = new ValueComparer();

                public int Compare(object x, object y)
                {   // ICompare.Compare implementation suitable for comparison of KeyValuePair's
                    // by comparing their Value properties, as they're strings we can use default Comparer 
                    // instance too
                    KeyValuePair<object, object> item1 = (KeyValuePair<object, object>)x;
                    KeyValuePair<object, object> item2 = (KeyValuePair<object, object>)y;
                    return Comparer.Default.Compare(item1.Value, item2.Value);
                }
            }

            public IDictionaryEnumerator GetEnumerator()
            {   
                // Explicit implementation of IEnumerable, which IDictionary derives from, is insane.
                // It declares certain pair of types as a return type from each of IEnumerable.GetEnumerator
                // and IDictionary.GetEnumerator() methods. The two types are unrelated and the one which must
                // be used by implementing classes is the IDictionaryEnumerator.

                return new Enumerator(OrderedPairs().GetEnumerator());
            }

            /// <summary>
            /// Unlike the public GetEnumerator, this yields KeyValuePair items rather than
            /// DictionaryEntry values, in the same value order.
            /// </summary>
            System.Collections.IEnumerator IEnumerable.GetEnumerator()
            {   // and one more Insane IEnumerable implementation, I don't see any use of half of it.
                return OrderedPairs().GetEnumerator();
            }

            #region IDictionaryEnumerator implementation

            /// <summary>
            /// Adapts the ordered KeyValuePair iterator to IDictionaryEnumerator, so Current,
            /// Entry, Key and Value all describe the current pair as a DictionaryEntry.
            /// </summary>
            private class Enumerator : IDictionaryEnumerator
            {
                IEnumerator<KeyValuePair<object, object>> _iter;

                public Enumerator(IEnumerator<KeyValuePair<object, object>> iter)
                {
                    _iter = iter;
                }

                public bool MoveNext()
                {
                    return _iter.MoveNext();
                }

                public void Reset()
                {
                    _iter.Reset();
                }

                public object Current { get { return this.Entry; } }

                public System.Collections.DictionaryEntry Entry
                {
                    get
                    {
                        var kpair = _iter.Current;
                        return new System.Collections.DictionaryEntry(kpair.Key, _iter.Current.Value);
                    }
                }

                public object Key { get { return this.Entry.Key; } }
                public object Value { get { return this.Entry.Value; } }
            }

            #endregion

            #region All the remaining IDictionary implementation

            public int Count { get { return _idic.Count; } }
            public object SyncRoot { get { return _idic.SyncRoot; } }
            public bool IsSynchronized { get { return _idic.IsSynchronized; } }
            public bool Contains(object key) { return _idic.Contains(key); }
            public void Add(object key, object value) { _idic.Add(key, value); }
            public void Clear() { _idic.Clear(); }
            public void Remove(object key) { _idic.Remove(key); }
            public object this[object key] { get { return _idic[key]; } set { _idic[key] = value; } }
            /// <summary>
            /// Keys and Values are fresh lists in value order, not live views of the dictionary.
            /// </summary>
            public ICollection Keys { get { return OrderedPairs().Select(p => p.Key).ToList(); } }
            public ICollection Values { get { return OrderedPairs().Select(p => p.Value).ToList(); } }
            public bool IsReadOnly { get { return _idic.IsReadOnly; } }
            public bool IsFixedSize { get { return _idic.IsFixedSize; } }

            #endregion
        }

        public readonly IClientView ItemsSource;
        public readonly ICollectionView ItemsSourceView;
        public readonly ClientTable Table;
        public readonly ClientEntityProperty DisplayProperty;
        public readonly ClientEntityProperty IdProperty;
        public readonly ClientEntityProperty ForeignKeyProperty;
        /// <summary>
        /// Property path for sorting the owning items through this lookup, such as "Customer.Name";
        /// null for a lookup built from a type alone.
        /// </summary>
        public readonly string SortPath;

        /// <summary>
        /// Gets the property name used to display items.
        /// </summary>
        public string DisplayPath
        {
            get
            {
                if (DisplayProperty == null) return string.Empty;

                return DisplayProperty.Name;
            }
        }

        /// <summary>
        /// Gets the property name used as value in lookup.
        /// </summary>
        public string ValuePath
        {
            get
            {
                if (IdProperty == null) return string.Empty;

                return IdProperty.Name;
            }
        }

        // Get group table, display property, value (key) property, and foreign key property for a navigation property.
        // Returns null if any of them is not available
        private static ClientTableGroup GetTableGroup(ClientScope scope, Type itemType, string propertyName, out ClientEntityProperty foreignKeyProperty)
        {
            // Cleared first so that every early null return leaves the out value assigned.
            foreignKeyProperty = null;
            var db = scope.ClientCache.Database;
            var itemEntityType = db.GetEntityType(itemType);
            if (itemEntityType == null)
                return null;
            var navPropertyType = itemEntityType.Properties[propertyName];
            // Only a single-valued navigation property qualifies; a missing name, a collection or
            // a scalar property yields null.
            if (navPropertyType == null || navPropertyType.IsCollection || !navPropertyType.IsNavigationProperty)
                return null;
            foreignKeyProperty = navPropertyType.NavigationPropertyKey;

            // The table group belongs to the navigation property's CLR type, that is the
            // referenced entity type, while the foreign key came from the property's navigation
            // key.
            return db.GetTableGroup(navPropertyType.ClrPropertyType, true);
        }

        /// <summary>
        /// Returns null when the property does not qualify, when the group has no default table, or
        /// when no display property can be chosen. A type with no key property gives a null
        /// IdProperty, and a composite key makes SingleOrDefault throw.
        /// </summary>
        [DoNotPrune, DoNotObfuscate]
        internal static LookupInfo GetFrom(ClientScope scope, Type itemType, string propertyName)
        {
            ClientEntityProperty foreignKeyProperty;
            var tableGroup = GetTableGroup(scope, itemType, propertyName, out foreignKeyProperty);
            if (tableGroup == null || tableGroup.DefaultTable == null) return null;

            ClientEntityProperty displayProperty;
            if (!tableGroup.EntityType.TryChooseDisplayProperty(out displayProperty)) return null;

            // For property "Customer" with display property "Name" the sort path is
            // "Customer.Name"; without a display property it is just "Customer".
            string sortPath = propertyName;
            if (displayProperty != null)
            {
                sortPath += "." + displayProperty.Name;
            }
            return new LookupInfo(scope.GetItems(tableGroup.DefaultTable.BaseQuery),
                tableGroup.DefaultTable, displayProperty, 
                tableGroup.EntityType.KeyProperties.SingleOrDefault(), foreignKeyProperty, sortPath);
        }

        /// <summary>
        /// Same lookup for an entity type itself, with no foreign key and no sort path; the same
        /// null and key rules apply.
        /// </summary>
        [DoNotPrune, DoNotObfuscate]
        internal static LookupInfo GetFrom(ClientScope scope, Type itemType)
        {
            var tableGroup = scope.ClientCache.Database.GetTableGroup(itemType, true);
            if (tableGroup == null || tableGroup.DefaultTable == null) return null;

            ClientEntityProperty displayProperty;
            if (!tableGroup.EntityType.TryChooseDisplayProperty(out displayProperty)) return null;
            return new LookupInfo(scope.GetItems(tableGroup.DefaultTable.BaseQuery),
                tableGroup.DefaultTable, displayProperty,
                tableGroup.EntityType.KeyProperties.SingleOrDefault(), null, null);
        }
    }
}
