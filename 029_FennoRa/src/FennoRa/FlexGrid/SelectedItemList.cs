using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// A live view of the data items of the selected rows that only reads. It is rebuilt on demand
    /// after Add, Remove or Clear invalidate it.
    /// </summary>
    internal class SelectedItemList : IList
    {
        C1FlexGrid _flex;
        List<object> _list;

        public SelectedItemList(C1FlexGrid flex)
        {
            _flex = flex;
        }

        IList GetList()
        {
            if (_list == null)
            {
                _list = new List<object>();
                // Selected rows without a data item, such as group rows, are left out.
                foreach (Row row in _flex.Rows.Selected)
                {
                    if (row.DataItem != null)
                    {
                        _list.Add(row.DataItem);
                    }
                }
            }
            return _list;
        }

        #region IList Members

        int IList.Add(object value)
        {
            foreach (Row row in _flex.Rows)
            {
                // Only the first row whose data item equals the value is affected, and -1 is
                // returned when no row matches.
                if (object.Equals(value, row.DataItem))
                {
                    _list = null;
                    row.Selected = true;
                    return row.Index;
                }
            }
            return -1;
        }

        void IList.Clear()
        {
            var rng = _flex.Selection;
            // Passing -1 as the row bounds clears the row selection but keeps the column range.
            _flex.Select(-1, rng.Column, -1, rng.Column2, false);

            // The cached list is cleared here, but a selection changed directly on the grid isn't
            // seen until something clears _list again.
            _list = null;
        }

        bool IList.Contains(object value)
        {
            return GetList().Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return GetList().IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        void IList.Remove(object value)
        {
            foreach (Row row in _flex.Rows)
            {
                if (object.Equals(value, row.DataItem))
                {
                    _list = null;
                    row.Selected = false;
                    break;
                }
            }
        }

        void IList.RemoveAt(int index)
        {
            IList list = GetList();
            ((IList)this).Remove(list[index]);
        }

        object IList.this[int index]
        {
            get
            {
                return GetList()[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            GetList().CopyTo(array, index);
        }

        int ICollection.Count
        {
            get { return GetList().Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return GetList().IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return GetList().SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetList().GetEnumerator();
        }

        #endregion
    }
}
