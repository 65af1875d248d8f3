using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
#if FENNORA
using FennoRa.RichTextBox.Documents;
namespace FennoRa.RichTextBox
#else
using C1.Phone.RichTextBox.Documents;
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// An editor of rich text: it shows a <see cref="C1Document"/> through a
    /// <see cref="C1RichTextViewManager"/> and its presenters, keeps the <see cref="Selection"/>,
    /// turns keys, text input and the mouse into edits of the document (with undo through
    /// <see cref="DocumentHistory"/>) and paints selection, spelling errors and other painters and
    /// style overrides over the text.
    /// </summary>
    [TemplatePart(Name = "Presenter", Type = typeof(C1RichTextPresenter))]
    [TemplatePart(Name = "ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "Watermark", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "Pages", Type = typeof(ItemsControl))]
    public partial class C1RichTextBox : Control
    {
        private readonly C1SelectionPainter _selectionPainter = new C1SelectionPainter();
        private readonly C1PainterMerger _painterMerger = new C1PainterMerger();
        private readonly C1StyleOverrideMerger _styleOverrideMerger = new C1StyleOverrideMerger();
        private C1Document _document;
        private C1TextRange _selection;
        private DocumentHistory _history;
        private AsYouTypeSpellCheck _spellCheck;
        private C1RichTextPresenter _presenter;
        private ScrollViewer _scrollViewer;
        private FrameworkElement _watermark;
        private ItemsControl _pages;
        private int _textChangedDepth;
        private bool _textChangedPending;
        private C1TextPointer _mouseAnchor;
        private C1TextPointer _anchor;
        private C1TextPointer _caret;
        private double _caretX = double.NaN;
        private Action<C1TextRange> _formatCopy;

        /// <summary>
        /// Creates an editor of an empty document.
        /// </summary>
        public C1RichTextBox()
        {
            DefaultStyleKey = typeof(C1RichTextBox);
            ViewManager = new C1RichTextViewManager();
            _painterMerger.Painters.Add(_selectionPainter);
            ViewManager.Painter = _painterMerger;
            ViewManager.StyleOverride = _styleOverrideMerger;
            Document = new C1Document();
            PrintLayout = new C1PageLayout { Width = 816, Height = 1056, Padding = new Thickness(96), Margin = new Thickness(10), Background = Brushes.White };
            GotFocus += (s, e) => { IsTextFocused = true; SetWatermark(false); };
            LostFocus += (s, e) => { IsTextFocused = false; SetWatermark(true); };
        }

        #region ** document, selection, history

        /// <summary>
        /// Gets the manager of the views that lay out and paint the document.
        /// </summary>
        public C1RichTextViewManager ViewManager { get; private set; }

        /// <summary>
        /// Gets or sets the document being edited; a new one starts a new undo history and puts
        /// the caret at its start.
        /// </summary>
        public C1Document Document
        {
            get { return _document; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                if (_document == value)
                    return;
                if (_document != null)
                {
                    _document.TextChanged -= OnDocumentTextChanged;
                    _document.RichTextBox = null;
                    _history.Dispose();
                }
                _document = value;
                _document.RichTextBox = this;
                _document.TextChanged += OnDocumentTextChanged;
                ViewManager.Document = _document;
                _history = new DocumentHistory(_document, () => Selection, range => Selection = range);
                Selection = new C1TextRange(_document.ContentStart);
                InvalidateView();
                if (DocumentChanged != null)
                    DocumentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when <see cref="Document"/> is replaced.
        /// </summary>
        public event EventHandler DocumentChanged;

        /// <summary>
        /// Gets the undo and redo history of the document's edits.
        /// </summary>
        public DocumentHistory DocumentHistory
        {
            get { return _history; }
        }

        /// <summary>
        /// Gets or sets the selected range; an empty range is the caret.
        /// </summary>
        public C1TextRange Selection
        {
            get { return _selection; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _selection = value;
                _selectionPainter.Selection = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when <see cref="Selection"/> changes.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Gets or sets the plain text of the selection.
        /// </summary>
        public string SelectedText
        {
            get { return Selection.Text; }
            set
            {
                var range = new C1TextRange(Selection.Start, Selection.End);
                range.Text = value;
                Selection = range;
            }
        }

        /// <summary>
        /// Gets or sets the document's plain text; setting it replaces the whole content (one undo
        /// step).
        /// </summary>
        public string Text
        {
            get { return Document.ContentRange.Text; }
            set { Edit(() => Document.ContentRange.ReplaceText(value ?? string.Empty).End); }
        }

        /// <summary>
        /// Gets or sets where the selection starts, as an offset into <see cref="Text"/>.
        /// </summary>
        public int SelectionStart
        {
            get { return Document.ContentStart.GetOffsetToPosition(Selection.Start, C1TextRange.TextTagFilter); }
            set { Select(value, SelectionLength); }
        }

        /// <summary>
        /// Gets or sets how many characters of <see cref="Text"/> the selection holds.
        /// </summary>
        public int SelectionLength
        {
            get { return Selection.Start.GetOffsetToPosition(Selection.End, C1TextRange.TextTagFilter); }
            set { Select(SelectionStart, value); }
        }

        /// <summary>
        /// Selects <paramref name="length"/> characters of text from the text offset
        /// <paramref name="start"/> of the document (offsets count the characters of
        /// <see cref="C1TextRange.Text"/>).
        /// </summary>
        public void Select(int start, int length)
        {
            Selection = new C1TextRange(Document, start, length);
        }

        /// <summary>
        /// Gets the ranges that an edit of the selection works on (one per table cell when the
        /// selection spans cells).
        /// </summary>
        public System.Collections.Generic.IEnumerable<C1TextRange> EditRanges
        {
            get { return Selection.EditRanges; }
        }

        /// <summary>
        /// Occurs after the document's text or style changed; edits made between
        /// <see cref="BeginTextChanged"/> and <see cref="EndTextChanged"/> raise it once.
        /// </summary>
        public event EventHandler<C1TextChangedEventArgs> TextChanged;

        private C1TextChangedEventArgs _lastChange;

        private void OnDocumentTextChanged(object sender, C1TextChangedEventArgs e)
        {
            _lastChange = e;
            if (_textChangedDepth > 0)
                _textChangedPending = true;
            else
                RaiseTextChanged(e);
        }

        private void RaiseTextChanged(C1TextChangedEventArgs e)
        {
            ViewManager.InvalidatePaint();
            SetWatermark(!IsTextFocused);
            if (TextChanged != null)
                TextChanged(this, e);
        }

        internal void BeginTextChanged()
        {
            _textChangedDepth++;
        }

        internal void EndTextChanged()
        {
            if (_textChangedDepth > 0 && --_textChangedDepth == 0 && _textChangedPending)
            {
                _textChangedPending = false;
                RaiseTextChanged(_lastChange);
            }
        }

        #endregion

        #region ** painters, style overrides, spelling

        /// <summary>
        /// Gets the painters that draw over the text (the selection painter is the first).
        /// </summary>
        public Collection<IRichTextPainter> Painters
        {
            get { return _painterMerger.Painters; }
        }

        /// <summary>
        /// Gets the style overrides that change how ranges of text look without changing the
        /// document (spelling errors, highlights).
        /// </summary>
        public Collection<IStyleOverride> StyleOverrides
        {
            get { return _styleOverrideMerger.Overrides; }
        }

        /// <summary>
        /// Gets or sets the spell checker that marks misspelled words as they are typed.
        /// </summary>
        public ISpellChecker SpellChecker
        {
            get { return (ISpellChecker)GetValue(SpellCheckerProperty); }
            set { SetValue(SpellCheckerProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SpellChecker"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SpellCheckerProperty =
            DependencyProperty.Register("SpellChecker", typeof(ISpellChecker), typeof(C1RichTextBox), new PropertyMetadata(OnSpellCheckerChanged));

        private static void OnSpellCheckerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rtb = (C1RichTextBox)d;
            if (rtb._spellCheck != null)
            {
                rtb._spellCheck.Detach();
                rtb._spellCheck = null;
            }
            if (e.NewValue != null)
                rtb._spellCheck = new AsYouTypeSpellCheck(rtb, (ISpellChecker)e.NewValue);
        }

        #endregion

        #region ** view properties

        /// <summary>
        /// Gets or sets whether the user can change the text.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(C1RichTextBox), new PropertyMetadata(false, (d, e) =>
            {
                var rtb = (C1RichTextBox)d;
                if (rtb.IsReadOnlyChanged != null)
                    rtb.IsReadOnlyChanged(rtb, EventArgs.Empty);
            }));

        /// <summary>
        /// Occurs when <see cref="IsReadOnly"/> changes.
        /// </summary>
        public event EventHandler IsReadOnlyChanged;

        /// <summary>
        /// Gets or sets how the document is shown: as one flow (draft) or as pages (print).
        /// </summary>
        public TextViewMode ViewMode
        {
            get { return (TextViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ViewMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register("ViewMode", typeof(TextViewMode), typeof(C1RichTextBox), new PropertyMetadata(TextViewMode.Draft, (d, e) =>
            {
                var rtb = (C1RichTextBox)d;
                rtb.InvalidateView();
                if (rtb.ViewModeChanged != null)
                    rtb.ViewModeChanged(rtb, new PropertyChangedEventArgs<TextViewMode> { OldValue = (TextViewMode)e.OldValue, NewValue = (TextViewMode)e.NewValue });
            }));

        /// <summary>
        /// Occurs when <see cref="ViewMode"/> changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<TextViewMode>> ViewModeChanged;

        /// <summary>
        /// Gets or sets the size and margins of a page in the print view.
        /// </summary>
        public C1PageLayout PrintLayout
        {
            get { return (C1PageLayout)GetValue(PrintLayoutProperty); }
            set { SetValue(PrintLayoutProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PrintLayout"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PrintLayoutProperty =
            DependencyProperty.Register("PrintLayout", typeof(C1PageLayout), typeof(C1RichTextBox), new PropertyMetadata((d, e) => ((C1RichTextBox)d).InvalidateView()));

        /// <summary>
        /// Gets or sets the scale at which the document is shown (1 is 100%).
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Zoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(C1RichTextBox), new PropertyMetadata(1.0, (d, e) => ((C1RichTextBox)d).InvalidateView()));

        /// <summary>
        /// Gets or sets whether lines wrap at the width of the view.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="TextWrapping"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(C1RichTextBox), new PropertyMetadata(TextWrapping.Wrap, (d, e) => ((C1RichTextBox)d).InvalidateView()));

        /// <summary>
        /// Gets or sets the margin that paragraphs take when their own is not set.
        /// </summary>
        public Thickness DefaultParagraphMargin
        {
            get { return (Thickness)GetValue(DefaultParagraphMarginProperty); }
            set { SetValue(DefaultParagraphMarginProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DefaultParagraphMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultParagraphMarginProperty =
            DependencyProperty.Register("DefaultParagraphMargin", typeof(Thickness), typeof(C1RichTextBox), new PropertyMetadata(new Thickness(0, 0, 0, 10)));

        /// <summary>
        /// Gets or sets what is shown while the document is empty and the editor has no focus.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Watermark"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(object), typeof(C1RichTextBox), new PropertyMetadata((d, e) => ((C1RichTextBox)d).SetWatermark(!((C1RichTextBox)d).IsTextFocused)));

        /// <summary>
        /// Shows the watermark when asked to, the document holds no text and a watermark is set.
        /// </summary>
        internal void SetWatermark(bool show)
        {
            if (_watermark != null)
                _watermark.Visibility = show && Watermark != null && Document != null && Document.ContentRange.Text.Trim().Length == 0
                    ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Gets whether the editor has the keyboard focus.
        /// </summary>
        internal bool IsTextFocused { get; private set; }

        /// <summary>
        /// Gets whether text is being entered (by typing) rather than the caret being moved.
        /// </summary>
        internal bool IsInput { get; private set; }

        /// <summary>
        /// Gets the flow direction of the last text typed.
        /// </summary>
        internal FlowDirection LastFlowDirection { get; set; }

        internal double ViewportWidth { get { return _scrollViewer != null ? _scrollViewer.ViewportWidth : ActualWidth; } }

        internal double ViewportHeight { get { return _scrollViewer != null ? _scrollViewer.ViewportHeight : ActualHeight; } }

        internal double HorizontalOffset { get { return _scrollViewer != null ? _scrollViewer.HorizontalOffset : 0; } }

        internal double VerticalOffset { get { return _scrollViewer != null ? _scrollViewer.VerticalOffset : 0; } }

        #endregion

        #region ** template and layout

        /// <summary>
        /// Takes the presenter, scroll viewer and watermark parts of the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _presenter = GetTemplateChild("Presenter") as C1RichTextPresenter;
            _scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            _watermark = GetTemplateChild("Watermark") as FrameworkElement;
            _pages = GetTemplateChild("Pages") as ItemsControl;
            _selectionPainter.CaretBrush = Foreground;
            if (_presenter != null)
                _presenter.Source = ViewManager.Presenters[0];
            InvalidateView();
            SetWatermark(!IsTextFocused);
        }

        /// <summary>
        /// Shows the draft view (one presenter as wide as the view) or the print view (the
        /// presenters as pages of <see cref="PrintLayout"/>'s size, as many as the document fills),
        /// at the zoom.
        /// </summary>
        private void InvalidateView()
        {
            var print = ViewMode == TextViewMode.Print && PrintLayout != null;
            var zoom = new ScaleTransform(Zoom, Zoom);
            if (_pages != null)
            {
                _pages.LayoutTransform = zoom;
                _pages.Visibility = print ? Visibility.Visible : Visibility.Collapsed;
                _pages.ItemsSource = print ? ViewManager.Presenters : null;
            }
            if (_presenter != null)
            {
                _presenter.LayoutTransform = zoom;
                _presenter.Visibility = print ? Visibility.Collapsed : Visibility.Visible;
                if (!print)
                    ViewManager.Presenters[0].Instance = _presenter;
                _presenter.InvalidateMeasure();
            }
            foreach (var source in ViewManager.Presenters)
                source.InvalidateMeasure();
            ViewManager.InvalidatePaint();
        }

        /// <summary>
        /// Gets the document position nearest to a point given relative to this control.
        /// </summary>
        public C1TextPointer GetPositionFromPoint(Point point)
        {
            return ViewManager.GetPositionFromPoint(ViewManager.GetPointFromRelativePoint(this, point));
        }

        private void ScrollToCaret()
        {
            if (_scrollViewer == null || _presenter == null)
                return;
            var rect = ViewManager.GetRectFromPosition(Selection.End);
            var zoom = Zoom;
            if (rect.Top * zoom < _scrollViewer.VerticalOffset)
                _scrollViewer.ScrollToVerticalOffset(rect.Top * zoom);
            else if (rect.Bottom * zoom > _scrollViewer.VerticalOffset + _scrollViewer.ViewportHeight)
                _scrollViewer.ScrollToVerticalOffset(rect.Bottom * zoom - _scrollViewer.ViewportHeight);
        }

        #endregion

        #region ** editing

        /// <summary>
        /// Replaces the selection with typed text.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (e.Handled || IsReadOnly || string.IsNullOrEmpty(e.Text) || char.IsControl(e.Text[0]))
                return;
            IsInput = true;
            LastFlowDirection = FlowDirection;
            Edit(() => Selection.ReplaceText(e.Text).End);
            IsInput = false;
            e.Handled = true;
        }

        /// <summary>
        /// Edits the document inside one undo group and one TextChanged, then puts the caret at
        /// the position the edit returns.
        /// </summary>
        private void Edit(Func<C1TextPointer> edit)
        {
            BeginTextChanged();
            _history.BeginGroup();
            try
            {
                var caret = edit();
                if (caret != null)
                {
                    Selection = new C1TextRange(caret);
                    Caret = caret;
                }
            }
            finally
            {
                _history.EndGroup();
                EndTextChanged();
            }
            _caretX = double.NaN;
            ScrollToCaret();
        }

        private static bool IsCaret(C1TextPointer p)
        {
            return p.IsCaretPosition;
        }

        private C1TextPointer NextCaretPosition(C1TextPointer position, LogicalDirection direction)
        {
            return position.Enumerate(direction).FirstOrDefault(IsCaret);
        }

        /// <summary>
        /// Handles deletion, line breaks, caret movement, selection, undo, clipboard and the
        /// bold/italic/underline shortcuts.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            var ctrl = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            var shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Back:
                case Key.Delete:
                    if (IsReadOnly)
                        break;
                    var range = Selection;
                    if (range.IsEmpty)
                    {
                        var other = NextCaretPosition(range.Start, e.Key == Key.Back ? LogicalDirection.Backward : LogicalDirection.Forward);
                        if (other == null)
                            break;
                        range = Ordered(range.Start, other);
                    }
                    Edit(() => range.Delete());
                    break;
                case Key.Enter:
                    if (!IsReadOnly)
                        Edit(() => shift ? Selection.Delete().InsertSoftLineBreak() : Selection.Delete().InsertHardLineBreak());
                    break;
                case Key.Tab:
                    if (!IsReadOnly)
                        Edit(() => Selection.ReplaceText("\t").End);
                    break;
                case Key.Left:
                case Key.Right:
                    {
                        var dir = e.Key == Key.Left ? LogicalDirection.Backward : LogicalDirection.Forward;
                        var from = shift || Selection.IsEmpty ? Caret : (dir == LogicalDirection.Backward ? Selection.Start : Selection.End);
                        var to = shift || Selection.IsEmpty ? NextCaretPosition(from, dir) ?? from : from;
                        MoveCaret(to, shift);
                    }
                    break;
                case Key.Up:
                case Key.Down:
                    {
                        var rect = ViewManager.GetRectFromPosition(Caret);
                        if (double.IsNaN(_caretX))
                            _caretX = rect.Left;
                        var x = _caretX;
                        var to = ViewManager.GetPositionInNextLine(e.Key == Key.Up ? LogicalDirection.Backward : LogicalDirection.Forward, Caret, (float)x);
                        MoveCaret(to ?? Caret, shift);
                        _caretX = x;
                    }
                    break;
                case Key.Home:
                case Key.End:
                    {
                        var to = ctrl ? (e.Key == Key.Home ? Document.ContentStart : Document.ContentEnd) : null;
                        if (to == null)
                        {
                            var line = ViewManager.GetLine(Caret);
                            to = line == null ? Caret : (e.Key == Key.Home ? line.Start : line.End);
                        }
                        MoveCaret(to.Closest(IsCaret, (a, b) => Math.Abs(a.GetOffsetToPosition(b))) ?? to, shift);
                    }
                    break;
                case Key.A:
                    if (!ctrl) { e.Handled = false; break; }
                    Selection = Document.ContentRange;
                    break;
                case Key.Z:
                case Key.Y:
                    if (!ctrl || IsReadOnly) { e.Handled = false; break; }
                    if (e.Key == Key.Z && _history.CanUndo) _history.Undo();
                    else if (e.Key == Key.Y && _history.CanRedo) _history.Redo();
                    break;
                case Key.C:
                    if (!ctrl) { e.Handled = false; break; }
                    ClipboardCopy();
                    break;
                case Key.X:
                    if (!ctrl) { e.Handled = false; break; }
                    ClipboardCut();
                    break;
                case Key.V:
                    if (!ctrl) { e.Handled = false; break; }
                    ClipboardPaste();
                    break;
                case Key.B:
                    if (!ctrl || IsReadOnly) { e.Handled = false; break; }
                    Selection.FontWeight = Selection.FontWeight == FontWeights.Bold ? FontWeights.Normal : FontWeights.Bold;
                    break;
                case Key.I:
                    if (!ctrl || IsReadOnly) { e.Handled = false; break; }
                    Selection.FontStyle = Selection.FontStyle == FontStyles.Italic ? FontStyles.Normal : FontStyles.Italic;
                    break;
                case Key.U:
                    if (!ctrl || IsReadOnly) { e.Handled = false; break; }
                    Selection.TextDecorations = Selection.TextDecorations == null ? C1TextDecorations.Underline : null;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Moves the caret; when extending, the selection runs from the anchor (where it started)
        /// to the caret, in document order.
        /// </summary>
        private void MoveCaret(C1TextPointer to, bool extend)
        {
            var anchor = extend ? Anchor : to;
            Selection = Ordered(anchor, to);
            _anchor = anchor;
            Caret = to;
            _caretX = double.NaN;
            ScrollToCaret();
        }

        private static C1TextRange Ordered(C1TextPointer a, C1TextPointer b)
        {
            return a <= b ? new C1TextRange(a, b) : new C1TextRange(b, a);
        }

        /// <summary>
        /// The end of the selection that stays when it is extended.
        /// </summary>
        private C1TextPointer Anchor
        {
            get { return _anchor != null && (_anchor == Selection.Start || _anchor == Selection.End) ? _anchor : Selection.Start; }
        }

        /// <summary>
        /// The end of the selection that moves with the keys and the mouse.
        /// </summary>
        private C1TextPointer Caret
        {
            get { return _caret != null && (_caret == Selection.Start || _caret == Selection.End) ? _caret : Selection.End; }
            set { _caret = value; }
        }

        /// <summary>
        /// Puts the caret where the mouse is pressed and starts a mouse selection.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            var position = GetPositionFromPoint(e.GetPosition(this));
            if (position == null)
                return;
            _mouseAnchor = (Keyboard.Modifiers & ModifierKeys.Shift) != 0 ? Anchor : position;
            MoveMouseCaret(position);
            CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Extends the mouse selection.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_mouseAnchor == null)
                return;
            var position = GetPositionFromPoint(e.GetPosition(this));
            if (position != null)
                MoveMouseCaret(position);
        }

        private void MoveMouseCaret(C1TextPointer position)
        {
            Selection = Ordered(_mouseAnchor, position);
            _anchor = _mouseAnchor;
            Caret = position;
        }

        /// <summary>
        /// Ends the mouse selection and raises <see cref="MouseSelectionCompleted"/>.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_mouseAnchor == null)
                return;
            _mouseAnchor = null;
            ReleaseMouseCapture();
            if (MouseSelectionCompleted != null)
                MouseSelectionCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the user ends a selection with the mouse.
        /// </summary>
        public event EventHandler MouseSelectionCompleted;

        #endregion

        #region ** clipboard and format painter

        /// <summary>
        /// Copies the selection to the clipboard as HTML, RTF and plain text.
        /// </summary>
        public void ClipboardCopy()
        {
            if (Selection.IsEmpty)
                return;
            var data = new DataObject();
            var fragment = Selection.Fragment;
            data.SetData(DataFormats.Html, new HtmlFilter().ConvertFromDocument(fragment));
            data.SetData(DataFormats.Rtf, new RtfFilter().ConvertFromDocument(fragment));
            data.SetData(DataFormats.UnicodeText, Selection.Text);
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Copies the selection to the clipboard and deletes it.
        /// </summary>
        public void ClipboardCut()
        {
            if (IsReadOnly || Selection.IsEmpty)
                return;
            ClipboardCopy();
            Edit(() => Selection.Delete());
        }

        /// <summary>
        /// Replaces the selection with the clipboard's rich text, or with its plain text.
        /// </summary>
        public void ClipboardPaste()
        {
            if (IsReadOnly)
                return;
            if (Clipboard.ContainsData(DataFormats.Rtf))
                Paste(new RtfFilter().ConvertToDocument((string)Clipboard.GetData(DataFormats.Rtf)));
            else if (Clipboard.ContainsText())
            {
                var text = Clipboard.GetText();
                Edit(() => Selection.ReplaceText(text).End);
            }
        }

        private void Paste(C1Document fragment)
        {
            Edit(() =>
            {
                var position = Selection.Delete();
                var range = new C1TextRange(position);
                range.Fragment = fragment;
                return range.End;
            });
        }

        /// <summary>
        /// Remembers the style of the selection for <see cref="FormatPaste"/>.
        /// </summary>
        public void FormatCopy()
        {
            var s = Selection;
            var font = s.FontFamily;
            var size = s.FontSize;
            var weight = s.FontWeight;
            var style = s.FontStyle;
            var foreground = s.Foreground;
            var background = s.InlineBackground;
            var decorations = s.TextDecorations;
            _formatCopy = range =>
            {
                if (font != null) range.FontFamily = font;
                if (size != null) range.FontSize = size;
                if (weight != null) range.FontWeight = weight;
                if (style != null) range.FontStyle = style;
                if (foreground != null) range.Foreground = foreground;
                range.InlineBackground = background;
                range.TextDecorations = decorations;
            };
        }

        /// <summary>
        /// Applies the style kept by <see cref="FormatCopy"/> to the selection.
        /// </summary>
        public void FormatPaste()
        {
            if (_formatCopy == null || IsReadOnly)
                return;
            BeginTextChanged();
            _history.BeginGroup();
            _formatCopy(Selection);
            _history.EndGroup();
            EndTextChanged();
        }

        #endregion
    }
}
