using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace FennoRa.ReportViewer
{
    /// <summary>
    /// The pages of an HTML report as elements of their own (for printing or showing elsewhere):
    /// each page is painted when it is first asked for, in order, then kept. The list is read-only.
    /// </summary>
    internal class HtmlPagesList : IList<FrameworkElement>
    {
        private readonly IEnumerator<FrameworkElement> _source;
        private readonly List<FrameworkElement> _pages = new List<FrameworkElement>();
        private readonly int _count;

        /// <summary>
        /// Takes the pages as they are painted and the number of pages there are.
        /// </summary>
        internal HtmlPagesList(IEnumerable<FrameworkElement> pages, int count)
        {
            _source = pages.GetEnumerator();
            _count = count;
        }

        public FrameworkElement this[int index]
        {
            get
            {
                if (index < 0 || index >= _count)
                    throw new ArgumentOutOfRangeException("index");
                while (_pages.Count <= index && _source.MoveNext())
                    _pages.Add(_source.Current);
                return index < _pages.Count ? _pages[index] : null;
            }
            set { throw new NotSupportedException(); }
        }

        public int Count
        {
            get { return _count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public int IndexOf(FrameworkElement item)
        {
            return _pages.IndexOf(item);
        }

        public bool Contains(FrameworkElement item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(FrameworkElement[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public IEnumerator<FrameworkElement> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(FrameworkElement item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, FrameworkElement item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(FrameworkElement item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }
    }
}
