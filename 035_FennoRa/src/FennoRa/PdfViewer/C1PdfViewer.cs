using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Win32;
// C1 usings
using FennoRa;

namespace FennoRa.PdfViewer
{
    ///<summary>
    ///The <see cref="C1PdfViewer"/> presents an embedded PDF viewer.
    ///</summary>
    [TemplatePart(Name = C1PdfViewer.ContentElementName, Type = typeof(Panel))]
    [TemplatePart(Name = C1PdfViewer.HorizontalScrollBarElementName, Type = typeof(ScrollBar))]
    [TemplatePart(Name = C1PdfViewer.VerticalScrollBarElementName, Type = typeof(ScrollBar))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    public partial class C1PdfViewer : Control
    {
        /// <summary>
        /// Fixed zooms cache value.
        /// </summary>
        internal static readonly double[] FixedZoomCacheValues = { 0.25, 0.5, 0.75, 1, 1.5, 2, 3 };

        /// <summary>
        /// Fixed zooms.
        /// </summary>
        internal static readonly double[] FixedZooms = { 0.25, 0.5, 0.75, 1, 1.25, 1.5, 2, 4, 8 };

        /// <summary>
        /// Every command made by CreateCommand is kept here. UpdateCommands then raises
        /// CanExecuteChanged on all of them after page, zoom, view mode or search changes.
        /// </summary>
        private List<DelegateCommand> _commands = new List<DelegateCommand>();
        /// <summary>
        /// 1-based position of the current hit when searching an external PdfPagesList. It is kept
        /// apart from FindNumber, which tracks the viewer's own hit, and is reset to 0 whenever
        /// FindText changes.
        /// </summary>
        private int _findNumberOfPageList;
        /// <summary>
        /// Character offsets of every match of FindText in the source text, in ascending order.
        /// FindNumber and _findNumberOfPageList are 1-based positions in this list.
        /// </summary>
        private List<int> _findIndexes = new List<int>();
        private DocumentSource _source;
        /// <summary>
        /// Wheel delta is divided by this using integer division: a delta of 120 scrolls 20 units.
        /// </summary>
        private const int mouseWheelScrollRatio = 6;
        private const int keyboardDelta = 15;

        private bool _fastMode = true;
        internal const string ContentElementName = "Content";
        internal const string HorizontalScrollBarElementName = "HorizontalScrollBar";
        internal const string VerticalScrollBarElementName = "VerticalScrollBar";
        internal bool _isLoaded;
        internal Panel _elementContent;
        internal ScrollBar _elementHorizontalScrollBar;
        internal ScrollBar _elementVerticalScrollBar;

        #region dependency properties

        #region Source

        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
                "Source",
                typeof(Uri),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnDocumentPropertyChanged));
        /// <summary>
        /// Gets or sets the URL of the pdf file.
        /// </summary>
        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Reads the new Uri through Application.GetResourceStream, so it has to name a resource
        /// the application package can resolve. A null value does nothing and keeps the current
        /// document.
        /// </summary>
        private static void OnDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pdfViewer = d as C1PdfViewer;

            if (e.NewValue != null)
            {
                try
                {
                    var addr = e.NewValue as Uri;
                    var reference = Application.GetResourceStream(addr).Stream;
                    pdfViewer.LoadDocument(reference);
                }
                catch
                {
                }
            }
        }
        #endregion

        private bool _autoContentRotation;

        #region FormFields

        /// <summary>
        /// Gets a sequence of <see cref="FormField"/> in pdf.
        /// </summary>
        public IEnumerable<FormField> FormFields
        {
            // Builds the whole list on the first MoveNext, so each enumeration creates new
            // FormField objects from the current page controls. Yields nothing unless a
            // PdfDocumentSource is loaded.
            get 
            {
                if (DocSource != null)
                {
                    PdfDocumentSource pdfSource = DocSource as PdfDocumentSource;
                    if (pdfSource != null)
                    {
                        var formFields = new List<FormField>();

                        var pages = pdfSource.GetAllPageElements();
                        foreach (PdfPageElement pageElement in pages)
                        {
                            foreach (var kvp in pageElement._dicFormFieldControl)
                            {
                                // Radio buttons sharing one full field name become one
                                // FormFieldGroup that holds every control and annotation. The
                                // first annotation found becomes the group's Annotation.
                                if (kvp.Value is RadioButton)
                                {
                                    // radiobuttons are converted in one FormFieldGroup
                                    var ffg = formFields.FirstOrDefault(x => x.FieldName == AnnotationHelper.GetFieldFullName(kvp.Key)) as FormFieldGroup;
                                    // Null either when the name is new or when a non-group field
                                    // already has that name. Both cases add a new group.
                                    if (ffg == null)
                                    {
                                        ffg = new FormFieldGroup();
                                        formFields.Add(ffg);
                                        ffg.Annotation = kvp.Key;
                                    }
                                    ffg.FieldControls.Add(kvp.Value);
                                    ffg.Annotations.Add(kvp.Key);

                                }
                                else
                                {
                                    var ff = new FormField();
                                    ff.Annotation = kvp.Key;
                                    ff.FieldControl = kvp.Value;
                                    formFields.Add(ff);
                                }
                            }
                        }

                        for (int i = 0; i < formFields.Count; i++)
                        {
                            yield return formFields[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the document is processed in fast mode.
        /// </summary>
        public bool FastMode
        {
            get
            {
                return _fastMode;
            }
            set
            {
                // The value is stored even with no document, and it is pushed only to a PDF source
                // loaded at this moment.
                _fastMode = value;
                var pdf = DocSource as PdfDocumentSource;
                if (pdf != null)
                {
                    pdf.FastMode = value;
                }
            }
        }

        /// <summary>
        /// Rotate content, when rotation contain in the page.
        /// </summary>
        public bool AutoContentRotation
        {
            get
            {
                return this._autoContentRotation;
            }

            set
            {
                // Stored so the DocSource setter can pass it to every source loaded later.
                this._autoContentRotation = value;
                if (_source != null)
                {
                    _source.AutoContentRotation = value;
                }
            }
        }

        #endregion

        #region ctors

        private void SetCustomDefaultValues()
        {
            FirstPageCommand = CreateCommand(
                            p => PageNumber > 1,
                            p => GoToPage(1));
            PreviousPageCommand = CreateCommand(
                p => PageNumber > 1,
                p => GoToPage(PageNumber - 1));
            // Advances by DocSource.PageColumns so a layout with several pages per row moves a
            // whole row. With 2 columns, page 3 goes to 5.
            NextPageCommand = CreateCommand(
                p => PageNumber < PageCount,
                p => GoToPage(PageNumber + (DocSource != null ? DocSource.PageColumns : 1)));
            LastPageCommand = CreateCommand(
                p => PageNumber < PageCount,
                p => GoToPage(PageCount));
            // Compares exactly with the ends of FixedZooms. Only a zoom of exactly 0.25 disables
            // decrease, and only exactly 8 disables increase.
            DecreaseZoomCommand = CreateCommand(
                p => (Zoom != FixedZooms.First()),
                p => DecreaseZoom());
            IncreaseZoomCommand = CreateCommand(
                p => (Zoom != FixedZooms.Last()),
                p => IncreaseZoom());
            OpenCommand = CreateCommand(
                p => true,
                p => OpenDocument());
            SaveCommand = CreateCommand(
                p => _source != null,
                p => SaveDocument());
            PrintCommand = CreateCommand(
                p => true,
                p => PrintDocument());
            // Needs at least two hits; with a single hit, stepping would reselect the same match.
            FindNextCommand = CreateCommand(
               p => FindCount > 1,
               p => FindNext());
            FindPreviousCommand = CreateCommand(
                p => FindCount > 1,
                p => FindPrevious());
        }

        /// <summary>
        /// The new command is kept in _commands. A command assigned to a command property from
        /// outside is not in that list, so UpdateCommands does not refresh it.
        /// </summary>
        private ICommand CreateCommand(Predicate<object> canExecute, Action<object> execute)
        {
            _commands.Add(new DelegateCommand(canExecute, execute));
            return _commands.Last();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1PdfViewer"/> class.
        /// </summary>
        public C1PdfViewer()
        {
            DefaultStyleKey = typeof(C1PdfViewer);
            // Commands exist from construction on, so bindings to the command properties see them
            // before any template or document is present.
            SetCustomDefaultValues();
        }
        
        /// <summary>
        /// Called after the ApplyTemplate method is called on the derived type.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects messages from every missing or mistyped part, so one exception can list
            // them all.
            string errors = string.Empty;

            base.OnApplyTemplate();
            // Set before the parts are read and reset below if any required part is missing.
            _isLoaded = true;

            // get content part of the template (panel to host scrolled image)
            _elementContent = GetTemplateChild<Panel>(ContentElementName, true, ref errors);
            if (_elementContent != null)
            {
                // Runs before the scroll bars are looked up and before the error check, so the
                // content panel is filled even when the template is then rejected.
                InitializeContentPart();
            }
            _elementHorizontalScrollBar = GetTemplateChild<ScrollBar>(HorizontalScrollBarElementName, false, ref errors);
            _elementVerticalScrollBar = GetTemplateChild<ScrollBar>(VerticalScrollBarElementName, false, ref errors);

            // ensure that the template contains all the required elements
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                // Without a template there is nothing to report; the control stays unloaded
                // without throwing.
                if (Template == null)
                    return;
                // In a designer, a broken template only leaves the control unloaded instead of
                // throwing.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Template cannot be applied to {0}.\nDetails: {1}", typeof
                        (C1PdfViewer).Name, errors));
                }
            }
        }

        /// <summary>
        /// Gets a child element in the control's visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the child element.</typeparam>
        /// <param name="childName">The name of the child element.</param>
        /// <param name="required">A value indicating whether the child element is required.</param>
        /// <param name="errors">A running list of errors from previous operations.</param>
        /// <returns>The child element in the control's visual tree, or null.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // The cast yields null for an element of another type. VerifyTemplateChild receives
            // the expected type and the required flag to decide what goes into errors.
            DependencyObject obj = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, obj, required, ref errors);
            return obj as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var obj = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, obj, required, ref errors);
            return obj as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Load pdf doc from file
        /// </summary>
        /// <param name="fileName">The path to the file.</param>
        /// <param name="password">The password to support encrypted file.</param>
        /// <exception cref="NotSupportedException">File format is unknown.</exception>
        /// <exception cref="IOException">Error while reading file.</exception>
		public void LoadDocument(string fileName, string password = null)
        {
            // The file stream is closed as soon as LoadDocument returns.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                this.LoadDocument(stream, password);
            }
        }

        /// <summary>
        /// Load doc from stream
        /// </summary>
        /// <param name="stream">Provided stream. User have responsibility to close it.</param>
        /// <param name="password">The password to support encrypted file.</param>
        /// <exception cref="NotSupportedException">File format is unknown.</exception>
        /// <exception cref="IOException">Error while reading file.</exception>
		public void LoadDocument(Stream stream, string password = null)
        {
            try
            {
                // The parsing-error callback is also handed to the source, so errors the source
                // reports surface through ParsingError.
                DocSource = new PdfDocumentSource(stream, password, OnParsingError);
                // The cast holds because DocSource was just assigned a PdfDocumentSource.
                this.DocumentInfo = new DocumentInfo(((PdfDocumentSource)DocSource)._pdfParser.Info);
                ((PdfDocumentSource)DocSource).PreparingPage += OnPreparingPage;
                ((PdfDocumentSource)DocSource).PreparedPage += OnPreparedPage;
                // An empty document keeps PageNumber at 0, the value the DocSource setter leaves.
                if (PageCount > 0)
                {
                    PageNumber = 1;
                }
            }
            catch (PdfParserException ex)
            {
                // Subscribers see the parser failure before the exception reaches the caller.
                OnParsingError(this, new ParsingErrorEventArgs(ex));
                throw;
            }
        }

        /// <summary>
        /// Closes the document.
        /// </summary>
        public void CloseDocument()
        {
            // Setting DocSource to null also resets page count, offsets, scroll sizes and
            // FindText, and clears the content panel.
            this.DocumentInfo = null;
            DocSource = null;
        }

        /// <summary>
        /// Saves the document to a file.
        /// </summary>
        /// <param name="fileName">File name.</param>
        public void SaveDocument(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                this.SaveDocument(stream);
            }
        }

        /// <summary>
        /// Saves the document to a stream.
        /// </summary>
        /// <param name="stream">Stream.</param>
        public void SaveDocument(Stream stream)
        {
            // Writes nothing when no document is loaded. The caller keeps ownership of the stream.
            if (_source != null)
            {
                _source.SaveDocument(stream);
            }
        }

        /// <summary>
        /// Prints the document.
        /// </summary>
        /// <param name="documentName">Name of the document.</param>
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings")]
        public void PrintDocument(string documentName = "")
        {
            if (_source != null)
            {
                _source.PrintDocument(documentName);
            }
        }

        /// <summary>
        /// User select filename and store document.
        /// </summary>
        public void SaveDocument()
        {
            try
            {
                if (_source == null)
                {
                    return;
                }

                var saveDlg = new SaveFileDialog();
                // The filter offers only the source's own extension. For "pdf" it reads
                // "(*.pdf)|*.pdf".
                saveDlg.Filter = "(*." + _source.FileExtension + ")|*." + _source.FileExtension;

                // ShowDialog returns null or false when the user cancels; both skip the save.
                if (saveDlg.ShowDialog() ?? false)
                {
                    using (var file = saveDlg.OpenFile())
                        SaveDocument(file);
                }
            }
            catch (Exception e)
            {
                // Failures are shown to the user and not rethrown.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// User select filename and load document.
        /// </summary>
        public void OpenDocument()
        {
            try
            {
                // Silverlight allows OpenFileDialog.ShowDialog only from a user-initiated event
                // such as a button click. Called any other way it throws, and that exception is
                // reported and rethrown below.
                var openDlg = new OpenFileDialog();
                openDlg.Filter = "PDF files|*.pdf";

                if (openDlg.ShowDialog() == true)
                {
                    using (var file = openDlg.OpenFile())
                        LoadDocument(file);
                }
            }
            catch (Exception e)
            {
                // Reports every failure, not only parser errors, through ParsingError before
                // rethrowing.
                OnParsingError(this, new ParsingErrorEventArgs(e));
                throw;
            }
        }

        #endregion

        #endregion

        #region object model

        /// <summary>
        /// Bookmarks collection.
        /// </summary>
        public IEnumerable<Bookmark> Bookmarks
        {
            get
            {
                // Only PDF sources have an outline; for any other source the sequence is empty.
                // Each enumeration wraps the top-level outline nodes in new Bookmark objects.
                var pdfSource = _source as PdfDocumentSource;
                if (pdfSource != null)
                {
                    foreach (var root in pdfSource._pdfParser.Outline)
                    {
                        yield return new Bookmark() { Node = root };
                    }
                }
            }
        }

        /// <summary>
        /// Container for all document information like: author, title, ...
        /// </summary>
        public DocumentInfo DocumentInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the selected text.
        /// </summary>
        public string SelectedText
        {
            get
            {
                // Returns an empty string, never null, when no document is loaded.
                if (_source == null)
                {
                    return "";
                }

                return _source.GetSelectedText();
            }
        }

        /// <summary>
        /// Goes to the page.
        /// </summary>
        /// <param name="pageNumber">Page number.</param>
        public void GoToPage(int pageNumber)
        {
            if (_source != null)
            {
                _source.GoToPage(pageNumber);
            }
        }

        /// <summary>
        /// Goes to the bookmark.
        /// </summary>
        /// <param name="title">Title.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public void GoToBookmark(params string[] title)
        {
            if (_source != null)
            {
                var pdfSource = _source as PdfDocumentSource;
                if (pdfSource != null &&
                    pdfSource._pdfParser.Outline.Count > 0)
                {
                    //navigate to bookmark
                    List<PdfOutlineNode> list = pdfSource._pdfParser.Outline;
                    PdfOutlineNode node = null;

                    // title is a path from the outline root downward. Each entry is compared,
                    // case-sensitive, with the nodes in list, and a match moves list to that
                    // node's children. Only a match on the last entry sets node.
                    for (int i = 0; i < title.Length; i++)
                    {
                        foreach (PdfOutlineNode n in list)
                        {
                            if (n.Title.Equals(title[i]))
                            {
                                list = n.Children;
                                if (i == title.Length - 1)
                                {
                                    node = n;
                                }
                                break;
                            }
                        }
                    }

                    if (node != null)
                    {
                        PdfPage page = node.TargetPage;
                        // PDF page coordinates grow upward from the bottom edge, so Height -
                        // TopOffset is the distance from the top of the page. That distance is
                        // then multiplied by PlatformIndependent.DPI. For a page 792 high and a
                        // TopOffset of 700, the distance is 92 before scaling. PageIndex is
                        // 0-based, so 1 is added for GoToDestination.
                        _source.GoToDestination(page.PageIndex + 1, (page.PageRectangle.Height - node.TopOffset) * PlatformIndependent.DPI);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the next occurrence of the <see cref="FindText"/> in the document.
        /// </summary>
        public void FindNext()
        {
            this.Find(true);
        }

        /// <summary>
        /// Finds the previous occurrence of the <see cref="FindText"/> in the document.
        /// </summary>
        public void FindPrevious()
        {
            this.Find(false);
        }

        /// <summary>
        /// Finds the next occurrence of the <see cref="FindText"/> in the document for the specific container.
        /// </summary>
        /// <param name="source">An <see cref="IList{T}"/> which provides the container for the search.</param>
        /// <returns>A <see cref="FindInfo"/> object containing information about the search result.</returns>
        public FindInfo FindNext(IList<FrameworkElement> source)
        {
            return this.Find(true, source);
        }

        /// <summary>
        /// Finds the previous occurrence of the <see cref="FindText"/> in the document .
        /// </summary>
        /// <param name="source">An <see cref="IList{T}"/> which provides the container for the search.</param>
        /// <returns>A <see cref="FindInfo"/> object containing information about the search result.</returns>
        public FindInfo FindPrevious(IList<FrameworkElement> source)
        {
            return this.Find(false, source);
        }

        FindInfo Find(bool isNext, IList<FrameworkElement> source = null)
        {
            // With no document or no hits for the current FindText, nothing is selected and null
            // is returned.
            if (_source == null || _findIndexes.Count == 0)
            {
                return null;
            }

            PdfPagesList pdfPagesList = null;
            // Searching an external list is accepted only for a non-empty PdfPagesList; anything
            // else returns null.
            if (source != null)
            {
                if (source.Count <= 0)
                {
                    return null;
                }

                pdfPagesList = (source as PdfPagesList);
                if (pdfPagesList == null)
                {
                    return null;
                }
            }


            // The viewer and an external page list keep separate positions in the same hit list.
            var findNumber = pdfPagesList == null ? FindNumber : _findNumberOfPageList;
            if (isNext)
            {
                // Stepping wraps around. With 3 hits, next from 3 goes to 1 and previous from 1
                // goes to 3. A position of 0 (nothing chosen yet) moves to 1 going forward or to
                // the last hit going back.
                findNumber = (findNumber >= _findIndexes.Count) ? 1 : findNumber + 1;
            }
            else
            {
                findNumber = (findNumber <= 1) ? _findIndexes.Count : findNumber - 1;
            }

            if (pdfPagesList == null)
            {
                FindNumber = findNumber;
            }
            else
            {
                _findNumberOfPageList = findNumber;
            }
            // Positions are 1-based and _findIndexes is 0-based, hence the minus one.
            _source.Select(_findIndexes[findNumber - 1], FindText.Length, pdfPagesList);

            var pdfSource = _source as PdfDocumentSource;
            // A FindInfo is returned only when the PDF source reports a page for the selection. A
            // PageIndexOfSelection below 0 gives null.
            if (pdfSource != null && pdfSource.PageIndexOfSelection >= 0)
            {
                return new FindInfo()
                                {
                                    FindCount = _findIndexes.Count,
                                    FindNumber = _findNumberOfPageList,
                                    PageIndex = (_source as PdfDocumentSource).PageIndexOfSelection
                                };
            }

            return null;
        }

        #region request navigation

        /// <summary>
        /// Occurs when navigating to a Web browser window or frame.
        /// For example, a User is navigating to a bookmark from the C1PdfViewer instance.
        /// </summary>
        public event EventHandler<RequestNavigateEventArgs> RequestNavigate;

        /// <summary>
        /// Request navigate to outer html site.
        /// </summary>
        /// <param name="args"></param>
        private void OnRequestNavigate(RequestNavigateEventArgs args)
        {
            if (RequestNavigate != null)
            {
                RequestNavigate(this, args);
            }
        }
        #endregion

        #region clipboard

        /// <summary>
        /// Copy selected text to clipboard.
        /// </summary>
        public void ClipboardCopy()
        {
            if (DocSource != null)
            {
                DocSource.ClipboardCopy();
            }
        }

        #endregion

        #region pdf only

        /// <summary>
        /// Return all pages as PdfPage.
        /// </summary>
        /// <returns></returns>
        public IList<FrameworkElement> GetPages()
        {
            // Returns null, not an empty list, when no document is loaded.
            if (DocSource == null)
            {
                return null;
            }

            return DocSource.GetPages();
        }
        #endregion

        #endregion
    }
}
