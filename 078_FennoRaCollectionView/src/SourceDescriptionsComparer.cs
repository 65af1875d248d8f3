/*
 * Orders items by the view's sort descriptions. Each description's property value is read from
 * both items and compared with the default object comparer; the first non-zero result decides,
 * negated for descending order. Values read for an item are cached under that item until
 * UncachedMode drops the cache, after which they are read on every comparison.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using FennoRa.CollectionView;


namespace FennoRa.CollectionView
{
    //  compares items using SortDescription array for CollectionView - that the same algorithm WPF CollectionView uses
    internal class SourceDescriptionsComparer: IComparer<object>
    {
        private readonly IComparer _comparer;
        private readonly SortDescriptionCollection _sortDescriptions;
        private readonly ValueAccessorBase[] _valueAccessors;
        /// <summary>
        /// Uses the dictionary's default equality, so items that are equal share one cache entry.
        /// </summary>
        private Dictionary<object, object[]> _valueCache = new Dictionary<object, object[]>();
        public SourceDescriptionsComparer(C1CollectionView view)
        {
            _comparer = Comparer<object>.Default;
            _sortDescriptions = view.SortDescriptions;            
            // One accessor per sort description, created once here and kept in description order.
            _valueAccessors = new ValueAccessorBase[_sortDescriptions.Count];
            for (int i = 0; i < _valueAccessors.Length; i++)
            {
                string path = _sortDescriptions[i].PropertyName;
                _valueAccessors[i] = ValueAccessorBase.GetValueAccessor(path);
            }
        }

        #region Batch sorting cache control

        /// <summary>
        /// Discards cached values; from then on GetValues reads values afresh on each call and
        /// stores nothing.
        /// </summary>
        public void UncachedMode()
        {
            _valueCache.Clear();
            _valueCache = null;
        }
        #endregion

        #region IComparer<object> Members

        /// <summary>
        /// E.g. with Name ascending and Age descending, two items with equal names and ages 30 and
        /// 40 compare as 1 (the comparer gives -1, which is negated), so the 40 comes first.
        /// </summary>
        public int Compare(object x, object y)
        {
            int res = 0;
            int cnt = _valueAccessors.Length;
            
            object[] xvalues = GetValues(x);
            object[] yvalues = GetValues(y);

            for (int i = 0; i < cnt; i++)
            {
                res = _comparer.Compare(xvalues[i], yvalues[i]);
                if (res != 0)
                {
                    if (_sortDescriptions[i].Direction != ListSortDirection.Ascending)
                    {
                        return -res;
                    }
                    else
                    {
                        return res;
                    }
                }
            }

            return 0;
        }

        private object[] GetValues(object item)
        {
            // A null item yields an array of nulls and is never cached, since Dictionary rejects
            // null keys.
            if (item == null)
            {
                return new object[_valueAccessors.Length];
            }

            object[] values;

            // try to find an existed value
            if (_valueCache == null || !_valueCache.TryGetValue(item, out values))
            {

                ValueAccessorBase[] accessors = _valueAccessors;
                int cnt = accessors.Length;

                values = new object[cnt];                
                for (int i = 0; i < cnt; i++)
                {
                    values[i] = accessors[i].ReadValue(item);
                }

                if (_valueCache != null)
                {
                    _valueCache[item] = values;
                }
            }

            return values;
        }
        #endregion
    }
}
