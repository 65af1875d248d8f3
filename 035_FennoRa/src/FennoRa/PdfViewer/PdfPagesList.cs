using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

#if FENNORA
namespace FennoRa.PdfViewer
#else
namespace C1.Phone.PdfViewer
#endif
{
    /// <summary>
    /// The pages of a document as elements of their own, apart from the viewer's (for printing or
    /// showing elsewhere, and for a search in them): each page is built and fully loaded when it is
    /// first asked for, then kept. The list is read-only.
    /// </summary>
    internal class PdfPagesList : IList<FrameworkElement>
    {
        private readonly PdfParser _parser;
        private readonly PdfPageElement[] _pages;

        internal PdfPagesList(PdfParser parser)
        {
            _parser = parser;
            _pages = new PdfPageElement[parser.Pages.Count];
        }

        public FrameworkElement this[int index]
        {
            get
            {
                if (_pages[index] == null)
                {
                    var page = new PdfPageElement(_parser.Pages[index]);
                    page.LoadHeader();
                    page.ContinueLoadingCommands(TimeSpan.Zero);
                    page.LoadAnnotations();
                    _pages[index] = page;
                }
                return _pages[index];
            }
            set { throw new NotSupportedException(); }
        }

        public int Count
        {
            get { return _pages.Length; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public int IndexOf(FrameworkElement item)
        {
            return Array.IndexOf(_pages, item);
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

        public void Insert(int index, FrameworkElement item) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
        public void Add(FrameworkElement item) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public bool Remove(FrameworkElement item) { throw new NotSupportedException(); }
    }
}
