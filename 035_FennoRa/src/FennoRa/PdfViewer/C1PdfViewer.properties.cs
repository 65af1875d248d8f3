using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// The C1PdfViewer control.
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules",
        "SA1648:InheritDocMustBeUsedWithInheritingClass",
        Justification = "Documentation is inherited from the base class.")]
    public partial class C1PdfViewer
    {
        /// <summary>
        /// Occurs after document has been loaded and parsed.
        /// </summary>
        public event EventHandler<TextBlockAddedEventArgs> TextBlockAdded;

        /// <summary>
        /// Occurs on page parsing start time.
        /// </summary>
        public event EventHandler<PreparingPageEventArgs> PreparingPage;

        /// <summary>
        /// Raises the <see cref="PreparingPage"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="PreparingPageEventArgs"/> that
        /// contains the event data.</param>
        protected virtual void OnPreparingPage(object sender, PreparingPageEventArgs e)
        {
            // Re-raised with the viewer as sender rather than the document source.
            if (PreparingPage != null)
            {
                PreparingPage(this, e);
            }
        }

        /// <summary>
        /// Occurs when a page has been prepared.
        /// </summary>
        public event EventHandler<PreparedPageEventArgs> PreparedPage;

        /// <summary>
        /// Raises the <see cref="PreparedPage"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="PreparedPageEventArgs"/> that
        /// contains the event data.</param>
        protected virtual void OnPreparedPage(object sender, PreparedPageEventArgs e)
        {
            if (PreparedPage != null)
            {
                PreparedPage(this, e);
            }
        }

        /// <summary>
        /// Occurs if exception occure when load file.
        /// </summary>
        public event EventHandler<ParsingErrorEventArgs> ParsingError;

        /// <summary>
        /// Raises the <see cref="ParsingError"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="ParsingErrorEventArgs"/> that
        /// contains the event data.</param>
        protected virtual void OnParsingError(object sender, ParsingErrorEventArgs e)
        {
            // Re-raised with the viewer as sender, both for the source's callback and for the
            // viewer's own load failures.
            if (ParsingError != null)
            {
                ParsingError(this, e);
            }
        }
        #region DocumentSource

        /// <summary>
        /// Swaps the document source. The order matters: the old source's bindings and handlers are
        /// removed first, so it no longer writes into this viewer or raises events through it.
        /// </summary>
        internal DocumentSource DocSource
        {
            get
            {
                return _source;
            }
            set
            {
                if (_source != null)
                {
                    // Drops the TwoWay bindings that were set on this source, using the same keys
                    // that created them.
                    foreach (DependencyProperty property in SourceProperties.Keys)
                    {
                        _source.ClearValue(property);
                    }
                    _source.RequestNavigate -= SourceRequestNavigate;
                    _source.TextBlockAdded -= SourceTextBlockAdded;
                }

                _source = value;

                if (_source != null)
                {
                    // Copied before the bindings are made. A new TwoWay binding pushes the
                    // viewer's current value into the source, so the viewer's old IsFlowing and
                    // PageCount would otherwise overwrite what the new source computed.
                    IsFlowing = _source.IsFlowing;
                    PageCount = _source.PageCount;
                    foreach (var kv in SourceProperties)
                    {
                        // Each DocumentSource property is bound TwoWay to the viewer property
                        // named by the dictionary value. A change on either side reaches the
                        // other.
                        BindingOperations.SetBinding(_source, kv.Key, new Binding(kv.Value)
                        {
                            Source = this,
                            Mode = BindingMode.TwoWay
                        });
                    }
                    _source.RequestNavigate += SourceRequestNavigate;
                    _source.TextBlockAdded += SourceTextBlockAdded;
                    // AutoContentRotation is not in SourceProperties, so it is copied to every new
                    // source here.
                    _source.AutoContentRotation = AutoContentRotation;
                }
                else
                {
                    // With no source, sizes and scroll extents are zeroed. Offsets then clamp to 0
                    // and the wheel handler does nothing.
                    PageCount = 0;
                    IsFlowing = false;
                    ScrollableHeight = ScrollableWidth = 0;
                    ViewportWidth = ViewportHeight = 0;
                }

                // These run after the bindings exist, so with a source they are pushed into it.
                // Every new document starts at page 0, scrolled to the top left, with no search.
                // LoadDocument moves to page 1 afterwards.
                PageNumber = 0;
                HorizontalOffset = VerticalOffset = 0;
                // Clearing FindText resets FindNumber and FindCount through OnFindTextChanged, but
                // only when the text was not already empty.
                FindText = "";

                // Places the new source's content in the template panel, or empties the panel.
                UpdateContent();
            }
        }

        /// <summary>
        /// Re-raised through the viewer's RequestNavigate, so handlers attach once to the viewer
        /// and stay attached across document changes.
        /// </summary>
        private void SourceRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            OnRequestNavigate(e);
        }

        /// <summary>
        /// Re-raised with the viewer as sender. The DocSource setter moves this handler to each new
        /// source.
        /// </summary>
        private void SourceTextBlockAdded(object sender, TextBlockAddedEventArgs e)
        {
            if (TextBlockAdded != null)
            {
                TextBlockAdded(this, e);
            }
        }

        /// <summary>
        /// Maps each DocumentSource property to the viewer property used as the binding path. A new
        /// entry needs a viewer property with that exact name, or the binding has nothing to bind
        /// to.
        /// </summary>
        private static readonly Dictionary<DependencyProperty, string> SourceProperties = 
            new Dictionary<DependencyProperty, string>()
        {
            { DocumentSource.IsFlowingProperty, "IsFlowing" },
            { DocumentSource.PageCountProperty, "PageCount" },
            { DocumentSource.PageNumberProperty, "PageNumber" },
            { DocumentSource.ZoomProperty, "Zoom" },
            { DocumentSource.ViewModeProperty, "ViewMode" },
            { DocumentSource.PageSizeProperty, "PageSize" },
            { DocumentSource.PageMarginProperty, "PageMargin" },
            { DocumentSource.SelectionBackgroundProperty, "SelectionBackground" },
            { DocumentSource.PageTemplateProperty, "PageTemplate" },
            { DocumentSource.PageSeparationProperty, "PageSeparation" },
            { DocumentSource.HorizontalScrollBarVisibilityProperty, "HorizontalScrollBarVisibility" },
            { DocumentSource.VerticalScrollBarVisibilityProperty, "VerticalScrollBarVisibility" },
            { DocumentSource.ComputedHorizontalScrollBarVisibilityProperty, "ComputedHorizontalScrollBarVisibility" },
            { DocumentSource.ComputedVerticalScrollBarVisibilityProperty, "ComputedVerticalScrollBarVisibility" },
            { DocumentSource.HorizontalOffsetProperty, "HorizontalOffset" },
            { DocumentSource.VerticalOffsetProperty, "VerticalOffset" },
            { DocumentSource.ScrollableWidthProperty, "ScrollableWidth" },
            { DocumentSource.ScrollableHeightProperty, "ScrollableHeight" },
            { DocumentSource.ExtentWidthProperty, "ExtentWidth" },
            { DocumentSource.ExtentHeightProperty, "ExtentHeight" },
            { DocumentSource.ViewportWidthProperty, "ViewportWidth" },
            { DocumentSource.ViewportHeightProperty, "ViewportHeight" },
        };
        #endregion

        /// <summary>
        /// While false, Zoom changes still run OnZoomChanged, but ZoomChanged is not raised.
        /// </summary>
        private bool _throwZoomChanged = true;
        /// <summary>
        /// Identifies the <see cref="Zoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register(
                "Zoom",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(1.0, OnZoomPropertyChanged));
        /// <summary>
        /// Gets or sets the zoom factor of the document.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Occurs when the Zoom property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ZoomChanged;

        private static void OnZoomPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (double)e.OldValue;
            // Internal work such as offset scaling and the command refresh runs before subscribers
            // are told, so handlers see the updated state.
            ctl.OnZoomChanged(old);
            if (ctl.ZoomChanged != null)
            {
                if (ctl._throwZoomChanged)
                {
                    ctl.ZoomChanged(ctl,
                        new PropertyChangedEventArgs<double>
                        {
                            OldValue = (double)e.OldValue,
                            NewValue = (double)e.NewValue
                        });
                }
            }
        }

        /// <summary>
        /// While false, ViewMode changes still refresh the commands, but ViewModeChanged is not
        /// raised.
        /// </summary>
        private bool _throwViewModeChanged = true;
        /// <summary>
        /// Identifies the <see cref="ViewMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.Register(
                "ViewMode",
                typeof(ViewMode),
                typeof(C1PdfViewer),
                new PropertyMetadata(ViewMode.Normal, OnViewModePropertyChanged));
        /// <summary>
        /// Gets or sets the view mode of the document.
        /// </summary>
        public ViewMode ViewMode
        {
            get { return (ViewMode)GetValue(ViewModeProperty); }
            set { SetValue(ViewModeProperty, value); }
        }

        /// <summary>
        /// Occurs when the ViewMode property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<ViewMode>> ViewModeChanged;

        private static void OnViewModePropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (ViewMode)e.OldValue;
            // Commands are refreshed before ViewModeChanged is raised.
            ctl.OnViewModeChanged(old);
            if (ctl.ViewModeChanged != null)
            {
                if (ctl._throwViewModeChanged)
                {
                    ctl.ViewModeChanged(ctl,
                        new PropertyChangedEventArgs<ViewMode>
                        {
                            OldValue = (ViewMode)e.OldValue,
                            NewValue = (ViewMode)e.NewValue
                        });
                }
            }
        }

        /// <summary>
        /// While false, PageNumber changes still refresh the commands, but PageNumberChanged is not
        /// raised.
        /// </summary>
        private bool _throwPageNumberChanged = true;
        /// <summary>
        /// Identifies the <see cref="PageNumber"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageNumberProperty =
            DependencyProperty.Register(
                "PageNumber",
                typeof(int),
                typeof(C1PdfViewer),
                new PropertyMetadata(0, OnPageNumberPropertyChanged));
        /// <summary>
        /// Gets the number of the current page starting at 1.
        /// </summary>
        public int PageNumber
        {
            get { return (int)GetValue(PageNumberProperty); }
            // The private setter means the page changes only through GoToPage, the navigation
            // commands or the binding to the document source.
            private set { SetValue(PageNumberProperty, value); }
        }

        /// <summary>
        /// Occurs when the PageNumber property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> PageNumberChanged;

        /// <summary>
        /// Raises the <see cref="PageNumberChanged"/> event.
        /// </summary>
        /// <param name="d">The source of the event.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/>
        /// that contains the event data.</param>
        private static void OnPageNumberPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (int)e.OldValue;
            // The first, previous, next and last page commands depend on PageNumber, so they are
            // refreshed before PageNumberChanged fires.
            ctl.OnPageNumberChanged(old);
            if (ctl.PageNumberChanged != null)
            {
                if (ctl._throwPageNumberChanged)
                {
                    ctl.PageNumberChanged(ctl,
                        new PropertyChangedEventArgs<int>
                        {
                            OldValue = (int)e.OldValue,
                            NewValue = (int)e.NewValue
                        });
                }
            }
        }

        /// <summary>
        /// While false, PageCount changes still refresh the commands, but PageCountChanged is not
        /// raised.
        /// </summary>
        private bool _throwPageCountChanged = true;
        /// <summary>
        /// Identifies the <see cref="PageCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register(
                "PageCount",
                typeof(int),
                typeof(C1PdfViewer),
                new PropertyMetadata(0, OnPageCountPropertyChanged));
        /// <summary>
        /// Gets the total number of pages in the document.
        /// </summary>
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            // Set by the DocSource setter and through the binding to the source; it is 0 when no
            // document is loaded.
            private set { SetValue(PageCountProperty, value); }
        }

        /// <summary>
        /// Occurs when the PageCount property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> PageCountChanged;

        /// <summary>
        /// Raises the <see cref="PageCountChanged"/> event.
        /// </summary>
        /// <param name="d">The source of the event.</param>
        /// <param name="e">A <see cref="DependencyPropertyChangedEventArgs"/>
        /// that contains the event data.</param>
        private static void OnPageCountPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (int)e.OldValue;
            // The page commands compare PageNumber with PageCount, so they are refreshed on every
            // count change.
            ctl.OnPageCountChanged(old);
            if (ctl.PageCountChanged != null)
            {
                if (ctl._throwPageCountChanged)
                {
                    ctl.PageCountChanged(ctl,
                        new PropertyChangedEventArgs<int>
                        {
                            OldValue = (int)e.OldValue,
                            NewValue = (int)e.NewValue
                        });
                }
            }
        }

        #region command properties

        /// <summary>
        /// Gets or sets a command which goes to the first page.
        /// </summary>
        public ICommand FirstPageCommand
        {
            get { return (ICommand)GetValue(FirstPageCommandProperty); }
            set { SetValue(FirstPageCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FirstPageCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstPageCommandProperty =
            DependencyProperty.Register(
                "FirstPageCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which goes to the previous page.
        /// </summary>
        public ICommand PreviousPageCommand
        {
            get { return (ICommand)GetValue(PreviousPageCommandProperty); }
            set { SetValue(PreviousPageCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PreviousPageCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviousPageCommandProperty =
            DependencyProperty.Register(
                "PreviousPageCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which goes to the next page.
        /// </summary>
        public ICommand NextPageCommand
        {
            get { return (ICommand)GetValue(NextPageCommandProperty); }
            set { SetValue(NextPageCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="NextPageCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NextPageCommandProperty =
            DependencyProperty.Register(
                "NextPageCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which goes to the last page.
        /// </summary>
        public ICommand LastPageCommand
        {
            get { return (ICommand)GetValue(LastPageCommandProperty); }
            set { SetValue(LastPageCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="LastPageCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LastPageCommandProperty =
            DependencyProperty.Register(
                "LastPageCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which decreases the zoom level.
        /// </summary>
        public ICommand DecreaseZoomCommand
        {
            get { return (ICommand)GetValue(DecreaseZoomCommandProperty); }
            set { SetValue(DecreaseZoomCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DecreaseZoomCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DecreaseZoomCommandProperty =
            DependencyProperty.Register(
                "DecreaseZoomCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which increases the zoom level.
        /// </summary>
        public ICommand IncreaseZoomCommand
        {
            get { return (ICommand)GetValue(IncreaseZoomCommandProperty); }
            set { SetValue(IncreaseZoomCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IncreaseZoomCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IncreaseZoomCommandProperty =
            DependencyProperty.Register(
                "IncreaseZoomCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which saves the document.
        /// </summary>
        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SaveCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register(
                "SaveCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which finds the next occurrence
        /// of text in the document.
        /// </summary>
        public ICommand FindNextCommand
        {
            get { return (ICommand)GetValue(FindNextCommandProperty); }
            set { SetValue(FindNextCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FindNextCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindNextCommandProperty =
            DependencyProperty.Register(
                "FindNextCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which finds the previous occurrence
        /// of text in the document.
        /// </summary>
        public ICommand FindPreviousCommand
        {
            get { return (ICommand)GetValue(FindPreviousCommandProperty); }
            set { SetValue(FindPreviousCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="FindPreviousCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindPreviousCommandProperty =
            DependencyProperty.Register(
                "FindPreviousCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// While false, FindText changes still run the search, but FindTextChanged is not raised.
        /// </summary>
        private bool _throwFindTextChanged = true;
        /// <summary>
        /// Identifies the <see cref="FindText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindTextProperty =
            DependencyProperty.Register(
                "FindText",
                typeof(string),
                typeof(C1PdfViewer),
                new PropertyMetadata("", OnFindTextPropertyChanged));
        /// <summary>
        /// Gets or sets the text to find in the document.
        /// </summary>
        public string FindText
        {
            // The default is "", which OnFindTextChanged treats as no search.
            get { return (string)GetValue(FindTextProperty); }
            set { SetValue(FindTextProperty, value); }
        }

        /// <summary>
        /// Occurs when the FindText property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<string>> FindTextChanged;

        private static void OnFindTextPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (string)e.OldValue;
            // Runs the search and updates FindNumber, FindCount and the selection before
            // FindTextChanged is raised.
            ctl.OnFindTextChanged(old);
            if (ctl.FindTextChanged != null)
            {
                if (ctl._throwFindTextChanged)
                {
                    ctl.FindTextChanged(ctl,
                        new PropertyChangedEventArgs<string>
                        {
                            OldValue = (string)e.OldValue,
                            NewValue = (string)e.NewValue
                        });
                }
            }
        }

        private bool _throwFindCountChanged = true;
        /// <summary>
        /// Identifies the <see cref="FindCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindCountProperty =
            DependencyProperty.Register(
                "FindCount",
                typeof(int),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnFindCountPropertyChanged));
        /// <summary>
        /// Gets the number of findings.
        /// </summary>
        public int FindCount
        {
            get { return (int)GetValue(FindCountProperty); }
            // Written only by OnFindTextChanged. It drives CanExecute of the find-next and
            // find-previous commands.
            private set { SetValue(FindCountProperty, value); }
        }

        /// <summary>
        /// Occurs when the FindCount property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FindCountChanged;

        private static void OnFindCountPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            // There is no internal handler; OnFindTextChanged refreshes the commands itself.
            if (ctl.FindCountChanged != null)
            {
                if (ctl._throwFindCountChanged)
                {
                    ctl.FindCountChanged(ctl,
                        new PropertyChangedEventArgs<int>
                        {
                            OldValue = (int)e.OldValue,
                            NewValue = (int)e.NewValue
                        });
                }
            }
        }

        private bool _throwFindNumberChanged = true;
        /// <summary>
        /// Identifies the <see cref="FindNumber"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FindNumberProperty =
            DependencyProperty.Register(
                "FindNumber",
                typeof(int),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnFindNumberPropertyChanged));
        /// <summary>
        /// Gets the ordinal number of the found text.
        /// </summary>
        public int FindNumber
        {
            get { return (int)GetValue(FindNumberProperty); }
            // 1-based; 0 means no hit is selected.
            private set { SetValue(FindNumberProperty, value); }
        }

        /// <summary>
        /// Occurs when the FindNumber property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> FindNumberChanged;

        private static void OnFindNumberPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            if (ctl.FindNumberChanged != null)
            {
                if (ctl._throwFindNumberChanged)
                {
                    ctl.FindNumberChanged(ctl,
                        new PropertyChangedEventArgs<int>
                        {
                            OldValue = (int)e.OldValue,
                            NewValue = (int)e.NewValue
                        });
                }
            }
        }

        #region command properties

        /// <summary>
        /// Gets or sets a command which prints the document.
        /// </summary>
        public ICommand PrintCommand
        {
            get { return (ICommand)GetValue(PrintCommandProperty); }
            set { SetValue(PrintCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PrintCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PrintCommandProperty =
            DependencyProperty.Register(
                "PrintCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a command which opens a document.
        /// </summary>
        public ICommand OpenCommand
        {
            get { return (ICommand)GetValue(OpenCommandProperty); }
            set { SetValue(OpenCommandProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OpenCommand"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenCommandProperty =
            DependencyProperty.Register(
                "OpenCommand",
                typeof(ICommand),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));

        #endregion

        /// <summary>
        /// Identifies the <see cref="PageSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register(
                "PageSize",
                typeof(Size),
                typeof(C1PdfViewer),
                new PropertyMetadata(new Size(double.NaN, double.NaN)));
        /// <summary>
        /// Gets or sets the size of the pages.
        /// </summary>
        public Size PageSize
        {
            get { return (Size)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PageMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageMarginProperty =
            DependencyProperty.Register(
                "PageMargin",
                typeof(Thickness),
                typeof(C1PdfViewer),
                new PropertyMetadata(new Thickness(48, 72, 48, 72)));
        /// <summary>
        /// Gets or sets the margin of the pages.
        /// </summary>
        public Thickness PageMargin
        {
            // Thickness takes left, top, right, bottom, so the default is 48 on the sides and 72
            // at top and bottom.
            get { return (Thickness)GetValue(PageMarginProperty); }
            set { SetValue(PageMarginProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SelectionBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionBackgroundProperty =
            DependencyProperty.Register(
                "SelectionBackground",
                typeof(Brush),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the brush used to highlight the selected text.
        /// </summary>
        public Brush SelectionBackground
        {
            get { return (Brush)GetValue(SelectionBackgroundProperty); }
            set { SetValue(SelectionBackgroundProperty, value); }
        }

        private bool _throwIsFlowingChanged = true;
        /// <summary>
        /// Identifies the <see cref="IsFlowing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFlowingProperty =
            DependencyProperty.Register(
                "IsFlowing",
                typeof(bool),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnIsFlowingPropertyChanged));
        /// <summary>
        /// Gets a value indicating whether the document content is flowing.
        /// </summary>
        public bool IsFlowing
        {
            get { return (bool)GetValue(IsFlowingProperty); }
            // Mirrors the source's IsFlowing through the binding. A change refreshes the commands.
            private set { SetValue(IsFlowingProperty, value); }
        }

        /// <summary>
        /// Occurs when the IsFlowing property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsFlowingChanged;

        private static void OnIsFlowingPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (bool)e.OldValue;
            // Commands are refreshed before IsFlowingChanged is raised.
            ctl.OnIsFlowingChanged(old);
            if (ctl.IsFlowingChanged != null)
            {
                if (ctl._throwIsFlowingChanged)
                {
                    ctl.IsFlowingChanged(ctl,
                        new PropertyChangedEventArgs<bool>
                        {
                            OldValue = (bool)e.OldValue,
                            NewValue = (bool)e.NewValue
                        });
                }
            }
        }

        /// <summary>
        /// Identifies the <see cref="PageTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageTemplateProperty =
            DependencyProperty.Register(
                "PageTemplate",
                typeof(DataTemplate),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the template used for the pages.
        /// </summary>
        public DataTemplate PageTemplate
        {
            get { return (DataTemplate)GetValue(PageTemplateProperty); }
            set { SetValue(PageTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HorizontalScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "HorizontalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(ScrollBarVisibility.Auto));
        /// <summary>
        /// Gets or sets the visibility of the horizontal scroll bar.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="VerticalScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "VerticalScrollBarVisibility",
                typeof(ScrollBarVisibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(ScrollBarVisibility.Auto));
        /// <summary>
        /// Gets or sets the visibility of the vertical scroll bar.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComputedHorizontalScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedHorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "ComputedHorizontalScrollBarVisibility",
                typeof(Visibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets value indicating whether the horizontal scroll bar is visible.
        /// </summary>
        public Visibility ComputedHorizontalScrollBarVisibility
        {
            // Written only through the binding from the document source.
            get { return (Visibility)GetValue(ComputedHorizontalScrollBarVisibilityProperty); }
            private set { SetValue(ComputedHorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ComputedVerticalScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ComputedVerticalScrollBarVisibilityProperty =
            DependencyProperty.Register(
                "ComputedVerticalScrollBarVisibility",
                typeof(Visibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets value indicating whether the vertical scroll bar is visible.
        /// </summary>
        public Visibility ComputedVerticalScrollBarVisibility
        {
            get { return (Visibility)GetValue(ComputedVerticalScrollBarVisibilityProperty); }
            private set { SetValue(ComputedVerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="OpenButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenButtonVisibilityProperty =
            DependencyProperty.Register(
                "OpenButtonVisibility",
                typeof(Visibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Gets or sets the visibility of the open button.
        /// </summary>
        public Visibility OpenButtonVisibility
        {
            get { return (Visibility)GetValue(OpenButtonVisibilityProperty); }
            set { SetValue(OpenButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HorizontalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register(
                "HorizontalOffset",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnHorizontalOffsetPropertyChanged));
        /// <summary>
        /// Gets or sets the horizontal scroll offset.
        /// </summary>
        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        private static void OnHorizontalOffsetPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (double)e.OldValue;
            // OnHorizontalOffsetChanged clamps the value and sets it again, so an out-of-range
            // value passes through this callback twice.
            ctl.OnHorizontalOffsetChanged(old);
        }

        /// <summary>
        /// Identifies the <see cref="VerticalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register(
                "VerticalOffset",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(OnVerticalOffsetPropertyChanged));
        /// <summary>
        /// Gets or sets the vertical scroll offset.
        /// </summary>
        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        private static void OnVerticalOffsetPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (double)e.OldValue;
            // OnVerticalOffsetChanged clamps the value and sets it again, so an out-of-range value
            // passes through this callback twice.
            ctl.OnVerticalOffsetChanged(old);
        }

        /// <summary>
        /// Identifies the <see cref="ScrollableWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableWidthProperty =
            DependencyProperty.Register(
                "ScrollableWidth",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the value that the C1PdfViewer can use for
        /// horizontal scrolling.
        /// </summary>
        public double ScrollableWidth
        {
            // Upper bound for HorizontalOffset; 0 when no document is loaded.
            get { return (double)GetValue(ScrollableWidthProperty); }
            private set { SetValue(ScrollableWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollableHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollableHeightProperty =
            DependencyProperty.Register(
                "ScrollableHeight",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the value that the C1PdfViewer can use for
        /// vertical scrolling.
        /// </summary>
        public double ScrollableHeight
        {
            // Upper bound for VerticalOffset. The wheel handler ignores wheel input while it is 0.
            get { return (double)GetValue(ScrollableHeightProperty); }
            private set { SetValue(ScrollableHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ExtentWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentWidthProperty =
            DependencyProperty.Register(
                "ExtentWidth",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the horizontal size of all the content.
        /// </summary>
        public double ExtentWidth
        {
            get { return (double)GetValue(ExtentWidthProperty); }
            private set { SetValue(ExtentWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ExtentHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtentHeightProperty =
            DependencyProperty.Register(
                "ExtentHeight",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the vertical size of all the content.
        /// </summary>
        public double ExtentHeight
        {
            get { return (double)GetValue(ExtentHeightProperty); }
            private set { SetValue(ExtentHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ViewportWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportWidthProperty =
            DependencyProperty.Register(
                "ViewportWidth",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the horizontal size of the visible content.
        /// </summary>
        public double ViewportWidth
        {
            get { return (double)GetValue(ViewportWidthProperty); }
            private set { SetValue(ViewportWidthProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ViewportHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportHeightProperty =
            DependencyProperty.Register(
                "ViewportHeight",
                typeof(double),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets the vertical size of the visible content.
        /// </summary>
        public double ViewportHeight
        {
            get { return (double)GetValue(ViewportHeightProperty); }
            private set { SetValue(ViewportHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="PageSeparation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSeparationProperty =
            DependencyProperty.Register(
                "PageSeparation",
                typeof(Thickness),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the space between the pages.
        /// </summary>
        public Thickness PageSeparation
        {
            get { return (Thickness)GetValue(PageSeparationProperty); }
            set { SetValue(PageSeparationProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToolbarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolbarVisibilityProperty =
            DependencyProperty.Register(
                "ToolbarVisibility",
                typeof(Visibility),
                typeof(C1PdfViewer),
                new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Gets or sets the visibility of the toolbar.
        /// </summary>
        public Visibility ToolbarVisibility
        {
            get { return (Visibility)GetValue(ToolbarVisibilityProperty); }
            set { SetValue(ToolbarVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToolbarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolbarStyleProperty =
            DependencyProperty.Register(
                "ToolbarStyle",
                typeof(Style),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the style of the toolbar.
        /// </summary>
        public Style ToolbarStyle
        {
            get { return (Style)GetValue(ToolbarStyleProperty); }
            set { SetValue(ToolbarStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ScrollBarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty =
            DependencyProperty.Register(
                "ScrollBarStyle",
                typeof(Style),
                typeof(C1PdfViewer),
                new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the style of the scroll bars.
        /// </summary>
        public Style ScrollBarStyle
        {
            get { return (Style)GetValue(ScrollBarStyleProperty); }
            set { SetValue(ScrollBarStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BlackoutWords"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BlackoutWordsProperty =
            DependencyProperty.Register(
                "BlackoutWords",
                typeof(string[]),
                typeof(C1PdfViewer),
                new PropertyMetadata(null, OnBlackoutWordsPropertyChanged));

        /// <summary>
        /// Gets or sets a list of words, which must be hidden in the document. 
        /// </summary>
        public string[] BlackoutWords
        {
            get { return (string[])GetValue(BlackoutWordsProperty); }
            // Only a change of this property applies the words, and only while a PDF document is
            // loaded. Setting null does nothing to words already replaced.
            set { SetValue(BlackoutWordsProperty, value); }
        }

        private static void OnBlackoutWordsPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (C1PdfViewer)d;
            var old = (string[])e.OldValue;
            // Applies the new word list to the loaded PDF text.
            ctl.OnBlackoutWordsChanged(old);
        }

        /// <summary>
        /// Overridden. Raises the <see cref="UIElement.MouseLeftButtonDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="MouseButtonEventArgs"/> that
        /// contains the event data.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // When a handler has already dealt with the click, focus stays where it is.
            if (e.Handled)
                return;
            // Focus is needed so OnKeyDown receives the keys for scrolling and copying.
            this.Focus();
        }

        /// <summary>
        /// Overridden. Raises the <see cref="UIElement.MouseWheel"/> event.
        /// </summary>
        /// <param name="e">A <see cref="MouseWheelEventArgs"/> that
        /// contains the event data.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled)
                return;
            // With nothing to scroll, the event stays unhandled so an enclosing scroll viewer can
            // take it.
            if (ScrollableHeight == 0)
                return;
            // A positive delta (wheel turned away from the user) lowers the offset and scrolls up.
            // The change handler clamps the result to 0..ScrollableHeight.
            VerticalOffset -= e.Delta / mouseWheelScrollRatio;
            // Marked handled so outer containers do not scroll as well.
            e.Handled = true;
        }

        /// <summary>
        /// Overridden. Raises the <see cref="UIElement.KeyDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="KeyEventArgs"/> that
        /// contains the event data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            switch (e.Key)
            {
                // Arrow keys step by keyboardDelta, and the offset change handlers clamp the
                // result.
                case Key.Left: HorizontalOffset -= keyboardDelta; e.Handled = true; break;
                case Key.Right: HorizontalOffset += keyboardDelta; e.Handled = true; break;
                case Key.Up: VerticalOffset -= keyboardDelta; e.Handled = true; break;
                case Key.Down: VerticalOffset += keyboardDelta; e.Handled = true; break;
                // Space falls through to PageDown; both move by one viewport height.
                case Key.Space:
                case Key.PageDown: VerticalOffset += ViewportHeight; break;
                case Key.PageUp: VerticalOffset -= ViewportHeight; break;
                // C and Insert without a modifier do nothing; the modifier check below is what
                // triggers the copy.
                case Key.C:
                case Key.Insert:
                    // Ctrl covers Windows and Apple covers the Command key on a Mac. Ctrl+C and
                    // Ctrl+Insert both copy.
                    if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Windows)) != 0)
                        ClipboardCopy();
                    break;
            }
        }
    }
}
