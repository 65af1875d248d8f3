/*
 * Hosts one PDF page in a ContentPresenter that fills or empties itself during arrange, depending
 * on how much of the page is on screen. The document source's layout handler sets LayoutClip from
 * GetClip. A clip change on an empty wrapper forces a new arrange, and ArrangeOverride then queues
 * the page with the shared loader and moves it to the front, while an empty clip can drop the
 * content. Once content is present and the loader has no visible pages pending, the wrapper raises
 * PreparedPage and clears the loader's started flag. UpdateBitmapCache snaps the zoom to a fixed
 * cache scale.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.PdfViewer
{
    partial class PdfDocumentSource
    {
        class PdfPageElementWrapper : ContentPresenter
        {
            /// <summary>
            /// Visible part of the page in the page's own coordinates; Rect.Empty means off screen.
            /// </summary>
            Rect _clip = Rect.Empty;
            /// <summary>
            /// Set when this arrange pass handed the page to the loader, so the same pass neither
            /// arranges the element nor raises PreparedPage.
            /// </summary>
            bool _addedInthisLayoutPass = false;
            /// <summary>
            /// Scale of the bitmap cache last put on PageElement; RemoveBitmapCache sets it to -1.
            /// </summary>
            double _zoom;

            public Rect LayoutClip
            {
                get
                {
                    return _clip;
                }
                set
                {
                    if (_clip != value)
                    {
                        _clip = value;
                        // Only an empty wrapper whose clip is set to something other than
                        // Rect.Empty asks for a new arrange; that pass queues the page with the
                        // loader.
                        if (Content == null & _clip != Rect.Empty)
                        {
                            InvalidateArrange(); 
                       }
                    }
                }
            }
            public PdfPage Page { get; set; }
            public PdfPageElement PageElement { get; set; }
            /// <summary>
            /// Taken from the GPU acceleration setting; when true, off-screen content is dropped
            /// and both bitmap cache methods return at once.
            /// </summary>
            public bool RemoveFromVisualTree { get; set; }
            public bool IsFullyLoaded { get; set; }
            internal PdfPageLoader Loader { get; set; }

            public event EventHandler<PreparedPageEventArgs> PreparedPage;

            void OnPreparedPage(object sender, PreparedPageEventArgs e)
            {
                if (PreparedPage != null)
                {
                    PreparedPage(this, e);
                }
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _addedInthisLayoutPass = false;
                if (LayoutClip.IsEmpty)
                {
                    // removing page elements which are not on screen improves performance
                    if (RemoveFromVisualTree && Content != null)
                    {
                        Content = null;
                    }
                }
                else
                {
                    // An element that is set as content but turns out empty is taken out again, so
                    // it is queued once more below.
                    if (Content != null && PageElement != null && PageElement.IsEmpty)
                    {
                        Content = null;
                    }
                    if (Content == null && PageElement != null)
                    {
                        _addedInthisLayoutPass = true;
                        // Add puts the page at the front of the queue and schedules a load step on
                        // the dispatcher.
                        Loader.Add(this);
                    }

                    // Runs for loaded pages too: it drops off-screen pending items, queues
                    // neighbouring pages and attaches an already loaded element.
                    Loader.MakeFirst(this);
                }
                if (Content != null && !_addedInthisLayoutPass)
                {
                    PageElement.Arrange(new Rect(new Point(), finalSize));
                    // Loader.Count counts only pending pages that are still in view, so this fires
                    // when every visible page has loaded, not every queued one.
                    if (Loader.HasStartedPreparing && Loader.Count == 0)
                    {
                        OnPreparedPage(this, new PreparedPageEventArgs());
                        Loader.HasStartedPreparing = false;
                    }
                }
                return finalSize;
            }

            internal void UpdateBitmapCache(double newZoom)
            {
                if (RemoveFromVisualTree)
                {
                    return;
                }
                var zooms = C1PdfViewer.FixedZoomCacheValues;
                // Picks the smallest fixed scale at or above the zoom. With scales {1, 2, 4}, zoom
                // 1.5 gives 2; zoom 5 matches nothing, FirstOrDefault yields 0, and the last
                // entry, 4, is used.
                var targetZoom = zooms.Where(z => z >= newZoom).FirstOrDefault();
                if (targetZoom == 0)
                {
                    targetZoom = zooms[zooms.Length - 1];
                }
                // The cache is rebuilt only when the chosen scale changes, so zoom changes within
                // one step keep the current cache.
                if (targetZoom != _zoom)
                {
                    PageElement.CacheMode = new BitmapCache()
                        {
                            RenderAtScale = targetZoom
                        };
                    _zoom = targetZoom;
                }
            }

            internal void RemoveBitmapCache()
            {
                if (RemoveFromVisualTree)
                {
                    return;
                }
                _zoom = -1;
                PageElement.CacheMode = null;
            }

        } // ~PdfPageElementWrapper

        /// <summary>
        /// The part of page <paramref name="index"/> that the view shows, in the page's own
        /// coordinates; Rect.Empty when none of it is in view.
        /// </summary>
        private Rect GetClip(int index)
        {
            var wrapper = _pagesWrappers[index];
            // Wrappers not in the visual tree count as off screen.
            if (!PlatformIndependent.IsInVisualTree(wrapper))
            {
                return Rect.Empty;
            }
            var view = new Rect(0, 0, ScrollPresenter.ActualWidth, ScrollPresenter.ActualHeight);
            // Intersects the viewport with the page bounds in scroll-presenter coordinates; the
            // result is mapped back into page coordinates below.
            view.Intersect(wrapper.C1TransformToVisual(ScrollPresenter).TransformBounds(new Rect(0, 0, wrapper.ActualWidth, wrapper.ActualHeight)));
            // A touching edge with zero width or height counts as not visible.
            if (view.IsEmpty || view.Width <= 0 || view.Height <= 0)
            {
                return Rect.Empty;
            }
            return ScrollPresenter.C1TransformToVisual(wrapper).TransformBounds(view);
        }
    }
}
