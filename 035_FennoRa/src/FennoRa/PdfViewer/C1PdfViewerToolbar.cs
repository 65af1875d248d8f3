/*
 * Connects a templated toolbar to a PDF viewer and keeps the two in step. The toolbar has a page
 * number box, an editable zoom combo, a find box and three view-mode toggles. OnApplyTemplate
 * looks up each named template part and wires its input handlers, which write to the Viewer
 * property. Assigning Viewer moves this control's subscriptions to the new viewer's change events.
 * Those handlers refresh the combo items and selection, the toggles, the two-page button and the
 * FindResults text. Handlers that act on the viewer check Viewer for null, so parts can be wired
 * before any viewer is set.
 */
using FennoRa.Resources;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using FennoRa.PdfViewer.Resources;
using System;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Represents a C1PdfViewer toolbar for searching and zooming a document.
    /// </summary>
    [TemplatePart(Name = PageNumberElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = ZoomElementName, Type = typeof(C1ComboBox))]
    [TemplatePart(Name = FindElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = FitWidthElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = OnePageElementName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = TwoPagesElementName, Type = typeof(ToggleButton))]
    public class C1PdfViewerToolbar : Control
    {
        #region Style part names

        internal const string PageNumberElementName = "PageNumber";
        internal const string ZoomElementName = "Zoom";
        internal const string FindElementName = "Find";
        internal const string FitWidthElementName = "FitWidth";
        internal const string OnePageElementName = "OnePage";
        internal const string TwoPagesElementName = "TwoPages";

        #endregion
        #region Fields

        internal bool _isLoaded;
        internal TextBox _elementPageNumber;
        internal C1ComboBox _elementZoom;
        internal TextBox _elementFind;
        internal ToggleButton _elementFitWidth;
        internal ToggleButton _elementOnePage;
        internal ToggleButton _elementTwoPages;
        
        #endregion Fields

        #region Callbacks

        /// <summary>
        /// Only the old value is forwarded, because OnViewerChanged reads the new viewer back
        /// through the Viewer property.
        /// </summary>
        private static void OnViewerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolbar = d as C1PdfViewerToolbar;
            var oldViewer = (C1PdfViewer)e.OldValue;
            toolbar.OnViewerChanged(oldViewer);
        }

        #endregion Callbacks

        #region Event handlers/overridden

        /// <summary>
        /// Detaches every handler from the previous viewer before attaching to the new one, so a
        /// replaced viewer stops driving this toolbar and no handler is attached twice; the
        /// two-page button and zoom combo are then synced at once, since the events only report
        /// later changes.
        /// </summary>
        private void OnViewerChanged(C1PdfViewer old)
        {
            if (old != null)
            {
                old.ZoomChanged -= ReportViewer_ZoomChanged;
                old.IsFlowingChanged -= ReportViewer_IsFlowingChanged;
                old.ViewModeChanged -= ReportViewer_ViewModeChanged;
                old.FindCountChanged -= ReportViewer_FindCountChanged;
                old.FindTextChanged -= ReportViewer_FindTextChanged;
                old.FindNumberChanged -= ReportViewer_FindNumberChanged;
                old.PageCountChanged -= Viewer_PageCountChanged;
            }

            if (Viewer != null)
            {
                Viewer.ZoomChanged += ReportViewer_ZoomChanged;
                Viewer.IsFlowingChanged += ReportViewer_IsFlowingChanged;
                Viewer.ViewModeChanged += ReportViewer_ViewModeChanged;
                Viewer.FindCountChanged += ReportViewer_FindCountChanged;
                Viewer.FindTextChanged += ReportViewer_FindTextChanged;
                Viewer.FindNumberChanged += ReportViewer_FindNumberChanged;
                Viewer.PageCountChanged += Viewer_PageCountChanged;

                UpdateTwoPageButton();
                UpdateZoomCombo();
            }
        }

        /// <summary>
        /// A new page count can add or drop the TwoPages entry, so the combo is told to rebuild its
        /// items even when FitWidth is already listed.
        /// </summary>
        private void Viewer_PageCountChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateTwoPageButton();
            UpdateZoomCombo(true);
        }

        /// <summary>
        /// Find number, find text and find count all feed the same summary string, so each of them
        /// just recomputes it.
        /// </summary>
        private void ReportViewer_FindNumberChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateFindResults();
        }

        private void ReportViewer_FindTextChanged(object sender, PropertyChangedEventArgs<string> e)
        {
            UpdateFindResults();
        }

        private void ReportViewer_FindCountChanged(object sender, PropertyChangedEventArgs<int> e)
        {
            UpdateFindResults();
        }

        /// <summary>
        /// A mode change affects both the combo selection and which toggle shows as checked.
        /// </summary>
        private void ReportViewer_ViewModeChanged(object sender, PropertyChangedEventArgs<ViewMode> e)
        {
            UpdateZoomCombo();
            UpdateViewToggles();
        }

        private void ReportViewer_IsFlowingChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            UpdateZoomCombo();
        }

        private void ReportViewer_ZoomChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            UpdateZoomCombo();
        }

        /// <summary>
        /// Pressing Enter with integer text navigates to that page; any other text is ignored and
        /// stays in the box until focus leaves.
        /// </summary>
        private void InitializePageNumberPart()
        {
            _elementPageNumber.KeyDown += (s, e) =>
            {
                if (Viewer == null) return;

                int val;
                if (e.Key == Key.Enter &&
                    int.TryParse(_elementPageNumber.Text, out val))
                {
                    Viewer.GoToPage(val);
                }
            };

            var format = new Binding();
            format.StringFormat = "{0:d}";
            // Shows Viewer.PageNumber as a plain integer through the "{0:d}" format.
            var bd = format.From(this, x => x.Viewer.PageNumber, null);
            _elementPageNumber.SetBinding(TextBox.TextProperty, bd);

            // Re-applying the same binding on focus loss refreshes the box from the bound page
            // number, so an unsubmitted edit is replaced.
            _elementPageNumber.LostFocus += delegate
            {
                _elementPageNumber.SetBinding(TextBox.TextProperty, bd);
            };

            _elementPageNumber.GotFocus += delegate
            {
                // Selecting everything on focus lets typing replace the old number.
                _elementPageNumber.SelectAll();
            };
        }

        private void InitializeZoomPart()
        {
            // Editable so users can type a zoom such as "150%"; ZoomTypeConverter maps between
            // typed or displayed text and the items.
            _elementZoom.IsEditable = true;
            _elementZoom.ItemConverter = new ZoomTypeConverter();

            _elementZoom.SelectedItemChanged += delegate
            {
                if (Viewer == null) return;
                var item = _elementZoom.SelectedItem;
                // A numeric item sets ViewMode to Normal before applying the zoom, so a number
                // chosen while a fit or page mode is active takes effect as a plain zoom; a
                // ViewMode item just switches the mode.
                if (item is double)
                {
                    Viewer.ViewMode = ViewMode.Normal;
                    Viewer.Zoom = (double)item;

                }
                else if (item is ViewMode)
                {
                    Viewer.ViewMode = (ViewMode)item;
                }
            };

            UpdateZoomCombo();
        }

        private void InitializeFindPart()
        {
            // Enter moves to the next match, while every text change below pushes the search text
            // to the viewer, so the search follows typing.
            _elementFind.KeyDown += (s, e) =>
            {
                if (Viewer == null) return;

                if (e.Key == Key.Enter)
                {
                    Viewer.FindNext();
                }
            };

            _elementFind.TextChanged += (s, e) =>
            {
                if (Viewer == null) return;

                Viewer.FindText = _elementFind.Text;
            };

            _elementFind.GotFocus += delegate
            {
                _elementFind.SelectAll();
            };
        }

        private void InitializeFitWidthPart()
        {
            // Checked selects FitWidth and unchecked returns to Normal; the other toggles are
            // unchecked later through ViewModeChanged and UpdateViewToggles.
            _elementFitWidth.Click += delegate
            {
                if (Viewer != null)
                {
                    Viewer.ViewMode = (_elementFitWidth.IsChecked ?? false) ? ViewMode.FitWidth : ViewMode.Normal;
                }
            };
        }

        private void InitializeOnePagePart()
        {
            _elementOnePage.Click += delegate
            {
                if (Viewer != null)
                {
                    Viewer.ViewMode = (_elementOnePage.IsChecked ?? false) ? ViewMode.OnePage : ViewMode.Normal;
                }
            };
        }

        private void InitializeTwoPagesPart()
        {
            _elementTwoPages.Click += delegate
            {
                if (Viewer != null)
                {
                    Viewer.ViewMode = (_elementTwoPages.IsChecked ?? false) ? ViewMode.TwoPages : ViewMode.Normal;
                }
            };

            // Sets the initial enabled and checked state for the current viewer's page count.
            UpdateTwoPageButton();
        }

        private double[] FixedZooms
        {
            get { return C1PdfViewer.FixedZooms; }
        }

        /// <summary>
        /// When the viewer flows, the item list holds only the fixed zooms. When it does not, the
        /// list is FitWidth, OnePage, TwoPages (added only when there is more than one page), then
        /// the zooms. The list is rebuilt only when its kind must change, or when the page count
        /// changed. For example, with a non-flowing viewer going from 1 to 3 pages, FitWidth is
        /// already listed, so only hasChangedPageCount causes the rebuild that adds TwoPages.
        /// </summary>
        private void UpdateZoomCombo(bool hasChangedPageCount = false)
        {
            if (Viewer == null || _elementZoom == null) return;

            // Switches to the zoom-only list when the current list still holds mode entries, is
            // empty, or has no source yet.
            if (Viewer.IsFlowing && (_elementZoom.Items.Contains(ViewMode.FitWidth) ||
                _elementZoom.Items.Count == 0 || _elementZoom.ItemsSource == null))
            {
                _elementZoom.ItemsSource = FixedZooms.Cast<object>();
            }
            else if (!Viewer.IsFlowing) 
            {
                if (!_elementZoom.Items.Contains(ViewMode.FitWidth) || hasChangedPageCount)
                {
                    var source = new List<object>();
                    source.Add(ViewMode.FitWidth);
                    source.Add(ViewMode.OnePage);
                    if (Viewer.PageCount > 1) source.Add(ViewMode.TwoPages);
                    source.AddRange(FixedZooms.Cast<object>());
                    _elementZoom.ItemsSource = source;
                }
            }

            // In Normal mode or while flowing, the selection shows the numeric zoom; otherwise it
            // shows the active mode.
            if (Viewer.ViewMode == ViewMode.Normal || Viewer.IsFlowing)
            {
                _elementZoom.SelectedItem = Viewer.Zoom;
            }
            else
            {
                // The mode is assigned only when the selection differs from it, so an
                // already-matching selection is left untouched.
                if (_elementZoom.SelectedItem == null || (_elementZoom.SelectedItem != null && !_elementZoom.SelectedItem.Equals(Viewer.ViewMode)))
                    _elementZoom.SelectedItem = Viewer.ViewMode;
            }
        }

        private void UpdateFindResults()
        {
            // Empty text means no viewer or no active search, which keeps any stale count off the
            // toolbar.
            if (Viewer == null || string.IsNullOrEmpty(Viewer.FindText))
            {
                FindResults = "";
                return;
            }

            // With no matches this shows just "0"; otherwise the localized resource format
            // receives the current match number and the total, for example 2 and 5.
            FindResults = Viewer.FindCount == 0 ? "0" : string.Format(FennoRa_PdfViewer.FindResults, 
                Viewer.FindNumber , Viewer.FindCount);
        }

        private void UpdateViewToggles()
        {
            if (Viewer == null) return;

            if (_elementFitWidth != null)
            {
                // ViewMode holds a single value, so at most one of the three toggles ends up
                // checked.
                _elementFitWidth.IsChecked = Viewer.ViewMode == ViewMode.FitWidth;
            }
            if (_elementOnePage != null)
            {
                _elementOnePage.IsChecked = Viewer.ViewMode == ViewMode.OnePage;
            }
            if (_elementTwoPages != null)
            {
                _elementTwoPages.IsChecked = Viewer.ViewMode == ViewMode.TwoPages;
            }
        }

        private void UpdateTwoPageButton()
        {
            if (_elementTwoPages != null && Viewer != null)
            {
                // Two-page view is disabled for single-page documents, and the button is shown
                // unchecked whenever it is disabled, even if the viewer's mode is TwoPages.
                _elementTwoPages.IsEnabled = Viewer.PageCount > 1;
                _elementTwoPages.IsChecked = Viewer.ViewMode == ViewMode.TwoPages && _elementTwoPages.IsEnabled;
            }
        }

        #endregion Event handlers/overridden

        #region Properties (3)


        /// <summary>
        /// Gets or sets the C1PdfViewer control associated with this findtoolbar.
        /// </summary>
        public C1PdfViewer Viewer
        {
            get { return (C1PdfViewer)GetValue(ViewerProperty); }
            // Setting this runs OnViewerPropertyChanged, which moves the event subscriptions to
            // the new viewer.
            set { SetValue(ViewerProperty, value); }
        }

        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty ViewerProperty =
            DependencyProperty.Register("Viewer", typeof(C1PdfViewer),
            typeof(C1PdfViewerToolbar), new PropertyMetadata(OnViewerPropertyChanged));


        /// <summary>
        /// Gets or sets the result associated with this findtoolbar.
        /// </summary>
        public string FindResults
        {
            get { return (string)GetValue(FindResultsProperty); }
            // Only this class writes the value, through UpdateFindResults, for the template to
            // display.
            private set { SetValue(FindResultsProperty, value); }
        }

        /// <summary>
        /// FindResults Dependency Property
        /// </summary>
        public static readonly DependencyProperty FindResultsProperty =
            DependencyProperty.Register("FindResults", typeof(string),
            typeof(C1PdfViewerToolbar), null);

        /// <summary>
        /// Gets or sets the OpenButtonVisibility associated with this findtoolbar.
        /// </summary>
        public Visibility OpenButtonVisibility
        {
            get { return (Visibility)GetValue(OpenButtonVisibilityProperty); }
            set { SetValue(OpenButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// OpenButtonVisibility Dependency Property
        /// </summary>
        public static readonly DependencyProperty OpenButtonVisibilityProperty =
            DependencyProperty.Register("OpenButtonVisibility", typeof(Visibility),
            typeof(C1PdfViewerToolbar), null);

        #endregion Properties

        #region ctor

        /// <summary>
        /// Initializes the <see cref="C1PdfViewerToolbar"/>.
        /// </summary>
        public C1PdfViewerToolbar()
        {
            // Makes the theme style keyed by this type supply the template whose parts
            // OnApplyTemplate looks up.
            DefaultStyleKey = typeof(C1PdfViewerToolbar);
        }

        #endregion ctor

        #region Overrides

        /// <summary>
        /// Called when ApplyTemplate is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects the messages ApplyTemplateHelper reports for each part lookup; a non-empty
            // result fails the template below.
            string errors = string.Empty;

            base.OnApplyTemplate();

            // Marked loaded before the lookups and reset to false further down if any lookup
            // reported a problem.
            _isLoaded = true;
            // Every part is looked up with required set to false and initialized only when found,
            // so a template may leave out any of them.
            this._elementPageNumber = this.GetTemplateChild<TextBox>(PageNumberElementName, false, ref errors);
            if (this._elementPageNumber != null)
            {
                this.InitializePageNumberPart();
            }
            this._elementZoom = this.GetTemplateChild<C1ComboBox>(ZoomElementName, false, ref errors);
            if (this._elementZoom != null)
            {
                this.InitializeZoomPart();
            }
            this._elementFind = this.GetTemplateChild<TextBox>(FindElementName, false, ref errors);
            if (this._elementFind != null)
            {
                this.InitializeFindPart();
            }
            this._elementFitWidth = this.GetTemplateChild<ToggleButton>(FitWidthElementName, false, ref errors);
            if (this._elementFitWidth != null)
            {
                this.InitializeFitWidthPart();
            }
            this._elementOnePage = this.GetTemplateChild<ToggleButton>(OnePageElementName, false, ref errors);
            if (this._elementOnePage != null)
            {
                this.InitializeOnePagePart();
            }
            this._elementTwoPages = this.GetTemplateChild<ToggleButton>(TwoPagesElementName, false, ref errors);
            if (this._elementTwoPages != null)
            {
                this.InitializeTwoPagesPart();
            }

            // Outside design mode, errors with a template present throw; in the designer the
            // control just stays not loaded.
            if (!string.IsNullOrEmpty(errors))
            {
                this._isLoaded = false;
                if (this.Template != null && !PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1PdfViewerToolbar.\nDetails: {0}",
                        errors));
                }
            }
        }

        #endregion Overrides
        #region Utilities

        /// <summary>
        /// Looks up the named part, lets ApplyTemplateHelper append to errors, and returns null
        /// when the child is absent or not of type T.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var child = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Looks in the given root's own resource dictionary rather than among template
            // children, with the same verification and null-on-mismatch result.
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            // Shorthand for the Storyboard form of the resource lookup.
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion
    }

    /// <summary>
    ///  Provides data for the <see cref="FennoRa.PdfViewer.C1PdfViewer.RequestNavigate"/> event.
    /// </summary>
    public class RequestNavigateEventArgs : EventArgs
    {
        /// <summary>
        /// The constructorr
        /// </summary>
        /// <param name="target">Target field</param>
        /// <param name="uri">Uri for target field</param>
        public RequestNavigateEventArgs(string target, Uri uri)
        {
            // Stores both values as given, with no checks.
            this.Target = target;
            this.Uri = uri;
        }

        /// <summary>
        /// Target of the event
        /// </summary>
        public string Target { get; private set; }
        /// <summary>
        /// Uri for target field
        /// </summary>
        public Uri Uri { get; private set; }
    }
}
