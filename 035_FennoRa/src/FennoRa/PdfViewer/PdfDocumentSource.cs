/*
 * Shows a parsed PDF as a scrollable stack of page wrappers. It loads page content in time-sliced
 * steps on the UI dispatcher and maps between screen points, page text blocks and one
 * document-wide character index, which is used for selection, copying, searching and blackout. The
 * constructor parses the stream, builds one wrapper per page and hooks LayoutUpdated, which
 * recomputes each wrapper's visible clip; the wrappers then feed PdfPageLoader, which loads
 * visible pages first and their neighbours after. Document offsets are found by summing each
 * page's PageText length, and block offsets within a page come from TextBlockIndex. Highlights are
 * rectangles added to page elements and tracked in two lists so they can be removed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Text;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Printing;
using FennoRa.ReportViewer;

namespace FennoRa.PdfViewer
{
    partial class PdfDocumentSource : DocumentSource
    {
        #region object model

        /// <summary>
        /// One element per wrapper, in page order.
        /// </summary>
        internal List<PdfPageElement> GetAllPageElements()
        {
            return _pagesWrappers.Select(wrapper => wrapper.PageElement).ToList();
        }

        /// <summary>
        /// Write-only and not stored here; the value lives on the parser.
        /// </summary>
        public bool FastMode
        {
            set { _pdfParser.FastMode = value; }
        }

        /// <summary>
        /// Is raised when page handling starts.
        /// </summary>
        public event EventHandler<PreparingPageEventArgs> PreparingPage;

        void OnPreparingPage(object sender, PreparingPageEventArgs e)
        {
            if (PreparingPage != null)
            {
                PreparingPage(this, e);
            }
        }

        /// <summary>
        /// Is raised when page handling is completed.
        /// </summary>
        public event EventHandler<PreparedPageEventArgs> PreparedPage;

        void OnPreparedPage(object sender, PreparedPageEventArgs e)
        {
            if (PreparedPage != null)
            {
                PreparedPage(this, e);
            }
        }

        /// <summary>
        /// Page index that UpdateSelection last painted a highlight on; Select sets it to -1 before
        /// repainting a page-list selection.
        /// </summary>
        internal int PageIndexOfSelection { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// Holds the parsed pages and the document stream that SaveDocument writes out.
        /// </summary>
        internal PdfParser _pdfParser;
        /// <summary>
        /// Cache for Text; null until first read.
        /// </summary>
        internal string _text;
        PdfPageLoader _loader;

        public PdfDocumentSource(Stream stream) : this(stream, null, null, true) { }

        public PdfDocumentSource(Stream stream, string password) : this(stream, password, null, true) { }

        /// <summary>
        /// Parses the whole stream before any UI is built, so the page count and every page size
        /// are known up front; fastMode reaches the parser before Parse runs.
        /// </summary>
        public PdfDocumentSource(Stream stream, string password, Action<object, ParsingErrorEventArgs> action, bool fastMode = true)
        {
            // The loader starts unsuspended and keeps a reference back here so it can read Zoom
            // when a page finishes loading.
            _loader = new PdfPageLoader() { IsSuspended = false, Source = this };
            _text = null;
            if (_pdfParser != null)
            {
                _pdfParser.Dispose();
            }
            _pdfParser = new PdfParser(password, action);
            _pdfParser.FastMode = fastMode;
            _pdfParser.Parse(stream);
            PageCount = _pdfParser.Pages.Count;
            foreach (var page in _pdfParser.Pages)
            {
                var rect = page.PageRectangle;
                // Each wrapper is sized up front from the page rectangle scaled by
                // PlatformIndependent.DPI, so the panel has its full extent before any page
                // content loads.
                var size = new Size(rect.Width * PlatformIndependent.DPI, rect.Height * PlatformIndependent.DPI);
                var wrapper = new PdfPageElementWrapper()
                    {
                        Page = page,
                        PageElement = new PdfPageElement(page),
                        Width = size.Width,
                        Height = size.Height,
                        Loader = _loader,
                        IsFullyLoaded = false,
                        RemoveFromVisualTree = Application.Current.Host().Settings.EnableGPUAcceleration
                    };
                // Wrapper PreparedPage events are re-raised as this source's PreparedPage.
                wrapper.PreparedPage += OnPreparedPage;
                _pagesWrappers.Add(wrapper);
            }
            // The loader shares this list and uses a page's PageIndex as its position in it when
            // preloading neighbours.
            _loader.PageWrappers = _pagesWrappers;
            ScrollPresenter.Children.Add(PagesPanel);
            
            Content = ScrollPresenter;
            
            // On each layout pass, every wrapper's clip is recomputed; a clip change on an empty
            // wrapper triggers its arrange, which is where loading is queued.
            ScrollPresenter.LayoutUpdated += (s, e) =>
            {
                if (_loader.IsSuspended)
                {
                    return;
                }
                // Skipped until the page template has filled PagesPanel and the panel is attached,
                // since GetClip needs real layout.
                if (PagesPanel.Children.Count == 0 || !PlatformIndependent.IsInVisualTree(PagesPanel))
                {
                    return;
                }
                for (var index = 0; index < _pagesWrappers.Count; index++)
                {
                    _pagesWrappers[index].LayoutClip = GetClip(index);
                }
                // PreparingPage fires once per loading burst, when some visible page has no
                // content and no burst is running; a wrapper's arrange clears HasStartedPreparing
                // once no visible page is pending.
                if (!_loader.HasStartedPreparing)
                {
                    var countOfPagesNotLoaded = _pagesWrappers.Where(wrapper => wrapper.LayoutClip != Rect.Empty && wrapper.Content == null).Count();
                    if (countOfPagesNotLoaded > 0)
                    {
                        OnPreparingPage(this, new PreparingPageEventArgs());
                        _loader.HasStartedPreparing = true;
                    }
                }
            };

            // Handle touch support.
            var tapHelper = new C1TapHelper(Content, false);
            Content.MouseLeftButtonDown += OnMouseLeftButtonDown;
            tapHelper.DoubleTapped += OnDoubleTapped;

            // handle dragging
            var dragHelper = new C1DragHelper(Content, C1DragHelperMode.TranslateXY, 1, false, false, false, false);
            // Dragging extends the text selection; see OnDragDelta.
            dragHelper.DragDelta += OnDragDelta;

            // Link actions from the parser. A /URI or /GoTo with a Uri string becomes a Uri for
            // RequestNavigate; one with only a page index is scheduled through GoToDestination.
            // Exceptions are swallowed.
            _pdfParser.NavigateLink += (s, e) =>
            {
                try
                {
                    if (_loader.IsSuspended)
                    {
                        return;
                    }
                    if (e.ActionType == "/URI" || e.ActionType == "/GoTo")
                    {
                        Uri uri = null;
                        if (!string.IsNullOrEmpty(e.Uri))
                        {
                            try {
                                // A malformed URI leaves uri null instead of throwing.
                                uri = new Uri(e.Uri);
                            } catch {}
                        }
                        else if (e.PageIndex > -1)
                        {
                                // Deferred through the dispatcher; PageIndex is zero-based, so 1
                                // is added for GoToDestination.
                                this.Dispatcher.BeginInvoke(() =>
                            {
                                GoToDestination(e.PageIndex + 1, e.TopOffset);
                            });
                        }
                        // Raised for both link kinds; for a page jump uri stays null.
                        OnRequestNavigate(new RequestNavigateEventArgs(string.Empty, uri));
                    }
                }
                catch
                {
                }
            };

            _pdfParser.TextBlockAdded += ((s, e) =>
            {
                OnTextBlockAdded(e);
            });
        }

        #region PDF Loading Task

        /// <summary>
        /// Queue of pages to load in three stages, worked off in slices of about
        /// MAX_MILLISECONDS_TO_RUN on the UI dispatcher. Visible pages are picked first, then the
        /// head of the queue.
        /// </summary>
        class PdfPageLoader
        {
            /// <summary>
            /// Time budget of one Load call, also passed as the budget for each
            /// ContinueLoadingCommands step.
            /// </summary>
            const int MAX_MILLISECONDS_TO_RUN = 40;
            /// <summary>
            /// Number of pages on each side of a visible page that MakeFirst queues in advance.
            /// </summary>
            const int PRELOAD_PAGES = 2;
            /// <summary>
            /// Stages run in declaration order; Done marks an item already taken off the queue.
            /// </summary>
            enum PdfPageLoadingState { Header, Commands, Annotations, Done }
            class ItemToLoad
            {
                public PdfPageElementWrapper PageWrapper { get; set; }
                public PdfPageLoadingState State { get; set; }
            }

            /// <summary>
            /// Pending items; index 0 is loaded next unless a visible item sits further down the
            /// list.
            /// </summary>
            List<ItemToLoad> _pending = new List<ItemToLoad>();
            public List<PdfPageElementWrapper> PageWrappers = new List<PdfPageElementWrapper>();
            /// <summary>
            /// Taken from the first wrapper passed to Add; Continue schedules Load on it.
            /// </summary>
            Dispatcher _uiDispatcher;

            public PdfDocumentSource Source { get; set; }
            public bool IsSuspended { get; set; }
            public bool HasStartedPreparing { get; set; }
            public int Count
            {
                get { return _pending.Where(item => !item.PageWrapper.LayoutClip.IsEmpty).Count(); }
            }

            /// <summary>
            /// Schedules another Load asynchronously while items remain, so loading goes on over
            /// several dispatcher turns until the queue is empty.
            /// </summary>
            public void Continue()
            {
                if (_pending.Count > 0)
                {
                    _uiDispatcher.BeginInvoke(() =>
                    {
                        Load();
                    });
                }
            }

            /// <summary>
            /// New pages go to the front; a page that is already loaded or already queued is not
            /// added again, but Continue runs either way.
            /// </summary>
            public void Add(PdfPageElementWrapper pageWrapper)
            {
                if (_uiDispatcher == null)
                {
                    _uiDispatcher = pageWrapper.Dispatcher;
                }
                if (!pageWrapper.IsFullyLoaded && _pending.Where(item => item.PageWrapper == pageWrapper).Count() == 0)
                {
                    _pending.Insert(0, new ItemToLoad()
                    {
                        State = PdfPageLoadingState.Header,
                        PageWrapper = pageWrapper
                    });
                }
                Continue();
            }

            /// <summary>
            /// Advances one item per call through Header, Commands and Annotations until the time
            /// budget is spent. Commands stays the current stage until ContinueLoadingCommands
            /// returns true, so a long page can take several calls. A suspended loader does
            /// nothing.
            /// </summary>
            public void Load()
            {
                if (IsSuspended)
                {
                    return;
                }
                var firstFound = _pending.Where(item => !item.PageWrapper.LayoutClip.IsEmpty).FirstOrDefault();
                if (firstFound == null)
                {
                    firstFound = _pending.FirstOrDefault();
                }
                if (firstFound != null)
                {
                    // start loading
                    var startTime = DateTime.Now;
                    // Only this one item is advanced during the slice; the next item is picked up
                    // by the following Load call.
                    while ((DateTime.Now - startTime).TotalMilliseconds < MAX_MILLISECONDS_TO_RUN)
                    {
                        switch (firstFound.State)
                        {
                            case PdfPageLoadingState.Header:
                                firstFound.PageWrapper.PageElement.LoadHeader();
                                firstFound.State = PdfPageLoadingState.Commands;                            
                                break;
                            case PdfPageLoadingState.Commands:
                                if (firstFound.PageWrapper.PageElement.ContinueLoadingCommands(TimeSpan.FromMilliseconds(MAX_MILLISECONDS_TO_RUN)))
                                {
                                    firstFound.State = PdfPageLoadingState.Annotations;
                                }
                                break;
                            case PdfPageLoadingState.Annotations:
                                firstFound.PageWrapper.PageElement.LoadAnnotations();
                                firstFound.State = PdfPageLoadingState.Done;
                                // On completion the item leaves the queue, gets a bitmap cache at
                                // the current zoom and is marked loaded; it becomes the wrapper's
                                // content only if it is visible and not empty, so off-screen pages
                                // stay loaded but detached until MakeFirst attaches them.
                                _pending.Remove(firstFound);
                                firstFound.PageWrapper.UpdateBitmapCache(Source.Zoom);
                                firstFound.PageWrapper.IsFullyLoaded = true;
                                if (!firstFound.PageWrapper.LayoutClip.IsEmpty && !firstFound.PageWrapper.PageElement.IsEmpty &&
                                    firstFound.PageWrapper.Content != firstFound.PageWrapper.PageElement)
                                {
                                    firstFound.PageWrapper.Content = firstFound.PageWrapper.PageElement;
                                }
                                break;
                        }
                    }
                    // Reschedules while anything is still pending.
                    Continue();
                }
            }

            /// <summary>
            /// Called on each arrange of a visible wrapper. It first drops off-screen pending items
            /// and then queues neighbours at the back. Finally it either attaches a loaded page's
            /// element, deferred through the dispatcher instead of changed during the calling
            /// arrange, or moves the page's pending item to the front.
            /// </summary>
            internal void MakeFirst(PdfPageElementWrapper wrapper)
            {
                // Neighbours queued in an earlier pass are dropped here once they are out of view,
                // unless the loop below queues them again.
                var outOfScopeItems = _pending.Where(item => item.PageWrapper.LayoutClip.IsEmpty).ToList();
                foreach (var outOfScopeItem in outOfScopeItems)
                {
                    _pending.Remove(outOfScopeItem);
                }

                // For page index 5 with PRELOAD_PAGES 2 this queues 6, 4, 7 and 3 in that order,
                // skipping pages that are already loaded or queued and indexes outside the list.
                for (var index = 0; index < PRELOAD_PAGES; index++)
                {
                    // Preloading addtional pages inside Loader
                    if (wrapper.Page.PageIndex + index + 1 < PageWrappers.Count && !PageWrappers[wrapper.Page.PageIndex + index + 1].IsFullyLoaded)
                    {
                        if (_pending.Where(item => item.PageWrapper == PageWrappers[wrapper.Page.PageIndex + index + 1]).Count() == 0)
                        {
                            _pending.Add(new ItemToLoad()
                            {
                                State = PdfPageLoadingState.Header,
                                PageWrapper = PageWrappers[wrapper.Page.PageIndex + index + 1]
                            });
                        }
                    }
                    // Backward neighbours need an index above 0; for page 2 only page 1 qualifies.
                    if (wrapper.Page.PageIndex - index - 1 > 0 && !PageWrappers[wrapper.Page.PageIndex - index - 1].IsFullyLoaded)
                    {
                        if (_pending.Where(item => item.PageWrapper == PageWrappers[wrapper.Page.PageIndex - index - 1]).Count() == 0)
                        {
                            _pending.Add(new ItemToLoad()
                            {
                                State = PdfPageLoadingState.Header,
                                PageWrapper = PageWrappers[wrapper.Page.PageIndex - index - 1]
                            });
                        }
                    }
                }

                if (wrapper.IsFullyLoaded)
                {
                    if (!wrapper.LayoutClip.IsEmpty && !wrapper.PageElement.IsEmpty && wrapper.Content != wrapper.PageElement)
                    {
                        wrapper.Dispatcher.BeginInvoke(() =>
                        {
                            wrapper.Content = wrapper.PageElement;
                        });
                    }
                }
                else
                {  
                    // Moving the existing item keeps its stage, so a partly loaded page resumes
                    // where it stopped.
                    var itemToLoad = _pending.Where(item => item.PageWrapper == wrapper).FirstOrDefault();
                    if (itemToLoad != null)
                    {
                        _pending.Remove(itemToLoad);
                        _pending.Insert(0, itemToLoad);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region ** fields

        private List<PdfPageElementWrapper> _pagesWrappers = new List<PdfPageElementWrapper>();
        /// <summary>
        /// Highlight rectangles of the on-screen selection; ClearHighlights removes them from their
        /// pages.
        /// </summary>
        private List<FrameworkElement> _selectionHighlights = new List<FrameworkElement>();
        /// <summary>
        /// Highlight rectangles painted for a separate PdfPagesList selection.
        /// </summary>
        private List<FrameworkElement> _selectionHighlightsOfPages = new List<FrameworkElement>();

        private int _selectionStart;
        private int _selectionLength;
        /// <summary>
        /// Anchor side of the selection: Forward means the selection grew forward from
        /// _selectionStart, Backward means it grew back from its end.
        /// </summary>
        private LogicalDirection _selectionExtend;

        /// <summary>
        /// Start and length of the selection painted on a page list passed to Select, kept apart
        /// from the on-screen selection.
        /// </summary>
        private int _selectionStartOfPages;
        private int _selectionLengthOfPages;

        #endregion

        #region overriding

        internal override void SuspendLayout()
        {
            base.SuspendLayout();
            // Pauses the loader and gives each visible wrapper a bitmap cache at the current zoom.
            _loader.IsSuspended = true;
            foreach (var wrapper in _pagesWrappers)
            {
                if (!wrapper.LayoutClip.IsEmpty)
                {
                    wrapper.UpdateBitmapCache(Zoom);
                }
            }
        }

        internal override void ContinueLayout()
        {
            base.ContinueLayout();
            // Resumes loading; afterwards loaded pages get a cache for the current zoom and pages
            // still loading lose theirs.
            _loader.IsSuspended = false;
            _loader.Continue();
            foreach (var wrapper in _pagesWrappers)
            {
                if (wrapper.IsFullyLoaded)
                {
                    wrapper.UpdateBitmapCache(Zoom);
                }
                else
                {
                    wrapper.RemoveBitmapCache();
                }
            }
        }

        /// <summary>
        /// Repaint pages content
        /// </summary>
        internal override void OnPageTemplateChanged(DataTemplate old)
        {
            // Rebuilds PagesPanel with one template instance per page, each bound through a
            // PageContext to the existing wrapper, so the wrappers and their loaded content carry
            // over.
            PageCount = _pdfParser.Pages.Count;
            PagesPanel.Children.Clear();
            if (PageTemplate == null)
            {
                return;
            }
            for (var i = 0; i < _pdfParser.Pages.Count; i++)
            {
                var topElement = (FrameworkElement)PageTemplate.LoadContent();
                topElement.DataContext = new PageContext() { Source = this, Content = _pagesWrappers[i] };
                PagesPanel.Children.Add(topElement);
            }
        }

        internal override string Text
        {
            get
            {
                // Joins all page texts with no separator, so a document offset is the running sum
                // of PageText lengths; the result is cached after first use.
                if (_text == null)
                {
                    var sb = new StringBuilder();
                    foreach (var page in _pdfParser.Pages)
                    { 
                        sb.Append(page.PageText);
                    }
                    _text = sb.ToString();
                }
                return _text;
            }
        }

        internal override int SelectionStart
        {
            get { return _selectionStart; }
        }

        internal override int SelectionLength
        {
            get { return _selectionLength; }
        }

        /// <summary>
        /// With no page list, changes the on-screen selection, repaints it and scrolls to start
        /// unless isMoveToNextIndex is false; with a page list, changes the separate selection
        /// painted onto those pages. Unchanged values do nothing.
        /// </summary>
        internal override void Select(int start, int length, PdfPagesList pages = null)
        {
            if (pages == null)
            {
                if (start != _selectionStart || length != _selectionLength)
                {
                    _selectionStart = start;
                    _selectionLength = length;
                    UpdateSelection();
                    if (isMoveToNextIndex)
                    {
                        ScrollIntoView(start);
                    }
                }
            }
            else
            {
                if (start != _selectionStartOfPages || length != _selectionLengthOfPages)
                {
                    _selectionStartOfPages = start;
                    _selectionLengthOfPages = length;
                    PageIndexOfSelection = -1;
                    UpdateSelection(pages);
                }
            }
        }

        /// <summary>
        /// Walks pages in order and adds up the text lengths of pages without content. In the first
        /// page with content it returns the offset of the first text block whose origin lies at or
        /// below the viewport top, or else that page's end. It returns 0 when no page has content.
        /// </summary>
        internal override int ViewportStart
        {
            get
            {
                var textLength = 0;
                foreach (var wrapper in _pagesWrappers)
                {
                    if (wrapper.Content != null)
                    {
                        foreach (var kvp in wrapper.PageElement.TextBlockIndex)
                        {
                            if (kvp.Key.TransformToVisual(ScrollPresenter).Transform(new Point()).Y >= 0)
                            {
                                return textLength + kvp.Value;
                            }
                        }
                        return textLength + wrapper.Page.PageText.Length;
                    }
                    else
                    {
                        textLength += wrapper.Page.PageText.Length;
                    }
                }
                return 0;
            }
        }

        #endregion overriding

        #region IDocumentSource Members
        internal override string FileExtension
        {
            get
            {
                return "pdf";
            }
        }

        /// <summary>
        /// Save the document to a stream.
        /// </summary>
        /// <param name="stream">target stream.</param>
        internal override void SaveDocument(Stream stream)
        {
            var ms = _pdfParser.DocumentStream;
            // Rewinds the parser's stored stream so the whole document is copied.
            ms.Position = 0;
            Util.CopyTo(ms, stream);
        }

        /// <summary>
        /// Print the document.
        /// </summary>
        /// <param name="documentName">document name.</param>
        internal override void PrintDocument(string documentName)
        {
            if (_pdfParser.Pages.Count == 0)
            {
                return;
            }

            var pd = new PrintDocument();
            var page = 0;
            // Each page is rebuilt and fully loaded synchronously for printing, independent of the
            // on-screen wrappers. TimeSpan.Zero sets no time limit, so ContinueLoadingCommands runs
            // every command of the page before it returns.
            pd.PrintPage +=
                (s, e) =>
                {
                    var pageElement = new PdfPageElement(_pdfParser.Pages[page]);
                    pageElement.LoadHeader();
                    pageElement.ContinueLoadingCommands(TimeSpan.Zero);
                    pageElement.LoadAnnotations();
                    var printableArea = e.PrintableArea;

                    var page_visual = new PrintPageVisual(pageElement, printableArea, AutoContentRotation);
                    e.PageVisual = page_visual;
                    // With 3 pages the callbacks print pages 0, 1 and 2; after the third, page
                    // becomes 3 and HasMorePages is false.
                    e.HasMorePages = ++page < _pdfParser.Pages.Count;
                };
            pd.Print(documentName);
        }
        #endregion

        /// <summary>
        /// Gets the actual size of the Paper of the PDF DocumentSource.
        /// </summary>
        internal override Size ActualPageSize
        {
            get
            {
                // Uses only the first page's rectangle, scaled as the wrappers are.
                var rect = _pdfParser.Pages[0].PageRectangle;
                return new Size(rect.Width * PlatformIndependent.DPI, rect.Height * PlatformIndependent.DPI);
            }
        }
        #region ** implementation

        /// <summary>
        /// Clears the matching highlight list and walks the pages with a page-relative start,
        /// painting each page the selection reaches and subtracting the part it covers. Example:
        /// pages of length 100 and 50, start 90, length 20: page 0 paints 90 to 100 and leaves
        /// length 10, start becomes 0, and page 1 paints 0 to 10.
        /// </summary>
        private void UpdateSelection(PdfPagesList pages = null)
        {
            ClearHighlights(pages == null ? false : true);
            var selectionStart = SelectionStart;
            var selectionLength = SelectionLength;
            if (pages != null)
            {
                 selectionStart = _selectionStartOfPages;
                 selectionLength = _selectionLengthOfPages;
            }

            for (var pageIndex = 0; pageIndex < _pdfParser.Pages.Count && selectionLength > 0; pageIndex++)
            {
                var pageLen = _pdfParser.Pages[pageIndex].PageText.Length;
                if (selectionStart < pageLen)
                {
                    // With a page list, elements come from that list instead of the on-screen
                    // wrappers.
                    var pageElement = pages == null ? _pagesWrappers[pageIndex].PageElement : pages[pageIndex] as PdfPageElement;
                    PageIndexOfSelection = pageIndex;
                    PaintHighlights(pageElement, selectionStart, selectionLength, pages == null ? false : true);
                    selectionLength -= pageLen - selectionStart;
                }
                selectionStart = Math.Max(selectionStart - pageLen, 0);
            }
        }

        /// <summary>
        /// Without extend, collapses the selection to tail. With extend, it keeps the anchor and
        /// spans to tail, flipping direction when tail crosses it: anchor 10 and tail 4 select 4 to
        /// 10 as Backward. Returns whether scrolling happened.
        /// </summary>
        private bool MoveSelection(int tail, bool extend)
        {
            if (!extend)
            {
                Select(tail, 0);
            }
            else
            {
                var head = _selectionExtend == LogicalDirection.Forward ? _selectionStart : _selectionStart + _selectionLength;
                if (tail > head)
                {
                    Select(head, tail - head);
                    _selectionExtend = LogicalDirection.Forward;
                }
                else
                {
                    Select(tail, head - tail);
                    _selectionExtend = LogicalDirection.Backward;
                }
            }

            // Do not scroll if location moves to next
            if (!isMoveToNextIndex)
            {
                // A hit past the end of a text block cleared the flag; it is reset here and false
                // is returned without scrolling.
                isMoveToNextIndex = true;
                return !isMoveToNextIndex;
            }
            return ScrollIntoView(tail);
        }

        /// <summary>
        /// For blocks with several inlines, subtracts runs whose font size differs from the
        /// block's, so the length counts the same runs GetRunArray keeps.
        /// </summary>
        private int GetSpacingTextblockLength(TextBlock txt)
        {
            var len = txt.Text.Length;
            if (txt.Inlines.Count > 1)
            {
                var runsArray = txt.Inlines.ToArray();
                for (var i = 0; i < runsArray.Length; i++)
                {
                    var run = runsArray[i] as Run;
                    if (run != null && run.FontSize != txt.FontSize)
                    {
                        len -= run.Text.Length;
                    }
                }
            }
            return len;
        }

        /// <summary>
        /// Scrolls the content of a PdfPagesPanel within a PdfDocumentSource so that a specific index is brought into view.
        /// </summary>
        /// <param name="index">The index at which to bring the content of the PdfDocumentSource into view.</param>
        /// <returns>true if the PdfDocumentSource was scrolled; otherwise, false.</returns>
        private bool ScrollIntoView(int index)
        {
            foreach (var wrapper in _pagesWrappers)
            {
                // index is made page-relative by subtracting each earlier page's text length at
                // the end of the loop.
                if (index < wrapper.Page.PageText.Length)
                {
                    foreach (var kvp in wrapper.PageElement.TextBlockIndex)
                    {
                        var len = kvp.Key.Text.Length;
                        if (kvp.Key.Inlines.Count > 1)
                        {
                            len = GetSpacingTextblockLength(kvp.Key);
                        }
                        // An index that no block covers on its page finds no block, and the method
                        // ends up returning false.
                        if (kvp.Value <= index && index < kvp.Value + len)
                        {
                            return ScrollIntoView(wrapper, kvp.Key);
                        }
                    }
                }
                index -= wrapper.Page.PageText.Length;
            }
            return false;
        }

        /// <summary>
        /// Scrolls the content of a PdfPagesPanel within a PdfDocumentSource so that a textBlock for a particular PdfPageElementWrapper is brought into view.
        /// </summary>
        /// <param name="pageWrapper">Page Wrapper that contains PdfPageElement.</param>
        /// <param name="textBlock">The TextBlock at which to bring the content of the PdfDocumentSource into view.</param>
        /// <returns>true if the PdfDocumentSource was scrolled; otherwise, false.</returns>
        bool ScrollIntoView(PdfPageElementWrapper pageWrapper, TextBlock textBlock)
        {
            // The block's two corners go through its own and the page element's render transforms,
            // then into PagesPanel coordinates.
            var point = new Point();
            point = textBlock.RenderTransform.Transform(point);
            point = pageWrapper.PageElement.RenderTransform.Transform(point);
            var size = GetSize(textBlock);
            var oppositePoint = new Point(size.Width, size.Height);
            oppositePoint = textBlock.RenderTransform.Transform(oppositePoint);
            oppositePoint = pageWrapper.PageElement.RenderTransform.Transform(oppositePoint);
            var rect = pageWrapper.C1TransformToVisual(PagesPanel).TransformBounds(
                new Rect(point, oppositePoint));
            // result only reports whether the rect lies outside the current viewport on either
            // axis; ScrollPresenter.ScrollIntoView is called either way.
            var result = false;
            if (ScrollPresenter.HorizontalOffset > rect.Left)
            {
                result = true;
            }
            else if (ScrollPresenter.HorizontalOffset < rect.Right - ViewportWidth)
            {
                result = true;
            }
            if (ScrollPresenter.VerticalOffset > rect.Top)
            {
                result = true;
            }
            else if (ScrollPresenter.VerticalOffset < rect.Bottom - ViewportHeight && ViewportHeight > 0)
            {
                result = true;
            }
            ScrollPresenter.ScrollIntoView(rect);
            return result;
        }

        /// <summary>
        /// Uses the same page walk as UpdateSelection and joins page parts with CRLF.
        /// </summary>
        internal override string GetSelectedText()
        {
            var sb = new StringBuilder();

            var selectionStart = SelectionStart;
            var selectionLength = SelectionLength;

            for (var pageIndex = 0; pageIndex < _pdfParser.Pages.Count && selectionLength > 0; pageIndex++)
            {
                var pageLen = _pdfParser.Pages[pageIndex].PageText.Length;
                if (selectionStart < pageLen)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("\r\n");
                    }

                    var pageElement = _pagesWrappers[pageIndex].PageElement;
                    sb.Append(GetText(pageElement, selectionStart, selectionLength));
                    selectionLength -= (pageLen - selectionStart);
                }
                selectionStart = Math.Max(selectionStart - pageLen, 0);
            }
            return sb.ToString();
        }

        internal override void ClipboardCopy()
        {
            try
            {
                // Clipboard.SetText can throw SecurityException; the copy is then skipped without
                // error.
                System.Windows.Clipboard.SetText(GetSelectedText());
            }
            catch (System.Security.SecurityException)
            {
            }
        }

        internal override IList<FrameworkElement> GetPages()
        {
            // A new list built from the parser on each call, separate from the on-screen wrappers.
            return new PdfPagesList(_pdfParser);
        }

        // Pdf handling text selection and other functions hereafter.

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pt = e.GetPosition(ScrollPresenter);
            // Shift extends the selection from its anchor.
            MoveSelection(GetIndexFromPoint(pt), KeyboardUtil.Shift);
        }

        void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            var pt = e.GetPosition(ScrollPresenter);
            // Dragging always extends the selection; when that does not scroll, the viewer is
            // nudged if the pointer is at or past a viewport edge.
            if (!MoveSelection(GetIndexFromPoint(pt), true))
            {
                MoveScrollViewer(pt);
            }
        }

        /// <summary>
        /// Scrolls by 1% of the viewport size toward the edge the point is at or beyond, only when
        /// there is room left. The vertical and horizontal checks are separate, so a corner scrolls
        /// both ways. Example: viewport height 500 gives dy 5, so a point below the bottom asks to
        /// show a rect 505 high from the current offset.
        /// </summary>
        private bool MoveScrollViewer(Point point)
        {
            var result = false;
            var dy = ScrollPresenter.ViewportHeight * 1d / 100d;
            var dx = ScrollPresenter.ViewportWidth * 1d / 100d;
            if (ScrollPresenter.ViewportHeight <= point.Y && ExtentHeight > ScrollPresenter.ViewportHeight + ScrollPresenter.VerticalOffset)
            {
                var rect = new Rect();
                rect.Y = ScrollPresenter.VerticalOffset;
                rect.X = ScrollPresenter.HorizontalOffset;
                rect.Height = ScrollPresenter.ViewportHeight + dy;
                rect.Width = ScrollPresenter.ViewportWidth;
                result = true;
                ScrollPresenter.ScrollIntoView(rect);
            }
            else if (point.Y <= 0 && ScrollPresenter.VerticalOffset - dy > 0)
            {
                var rect = new Rect();
                rect.Y = ScrollPresenter.VerticalOffset - dy;
                rect.X = ScrollPresenter.HorizontalOffset;
                rect.Height = ScrollPresenter.ViewportHeight;
                rect.Width = ScrollPresenter.ViewportWidth;
                result = true;
                ScrollPresenter.ScrollIntoView(rect);
            }
            if (ScrollPresenter.ViewportWidth <= point.X && ExtentWidth > ScrollPresenter.ViewportWidth + ScrollPresenter.HorizontalOffset)
            {
                var rect = new Rect();
                rect.Y = ScrollPresenter.VerticalOffset;
                rect.X = ScrollPresenter.HorizontalOffset;
                rect.Height = ScrollPresenter.ViewportHeight;
                rect.Width = ScrollPresenter.ViewportWidth + dx;
                result = true;
                ScrollPresenter.ScrollIntoView(rect);
            }
            else if (point.X <= 0 && ScrollPresenter.HorizontalOffset - dx > 0)
            {
                var rect = new Rect();
                rect.Y = ScrollPresenter.VerticalOffset;
                rect.X = ScrollPresenter.HorizontalOffset - dx;
                rect.Height = ScrollPresenter.ViewportHeight;
                rect.Width = ScrollPresenter.ViewportWidth;
                result = true;
                ScrollPresenter.ScrollIntoView(rect);
            }
            return result;
        }

        void OnDoubleTapped(object sender, C1TappedEventArgs e)
        {
            // Mouse only: selects the word around the hit by scanning forward and backward to
            // whitespace, then turns the page offset into a document offset.
            if (e.PointerDeviceType == C1PointerDeviceType.Mouse)
            {
                e.Handled = true;
                var point = e.GetPosition(ScrollPresenter);
                var pageWrapper = GetPageFromPoint(point);
                point = ScrollPresenter.C1TransformToVisual(pageWrapper).Transform(point);
                var index = GetIndexInPage(pageWrapper.PageElement, point);
                // The forward scan sees at most 100 characters, so a longer word ends at that
                // window.
                var text = GetText(pageWrapper.PageElement, index, 100);
                int end;
                for (var len = 0; ; len++)
                {
                    end = index + len;
                    // end stops at the first whitespace or at the end of the fetched text; for
                    // "abc def" read from index i, end is i + 3.
                    if (len == text.Length || char.IsWhiteSpace(text[len]))
                    {
                        break;
                    }
                }
                var textBefore = GetText(pageWrapper.PageElement, 0, index);
                int start;
                for (var len = 0; ; len++)
                {
                    start = index - len;
                    // Scans backward from the hit through the page text before it; start is the
                    // index after the nearest whitespace, or 0.
                    if (len == textBefore.Length || char.IsWhiteSpace(textBefore[textBefore.Length - len - 1]))
                    {
                        break;
                    }
                }
                var documentStart = start;
                // Adds the text lengths of all earlier pages to turn the page offset into a
                // document offset.
                for (var i = 0; i < _pagesWrappers.Count && _pagesWrappers[i] != pageWrapper; i++)
                {
                    documentStart += _pagesWrappers[i].Page.PageText.Length;
                }
                Select(documentStart, end - start);
            }
        }

        /// <summary>
        /// Rebuilds the text of a page range from its text blocks and inserts CRLFs or spaces from
        /// the block geometry and index gaps, instead of slicing PageText.
        /// </summary>
        string GetText(PdfPageElement pageElement, int selectionStart, int selectionLength)
        {
            var sb = new StringBuilder();

            var prevLeft = 0.0;
            var prevRight = 0.0;
            var prevBottom = 0.0;
            var bottom = 0.0;
            var prevLen = 0;
            var prevIndex = -1;

            var newLine = true;
            foreach (var tbKvp in pageElement.TextBlockIndex)
            {
                var tb = tbKvp.Key;
                var index = tbKvp.Value;
                var text = tb.Text;

                // Keeps blocks whose span overlaps the range; start and end clip the range to the
                // block.
                if (index < selectionStart + selectionLength && selectionStart < index + text.Length)
                {
                    var start = Math.Max(selectionStart - index, 0);
                    var end = Math.Min(selectionStart + selectionLength - index, text.Length);

                    var point = new Point();
                    point = tb.RenderTransform.Transform(point);
                    var point2 = tb.RenderTransform.Transform(new Point(tb.ActualWidth, tb.ActualHeight));

                    var left = point.X;
                    var top = point.Y;
                    // Same line when this block starts right of the previous one by more than half
                    // its average character width. Example: previous left 0, right 90, length 8
                    // gives (90 - 0) / 9 / 2 = 5, so a left of 96 counts.
                    var sameLine = sb.Length > 0 && left > prevRight + (prevRight - prevLeft) / (prevLen + 1) / 2; // NB: if direction is reverted change < to >
                    // bottom holds the previous block's top and prevBottom its bottom, so this
                    // compares this block's top with the previous top against half the previous
                    // block's height.
                    var boxNewLine = bottom - top > (bottom - prevBottom) / 2; // NB: if direction is reverted change > to <
                    // A gap between the previous block's end offset and this block's start becomes
                    // a CRLF or a space, as boxNewLine decides.
                    if (prevIndex >= 0 && prevIndex < index)
                    {
                        sb.Append(boxNewLine ? "\r\n" : " ");
                    }
                    else if (!newLine && text.Length > 0 && boxNewLine != false)
                    {
                        sb.Append("\r\n");
                    }
                    else if (!newLine)
                    {
                        if (sameLine)
                        {
                            sb.Append(' ');
                        }
                    }

                    sb.Append(text.Substring(start, end - start));
                    prevLeft = left;
                    prevRight = point2.X;
                    prevBottom = point2.Y;
                    bottom = top;
                    prevLen = text.Length;
                    prevIndex = index + prevLen;
                    if (text.Length > 0)
                    {
                        // Records whether the last block ended in a space, which suppresses the
                        // separator checks for the next contiguous block.
                        newLine = text[text.Length - 1] == ' ';
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Picks the list for the page-list selection or the on-screen one, removes each rectangle
        /// from its parent panel and empties the list.
        /// </summary>
        void ClearHighlights(bool isSpecializedPages = false)
        {
            var _selectionHighlight = isSpecializedPages ? _selectionHighlightsOfPages : _selectionHighlights;
            foreach (var highlight in _selectionHighlight)
            {
                var panel = highlight.Parent as Panel;
                if (panel != null)
                {
                    panel.Children.Remove(highlight);
                }
            }
            _selectionHighlight.Clear();
        }

        /// <summary>
        /// Each block's span runs to the next block's index, so gap characters select it too. For
        /// each block overlapping the range, the unselected head and tail are measured and the rest
        /// is painted; the walk stops once a block starts past the range.
        /// </summary>
        void PaintHighlights(PdfPageElement pageElement, int selectionStart, int selectionLength, bool isSpecializedPages = false)
        {
            var lastRect = Rect.Empty; // previous rect is used for merging highlihts from different textblocks (e.g. separate words) together
            var tbIndex = pageElement.TextBlockIndex;
            var textblocks = pageElement.TextBlockIndex.Keys.ToList();
            
            foreach (var kvp in tbIndex)
            {
                var tb = kvp.Key;
                var index = kvp.Value;
                var text = GetOriginalText(tb);
                var nextIndex = textblocks.IndexOf(tb) == textblocks.Count - 1 ? (index + text.Length) : tbIndex[textblocks[textblocks.IndexOf(tb) + 1]];

                if (index < selectionStart + selectionLength && selectionStart < nextIndex)
                {
                    // Example: block "Hello world" at index 100, selection 103 with length 5 gives
                    // sstart 3 and sstop 8, so "Hel" and "rld" are measured and cut off.
                    var sstart = Math.Min(Math.Max(selectionStart - index, 0), text.Length);
                    var sstop = Math.Min(selectionStart + selectionLength - index, text.Length);

                    var sstartOffset = 0.0;
                    var sstopOffset = 0.0;

                    // A copy is measured so the displayed block's text stays unchanged.
                    var tbRun = Util.CopyFrom(tb);

                    if (sstart > 0)
                    {
                        tbRun.Text = text.Substring(0, sstart);
                        var size = GetSize(tbRun); // get size of the truncated textblock at the beginning of selection
                        sstartOffset = size.Width;
                    }

                    if (sstop < text.Length)
                    {
                        tbRun.Text = text.Substring(sstop, text.Length - sstop);
                        sstopOffset = GetSize(tbRun).Width; // get size of the truncated textblock at the end of selection
                    }

                    var blockSize = GetSize(tb);
                    lastRect = PaintHighlight(pageElement, tb.RenderTransform, lastRect,
                        new Rect(sstartOffset, 0,
                            Math.Max(blockSize.Width - sstartOffset - sstopOffset, 0),
                            blockSize.Height), isSpecializedPages);
                }

                if (index > selectionStart + selectionLength)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Scale and translate transforms are baked into an axis-aligned, floored rect, and a rect
        /// whose left edge lies within 1 of the previous right edge is snapped to it so adjacent
        /// words form one band. Other transforms keep the rect in block space under a
        /// TransformGroup and return Rect.Empty, so the next highlight is not merged with it.
        /// </summary>
        private Rect PaintHighlight(PdfPageElement pageElement, Transform transform, Rect previousRect, Rect rect, bool isSpecializedPages = false)
        {
            var _selectionHighlight = isSpecializedPages ? _selectionHighlightsOfPages : _selectionHighlights;
            var group = transform as MatrixTransform;
            if (group != null && IsScaleTranslate(group.Matrix))
            {
                rect = transform.TransformBounds(rect);
                var left = Math.Floor(rect.Left);
                if (Math.Abs(left - previousRect.Right) <= 1)
                {
                    left = previousRect.Right; // merge rects together
                }
                rect = new Rect(new Point(Math.Floor(left), Math.Floor(rect.Top)),
                    new Point(Math.Floor(rect.Right), Math.Floor(rect.Bottom)));
                var r1 = new Rectangle()
                {
                    Fill = SelectionBackground,
                    RenderTransform = new TranslateTransform() { X = rect.X, Y = rect.Y },
                    Width = rect.Width,
                    Height = rect.Height
                };
                pageElement.Children.Add(r1);
                _selectionHighlight.Add(r1);
                return rect;
            }
            else
            {
                var tt = new TranslateTransform() { X = rect.X, Y = rect.Y };
                var r1 = new Rectangle()
                {
                    Fill = SelectionBackground,
                    RenderTransform = new TransformGroup()
                    {
                        Children = { tt, transform }
                    },
                    Width = rect.Width,
                    Height = rect.Height
                };
                pageElement.Children.Add(r1);
                _selectionHighlight.Add(r1);
                return Rect.Empty;
            }
        }

        private string GetOriginalText(TextBlock tb)
        {
            // For blocks with several inlines, joins only runs at the block's own font size;
            // otherwise uses Text.
            return tb.Inlines.Count() > 1
                ? string.Concat(GetRunArray(tb).Select(run => run.Text).ToArray())
                : tb.Text;
        }

        private Run[] GetRunArray(TextBlock tb)
        {
            // Keeps Run inlines whose font size equals the block's.
            return tb.Inlines.Where(inline => inline is Run).Select(inline => new { inline, run = inline as Run })
                .Where(a => a.run.FontSize == tb.FontSize)
                .Select(a => a.run).ToArray();
        }

        /// <summary>
        /// Finds every case-insensitive occurrence of each word in the document text. The search
        /// resumes one character after each hit, so overlapping matches count too. Each match is
        /// blanked through the same page walk as selection.
        /// </summary>
        internal void ReplaceBlackoutwords(string[] blackoutWords)
        {
            var pdfText = Text;
            for (var ws = 0; ws < blackoutWords.Length; ws++)
            {
                var inputWord = blackoutWords[ws];
                var selectionStart = 0;
                while ((selectionStart = pdfText.IndexOf(inputWord, selectionStart, StringComparison.OrdinalIgnoreCase)) > -1)
                {
                    var start = selectionStart;
                    var selectionLength = inputWord.Length;
                    for (var pageIndex = 0; pageIndex < _pdfParser.Pages.Count && selectionLength > 0; pageIndex++)
                    {
                        var pageLen = _pdfParser.Pages[pageIndex].PageText.Length;
                        if (start < pageLen)
                        {
                            var pageElement = _pagesWrappers[pageIndex].PageElement;
                            ReplaceBlackoutWordsCore(pageElement, start, selectionLength);
                            selectionLength -= pageLen - start;
                        }
                        start = Math.Max(start - pageLen, 0);
                    }
                    // if search found the inputWord multiple times then also check for next instance
                    selectionStart = selectionStart + 1;
                }
            }
        }

        /// <summary>
        /// Uses the same block walk as PaintHighlights, blanking the overlapping characters instead
        /// of painting them.
        /// </summary>
        private void ReplaceBlackoutWordsCore(PdfPageElement pageElement, int selectionStart, int selectionLength)
        {
             var tbIndex = pageElement.TextBlockIndex;
             var textblocks = pageElement.TextBlockIndex.Keys.ToList();
            foreach (var kvp in tbIndex)
            {
                var tb = kvp.Key;
                var index = kvp.Value;
                var text = tb.Text;
                var nextIndex = textblocks.IndexOf(tb) == textblocks.Count - 1 ? (index + text.Length) : tbIndex[textblocks[textblocks.IndexOf(tb) + 1]];

                if (index < selectionStart + selectionLength && selectionStart < nextIndex)
                {
                    var start = Math.Max(selectionStart - index, 0);
                    var end = Math.Min(selectionStart + selectionLength - index, text.Length);
                    if (start >= 0) // here index is >= 0 so start will obviously be >= 0
                    {
                        BlackoutTextBlock(tb, start, end - start);
                    }
                }

                if (index > selectionStart + selectionLength)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A single-inline block gets the characters in range replaced by spaces, which keeps its
        /// length. A block with several inlines treats each same-font run as one position and sets
        /// it to a single space. Positions past the end stop the loop.
        /// </summary>
        private void BlackoutTextBlock(TextBlock textBlock, int start, int count)
        {
            if (textBlock.Inlines.Count == 1)
            {
                var charArr = textBlock.Text.ToCharArray();
                for (var ch = start; ch < start + count; ch++)
                {
                    if (ch == charArr.Length)
                    {
                        break;
                    }
                    charArr[ch] = ' ';
                }
                textBlock.Text = new string(charArr);
            }
            else
            {
                var runArray = GetRunArray(textBlock);
                for (var run = start; run < start + count; run++)
                {
                    if (run == runArray.Length)
                    {
                        break;
                    }
                    runArray[run].Text = " ";
                }
            }
        }

        /// <summary>
        /// Cleared by GetIndexInPage when a hit lies at or past a block's end, reset in
        /// MoveSelection and read in Select. Static, so every instance shares it.
        /// </summary>
        private static bool isMoveToNextIndex = true;

        /// <summary>
        /// True when the matrix has no rotation or skew terms, so a transformed rectangle stays
        /// axis-aligned.
        /// </summary>
        private static bool IsScaleTranslate(Matrix matrix)
        {
            return matrix.M12 == 0 && matrix.M21 == 0;
        }

        /// <summary>
        /// Nearest page, plus the text lengths of the pages before it, plus the index within that
        /// page; 0 when there are no pages.
        /// </summary>
        int GetIndexFromPoint(Point point)
        {
            var pageWrapper = GetPageFromPoint(point);
            if (pageWrapper != null)
            {
                var selectionStart = 0;
                for (var i = 0; i < _pagesWrappers.Count && _pagesWrappers[i] != pageWrapper; i++)
                {
                    selectionStart += _pagesWrappers[i].Page.PageText.Length;
                }
                point = ScrollPresenter.C1TransformToVisual(pageWrapper).Transform(point);
                return selectionStart + GetIndexInPage(pageWrapper.PageElement, point);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Picks the wrapper nearest the point by Distance to its bounds; a point inside a page
        /// scores 0, and ties keep the earlier page.
        /// </summary>
        private PdfPageElementWrapper GetPageFromPoint(Point point)
        {
            PdfPageElementWrapper result = null;
            var dist = double.PositiveInfinity;
            foreach (var wrapper in _pagesWrappers)
            {
                var point2 = ScrollPresenter.C1TransformToVisual(wrapper).Transform(point);
                var dist2 = Distance(point2, new Size(wrapper.ActualWidth, wrapper.ActualHeight));
                if (dist2 < dist)
                {
                    dist = dist2;
                    result = wrapper;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the text block nearest the point in page-element space, then the character in it.
        /// Left of the block gives its start. Right of it gives its end and clears
        /// isMoveToNextIndex. Inside it, characters are measured one by one.
        /// </summary>
        private static int GetIndexInPage(PdfPageElement pageElement, Point point)
        {
            var dist = double.PositiveInfinity;
            TextBlock minTextBlock = null;
            var minIndex = 0;
            var minPoint = new Point();

            point = pageElement.RenderTransform.Inverse.Transform(point);
            foreach (var kvp in pageElement.TextBlockIndex)
            {
                var tb = kvp.Key;
                GeneralTransform transform;
                try
                {
                    // Blocks whose transform cannot be inverted are skipped.
                    transform = tb.RenderTransform.Inverse;
                }
                catch
                {
                    continue;
                }
                var matrix = (transform as MatrixTransform).Matrix; // assume all transforms are matrix transforms
                var tbPoint = transform.Transform(point);
                double curDist;
                // Rotated or skewed blocks score by the smallest |dx + dy| to their four corners
                // instead of Distance.
                if (matrix.M12 != 0 || matrix.M21 != 0)
                {
                    var lt = transform.Transform(new Point(0, 0));
                    var lb = transform.Transform(new Point(0, tb.Height));
                    var rb = transform.Transform(new Point(tb.Width, tb.Height));
                    var rt = transform.Transform(new Point(tb.Width, 0));
                    var curDistTL = Math.Abs(lt.X - point.X + lt.Y - point.Y);
                    var curDistBL = Math.Abs(lb.X - point.X + lb.Y - point.Y);
                    var curDistRB = Math.Abs(rb.X - point.X + rb.Y - point.Y);
                    var curDistTR = Math.Abs(rt.X - point.X + rt.Y - point.Y);
                    curDist = new double[] { curDistTL, curDistBL, curDistRB, curDistTR }.Min();
                }
                else
                {
                    curDist = Distance(tbPoint, GetSize(tb));
                }

                if (curDist < dist)
                {
                    dist = curDist;
                    minTextBlock = tb;
                    minIndex = kvp.Value;
                    minPoint = tbPoint;
                }
            }
            if (minTextBlock == null)
            {
                return 0;
            }
            if (minPoint.X <= 0)
            {
                return minIndex;
            }
            var size = GetSize(minTextBlock);
            if (minPoint.X >= size.Width)
            {
                isMoveToNextIndex = false;
                return minIndex + minTextBlock.Text.Length;
            }
            var text = minTextBlock.Text;
            if (minTextBlock.Inlines.Count == 1)
            {
                var copyTextBlock = Util.CopyFrom(minTextBlock);
                // Example with characters 10 wide and a hit at x 23: i = 0 leaves 13, i = 1 leaves
                // 3, and at i = 2, 3 < 5 returns index 2.
                for (var i = 0; i < text.Length; i++)
                {
                    copyTextBlock.Text = new string(text[i], 1);
                    size = GetSize(copyTextBlock);
                    if (minPoint.X < size.Width / 2)
                    {
                        return minIndex + i;
                    }
                    else
                    {
                        minPoint.X -= size.Width;
                        if (minPoint.X <= 0)
                        {
                            return minIndex + i;
                        }
                    }
                }
            }
            else if (minTextBlock.Inlines.Count > 1)
            {
                var previousPostion = 0.0;
                var addtionalLength = 0;
                
                // Runs at another font size add nothing to the index; each counted run is one
                // position, matched against its right edge.
                for (var i = 0; i < minTextBlock.Inlines.Count; i++)
                {
                    var runInline = minTextBlock.Inlines.ToArray()[i] as Run;
                    var xPositionRight = runInline.ContentEnd.GetCharacterRect(LogicalDirection.Forward).X;
                    if (runInline.FontSize != minTextBlock.FontSize)
                    {
                        addtionalLength++;
                    }
                    else
                    {
                        if (minPoint.X > previousPostion && minPoint.X < xPositionRight)
                        {
                            return minIndex + (i - addtionalLength);
                        }
                        previousPostion = xPositionRight;
                    }
                }
            }
            // A hit not matched inside the block falls back to its end and clears
            // isMoveToNextIndex.
            isMoveToNextIndex = false;
            return minIndex + minTextBlock.Text.Length;
        }

        /// <summary>
        /// Distance from the point to a box at the origin, summed over both axes and 0 inside;
        /// point (-3, 50) with size 100 by 40 gives 3 + 10 = 13.
        /// </summary>
        private static double Distance(Point point, Size size)
        {
            return (point.X < 0 ? -point.X : Math.Max(point.X - size.Width, 0)) +
                (point.Y < 0 ? -point.Y : Math.Max(point.Y - size.Height, 0));
        }

        private static Size GetSize(TextBlock textBlock)
        {
            // Actual layout size, so it is zero for an element not yet laid out.
            return new Size(textBlock.ActualWidth, textBlock.ActualHeight);
        }
        #endregion ** implementation
    }
}
