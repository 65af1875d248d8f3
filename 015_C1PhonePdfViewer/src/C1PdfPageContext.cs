/*
 * Wraps one parsed page together with the shared loader. It reports the page size from the page
 * rectangle and creates its visual element only when Page is first read, handing that element to
 * the loader at that moment.
 */
using System;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.PdfViewer
{
    internal class C1PdfPageContext
    {
        private PdfPage _page;
        private PdfPageLoader _loader;
        PdfPageElement _pageElement;

        internal C1PdfPageContext(PdfPage page, PdfPageLoader loader)
        {
            _page = page;
            _loader = loader;
            _pageElement = null;
        }

        #region Implement IPdfPage
        public Double Width
        {
            get { return _page.PageRectangle.Width * PlatformIndependent.DPI; }
        }

        public double Height
        {
            get { return _page.PageRectangle.Height * PlatformIndependent.DPI; }
        }

        /// <summary>
        /// False until Page has been read once; reading Width or Height does not create the
        /// element.
        /// </summary>
        public bool IsPageLoaded { get { return _pageElement != null; } }

        public FrameworkElement Page
        {
            get
            {
                if (_pageElement == null)
                {
                    _pageElement = new PdfPageElement(_page);
                    _loader.Add(_pageElement);
                }
                return _pageElement;
            }
        }
        #endregion
    }
}
