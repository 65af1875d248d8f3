/*
 * Shows an HTML or MHTML string as a read-only document that can be selected, copied, printed and
 * paged. The constructor converts the markup to a C1Document and caches its plain text. It then
 * builds a view manager whose presenters appear either as one zoomable flowing view or as one
 * templated page per presenter. Changes to the presenter collection keep the page panel and
 * PageCount in step. Mouse, tap and drag handlers turn pointer positions into text pointers to
 * move or extend the selection, follow hyperlinks and set the cursor. Printing and page export
 * each build their own view manager over the same document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Printing;
using FennoRa.RichTextBox;
using FennoRa.RichTextBox.Documents;
using FennoRa.PdfViewer;

namespace FennoRa.ReportViewer
{
  internal class HtmlDocumentSource : DocumentSource
  {
    private C1Document _document;
    private C1RichTextViewManager _viewManager;
    /// <summary>
    /// Records which way the selection was last extended, so MoveSelection knows which end is the
    /// fixed anchor: Forward keeps Start fixed, Backward keeps End fixed.
    /// </summary>
    private LogicalDirection _selectionExtend;
    private string _html;
    private string _text;
    /// <summary>
    /// This painter is shared with every view manager built by CreateViewManager, so the selection
    /// survives a rebuild; the caret itself is never painted.
    /// </summary>
    private C1SelectionPainter _selectionPainter = new C1SelectionPainter { PaintCaret = false };

    public HtmlDocumentSource(string html)
    {
      _html = html;
      _document = IsMthml(html) ? new MhtmlFilter().ConvertToDocument(html) : new HtmlFilter().ConvertToDocument(html);
      // The plain text is computed once here and returned by Text without being recomputed.
      _text = _document.ContentRange.Text;
      // IsFlowing must be true before CreateViewManager runs, so the first build shows the single
      // flowing presenter.
      IsFlowing = true;
      Content = ScrollPresenter;

      // The view manager has to exist before Selection is assigned, because the Selection setter
      // scrolls and calls InvalidatePaint on it.
      CreateViewManager();
      Selection = new C1TextRange(_document.ContentStart);

      C1TapHelper tapHelper = new C1TapHelper(Content, false);
      tapHelper.DoubleTapped += OnDoubleTapped;
      tapHelper.Tapped += OnTapped;
      Content.MouseLeftButtonDown += OnMouseLeftButtonDown;
      Content.MouseMove += OnMouseMove;
      C1DragHelper dragHelper = new C1DragHelper(Content, C1DragHelperMode.TranslateXY, 1d, true, false, false, false);
      dragHelper.DragDelta += OnDragDelta;
    }

    private void CreateViewManager()
    {
      // The old manager is unsubscribed before it is disposed, so its presenter changes can no
      // longer add or remove pages.
      if (_viewManager != null)
      {
        ((INotifyCollectionChanged)_viewManager.Presenters).CollectionChanged -= OnPresentersCollectionChanged;
        _viewManager.Dispose();
      }
      _viewManager = new C1RichTextViewManager
      {
        Document = _document,
        Painter = _selectionPainter,
        PresenterInfo = this,
      };
      ((INotifyCollectionChanged)_viewManager.Presenters).CollectionChanged += OnPresentersCollectionChanged;
      UpdatePageNumber();
      UpdatePageCount();

      // Both panels are emptied so that switching between flowing and paged mode starts from
      // nothing.
      ScrollPresenter.Children.Clear();
      PagesPanel.Children.Clear();

      if (IsFlowing)
      {
        // In flowing mode only the first presenter is shown, and its scale is bound to Zoom
        // through the converter.
        C1LayoutTransformer presenterPanel = new C1LayoutTransformer
        {
          Content = new C1RichTextPresenter
          {
            Source = _viewManager.Presenters.First()
          }
        };
        presenterPanel.SetBinding(
          C1LayoutTransformer.LayoutTransformProperty,
          new Binding { Converter = new ZoomToScaleTransformConverter() }.From(this, x => x.Zoom));
        ScrollPresenter.Children.Add(presenterPanel);
      }
      else
      {
        // This adds a page only for the current last presenter; further presenters arrive through
        // OnPresentersCollectionChanged.
        AddPage();
        ScrollPresenter.Children.Add(PagesPanel);
      }
    }

    private void OnPresentersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // In flowing mode the page panel is left alone, but the page count is still refreshed below.
      if (!IsFlowing)
      {
        switch (e.Action)
        {
          case NotifyCollectionChangedAction.Add:
            AddPage();
            break;
          case NotifyCollectionChangedAction.Remove:
            // A remove always drops the last page, and does nothing when the panel is already
            // empty.
            if (PagesPanel.Children.Count > 0)
            {
              PagesPanel.Children.RemoveAt(PagesPanel.Children.Count - 1);
            }
            break;
          case NotifyCollectionChangedAction.Reset:
            PagesPanel.Children.Clear();
            break;
          default:
            break;
        }
      }
      UpdatePageCount();
    }

    private void AddPage()
    {
      // Without a template no page is created, although PageCount still counts the presenters.
      if (PageTemplate == null)
      {
        return;
      }
      FrameworkElement page = (FrameworkElement)PageTemplate.LoadContent();
      Border border = new Border
      {
        Child = new C1RichTextPresenter
        {
          Source = _viewManager.Presenters.Last()
        }
      };
      // The bindings make the page border follow later PageSize and PageMargin changes without a
      // rebuild.
      border.SetBinding(FrameworkElement.WidthProperty, new Binding().From(this, x => x.PageSize.Width));
      border.SetBinding(FrameworkElement.HeightProperty, new Binding().From(this, x => x.PageSize.Height));
      border.SetBinding(Border.PaddingProperty, new Binding().From(this, x => x.PageMargin));
      page.DataContext = new PageContext
      {
        Source = this,
        Content = border
      };
      PagesPanel.Children.Add(page);
    }

    internal override string FileExtension
    {
      // The same prefix test that picks the import filter also picks the extension.
      get { return IsMthml(_html) ? "mhtml" : "html"; }
    }

    internal override string Text
    {
      get { return _text; }
    }

    internal C1TextRange Selection
    {
      get { return _selectionPainter.Selection; }
      set
      {
        _selectionPainter.Selection = value;
        ScrollIntoView(value.Start);
        _viewManager.InvalidatePaint();
      }
    }

    internal override int SelectionStart
    {
      // Offsets are counted with TextTagFilter, so only text positions count toward them and
      // element tags do not.
      get { return _document.ContentStart.GetOffsetToPosition(Selection.Start, C1TextRange.TextTagFilter); }
    }

    internal override int SelectionLength
    {
      get { return Selection.Start.GetOffsetToPosition(Selection.End, C1TextRange.TextTagFilter); }
    }

    internal override void Select(int start, int length, PdfPagesList pages = null)
    {
      // A call that matches the current selection is skipped, which avoids a needless scroll and
      // repaint.
      if (start != SelectionStart || length != SelectionLength)
      {
        // Each end is snapped to the nearest caret position, where distance is the absolute text
        // offset between the two pointers.
        Func<C1TextPointer, C1TextPointer> toCaret = (p) =>
          p.Closest(
            p1 => p1.IsCaretPosition, 
            (p1, p2) => Math.Abs(p1.GetOffsetToPosition(p2, C1TextRange.TextTagFilter)));
        C1TextRange range = new C1TextRange(_document, start, length);
        Selection = new C1TextRange(toCaret(range.Start), toCaret(range.End));
      }
    }

    internal override int ViewportStart
    {
      get
      {
        // The top-left corner of the scroll viewport is mapped to a document point, then to a text
        // pointer, then to a text offset.
        Point point = _viewManager.GetPointFromRelativePoint(ScrollPresenter, new Point());
        C1TextPointer caret = _viewManager.GetPositionFromPoint(point);
        return _document.ContentStart.GetOffsetToPosition(caret, C1TextRange.TextTagFilter);
      }
    }

    internal override void SaveDocument(Stream stream)
    {
      // The original markup is saved as UTF-8; it is not regenerated from the converted document.
      byte[] data = System.Text.Encoding.UTF8.GetBytes(_html);
      stream.Write(data, 0, data.Length);
    }

    internal override void PrintDocument(string documentName)
    {
      // This print-only manager has no Painter set, so the on-screen selection is not drawn on it.
      C1RichTextViewManager viewManager = new C1RichTextViewManager
      {
        Document = _document,
      };
      PrintDocument printDocument = new PrintDocument();
      // The index is shared by the PrintPage callbacks, and each callback prints one presenter.
      // With 3 presenters the callbacks print 0, 1 and 2; after the third, the index becomes 3,
      // which is not less than 3, so printing stops.
      int presenter = 0;
      printDocument.PrintPage += (s, e) =>
      {
        UIElement pageVisual = null;
        C1RichTextPresenter presenterPanel = new C1RichTextPresenter { Source = viewManager.Presenters[presenter] };
        if (IsFlowing)
        {
          pageVisual = new Border
          {
            Padding = PageMargin,
            Child = presenterPanel
          };
        }
        else
        {
          pageVisual = new PrintPageVisual(presenterPanel, e.PrintableArea, AutoContentRotation);
        }
        e.PageVisual = pageVisual;
        e.HasMorePages = ++presenter < viewManager.Presenters.Count;
      };
      printDocument.Print(documentName);
    }

    internal override Size ActualPageSize
    {
      get { return PageSize; }
    }

    internal override string GetSelectedText()
    {
      // Line breaks are converted to CRLF for the caller.
      return Selection.Text.Replace("\n", "\r\n");
    }

    internal override void ClipboardCopy()
    {
      if (Clipboard.IsEnabled)
      {
        // The selection is exported as HTML with inline encoding, and only the inner content of
        // the body element is kept: "<body class=a> <b>x</b> </body>" yields "<b>x</b>". The
        // clipboard write is queued on the dispatcher.
        string html = new HtmlFilter().ConvertFromDocument(Selection.Fragment, HtmlEncoding.Inline);
        string innerHtml = Regex.Match(html, "<body[^>]*>(.*?)</body>", RegexOptions.Singleline).Groups[1].Value.Trim();
        Dispatcher.BeginInvoke(() => Clipboard.SetData(innerHtml));
        return;
      }
      try
      {
        // When the first clipboard is not enabled, plain text is copied instead, and a
        // SecurityException is ignored.
        System.Windows.Clipboard.SetText(Selection.Text.Replace("\n", "\r\n"));
      }
      catch (SecurityException)
      {
      }
    }

    internal override IList<FrameworkElement> GetPages()
    {
      C1RichTextViewManager viewManager = new C1RichTextViewManager
      {
        Document = _document
      };
      // Pages are painted offline at an unlimited size in flowing mode, or else at the page size
      // minus the margins. For example, 800 by 1000 with margins of 50 gives 700 by 900. Each
      // painted page is then wrapped in a margin-padded border, whose size is automatic (NaN) in
      // flowing mode.
      return new HtmlPagesList(
        viewManager.OfflinePaint(IsFlowing ? new Size(Double.PositiveInfinity, Double.PositiveInfinity) : 
          new Size(PageSize.Width - PageMargin.Left - PageMargin.Right, PageSize.Height - PageMargin.Top - PageMargin.Bottom)).Select(page =>
            new Border
            {
              Width = IsFlowing ? Double.NaN : PageSize.Width,
              Height = IsFlowing ? Double.NaN : PageSize.Height,
              Padding = PageMargin,
              Child = page
            } as FrameworkElement), _viewManager.Presenters.Count);
    }

    internal override void OnPageTemplateChanged(DataTemplate old)
    {
      CreateViewManager();
    }

    internal override void OnSelectionBackgroundChanged(Brush old)
    {
      _selectionPainter.Background = SelectionBackground;
    }

    internal override void OnPageSizeChanged(Size old)
    {
      bool wasFlowing = IsFlowing;
      // The source is flowing whenever either page dimension is NaN. The view is rebuilt only when
      // the mode switches, while UpdateFit runs on every size change.
      IsFlowing = Double.IsNaN(PageSize.Width) || Double.IsNaN(PageSize.Height);
      if (wasFlowing != IsFlowing)
      {
        CreateViewManager();
      }
      UpdateFit();
    }

    private void OnTapped(object sender, C1TappedEventArgs e)
    {
      Point p = GetPosition(e.OriginalEventArgs as MouseEventArgs);
      C1TextElement hover = _viewManager.GetElementFromPoint(p);
      if (hover == null)
      {
        return;
      }
      // A tap follows the first hyperlink found among the tapped element's parents or the element
      // itself.
      C1Hyperlink link = hover.GetParents().Concat(new[] { hover }).FirstOrDefault(el => el is C1Hyperlink) as C1Hyperlink;
      if (link != null)
      {
        OnRequestNavigate(new RequestNavigateEventArgs(link.TargetName, link.NavigateUri));
      }
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      Point p = GetPosition(e);
      C1TextPointer position = _viewManager.GetPositionFromPoint(p);
      // A click extends the selection only while Shift is held, whereas a drag always extends it.
      MoveSelection(position, KeyboardUtil.Shift);
    }

    private void OnDragDelta(object sender, C1DragDeltaEventArgs e)
    {
      Point p = GetPosition(e.OriginalEventArgs as MouseEventArgs);
      C1TextPointer position = _viewManager.GetPositionFromPoint(p);
      MoveSelection(position, true);
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      Point p = GetPosition(e);
      C1TextElement hover = _viewManager.GetElementFromPoint(p);
      UpdateCursor(hover);
    }

    private void UpdateCursor(C1TextElement hover)
    {
      if (hover == null)
      {
        ScrollPresenter.Cursor = Cursors.IBeam;
      }
      else
      {
        C1Hyperlink link = hover.GetParents().Concat(new[] { hover }).FirstOrDefault(e => e is C1Hyperlink) as C1Hyperlink;
        // A hyperlink shows a hand cursor; otherwise the element's own cursor is used if it has
        // one, or else the I-beam.
        ScrollPresenter.Cursor = link != null ? Cursors.Hand : hover.Cursor != null ? hover.Cursor : Cursors.IBeam;
      }
    }
    
    private void OnDoubleTapped(object sender, C1TappedEventArgs e)
    {
      e.Handled = true;
      Point p = GetPosition(e.OriginalEventArgs as MouseEventArgs);

      C1TextPointer caret = _viewManager.GetPositionFromPoint(p);

      // The word start is either the caret itself or the nearest earlier word start, and the word
      // end is the nearest word end behind the caret.
      C1TextPointer wordStart = new[] { caret }.Concat(caret.Enumerate(LogicalDirection.Backward)).FirstOrDefault(p1 => p1.IsWordStart);
      C1TextPointer wordEnd = caret.Enumerate(LogicalDirection.Backward).FirstOrDefault(p2 => p2.IsWordEnd);

      // If there is no earlier word end, or the word start comes after it, the caret is inside a
      // word, and the selection runs from the word start forward to the next word end. Otherwise
      // the caret is in a gap between words, and the selection runs from the previous word end
      // forward to the next word start. The caret serves as the fallback for any missing end.
      bool selectWord = wordEnd == null || wordStart > wordEnd;
      C1TextPointer selectWordFrom = selectWord ? (wordStart ?? caret) : wordEnd;

      C1TextPointer selectWordTo = selectWordFrom.Enumerate(LogicalDirection.Forward)
        .FirstOrDefault(p3 => selectWord ? p3.IsWordEnd : p3.IsWordStart) ?? caret;
      Selection = new C1TextRange(selectWordFrom, selectWordTo);
    }

    private Point GetPosition(MouseEventArgs mouseEvent)
    {
      return _viewManager.GetPointFromMouseEvent(Content, mouseEvent);
    }

    private void UpdatePageCount()
    {
      // The count is zero while no view manager exists.
      PageCount = _viewManager != null ? _viewManager.Presenters.Count : 0;
    }

    private void MoveSelection(C1TextPointer tail, bool extend)
    {
      if (!extend)
      {
        Selection = new C1TextRange(tail, tail);
      }
      else
      {
        // An extension beyond the anchor selects forward from it; any other position selects
        // backward up to it.
        C1TextPointer origin = _selectionExtend == LogicalDirection.Forward ? Selection.Start : Selection.End;
        if (tail > origin)
        {
          Selection = new C1TextRange(origin, tail);
          _selectionExtend = LogicalDirection.Forward;
        }
        else
        {
          Selection = new C1TextRange(tail, origin);
          _selectionExtend = LogicalDirection.Backward;
        }
      }
      ScrollIntoView(tail);
    }

    private void ScrollIntoView(C1TextPointer position)
    {
      // Scrolling is skipped when no manager exists yet, or when paged mode has no pages to map
      // against.
      if (_viewManager != null && (IsFlowing || PagesPanel.Children.Count > 0))
      {
        Rect rect = _viewManager.GetRectFromPosition(position);
        // Points are mapped relative to the element placed in ScrollPresenter: the presenter panel
        // in flowing mode, PagesPanel otherwise.
        UIElement reference = IsFlowing ? ScrollPresenter.Children[0] : PagesPanel;
        Point start = _viewManager.GetRelativePointFromPoint(reference, new Point(rect.X, rect.Y));
        Point end = _viewManager.GetRelativePointFromPoint(reference, new Point(rect.Right, rect.Bottom));
        ScrollPresenter.ScrollIntoView(new Rect(start, end));
      }
    }

    private static bool IsMthml(string html)
    {
      // MHTML is recognised only by a leading, case-sensitive "MIME-Version:" header.
      return html.StartsWith("MIME-Version:");
    }
  }
}
