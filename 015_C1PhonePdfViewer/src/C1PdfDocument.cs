/*
 * Presents a parsed PDF as a read-only list of page contexts, and adds text selection,
 * highlighting and word blanking on top of it. The constructor parses the stream, creates one
 * shared PdfPageLoader, and wires the parser and loader events to this object's own events. The
 * indexer then creates a page context for each index on first access and caches it. Select and
 * ReplaceBlackoutwords both map an offset in the combined text of all pages to a page by
 * subtracting page text lengths, then walk that page's TextBlockIndex to find the affected text
 * blocks. Highlight rectangles are added as children of the page element and remembered in one of
 * two lists, so the next selection can remove them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Shapes;
using System.Diagnostics.Contracts;
using System.IO;

namespace C1.Phone.PdfViewer
{
    internal class C1PdfDocument : IList<C1PdfPageContext>
    {
        internal PdfParser _pdfParser;
        /// <summary>
        /// Page contexts keyed by page index, filled by the indexer on first access; nothing here
        /// removes entries, so each index keeps one context.
        /// </summary>
        Dictionary<int, C1PdfPageContext> _cache = new Dictionary<int, C1PdfPageContext>();

        /// <summary>
        /// Shared by every page context: each page element is handed to it when first requested,
        /// and its PreparingPage/PreparedPage events are re-raised with this document as sender.
        /// </summary>
        private PdfPageLoader _loader;

        #region Fields and properties
        // Selection state
        string _text;
        /// <summary>
        /// Offset and length in Text of the last selection made without an explicit page list,
        /// exposed through SelectionStart and SelectionLength.
        /// </summary>
        int _selectionStart;
        int _selectionLength;

        /// <summary>
        /// Same values for selections made against a caller-supplied page list, kept separately so
        /// the two kinds of selection do not overwrite each other.
        /// </summary>
        int _selectionStartOfPages;
        int _selectionLengthOfPages;

        /// <summary>
        /// Highlight rectangles currently attached to page elements, one list per selection kind,
        /// so ClearHighlights can detach them before a new selection is painted.
        /// </summary>
        List<FrameworkElement> _selectionHighlights = new List<FrameworkElement>();
        List<FrameworkElement> _selectionHighlightsOfPages = new List<FrameworkElement>();

        internal List<TextBox> InteractiveTextFields 
        {
            get 
            {
                // Builds a new list from the parser's form-field text boxes on each read, so
                // adding to or removing from the result leaves the parser's dictionary unchanged.
                return _pdfParser._dicFormFieldText.Values.Select(txt => txt).ToList();
            }
        }
        #endregion

        #region Constructor and override
        /// <summary>
        /// Parsing runs to completion before the loader is created, so Count and the pages are
        /// available as soon as the constructor returns.
        /// </summary>
        public C1PdfDocument(Stream stream, string password, Action<object, ParsingErrorEventArgs> parsingErrorAction = null, Func<int, bool> isPageInViewport = null, bool fastMode = true, Action<int, double> goToDestinationAction = null)
        {
            _pdfParser = new PdfParser(password, parsingErrorAction);
            _pdfParser.FastMode = fastMode;
            _pdfParser.Parse(stream);

            _loader = new PdfPageLoader(isPageInViewport);
            _loader.PreparingPage += OnPreparingPage;
            _loader.PreparedPage += OnPreparedPage;
            // Link activations are ignored while layout is suspended. An empty Uri means an
            // internal link, which is passed on with a one-based page number (PageIndex 0 becomes
            // page 1). Any exception inside the handler is swallowed.
            _pdfParser.NavigateLink += (s, e) =>
            {
                try
                {
                    if (_loader.IsSuspended) return;

                    if (string.IsNullOrEmpty(e.Uri))
                    {
                        // internal hyperlink
                        if (e.PageIndex > -1) // from bookmark
                            goToDestinationAction(e.PageIndex + 1, e.TopOffset);
                        return;
                    }

                    // external hyperlink
                    if (!string.IsNullOrEmpty(e.Uri))
                    {
                        Uri uri = null;
                        // A string that is not a valid absolute URI leaves uri null, and
                        // RequestNavigate is still raised with that null value.
                        try { uri = new Uri(e.Uri); }
                        catch { }

                        OnRequestNavigate(new RequestNavigateEventArgs(string.Empty, uri));
                    }
                }
                catch { }
            };

            _pdfParser.TextBlockAdded += (s, e) => OnTextBlockAdded(e);
        }
        #endregion

        #region Public interface

        #region Properties
        public Brush SelectionBackground { get; set; }
        #endregion

        #region Events
        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;
        #endregion

        #region Methods
        /// <summary>
        /// Setting false clears the loader's flag first and then calls Continue on it; setting true
        /// only sets the flag.
        /// </summary>
        public bool IsLayoutSuspended
        {
            get
            {
                return _loader.IsSuspended;
            }
            set
            {
                _loader.IsSuspended = value;
                if (!value) _loader.Continue();
            }
        }
        #endregion

        #endregion

        #region Public interface for IList<C1PdfPageContext>

        #region Properties
        public int Count
        {
            // Comes from the parser's page list, not from the cache, so it counts pages that have
            // no context yet.
            get { return _pdfParser.Pages.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Creates the context lazily; the page's visual element is created even later, when the
        /// context's Page property is first read.
        /// </summary>
        public C1PdfPageContext this[int index]
        {
            get
            {
                C1PdfPageContext result;
                if (!_cache.TryGetValue(index, out result))
                {
                    PdfPage pdfPage = _pdfParser.Pages[index];
                    result = new C1PdfPageContext(pdfPage, _loader);
                    _cache[index] = result;
                }
                return result;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Concatenates every page's PageText with no separator and caches the result; the offsets
        /// used by Select and ReplaceBlackoutwords are positions in this string. Setting null makes
        /// the next read rebuild the text from the pages.
        /// </summary>
        public string Text
        {
            get
            {
                if (_text == null)
                {
                    StringBuilder text = new StringBuilder();

                    foreach (PdfPage pdfPage in _pdfParser.Pages)
                    {
                        text.Append(pdfPage.PageText);
                    }

                    _text = text.ToString();
                }

                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public int SelectionStart { get { return _selectionStart; } }

        public int SelectionLength { get { return _selectionLength; } }

        public bool FastMode
        {
            set
            {
                _pdfParser.FastMode = value;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Re-raised from the loader with this document as sender, so subscribers never see the
        /// loader itself.
        /// </summary>
        public event EventHandler<PreparingPageEventArgs> PreparingPage;
        private void OnPreparingPage(object sender, PreparingPageEventArgs e)
        {
            if (PreparingPage != null) PreparingPage(this, e);
        }

        public event EventHandler<PreparedPageEventArgs> PreparedPage;
        private void OnPreparedPage(object sender, PreparedPageEventArgs e)
        {
            if (PreparedPage != null) PreparedPage(this, e);
        }
        #endregion

        #region Methods
        /// <summary>
        /// start is an offset in the combined text. The loop subtracts page lengths until start
        /// falls inside a page. For example, with pages of length 100 and 80 and start 130, page 0
        /// is skipped, start becomes 30 on page 1, and pageNumber is 1 (zero-based). Only that one
        /// page is highlighted, even if length runs past its end. With length 0, or a start beyond
        /// all text, pageNumber stays -1 and highlightedArea stays empty, but the old highlights
        /// are still cleared.
        /// </summary>
        public void Select(int start, int length, out int pageNumber, out Rect highlightedArea, IList<FrameworkElement> pages = null)
        {
            // Without a page list, pages come from the parser and their elements from this
            // indexer; with a page list, each entry is cast to PdfPageElement and its _page is
            // used.
            if (pages == null)
            {
                _selectionStart = start;
                _selectionLength = length;
            }
            else
            {
                _selectionStartOfPages = start;
                _selectionLengthOfPages = length;
            }

            pageNumber = -1;
            highlightedArea = Rect.Empty;

            ClearHighlights(pages != null);

            PdfPageElement pageElement = null;
            for (int index = 0; index < (pages == null ? _pdfParser.Pages.Count : pages.Count) && length > 0; index++)
            {
                PdfPage currentPage = pages == null ? _pdfParser.Pages[index] : (pages[index] as PdfPageElement)._page;
                int pageTextLength = currentPage.PageText.Length;

                if (start < pageTextLength)
                {
                    // Reading Page here creates the page element and hands it to the loader if it
                    // did not exist yet.
                    pageElement = (pages == null ? this[index].Page : pages[index]) as PdfPageElement;
                    pageNumber = index;
                    break;
                }
                else
                {
                    start = Math.Max(start - pageTextLength, 0);
                }
            }

            if (pageElement != null)
                PaintHighlights(pageElement, start, length, out highlightedArea, pages != null);
        }

        /// <summary>
        /// Detaches each remembered rectangle from its parent when that parent is a Panel, then
        /// empties the list; rectangles with any other parent are just forgotten.
        /// </summary>
        private void ClearHighlights(bool isSpecializedPages = false)
        {
            var highlightRangeRects = isSpecializedPages ? _selectionHighlightsOfPages : _selectionHighlights;
            foreach (FrameworkElement rect in highlightRangeRects)
            {
                Panel pageElement = rect.Parent as Panel;

                if (pageElement != null)
                {
                    pageElement.Children.Remove(rect);
                }
            }
            highlightRangeRects.Clear();
        }

        /// <summary>
        /// selectionStart is relative to this page's text. TextBlockIndex maps each text block to
        /// its start offset in the page text. A block ends where the next key in the dictionary's
        /// order starts; the last block ends at its start plus its text length. The early break
        /// assumes the blocks are enumerated in increasing offset order.
        /// </summary>
        private void PaintHighlights(PdfPageElement pageElement, int selectionStart, int selectionLength, out Rect highlightedArea, bool isSpecializedPages = false)
        {
            Rect selectionRect = Rect.Empty;
            Dictionary<TextBlock, int> textBlockIndex = pageElement.TextBlockIndex;
            List<TextBlock> textBlocks = textBlockIndex.Keys.ToList();
            foreach (KeyValuePair<TextBlock, int> kvp in textBlockIndex)
            {
                TextBlock textBlock = kvp.Key;
                int startIndex = kvp.Value;
                string textBlockText = textBlock.Text;

                // For blocks starting at 0, 12 and 30, the middle block spans 12..30 even if its
                // text is shorter, so any gap is counted as part of the earlier block.
                int endIndex = textBlocks.IndexOf(textBlock) == textBlocks.Count - 1 ? startIndex + textBlockText.Length : textBlockIndex[textBlocks[textBlocks.IndexOf(textBlock) + 1]];

                // A block overlaps the selection only if it starts before the selection ends and
                // ends after the selection starts; for example, selection 15..25 overlaps block
                // 12..30 but not block 0..12.
                if (startIndex >= selectionStart + selectionLength || selectionStart >= endIndex)
                {
                    // textBlock is outside of the selection region
                    if (startIndex > selectionStart + selectionLength)
                    {
                        // no more highlighted textBlocks
                        break;
                    }

                    continue;
                }

                // These are offsets of the selected part inside the block, clipped to the block's
                // text. For example, a block at 12 with 18 characters and selection 15..25 gives
                // 3..13.
                int startInTextBlock = Math.Max(selectionStart - startIndex, 0);
                int endInTextBlock = Math.Min(selectionStart + selectionLength - startIndex, textBlockText.Length);

                double untouchedX1 = 0;
                double untouchedX2 = 0;
                // The widths of the unselected prefix and suffix are measured by temporarily
                // setting Text to each piece and reading ActualWidth. The highlight spans the full
                // width minus both of these.
                if (startInTextBlock > 0)
                {
                    textBlock.Text = textBlockText.Substring(0, startInTextBlock);
                    Size textSize = GetSize(textBlock);
                    untouchedX1 = textSize.Width;
                }

                if (endInTextBlock < textBlockText.Length)
                {
                    textBlock.Text = textBlockText.Substring(endInTextBlock, textBlockText.Length - endInTextBlock);
                    untouchedX2 = GetSize(textBlock).Width;
                }

                // highlight the selected part
                textBlock.Text = textBlockText;
                // Restoring the full text before measuring gives the whole block's size; the
                // selected width is that width minus both untouched widths, clamped at zero.
                Size textBlockSize = GetSize(textBlock);
                // The previous block's painted rectangle is passed in so that adjacent rectangles
                // can be snapped together. The returned rectangle replaces it, so after the loop
                // selectionRect holds only the last block's highlight, or Empty if that block was
                // transformed with rotation.
                selectionRect = PaintHighlight(pageElement, textBlock.RenderTransform, selectionRect, new Rect(untouchedX1, 0, Math.Max(textBlockSize.Width - untouchedX1 - untouchedX2, 0), textBlockSize.Height), isSpecializedPages);
            }

            // if the selection is not empty return its area in page coordinates
            if (!selectionRect.IsEmpty)
            {
                // Maps that last highlight through the page element's RenderTransform to produce
                // the reported area.
                Rect c = pageElement.RenderTransform.TransformBounds(selectionRect);
                highlightedArea = c;
            }
            else highlightedArea = Rect.Empty;
        }

        /// <summary>
        /// For a matrix holding only scale and translation, the rectangle is mapped into
        /// page-element space, floored to whole units and placed with a TranslateTransform.
        /// Otherwise the rectangle keeps block coordinates and the block's own transform is applied
        /// after an offset. Only the first path returns a rectangle that the next call can snap to;
        /// the second returns Empty.
        /// </summary>
        private Rect PaintHighlight(PdfPageElement pageElement, Transform transform, Rect previousRect, Rect rect, bool isSpecializedPages = false)
        {
            var highlightRangeRects = isSpecializedPages ? _selectionHighlightsOfPages : _selectionHighlights;

            MatrixTransform matrixTransform = transform as MatrixTransform;
            if (matrixTransform != null && IsScaleTranslate(matrixTransform.Matrix))
            {
                Rect newRect = transform.TransformBounds(rect);

                double x = Math.Floor(newRect.Left); // newRect.Left == 235.7 -> x = 235 to coincide with  x + c.Width == 256 = Math.Floor(newRect.Right)

                if (Math.Abs(x - previousRect.Right) <= 1) // i.e. 235 - 235.25 = 0.25
                    x = previousRect.Right; // 235.25

                newRect = new Rect(new Point(Math.Floor(x), Math.Floor(newRect.Top)), new Point(Math.Floor(newRect.Right), Math.Floor(newRect.Bottom))); // floating parts are trancated!
                Rectangle highlightElem = new Rectangle()
                {
                    Fill = SelectionBackground,
                    RenderTransform = new TranslateTransform() { X = newRect.X, Y = newRect.Y },
                    Width = newRect.Width,
                    Height = newRect.Height
                };

                pageElement.Children.Add(highlightElem);
                highlightRangeRects.Add(highlightElem);
                return newRect;
            }
            else
            {
                //for rotated pages
                TranslateTransform translateTransform = new TranslateTransform() { X = rect.X, Y = rect.Y };
                Rectangle rectElem = new Rectangle()
                {
                    Fill = SelectionBackground,
                    RenderTransform = new TransformGroup()
                    {
                        Children =
                            {
                                translateTransform,
                                transform
                            }
                    },
                    Width = rect.Width,
                    Height = rect.Height
                };

                pageElement.Children.Add(rectElem);
                highlightRangeRects.Add(rectElem);

                return Rect.Empty;
            }
        }

        /// <summary>
        /// Uses the rendered size rather than the Width/Height properties, which PaintHighlights
        /// relies on after changing Text.
        /// </summary>
        private static Size GetSize(TextBlock textBlock)
        {
            return new Size(textBlock.ActualWidth, textBlock.ActualHeight);
        }

        /// <summary>
        /// True when there are no rotation or shear terms, so an axis-aligned rectangle stays
        /// axis-aligned after TransformBounds; a 90 degree rotation has M12 = 1 and M21 = -1 and
        /// fails this test.
        /// </summary>
        private static bool IsScaleTranslate(Matrix matrix)
        {
            return matrix.M12 == 0 && matrix.M21 == 0;
        }

        private void OnRequestNavigate(RequestNavigateEventArgs requestNavigateEventArgs)
        {
            if (RequestNavigate != null)
            {
                RequestNavigate(this, requestNavigateEventArgs);
            }
        }

        private void OnTextBlockAdded(TextBlockAddedEventArgs args)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, args);
            }
        }
        #endregion


        /// <summary>
        /// With null, returns a PdfPagesList over every parsed page; with a number, returns a
        /// one-element list holding only that entry, taken from a fresh PdfPagesList.
        /// </summary>
        public IList<FrameworkElement> GetPages(int? pageNumber)
        {
            if (pageNumber == null)
                return new PdfPagesList(_pdfParser);

            var result = new List<FrameworkElement>();
            result.Add(new PdfPagesList(_pdfParser)[pageNumber.Value]);
            return result;
        }

        #region Hide blackout words private members
        /// <summary>
        /// Each occurrence of each word in Text is matched case-insensitively and mapped to pages.
        /// A match crossing a page boundary continues on the next page with the remaining count.
        /// For example, with pages of length 100 and 80, a 5-character match at 98 blanks 98..100
        /// on page 0, cnt becomes 3, and positions 0..3 on page 1 are blanked. The search resumes
        /// one character after each match start. The cached Text itself is not changed.
        /// </summary>
        internal void ReplaceBlackoutwords(string[] blackoutWords)
        {
            string text = this.Text;

            for (int i = 0; i < blackoutWords.Length; i++)
            {
                string str = blackoutWords[i];
                int idx = 0;

                while ((idx = text.IndexOf(str, idx, StringComparison.OrdinalIgnoreCase)) > -1)
                {
                    int start = idx;

                    for (int cnt = str.Length,  n = 0; n < _pdfParser.Pages.Count && cnt > 0; n++)
                    {
                        int textLength = _pdfParser.Pages[n].PageText.Length;

                        if (start < textLength)
                        {
                            // Reading Page creates the page element if needed, so every page
                            // touched by a match gets an element.
                            var pageElement = this[n].Page as PdfPageElement;
                            this.ReplaceBlackoutWordsCore(pageElement, start, cnt);

                            cnt -= textLength - start;
                        }

                        start = Math.Max(start - textLength, 0);
                    }

                    idx++;
                }
            }
        }

        /// <summary>
        /// Uses the same block-overlap test as PaintHighlights, and passes each overlapping block's
        /// clipped range to BlackoutTextBlock.
        /// </summary>
        private void ReplaceBlackoutWordsCore(PdfPageElement pageElement, int selectionStart, int selectionLength)
        {
            Dictionary<TextBlock, int> textBlockIndex = pageElement.TextBlockIndex;
            List<TextBlock> textBlocks = textBlockIndex.Keys.ToList<TextBlock>();
            foreach (var kvp in textBlockIndex)
            {
                TextBlock textBlock = kvp.Key;
                int startIndex = kvp.Value;
                string textBlockText = textBlock.Text;
                int endIndex = textBlocks.IndexOf(textBlock) == textBlocks.Count - 1 ? startIndex + textBlockText.Length : textBlockIndex[textBlocks[textBlocks.IndexOf(textBlock) + 1]];
                if (startIndex >= selectionStart + selectionLength || selectionStart >= endIndex)
                {
                    if (startIndex > selectionStart + selectionLength)
                    {
                        break;
                    }

                    continue;
                }

                int startInTextBlock = Math.Max(selectionStart - startIndex, 0);
                int endInTextBlock = Math.Min(selectionStart + selectionLength - startIndex, textBlockText.Length);
                
                if (startInTextBlock >= 0)
                {
                    BlackoutTextBlock(textBlock, startInTextBlock, endInTextBlock - startInTextBlock);
                }

                if (startIndex > selectionStart + selectionLength)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps only Run inlines whose FontSize equals the block's own FontSize, so indexes into
        /// the result do not line up with indexes into Inlines.
        /// </summary>
        private Run[] GetRunArray(TextBlock tb)
        {
            return tb.Inlines.Where(inline => inline is Run)
                .Select(inline => new { inline, run = inline as Run })
                .Where(a => a.run.FontSize == tb.FontSize)
                .Select(a => a.run)
                .ToArray();
        }

        /// <summary>
        /// With a single inline, the characters in the range are replaced by spaces, which keeps
        /// the text length, and the loop stops at the end of the text. With several inlines, the
        /// same range is used as indexes into the run array, and each such run's text becomes one
        /// space, stopping at the last run; for example, start 1 with count 2 blanks runs 1 and 2.
        /// </summary>
        private void BlackoutTextBlock(TextBlock textBlock, int start, int count)
        {
            if (textBlock.Inlines.Count == 1)
            {
                char[] sa = textBlock.Text.ToCharArray();
                for (var i = start; i < start + count; ++i)
                {
                    if (i == sa.Length)
                        break;
                    sa[i] = ' ';
                }
                textBlock.Text = new String(sa);
                return;
            }

            Run[] runs = GetRunArray(textBlock);
            for (var i = start; i < start + count; ++i)
            {
                if (i == runs.Length)
                    return;
                runs[i].Text = " ";
            }
        }
        #endregion

        public int IndexOf(C1PdfPageContext item)
        {
            throw new NotImplementedException();
        }

        public void Insert(int index, C1PdfPageContext item)
        {
            throw new NotImplementedException();
        }

        public void Add(C1PdfPageContext item)
        {
            throw new NotImplementedException();
        }

        public bool Contains(C1PdfPageContext item)
        {
            throw new NotImplementedException();
        }

        public void CopyTo(C1PdfPageContext[] array, int arrayIndex)
        {
            throw new NotImplementedException();
        }

        public bool Remove(C1PdfPageContext item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Builds the list through the indexer first, so enumeration creates and caches a context
        /// for every page, but not their page elements.
        /// </summary>
        IEnumerator<C1PdfPageContext> IEnumerable<C1PdfPageContext>.GetEnumerator()
        {
            var list = new List<C1PdfPageContext>();
            for (int i = 0; i < this.Count; ++i)
            {
                list.Add(this[i]);
            }
            return list.GetEnumerator();
        }

        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
