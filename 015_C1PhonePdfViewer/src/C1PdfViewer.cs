using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace C1.Phone.PdfViewer
{
    /// <summary>
    /// Represents a viewer which can display PDF documents.
    /// </summary>
    [TemplatePart(Name = PageListElementName, Type = typeof(C1ListViewer))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    public class C1PdfViewer : Control, INotifyPropertyChanged
    {
        #region Fields

        internal const string PageListElementName = "PageList";

        private List<DelegateCommand> _commands = new List<DelegateCommand>();
        /// <summary>
        /// These are character offsets into Document.Text, one per match, in ascending order. Each
        /// search restarts one character after the previous match, so overlapping matches count.
        /// For example, "aa" in "aaa" gives 0 and 1.
        /// </summary>
        private List<int> _findIndexes = new List<int>();
        /// <summary>
        /// This is the match cursor for Find calls that are given an external page list. It is kept
        /// apart from FindNumber so those searches do not move the viewer's own current match.
        /// </summary>
        private int _findNumberOfPageList = 0;
        private bool _fastMode = true;
        /// <summary>
        /// This holds the target page while BringIndexIntoView scrolls, and the completion callback
        /// clears it. During the scroll, PageNumber reports the target rather than the page under
        /// the viewport centre.
        /// </summary>
        private int? _actualPageNumber = null;
        /// <summary>
        /// This holds the target of a running zoom animation and is cleared by the animation's
        /// completion callback. IncreaseZoom and DecreaseZoom step from it rather than from the
        /// zoom in mid-animation. For example, a second press while animating from 1.00 to 1.25
        /// goes on to 1.50 instead of stopping at 1.25 again.
        /// </summary>
        private double? _actualZoom = null;
        /// <summary>
        /// This is true while OnZoomChanged(object, EventArgs) copies the page list's zoom unit
        /// into Zoom and ViewMode. The property handlers check it and do not push those values
        /// back. Without it, a Fill or OneItem zoom unit would be replaced by a fixed C1ZoomUnit
        /// built from the computed zoom.
        /// </summary>
        private bool _updatingZoomAndViewMode = false;
        /// <summary>
        /// These flags gate only the public change events. When one is false, the dependency
        /// property still changes and its internal handler still runs.
        /// </summary>
        private bool _throwZoomChanged = true;
        private bool _throwViewModeChanged = true;
        private bool _throwFindTextChanged = true;
        private bool _throwFindCountChanged = true;
        private bool _throwFindNumberChanged = true;

        /// <summary>
        /// This is set before the parts are fetched and reset to false if any required part is
        /// missing.
        /// </summary>
        internal bool _isLoaded;
        internal C1ListViewer _elementPageList;

        #endregion

        #region Custom Consstructor and Implementations

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PdfViewer"/> class.
        /// </summary>
        public C1PdfViewer()
        {
            // The default style key selects the theme template.
            DefaultStyleKey = typeof(C1PdfViewer);
            // Commands are created before any template exists.
            SetCustomDefaultValues();
        }

        private void SetCustomDefaultValues()
        {
            // Each CanExecute is evaluated when queried. UpdateCommands re-raises
            // CanExecuteChanged for every command created through CreateCommand, and this class
            // calls it from OnFindTextChanged and RaisePropertyChanged.
            FirstPageCommand = CreateCommand(p => PageNumber > 1, p => GoToPage(1));
            PreviousPageCommand = CreateCommand(p => PageNumber > 1, p => GoToPage(PageNumber - 1));
            NextPageCommand = CreateCommand(p => PageNumber < PageCount, p => GoToPage(PageNumber + 1));
            LastPageCommand = CreateCommand(p => PageNumber < PageCount, p => GoToPage(PageCount));
            // Equality with the first or last fixed zoom disables the command. A zoom outside the
            // list, such as 0.30, still allows a step.
            DecreaseZoomCommand = CreateCommand(p => Zoom != FixedZooms.First(), p => DecreaseZoom());
            IncreaseZoomCommand = CreateCommand(p => Zoom != FixedZooms.Last(), p => IncreaseZoom());
            FindNextCommand = CreateCommand(p => FindCount > 0, p => FindNext());
            FindPreviousCommand = CreateCommand(p => FindCount > 0, p => FindPrevious());
        }

        /// <summary>
        /// Builds the visual tree of the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Missing template parts are collected in errors rather than thrown one at a time. A
            // failed template marks the control as not loaded, returns quietly when there is no
            // template, and throws only outside design mode.
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            // The part is required, so its absence is recorded in errors.
            _elementPageList = GetTemplateChild<C1ListViewer>(PageListElementName, true, ref errors);
            if (_elementPageList != null)
            {
                InitializePageListPart();
            }
            // Any missing part fails the whole template.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                // Without a template, the method returns without throwing.
                if (Template == null)
                {
                    return;
                }
                // Design mode never throws.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1PdfViewer.\nDetails: {0}", errors));
                }
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = GetTemplateChild(childName);
            // Records a missing or mistyped part in errors.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            // Records a missing or mistyped resource in errors.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        private void InitializePageListPart()
        {
            // The zoom derived from ViewMode is applied before the ZoomChanged handler is attached
            // below.
            UpdateZoom();

            // These bindings mirror the page list's gesture state so that document layout is
            // suspended while the user scrolls or zooms.
            SetBinding(IsScrollingProperty, new Binding { Path = new PropertyPath("IsScrolling"), Source = _elementPageList });
            SetBinding(IsZoomingProperty, new Binding { Path = new PropertyPath("IsZooming"), Source = _elementPageList });

            _elementPageList.VerticalOffsetChanged += OnVerticalOffsetChanged;
            _elementPageList.HorizontalOffsetChanged += OnHorizontalOffsetChanged;
            _elementPageList.ZoomChanged += OnZoomChanged;
            _elementPageList.Loaded += OnPageListLoaded;
            _elementPageList.ItemContainerUnloading += OnPageListItemContainerUnloaded;

            // These limits clamp pinch zooming to the range of the fixed zoom steps.
            _elementPageList.MinZoom = FixedZooms.Min();
            _elementPageList.MaxZoom = FixedZooms.Max();

            // A document loaded before the template was applied is attached to the page list here.
            UpdateDocument();
        }

        internal static readonly DependencyProperty IsScrollingProperty = DependencyProperty.Register(
          "IsScrolling", typeof(bool), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(false,
              (d, e) =>
              {
                  C1PdfViewer sender = d as C1PdfViewer;
                  sender.IsScrollingChanged((bool)e.NewValue);
              }));

        internal static readonly DependencyProperty IsZoomingProperty = DependencyProperty.Register(
          "IsZooming", typeof(bool), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(false,
              (d, e) =>
              {
                  C1PdfViewer sender = d as C1PdfViewer;
                  sender.IsZoomingChanged((bool)e.NewValue);
              }));

        /// <summary>
        /// This and IsZoomingChanged write the same flag, so it reflects whichever of the two
        /// changed most recently.
        /// </summary>
        private void IsScrollingChanged(bool isScrolling)
        {
            // Without a document, the gesture flag is dropped.
            if (Document != null)
            {
                Document.IsLayoutSuspended = isScrolling;
            }
        }

        private void IsZoomingChanged(bool isZooming)
        {
            // Without a document, the gesture flag is dropped.
            if (Document != null)
            {
                Document.IsLayoutSuspended = isZooming;
            }
        }

        /// <summary>
        /// The document calls this back. The indices are zero-based, and the first and last visible
        /// items come from the viewport's top-left and bottom-right corners.
        /// </summary>
        private bool IsPageInViewport(int index)
        {
            if (_elementPageList != null)
            {
                // The top-left corner gives the first visible index.
                int first = _elementPageList.GetIndexAt(new Point());
                // The bottom-right corner gives the last visible index.
                int last = _elementPageList.GetIndexAt(new Point(_elementPageList.ActualWidth, _elementPageList.ActualHeight));
                return index >= first && index <= last;
            }
            return false;
        }

        #endregion
        
        #region Events

        /// <summary>Occurs when a hyperlink is followed.</summary>
        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;
        /// <summary>Raised when a TextBlock's been added to the VisualTree.</summary>
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;
        /// <summary>Occurs when a document cannot be parse.</summary>
        public event EventHandler<ParsingErrorEventArgs> ParsingError;
        /// <summary>Occurs when a page starts to prepare.</summary>
        public event EventHandler<PreparingPageEventArgs> PreparingPage;
        /// <summary>Occurs when a page has been prepared.</summary>
        public event EventHandler<PreparedPageEventArgs> PreparedPage;

        #endregion

        #region Public properties

        private C1PdfDocument Document { get; set; }

        /// <summary>
        /// Gets the page count.
        /// </summary>
        public int PageCount
        {
            get
            {
                // No document means no pages.
                if (Document == null)
                {
                     return 0;
                }

                return Document.Count;
            }
        }

        /// <summary>
        /// Gets the page number.
        /// </summary>
        public int PageNumber
        {
            get
            {
                // This is one-based. It is -1 when there is no page list or no page lies under the
                // viewport centre.
                return _actualPageNumber ?? GetPageNumber();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether fast mode should be used.
        /// </summary>
        /// <value>true if fast mode is used, false if default mode is used.</value>
        public bool FastMode
        {
            get
            {
                return _fastMode;
            }
            set
            {
                // The value is kept for documents loaded later and is also passed to the current
                // one.
                _fastMode = value;
                if (Document != null)
                {
                    Document.FastMode = value;
                }
            }
        }

        /// <summary>
        /// Gets all pdf interactive form fields.
        /// </summary>
        /// <remarks>
        /// The property is readonly.
        /// </remarks>
        public IEnumerable<FormField> FormFields
        {
            // This is an iterator, so each enumeration reads the document current at that time.
            get
            {
                // No document gives an empty sequence.
                if (Document == null)
                {
                    yield break;
                }
                C1PdfDocument _document = Document;
                if (_document.InteractiveTextFields.Count > 0)
                {
                    foreach (var textbox in _document.InteractiveTextFields)
                    {
                        FormField ff = new FormField();
                        ff.innerTextBox = textbox;
                        yield return ff;
                    }
                }
                yield break;
            }
        }

        /// <summary>
        /// Gets the document information of the pdf document.
        /// </summary>
        public DocumentInfo DocumentInfo { get; private set; }

        #endregion

        #region Public functions

        private int GetPageNumber()
        {
            // No page list gives -1.
            if (_elementPageList == null)
            {
                return -1;
            }
            Point point = new Point(_elementPageList.ActualWidth / 2, _elementPageList.ActualHeight / 2);
            int i = _elementPageList.GetIndexAt(point);
            // Converts the zero-based index to one-based.
            return i < 0 ? -1 : i + 1;
        }

        #endregion

        #region INotifyPropertyChanged members

        /// <summary>Occurs when the value of a property is changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads the specific PDF file after given Stream object.
        /// </summary>
        /// <param name="stream">The PDF file content as a Stream object.</param>
        /// <param name="password">Specified password if the PDF file is encrypted, otherwise null.</param>
        public void LoadDocument(Stream stream, string password = null)
        {
            try
            {
                // The viewer passes its own callbacks: parsing errors, viewport visibility for the
                // document's IsPageInViewport use, and GoToDestination for link targets.
                Document = new C1PdfDocument(stream, password, OnParsingError, IsPageInViewport, _fastMode, GoToDestination);
                Document.SelectionBackground = SelectionBackground;
                Document.RequestNavigate += OnDocumentRequestNavigate;
                Document.TextBlockAdded += OnDocumentTextBlockAdded;
                Document.PreparingPage += OnPreparingPage;
                Document.PreparedPage += OnPreparedPage;
                UpdateDocument();
                // This is filled in after the document is attached to the page list.
                this.DocumentInfo = new DocumentInfo(this.Document._pdfParser.Info);
            }
            catch (PdfParserException exception)
            {
                // A parser failure is raised as ParsingError and then rethrown, so the caller sees
                // both. Other exception types are not reported through the event.
                OnParsingError(this, new ParsingErrorEventArgs(exception));
                throw;
            }
        }

        /// <summary>
        /// Gets or sets a Uri indicating the path of a PDF file.
        /// It will cause a page reloaded automatically, default is null.
        /// </summary>
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Identifies the source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
          "Source", typeof(Uri), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(OnDocumentPropertyChanged));

        private static void OnDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            // Setting Source to null leaves the current document loaded; CloseDocument removes it.
            if (e.NewValue != null)
            {
                Uri path = e.NewValue as Uri;
                sender.LoadDocument(Application.GetResourceStream(path).Stream, null);
            }
        }

        /// <summary>
        /// Scrolls to a given pagenumber.
        /// </summary>
        /// <param name="pageNumber">The pagenumber to go to.</param>
        public void GoToPage(int pageNumber)
        {
            // Out-of-range numbers are ignored. Page numbers are one-based, so the page list index
            // is pageNumber - 1.
            if (pageNumber < 1 || pageNumber > PageCount)
            {
                return;
            }
            if (_elementPageList != null)
            {
                // This is set before PropertyChanged is raised, so listeners read the target page.
                _actualPageNumber = pageNumber;
                _elementPageList.BringIndexIntoView(pageNumber - 1, Rect.Empty, false, 
                    () => 
                    { 
                        // Cleared when the scroll completes.
                        _actualPageNumber = null; 
                    });
                RaisePropertyChanged("PageNumber");
            }
        }

        private void GoToDestination(int pageNumber, double topOffset)
        {
            if (_elementPageList != null)
            {
                _actualPageNumber = pageNumber;
                _elementPageList.BringIndexIntoView(pageNumber - 1, Rect.Empty, false,
                    () => 
                    {
                        // Cleared before the extra offset is applied.
                        _actualPageNumber = null; 
                        // topOffset is in unzoomed units, so it is scaled by Zoom and added to the
                        // offset reached once the page is in view. For example, topOffset 100 at
                        // Zoom 2 scrolls 200 further.
                        this.ScrollToVerticalOffset(_elementPageList.ScrollViewer.VerticalOffset + topOffset * Zoom);
                    });
                RaisePropertyChanged("PageNumber");
            }
        }

        /// <summary>
        /// Closes a document which have been loaded.
        /// </summary>
        public void CloseDocument()
        {
            // Closing with no document does nothing.
            if (Document == null)
            {
                return;
            }
            // Detaching the handlers stops the closed document from raising events through this
            // viewer.
            Document.SelectionBackground = null;
            Document.RequestNavigate -= OnDocumentRequestNavigate;
            Document.TextBlockAdded -= OnDocumentTextBlockAdded;
            Document.PreparingPage -= OnPreparingPage;
            Document.PreparedPage -= OnPreparedPage;
            this.DocumentInfo = null;
            Document = null;
            UpdateDocument();
        }

        /// <summary>
        /// Jumps to the destination pointed by the specified bookmark.
        /// </summary>
        /// <param name="title">The titles specify the layers of a bookmark.</param>
        public void GoToBookmark(params string[] title)
        {
            // Without a document, bookmarks are ignored.
            if (Document != null)
            {
                // An empty outline gives no target.
                if (Document._pdfParser.Outline.Count > 0)
                {
                    List<PdfOutlineNode> outline = Document._pdfParser.Outline;
                    PdfOutlineNode node = null;
                    for (int i = 0; i < title.Length; i++)
                    {
                        // Titles are matched one level at a time with an exact, case-sensitive
                        // comparison, and the first equal title wins. Only a match for the last
                        // title sets node, so the method does nothing unless that title is found.
                        // An empty title list also does nothing.
                        foreach (PdfOutlineNode outlineNode in outline)
                        {
                            if (outlineNode.Title.Equals(title[i]))
                            {
                                outline = outlineNode.Children;
                                if (i == title.Length - 1)
                                {
                                    node = outlineNode;
                                }
                                break;
                            }
                        }
                    }
                    // Only a full path match navigates.
                    if (node != null)
                    {
                        PdfPage page = node.TargetPage;
                        // PDF coordinates grow upward from the page bottom, so height minus
                        // TopOffset is the target's distance from the top edge before scaling by
                        // DPI. For example, height 792 and TopOffset 700 give 92.
                        GoToDestination(page.PageIndex + 1, 
                            (page.PageRectangle.Height - node.TopOffset) * PlatformIndependent.DPI);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all bookmarks in the PDF file.
        /// </summary>
        /// <remarks>
        /// The property is readonly.
        /// </remarks>
        public IEnumerable<Bookmark> Bookmarks
        {
            get
            {
                // With no document, the sequence is empty.
                if (Document == null)
                {
                    yield break;
                }
                foreach (PdfOutlineNode node in Document._pdfParser.Outline)
                {
                    Bookmark bookmark = new Bookmark();
                    bookmark.Node = node;
                    yield return bookmark;
                }
            }
        }

        /// <summary>
        /// Gets all pages of the document.
        /// </summary>
        /// <returns>A list of the document's pages, or null if document is NULL.</returns>
        public IList<FrameworkElement> GetPages()
        {
            // With no document, there are no pages.
            if (Document == null)
            {
                return null;
            }
            return Document.GetPages(null);
        }

        /// <summary>
        /// Gets a page by given page number.
        /// </summary>
        /// <param name="pageNumber">The number of page.</param>
        /// <returns>A page element whose PageIndex is pageNumber, or null if document is null or page number is out of range.</returns>
        public FrameworkElement GetPage(int pageNumber)
        {
            // No document gives null.
            if (Document == null)
            {
                return null;
            }
            // Out-of-range numbers give null.
            if (pageNumber < 1 || pageNumber > Document.Count)
            {
                return null;
            }
            // GetPages with an index returns a list whose first element is that page.
            return Document.GetPages(pageNumber - 1)[0];
        }

        #endregion
        #region Zoom feature

        private double ActualZoom
        {
            // The animation target takes precedence over Zoom.
            get { return _actualZoom ?? Zoom; }
        }

        /// <summary>Gets or sets the expanding factor of page(s) being displayed.</summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }
        /// <summary>Identifies the Zoom dependency property.</summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
          "Zoom", typeof(double), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(1.0, OnZoomPropertyChanged));
        /// <summary>Occurs when zoom property has been changed.</summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ZoomChanged;
        private static void OnZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            double before = (double)e.OldValue;
            // The page list is updated before the public event, and even when _throwZoomChanged is
            // false.
            sender.OnZoomChanged(before);
            if (sender.ZoomChanged != null && sender._throwZoomChanged)
            {
                sender.ZoomChanged(sender, new PropertyChangedEventArgs<double> 
                { 
                    OldValue = (double)e.OldValue, 
                    NewValue = (double)e.NewValue
                });
            }
        }
        private void DecreaseZoom()
        {
            // The smallest fixed zoom is the fallback.
            double zoomLast = FixedZooms.First();
            // This walks from the largest fixed zoom down and takes the first one strictly below
            // ActualZoom. For example, 1.10 gives 1.00. At 0.25 nothing is lower, so the fallback
            // keeps 0.25.
            foreach (double zoom in FixedZooms.Reverse())
            {
                if (zoom < ActualZoom)
                {
                    zoomLast = zoom;
                    break;
                }
            }
            // Without a page list, nothing animates.
            if (_elementPageList != null)
            {
                Point screenPoint = new Point(_elementPageList.ActualWidth / 2, _elementPageList.ActualHeight / 2);
                // Set before the animation starts.
                _actualZoom = zoomLast;
                _elementPageList.ZoomAnimation(zoomLast, screenPoint, 
                    () => 
                    { 
                        _actualZoom = null; 
                    });
            }
        }
        private void IncreaseZoom()
        {
            // The largest fixed zoom is the fallback.
            double zoomLast = FixedZooms.Last();
            // This takes the smallest fixed zoom strictly above ActualZoom. For example, 1.60
            // gives 2.00. At 8.00 the fallback keeps 8.00.
            foreach (double zoom in FixedZooms)
            {
                if (zoom > ActualZoom)
                {
                    zoomLast = zoom;
                    break;
                }
            }
            // Without a page list, nothing animates.
            if (_elementPageList != null)
            {
                Point screenPoint = new Point(_elementPageList.ActualWidth / 2, _elementPageList.ActualHeight / 2);
                // Set before the animation starts.
                _actualZoom = zoomLast;
                _elementPageList.ZoomAnimation(zoomLast, screenPoint,
                    () =>
                    { 
                        _actualZoom = null; 
                    });
            }
        }
        /// <summary>
        /// Modifies the zoom factor of the PDF viewer to the given target zoom with the input point as center.
        /// </summary>
        /// <param name="targetZoom">The target zoom that will be set to the PDF ViewMode after all, such as 1.50.</param>
        /// <param name="screenPoint">The location that are focused, the zoomming feature will be started from this point.</param>
        /// <param name="completed">The callback method once the feature is completed.</param>
        public void ZoomAt(double targetZoom, Point screenPoint, Action completed)
        {
            // Without a page list, ZoomAt does nothing.
            if (_elementPageList != null)
            {
                // completed is invoked only through the animation, so it never runs when there is
                // no page list.
                _actualZoom = targetZoom;
                _elementPageList.ZoomAnimation(targetZoom, screenPoint, 
                    () => 
                    {
                        // Cleared before the caller's callback runs.
                        _actualZoom = null;
                        if (completed != null)
                            completed();
                    });
            }
        }

        /// <summary>
        /// The values must stay in ascending order. IncreaseZoom, DecreaseZoom and the zoom
        /// commands use First and Last as the ends, and Min and Max set the page list's zoom limits
        /// of 0.25 to 8.00.
        /// </summary>
        internal static readonly double[] FixedZooms = { 0.25, 0.50, 0.75, 1.00, 1.25, 1.50, 2.00, 4.00, 8.00 };
        #endregion
        #region View mode

        /// <summary>Gets or sets the current view mode of the PDF viewer. (such as Normal, OnePage, etc.)</summary>
        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }
        /// <summary>Identifies the ViewMode dependency property.</summary>
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(
          "ViewMode", typeof(ViewMode), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(ViewMode.Normal, OnViewModePropertyChanged));
        /// <summary>Occurs when ViewMode property has been changed.</summary>
        public event EventHandler<PropertyChangedEventArgs<ViewMode>> ViewModeChanged;
        private static void OnViewModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            ViewMode before = (ViewMode)e.OldValue;
            // The page list zoom is updated before the public event, and even when
            // _throwViewModeChanged is false.
            sender.OnViewModeChanged(before);
            if (sender.ViewModeChanged != null && sender._throwViewModeChanged)
            {
                sender.ViewModeChanged(sender, new PropertyChangedEventArgs<ViewMode> 
                { 
                    OldValue = (ViewMode)e.OldValue, 
                    NewValue = (ViewMode)e.NewValue
                });
            }
        }

        #endregion
        #region Navigation & Find

        /// <summary>Gets or sets the command to go to the first page of the PDF viewer.</summary>
        public ICommand FirstPageCommand
        {
            get { return (ICommand)GetValue(FirstPageCommandProperty); }
            set { SetValue(FirstPageCommandProperty, value); }
        }
        /// <summary>Identifies the FirstPageCommand dependency property.</summary>
        public static readonly DependencyProperty FirstPageCommandProperty = DependencyProperty.Register(
          "FirstPageCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to go to the previous page of the PDF viewer.</summary>
        public ICommand PreviousPageCommand
        {
            get { return (ICommand)GetValue(PreviousPageCommandProperty); }
            set { SetValue(PreviousPageCommandProperty, value); }
        }
        /// <summary>Identifies the PreviousPageCommand dependency property.</summary>
        public static readonly DependencyProperty PreviousPageCommandProperty = DependencyProperty.Register(
          "PreviousPageCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to go to the next page of the PDF viewer.</summary>
        public ICommand NextPageCommand
        {
            get { return (ICommand)GetValue(NextPageCommandProperty); }
            set { SetValue(NextPageCommandProperty, value); }
        }
        /// <summary>Identifies the NextPageCommand dependency property.</summary>
        public static readonly DependencyProperty NextPageCommandProperty = DependencyProperty.Register(
          "NextPageCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to go to the last page of the PDF viewer.</summary>
        public ICommand LastPageCommand
        {
            get { return (ICommand)GetValue(LastPageCommandProperty); }
            set { SetValue(LastPageCommandProperty, value); }
        }
        /// <summary>Identifies the LastPageCommand dependency property.</summary>
        public static readonly DependencyProperty LastPageCommandProperty = DependencyProperty.Register(
          "LastPageCommand", typeof(ICommand), typeof(C1PdfViewer), null);

        /// <summary>Gets or sets the command to decrease the zoom expanding of the PDF viewer.</summary>
        public ICommand DecreaseZoomCommand
        {
            get { return (ICommand)GetValue(DecreaseZoomCommandProperty); }
            set { SetValue(DecreaseZoomCommandProperty, value); }
        }
        /// <summary>Identifies the DecreaseZoomCommand dependency property.</summary>
        public static readonly DependencyProperty DecreaseZoomCommandProperty = DependencyProperty.Register(
          "DecreaseZoomCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to increase the zoom expanding of the PDF viewer.</summary>
        public ICommand IncreaseZoomCommand
        {
            get { return (ICommand)GetValue(IncreaseZoomCommandProperty); }
            set { SetValue(IncreaseZoomCommandProperty, value); }
        }
        /// <summary>Identifies the IncreaseZoomCommand dependency property.</summary>
        public static readonly DependencyProperty IncreaseZoomCommandProperty = DependencyProperty.Register(
          "IncreaseZoomCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to search the next match of FindText.</summary>
        public ICommand FindNextCommand
        {
            get { return (ICommand)GetValue(FindNextCommandProperty); }
            set { SetValue(FindNextCommandProperty, value); }
        }
        /// <summary>Identifies the FindNextCommand dependency property.</summary>
        public static readonly DependencyProperty FindNextCommandProperty = DependencyProperty.Register(
          "FindNextCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets the command to search the previous match of FindText.</summary>
        public ICommand FindPreviousCommand
        {
            get { return (ICommand)GetValue(FindPreviousCommandProperty); }
            set { SetValue(FindPreviousCommandProperty, value); }
        }
        /// <summary>Identifies the FindPreviousCommand dependency property.</summary>
        public static readonly DependencyProperty FindPreviousCommandProperty = DependencyProperty.Register(
          "FindPreviousCommand", typeof(ICommand), typeof(C1PdfViewer), null);
        /// <summary>Gets or sets text which will be searched.</summary>
        public string FindText
        {
            get { return (string)GetValue(FindTextProperty); }
            set { SetValue(FindTextProperty, value); }
        }
        /// <summary>Identifies the FindText dependency property.</summary>
        public static readonly DependencyProperty FindTextProperty = DependencyProperty.Register(
          "FindText", typeof(string), typeof(C1PdfViewer), new System.Windows.PropertyMetadata("", OnFindTextPropertyChanged));
        /// <summary>Occurs when FindText property has been changed.</summary>
        public event EventHandler<PropertyChangedEventArgs<string>> FindTextChanged;
        private static void OnFindTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            string before = (string)e.OldValue;
            sender.OnFindTextChanged(before);
            if (sender.FindTextChanged != null && sender._throwFindTextChanged)
            {
                sender.FindTextChanged(sender, new PropertyChangedEventArgs<string> 
                { 
                    OldValue = (string)e.OldValue, 
                    NewValue = (string)e.NewValue
                });
            }
        }

        /// <summary>
        /// Scrolls the content of this template's PageList sub part 
        /// to align the horizontal offset of its scrolling region with a given amount. 
        /// </summary>
        /// <param name="offset">The position to scroll-to on the horizontal axis.</param>
        public void ScrollToHorizontalOffset(double offset)
        {
            if (_elementPageList != null)
            {
                if (_elementPageList.ScrollViewer != null)
                {
                    // Offsets flow both ways: the property-changed handler calls this method, and
                    // the binding made in OnPageListLoaded copies the ScrollViewer's offset back
                    // into the property. Skipping equal values stops that round trip from
                    // scrolling again.
                    if (_elementPageList.ScrollViewer.HorizontalOffset != offset)
                    {
                        _elementPageList.ScrollToHorizontalOffset(offset);
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls the content of this template's PageList sub part  
        /// to align the vertical offset of its scrolling region with a given amount.
        /// </summary>
        /// <param name="offset">The position to scroll-to on the vertical axis.</param>
        public void ScrollToVerticalOffset(double offset)
        {
            if (_elementPageList != null)
            {
                if (_elementPageList.ScrollViewer != null)
                {
                    // As in ScrollToHorizontalOffset, the equality check ends the round trip
                    // between VerticalOffset and the ScrollViewer binding.
                    if (_elementPageList.ScrollViewer.VerticalOffset != offset)
                    {
                        _elementPageList.ScrollToVerticalOffset(offset);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the next instance of FindText.
        /// </summary>
        public void FindNext()
        {
            Find(true);
        }
        /// <summary>
        /// Searches the previous instance of FindText.
        /// </summary>
        public void FindPrevious()
        {
            Find(false);
        }

        /// <summary>
        /// Searches the next instance of FindText in given pages of C1PdfViewer.
        /// </summary>
        /// <param name="source">The given pages of C1PdfViewer.</param>
        /// <returns>FindInfo, include FindCount, FindNumber and PageIndex.</returns>
        public FindInfo FindNext(IList<FrameworkElement> source)
        {
            return Find(isNext: true, source: source);
        }

        /// <summary>
        /// Searches the previous instance of FindText in given pages of C1PdfViewer.
        /// </summary>
        /// <param name="source">The given pages of C1PdfViewer.</param>
        /// <returns>FindInfo, include FindCount, FindNumber and PageIndex.</returns>
        public FindInfo FindPrevious(IList<FrameworkElement> source)
        {
            return Find(isNext: false, source: source);
        }

        private FindInfo Find(bool isNext, IList<FrameworkElement> source = null)
        {
            // A null result means there is no document or no match.
            if (Document == null || _findIndexes.Count == 0)
            {
                return null;
            }
            else
            {
                if (source != null)
                {
                    // An empty list yields null.
                    if (source.Count == 0)
                    {
                        return null;
                    }
                    // Only the first element is checked, and it decides whether the whole list is
                    // treated as PDF pages.
                    if (!(source.First() is PdfPageElement))
                    {
                        return null;
                    }
                }
                // The number is one-based and wraps at both ends. With 5 matches, next from 5
                // gives 1; previous from 1 or from 0 gives 5. A stale number greater than the
                // count also goes to the last match on previous, and to 1 on next.
                int findNumber = source == null ? this.FindNumber : _findNumberOfPageList;
                if (isNext)
                {
                    // Next from the last match wraps to 1.
                    findNumber = findNumber >= _findIndexes.Count ? 1 : findNumber + 1;
                }
                else
                {
                    // Going back from 1 or from 0 wraps to the last match.
                    findNumber = findNumber <= 1 || findNumber > _findIndexes.Count ? _findIndexes.Count : findNumber - 1;
                }
                // Only the viewer search moves FindNumber.
                if (source == null)
                {
                    FindNumber = findNumber;
                }
                else
                {
                    _findNumberOfPageList = findNumber;
                }
                Rect location;
                int pageIndex;
                // _findIndexes[findNumber - 1] turns the one-based match number back into a
                // zero-based list index. The selection length is the length of FindText.
                Document.Select(_findIndexes[findNumber - 1], FindText.Length, out pageIndex, out location, source);
                // A negative index means nothing was selected.
                if (pageIndex >= 0)
                {
                    if (source == null)
                    {
                        // When searching the viewer itself, the match is scrolled into view and
                        // the method returns null even on success. A FindInfo is returned only for
                        // an external source.
                        _elementPageList.BringIndexIntoView(pageIndex, location, false, () => { });
                    }
                    else
                    {
                        // The match number reported is the cursor for the external list.
                        return new FindInfo { FindCount = _findIndexes.Count, FindNumber = _findNumberOfPageList, PageIndex = pageIndex };
                    }
                }
                return null;
            }
        }
        #endregion
        #region Templates, background, scrolling, orientation, etc

        /// <summary>Gets or sets the scrollbar visibility of horizontal direction of the PDF viewer.</summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }
        /// <summary>Identifies the HorizontalScrollBarVisibility dependency property.</summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
          "HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(ScrollBarVisibility.Auto));
        /// <summary>Gets or sets the scrollbar visibility of vertical direction of the PDF viewer.</summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }
        /// <summary>Identifies the VerticalScrollBarVisibility dependency property.</summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register(
          "VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>Gets or sets the horizontal offset of the PDF viewer.</summary>
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }
        /// <summary>Identifies the HorizontalOffset dependency property.</summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
          "HorizontalOffset", typeof(double), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(OnHorizontalOffsetPropertyChanged));
        private static void OnHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            double before = (double)e.OldValue;
            sender.OnHorizontalOffsetChanged(before);
        }
        /// <summary>Gets or sets the vertical offset of the PDF viewer.</summary>
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        /// <summary>Identifies the VerticalOffset dependency property.</summary>
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
          "VerticalOffset", typeof(double), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(OnVerticalOffsetPropertyChanged));
        private static void OnVerticalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            double before = (double)e.OldValue;
            sender.OnVerticalOffsetChanged(before);
        }

        /// <summary>Gets or sets the orientation of page(s) arrangement of the PDF viewer.</summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        /// <summary>Identifies the Orientation dependency property.</summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
          "Orientation", typeof(Orientation), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(Orientation.Horizontal));

        /// <summary>Gets or sets the viewport gap of the PDF viewer.</summary>
        public double ViewportGap
        {
            get { return (double)GetValue(ViewportGapProperty); }
            set { SetValue(ViewportGapProperty, value); }
        }
        /// <summary>Identifies the ViewportGap dependency property.</summary>
        public static readonly DependencyProperty ViewportGapProperty = DependencyProperty.Register(
          "ViewportGap", typeof(double), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(0.5));

        /// <summary>Gets or sets the selection background of the PDF viewer.</summary>
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }
        /// <summary>Identifies the SelectionBackground dependency property.</summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register(
          "SelectionBackground", typeof(Brush), typeof(C1PdfViewer), null);

        #endregion
        #region Find and blackout features

        /// <summary>Gets the number of matched text.</summary>
        public int FindCount
        {
            get { return (int)GetValue(FindCountProperty); }
            private set { SetValue(FindCountProperty, value); }
        }
        /// <summary>Identifies the FindCount dependency property.</summary>
        public static readonly DependencyProperty FindCountProperty = DependencyProperty.Register(
          "FindCount", typeof(int), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(OnFindCountPropertyChanged));
        /// <summary>Occurs when FindCount property has been changed.</summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FindCountChanged;
        private static void OnFindCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            if (sender.FindCountChanged != null && sender._throwFindCountChanged)
            {
                sender.FindCountChanged(sender, new PropertyChangedEventArgs<int>
                {
                    OldValue = (int)e.OldValue,
                    NewValue = (int)e.NewValue
                });
            }
        }
        /// <summary>Gets the match number of current text.</summary>
        public int FindNumber
        {
            get { return (int)GetValue(FindNumberProperty); }
            private set { SetValue(FindNumberProperty, value); }
        }
        /// <summary>Identifies the FindNumber dependency property.</summary>
        public static readonly DependencyProperty FindNumberProperty = DependencyProperty.Register(
          "FindNumber", typeof(int), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(OnFindNumberPropertyChanged));
        /// <summary>Occurs when FindNumber property has been changed.</summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FindNumberChanged;
        private static void OnFindNumberPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            if (sender.FindNumberChanged != null && sender._throwFindNumberChanged)
            {
                sender.FindNumberChanged(sender, new PropertyChangedEventArgs<int>
                {
                    OldValue = (int)e.OldValue,
                    NewValue = (int)e.NewValue
                });
            }
        }

        /// <summary>Gets or sets the words to be blacked out.</summary>
        public string[] BlackoutWords
        {
            get { return (string[])GetValue(BlackoutWordsProperty); }
            set { SetValue(BlackoutWordsProperty, value); }
        }
        /// <summary>Identifies the BlackoutWords dependency property.</summary>
        public static readonly DependencyProperty BlackoutWordsProperty = DependencyProperty.Register(
          "BlackoutWords", typeof(string[]), typeof(C1PdfViewer), new System.Windows.PropertyMetadata(null, OnBlackoutWordsPropertyChanged));
        private static void OnBlackoutWordsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1PdfViewer sender = d as C1PdfViewer;
            string[] before = (string[])e.OldValue;
            sender.OnBlackoutWordsChanged(before);
        }

        #endregion

        #region C1PdfViewer internal implementation

        #region Property changed implementation

        private void UpdateDocument()
        {
            if (_elementPageList != null)
            {
                // The document serves as the list of pages. Null clears the page list.
                _elementPageList.ItemsSource = Document;
                // Page count depends on the new document.
                this.RaisePropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// Stored offsets are pushed to the ScrollViewer before the two-way bindings are made.
        /// Binding first would overwrite HorizontalOffset and VerticalOffset with the
        /// ScrollViewer's current values, which would lose any offset set before the page list
        /// loaded.
        /// </summary>
        private void OnPageListLoaded(object sender, RoutedEventArgs e)
        {
            this.RaisePropertyChanged("PageNumber");
            // VerticalOffset and HorizontalOffset may already hold values set before loading.
            ScrollToVerticalOffset(VerticalOffset);
            ScrollToHorizontalOffset(HorizontalOffset);
            // Bindings need the ScrollViewer.
            if (_elementPageList.ScrollViewer != null)
            {
                this.SetBinding(VerticalOffsetProperty, new Binding { Path = new PropertyPath("VerticalOffset"), Source = _elementPageList.ScrollViewer });
                this.SetBinding(HorizontalOffsetProperty, new Binding { Path = new PropertyPath("HorizontalOffset"), Source = _elementPageList.ScrollViewer });
            }
        }

        /// <summary>
        /// An element can have only one parent. Clearing the host ContentControl's Content frees
        /// the loaded page element so it can be placed in another container once this one is
        /// unloaded.
        /// </summary>
        private void OnPageListItemContainerUnloaded(object sender, EventArgs e)
        {
            C1ListViewerItem item = sender as C1ListViewerItem;
            C1PdfPageContext pageContext = item.Content as C1PdfPageContext;
            // Only loaded pages have a parent to clear.
            if (pageContext != null && pageContext.IsPageLoaded)
            {
                ContentControl control = pageContext.Page.Parent as ContentControl;
                // Other parent types are left as they are.
                if (control != null)
                {
                    control.Content = null;
                }
            }
        }

        /// <summary>
        /// This maps the page list's zoom unit back onto ViewMode and Zoom. A Fill unit keeps
        /// FitWidth or Fitted as they are and otherwise becomes Fitted. Fill and OneItem take the
        /// computed ActualZoom, while a fixed unit takes its own Value.
        /// </summary>
        private void OnZoomChanged(object sender, EventArgs e)
        {
            // Without a page list there is nothing to map.
            if (_elementPageList != null)
            {
                // The flag must be set before ViewMode or Zoom is assigned and cleared after,
                // because those assignments call back synchronously into OnViewModeChanged and
                // OnZoomChanged(double).
                _updatingZoomAndViewMode = true;
                // The unit decides the mode.
                C1ZoomUnit zoomUnit = _elementPageList.Zoom;
                // The computed zoom serves fit modes.
                double zoom = _elementPageList.ActualZoom;
                // Fill leaves a FitWidth or Fitted mode in place.
                if (zoomUnit.IsFill)
                {
                    // Other modes become Fitted.
                    if (ViewMode != ViewMode.FitWidth && ViewMode != ViewMode.Fitted)
                    {
                        ViewMode = ViewMode.Fitted;
                    }
                    // Assigning only on change avoids extra events.
                    if (Zoom != zoom)
                    {
                        Zoom = zoom;
                    }
                }
                else if (zoomUnit.IsOneItem)
                {
                    // OneItem always means OnePage.
                    if (ViewMode != ViewMode.OnePage)
                    {
                        ViewMode = ViewMode.OnePage;
                    }
                    if (Zoom != zoom)
                    {
                        Zoom = zoom;
                    }
                }
                else
                {
                    // Any fixed unit means Normal.
                    if (ViewMode != ViewMode.Normal)
                    {
                        ViewMode = ViewMode.Normal;
                    }
                    // Normal mode mirrors the fixed unit's own value rather than the computed
                    // zoom.
                    if (Zoom != zoomUnit.Value)
                    {
                        Zoom = zoomUnit.Value;
                    }
                }
                // Write-back is finished.
                _updatingZoomAndViewMode = false;
                // Zoom changes shift which page lies under the viewport centre.
                this.RaisePropertyChanged("PageNumber");
            }
        }

        private void OnHorizontalOffsetChanged(object sender, EventArgs e)
        {
            // Scrolling moves the centre point that PageNumber samples.
            this.RaisePropertyChanged("PageNumber");
        }

        private void OnVerticalOffsetChanged(object sender, EventArgs e)
        {
            // Scrolling moves the centre point that PageNumber samples.
            this.RaisePropertyChanged("PageNumber");
        }

        /// <summary>
        /// The previous words are not restored.
        /// </summary>
        private void OnBlackoutWordsChanged(string[] old)
        {
            // A local copy is used throughout.
            C1PdfDocument document = this.Document;
            if (document == null)
            {
                return;
            }
            // A null array leaves the text unchanged.
            if (BlackoutWords != null)
            {
                // The document first blacks out its displayed words.
                document.ReplaceBlackoutwords(BlackoutWords);
                for (int i = 0; i < BlackoutWords.Length; i++)
                {
                    // Each word becomes as many spaces as it has characters, so a search cannot
                    // match inside a blacked-out word.
                    document.Text = Regex.Replace(document.Text, Regex.Escape(BlackoutWords[i]), new string(' ', BlackoutWords[i].Length), RegexOptions.IgnoreCase);
                }
            }
        }

        private void OnFindTextChanged(string oldValue)
        {
            // With no document, changes to FindText have no effect.
            if (Document == null)
            {
                return;
            }
            // Null and empty are treated alike.
            if (string.IsNullOrEmpty(FindText))
            {
                // Clearing FindText resets both match cursors and collapses the selection to zero
                // length at its start.
                FindNumber = FindCount = 0;
                // Resets the external cursor too.
                _findNumberOfPageList = 0;
                _findIndexes.Clear();
                // Command states follow the cleared count.
                this.UpdateCommands();
                int index;
                Rect region;
                // The selection start is kept and only its length is set to zero.
                Document.Select(Document.SelectionStart, 0, out index, out region);
            }
            else
            {
                string content = Document.Text;
                // Without text, the previous search state stays.
                if (string.IsNullOrEmpty(content))
                {
                    // Nothing changes.
                    return;
                }
                // Previous matches are discarded.
                _findIndexes.Clear();
                // Matching uses the current culture and ignores case.
                StringComparison comparison = StringComparison.CurrentCultureIgnoreCase;
                // The first match starts the scan.
                int pos = content.IndexOf(FindText, 0, comparison);
                while (pos >= 0)
                {
                    // Offsets are added in ascending order.
                    _findIndexes.Add(pos);
                    // The search restarts at pos + 1, not after the whole match.
                    pos = content.IndexOf(FindText, pos + 1, comparison);
                }
                // The document supplies the selection state.
                int selectionStart = Document.SelectionLength;
                int i;
                for (i = 0; i < _findIndexes.Count; i++)
                {
                    // The first match at or after that point ends the loop.
                    if (_findIndexes[i] >= selectionStart)
                    {
                        break;
                    }
                }
                // FindCount is set after the list is filled, so FindCountChanged handlers see
                // every match.
                FindCount = _findIndexes.Count;
                // Command states follow the new count.
                this.UpdateCommands();
            }
        }

        /// <summary>
        /// Applies the zoom of the PDF viewer to its page list.
        /// </summary>
        /// <param name="oldValue">Previous zoom expanding value of the PDF viewer.</param>
        private void OnZoomChanged(double oldValue)
        {
            // Nothing applies before the template exists.
            if (this._elementPageList != null)
            {
                // This skips the write-back while OnZoomChanged(object, EventArgs) is copying the
                // zoom from the page list.
                if (!_updatingZoomAndViewMode)
                {
                    // A direct Zoom value always becomes a fixed zoom unit.
                    _elementPageList.Zoom = new C1ZoomUnit(this.Zoom);
                }
            }
        }

        /// <summary>
        /// Updates the zoom of the page list after the view mode of the PDF viewer changed.
        /// </summary>
        /// <param name="oldValue">Previous view mode of the PDF viewer.</param>
        private void OnViewModeChanged(ViewMode oldValue)
        {
            // Needs the page list to apply the zoom.
            if (this._elementPageList != null)
            {
                // Skipped during write-back.
                if (!_updatingZoomAndViewMode)
                {
                    UpdateZoom();
                }
            }
        }

        /// <summary>
        /// Scrolls by given horizontal offset of the PDF viewer.
        /// </summary>
        /// <param name="oldValue">Previous horizontal offset value of the PDF viewer.</param>
        private void OnHorizontalOffsetChanged(double oldValue)
        {
            // This moves the ScrollViewer to match the property.
            ScrollToHorizontalOffset(HorizontalOffset);
        }

        /// <summary>
        /// Scrolls by given vertical offset of the PDF viewer.
        /// </summary>
        /// <param name="oldValue">Previous vertical offset value of the PDF viewer.</param>
        private void OnVerticalOffsetChanged(double oldValue)
        {
            // This moves the ScrollViewer to match the property.
            ScrollToVerticalOffset(VerticalOffset);
        }

        private void UpdateZoom()
        {
            // Nothing applies before the template exists.
            if (this._elementPageList != null)
            {
                // Normal always resets to 1.0 whatever Zoom holds, and FitWidth and Fitted share
                // the same Fill unit.
                switch (this.ViewMode)
                {
                    case ViewMode.Normal:
                        // Normal resets to 1.0.
                        _elementPageList.Zoom = new C1ZoomUnit(1.0);
                        break;
                    case ViewMode.OnePage:
                        _elementPageList.Zoom = C1ZoomUnit.OneItem;
                        break;
                    case ViewMode.FitWidth:
                    case ViewMode.Fitted:
                        // Both fit modes use the same Fill unit.
                        _elementPageList.Zoom = C1ZoomUnit.Fill;
                        break;
                }
            }
        }

        private void OnIsFlowingChanged(bool oldValue)
        {
        }

        private void OnAutoContentRotationChanged(bool oldValue)
        { }

        #endregion
        #region Document events

        /// <summary>
        /// Raises standard DocumentRequestNavigate event of the PDF viewer.
        /// It will cause the OnDocument procedures to be invoked and be handled with given arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The argument of the event.</param>
        private void OnDocumentRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The viewer becomes the sender.
            if (this.RequestNavigate != null)
            {
                // Forwarded unchanged.
                this.RequestNavigate(this, e);
            }
        }

        /// <summary>
        /// Raises standard DocumentTextBlockAdded event of the PDF viewer.
        /// It will cause the OnDocument procedures to be invoked and be handled with given arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The argument of the event.</param>
        private void OnDocumentTextBlockAdded(object sender, TextBlockAddedEventArgs e)
        {
            // The viewer becomes the sender.
            if (this.TextBlockAdded != null)
            {
                // Forwarded unchanged.
                this.TextBlockAdded(this, e);
            }
        }

        /// <summary>
        /// Raises standard ParsingError event of the PDF viewer.
        /// It will cause the OnParsingError procedures to be invoked and be handled with given arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The argument of the event.</param>
        protected virtual void OnParsingError(object sender, ParsingErrorEventArgs e)
        {
            if (this.ParsingError != null)
            {
                // Forwarded unchanged.
                this.ParsingError(this, e);
            }
        }

        /// <summary>
        /// Raises standard DocumentPreparingPage event of the PDF viewer.
        /// It will cause the OnPreparingPage procedures to be invoked and be handled with given arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The argument of the event.</param>
        protected virtual void OnPreparingPage(object sender, PreparingPageEventArgs e)
        {
            // The viewer becomes the sender.
            if (this.PreparingPage != null)
            {
                // Forwarded unchanged.
                this.PreparingPage(this, e);
            }
        }

        /// <summary>
        /// Raises standard DocumentPreparedPage event of the PDF viewer.
        /// It will cause the OnPreparedPage procedures to be invoked and be handled with given arguments.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The argument of the event.</param>
        protected virtual void OnPreparedPage(object sender, PreparedPageEventArgs e)
        {
            // The viewer becomes the sender.
            if (this.PreparedPage != null)
            {
                // Forwarded unchanged.
                this.PreparedPage(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Registering the command lets UpdateCommands refresh its enabled state.
        /// </summary>
        private ICommand CreateCommand(Predicate<object> canExecute, Action<object> execute)
        {
            // The command keeps both delegates.
            DelegateCommand command = new DelegateCommand(canExecute, execute);
            // UpdateCommands walks this list.
            _commands.Add(command);
            return command;
        }

        private void UpdateCommands()
        {
            // Each command raises CanExecuteChanged.
            foreach (var _command in _commands)
            {
                // Re-queries each command's CanExecute.
                _command.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Raises a standard PropertyChanged event of the PDF viewer.
        /// </summary>
        /// <param name="propertyName">The String object that indicates a customized property name.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Listeners are optional.
            if (this.PropertyChanged != null)
            {
                // The property name is passed as given.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            // Page, page count and zoom changes can alter command states.
            this.UpdateCommands();
        }

        #endregion
    }
}
