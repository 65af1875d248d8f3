using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;

#if FENNORA
using GestureEventArgs = FennoRa.C1TappedEventArgs;
#else
using GestureEventArgs = C1.Phone.C1TappedEventArgs;
#endif
#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// An ItemsControl capable of displaying the items in a 2D scrolling viewport;
    /// it features get/set grid indexes and various event notifications
    /// </summary>
    [TemplatePart(Name = ScrollViewerElementName, Type = typeof(ScrollViewer))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1ListViewerItem))]
    public class C1ListViewer : C1ItemsControl, INotifyPropertyChanged
    {
        private DoubleAnimation _moveAnimation = new DoubleAnimation();
        private const string ScrollingVisualStateName = "Scrolling";
        private const string NotScrollingVisualStateName = "NotScrolling";
        private const string ScrollingVisualStateGroupName = "ScrollStates";
        internal const string ScrollViewerElementName = "ScrollViewer";

        internal bool _isLoaded;
        internal ScrollViewer _elementScrollViewer;

        private BitmapCache _cache = new BitmapCache();
        private Storyboard _moveStoryboard = new Storyboard();
        private bool _updatePostionOnZoomChanged = true;
        private bool _isScrolling;
        private bool _isZooming;
        private C1ListViewerPanel _panel;
        private BitmapCache _resizeableCache;

        private double _initialZoom = 1;
        private double _finalZoom = 1;
        private double _startZoom;

        private double _startHorizontalOffset;
        private double _startVerticalOffset;
        private double _startManipulationX;
        private double _startManipulationY;
        private Point _initialScreenPosition;
        private Point _initialPosition;
        private Point _finalPosition;
        private Action _moveCompleted;

        /// <summary>
        /// The default value of 1 matches the end value of the move animation.
        /// </summary>
        internal static readonly DependencyProperty MoveAnimationProperty =
            DependencyProperty.Register("MoveAnimation", typeof(double), typeof(C1ListViewer), new PropertyMetadata((double)1, (d, a) => ((C1ListViewer)d).MoveAnimationStep((double)a.NewValue)));
        internal static readonly DependencyProperty HorizontalOffsetProperty =
                DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(C1ListViewer), new PropertyMetadata((double)0, (d, a) => ((C1ListViewer)d).OnHorizontalOffsetChanged()));
        internal static readonly DependencyProperty VerticalOffsetProperty =
                DependencyProperty.Register("VerticalOffset", typeof(double), typeof(C1ListViewer), new PropertyMetadata((double)0, (d, a) => ((C1ListViewer)d).OnVerticalOffsetChanged()));

        /// <summary>
        /// Identifies the ItemWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(C1ListViewer), new PropertyMetadata(double.NaN, OnItemWidthPropertyChanged));

        /// <summary>
        /// Identifies the ItemHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(C1ListViewer), new PropertyMetadata(double.NaN, OnItemHeightPropertyChanged));

        /// <summary>
        /// Identifies the PreviewItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewItemTemplateProperty =
            DependencyProperty.Register("PreviewItemTemplate", typeof(DataTemplate), typeof(C1ListViewer), null);

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1ListViewer), new PropertyMetadata(Orientation.Horizontal, OnOrientationPropertyChanged));

        /// <summary>
        /// Identifies the RefreshWhileScrolling dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshWhileScrollingProperty =
            DependencyProperty.Register("RefreshWhileScrolling", typeof(bool), typeof(C1ListViewer), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the ViewportGap dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportGapProperty =
            DependencyProperty.Register("ViewportGap", typeof(double), typeof(C1ListViewer), new PropertyMetadata(0.5));

        /// <summary>
        /// Identifies the ViewportPreviewGap dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportPreviewGapProperty =
            DependencyProperty.Register("ViewportPreviewGap", typeof(double), typeof(C1ListViewer), new PropertyMetadata(5.0));

        /// <summary>
        /// Identifies the Zoom dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(C1ZoomUnit), typeof(C1ListViewer), new PropertyMetadata(new C1ZoomUnit(1.0), OnZoomPropertyChanged));

        /// <summary>
        /// Identifies the MinZoom dependency property.
        /// </summary>
        public static readonly DependencyProperty MinZoomProperty =
            DependencyProperty.Register("MinZoom", typeof(double), typeof(C1ListViewer), new PropertyMetadata(0.3, OnMinZoomPropertyChanged));

        /// <summary>
        /// Identifies the MaxZoom dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxZoomProperty =
            DependencyProperty.Register("MaxZoom", typeof(double), typeof(C1ListViewer), new PropertyMetadata(3.0, OnMaxZoomPropertyChanged));

        /// <summary>
        /// Identifies the ZoomMode dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
            DependencyProperty.Register("ZoomMode", typeof(ZoomMode), typeof(C1ListViewer), new PropertyMetadata(ZoomMode.Enabled, OnZoomModePropertyChanged));

        /// <summary>
        /// Identifies the VerticalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1ListViewer), new PropertyMetadata(ScrollBarVisibility.Auto, OnVerticalScrollBarVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the HorizontalScrollBarVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(C1ListViewer), new PropertyMetadata(ScrollBarVisibility.Auto, OnHorizontalScrollBarVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ListViewer), null);

        /// <summary>
        /// Identifies the IsSwipeEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSwipeEnabledProperty =
            DependencyProperty.Register("IsSwipeEnabled", typeof(bool), typeof(C1ListViewer), new PropertyMetadata(true));

        /// <summary>
        /// Occurs when the vertical offset changed.
        /// </summary>
        public event EventHandler VerticalOffsetChanged;

        /// <summary>
        /// Occurs when the horizontal offset changed.
        /// </summary>
        public event EventHandler HorizontalOffsetChanged;

        /// <summary>
        /// Occurs when the zoom changed.
        /// </summary>
        public event EventHandler ZoomChanged;

        /// <summary>
        /// Occurs when an item is clicked.
        /// </summary>
        public event EventHandler<EventArgs> ItemClick;

        /// <summary>
        /// Occurs when an item is tapped.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemTap;

        /// <summary>
        /// Occurs when an item is held.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemHold;

        /// <summary>
        /// Occurs when an item is added to the visual tree.
        /// </summary>
        public event EventHandler ItemContainerLoaded;

        /// <summary>
        /// Occurs when an item is removed from the visual tree.
        /// </summary>
        public event EventHandler ItemContainerUnloading;

        /// <summary>
        /// Occurs when property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of C1ListViewer class.
        /// </summary>
        public C1ListViewer()
        {
            DefaultStyleKey = typeof(C1ListViewer);
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Sets up the animation used to move and zoom the viewport.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // The move animation runs for 500 ms and eases out. It produces values from 0 to 1 on
            // this control's MoveAnimation property, which MoveAnimationStep reads as progress.
            _moveAnimation.EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut };
            _moveAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            _moveAnimation.From = 0;
            _moveAnimation.To = 1;
            Storyboard.SetTarget(_moveAnimation, this);
            Storyboard.SetTargetProperty(_moveAnimation, new PropertyPath("MoveAnimation"));
            _moveStoryboard.Completed += OnMoveAnimationCompleted;
            _moveStoryboard.Children.Add(_moveAnimation);
        }

        /// <summary>
        /// Resets the cached panel before a new template is applied.
        /// </summary>
        private void OnBeforeApplyTemplate()
        {
            if (_panel != null)
            {
                _panel = null;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes
        /// (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method
        /// is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The cached panel is dropped so the Panel getter resolves the new items host and runs
            // InitializePanel for it again.
            OnBeforeApplyTemplate();
            var templatePartErrors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;

            // retrieves the template parts
            _elementScrollViewer = GetTemplateChild<ScrollViewer>(ScrollViewerElementName, true, ref templatePartErrors);
            if (_elementScrollViewer != null)
            {
                // initializes the ScrollViewer part
                InitializeScrollViewerPart();
            }

            // if we encountered any errors when retrieving template parts, remember this
            if (!string.IsNullOrEmpty(templatePartErrors))
            {
                // A template with missing parts leaves the control marked as not loaded.
                _isLoaded = false;
                // if the template is missing, we do not want the visual editor to show an error
                if (Template == null)
                    return;

                // Outside design mode, a template with missing parts is an error and stops
                // template application.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1ListViewer.\nDetails: {0}", templatePartErrors));
                }
            }
        }

        /// <summary>
        /// Initializes the ScrollViewer template part.
        /// </summary>
        protected virtual void InitializeScrollViewerPart()
        {
            FrameworkElement root = null;
            try
            {
                // The ScrollViewer's own template must be applied before its first visual child
                // can be read.
                _elementScrollViewer.ApplyTemplate();
                root = VisualTreeHelper.GetChild(_elementScrollViewer, 0) as FrameworkElement;
            }
            catch
            {
            }
            // Without a template root, neither the scroll states nor the offset bindings are
            // hooked up.
            if (root == null)
                return;

            var scrollStates = Extensions.GetVisualStateGroup(root, ScrollingVisualStateGroupName);
            if (scrollStates != null)
            {
                // The Scrolling and NotScrolling visual states are the signal for IsScrolling.
                scrollStates.CurrentStateChanging += OnScrollingStateChanging;
            }
            // The ScrollViewer offsets are bound to private dependency properties so offset
            // changes reach this control through the property callbacks.
            SetBinding(HorizontalOffsetProperty, new Binding { Path = new PropertyPath("HorizontalOffset"), Source = _elementScrollViewer });
            SetBinding(VerticalOffsetProperty, new Binding { Path = new PropertyPath("VerticalOffset"), Source = _elementScrollViewer });
            _elementScrollViewer.SizeChanged += OnScrollViewerSizeChanged;
            UpdateScrollViewer();
        }

        /// <summary>
        /// Initializes the items panel and attaches the tap and zoom helpers.
        /// </summary>
        protected virtual void InitializePanel()
        {
            // Manipulation routing optimisation is turned off on the panel before the tap and zoom
            // helpers are attached.
            Panel.SetUseOptimizedManipulationRouting(false);
            UpdateViewport();
            var tapHelper = new C1TapHelper(Panel, false);
            tapHelper.Tapped += OnItemTapped;
            tapHelper.Tapped += (s, e) => OnTap(e);
            tapHelper.DoubleTapped += (s, e) => OnDoubleTap(e);
            tapHelper.Holding += (s, e) => OnHold(e);
            Panel.Zoom = Zoom;
            // In design mode the zoom helper is not attached and the orientation update is
            // skipped.
            if (PlatformIndependent.IsInDesignMode(this))
                return;

            var zoomHelper = new C1ZoomHelper(Panel, true, true, true);
            zoomHelper.ZoomStarted += OnZoomStarted;
            zoomHelper.ZoomDelta += OnZoomDelta;
            zoomHelper.ZoomCompleted += OnZoomCompleted;
            UpdatePanelOrientation();
        }

        /// <summary>
        /// Retrieves a control's template child with the specified name and type from the 
        /// template visual tree of the object.
        /// </summary>
        /// <typeparam name="T">The tempate child type.</typeparam>
        /// <param name="childName">The tempate child name.</param>
        /// <param name="required">A boolean value indicating whether the child is required or optional.</param>
        /// <param name="errors">A list of errors encountered so far (from previous templates parts).</param>
        /// <returns>A theme child whose Name property matches childName and that implements type T.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var templatePart = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
                "template part", childName, templatePart, required, ref errors);
            return templatePart as T;
        }

        /// <summary>
        /// Retrieves the specified template resource as the specified type from a FrameworkElement.
        /// </summary>
        /// <typeparam name="T">The type to retrieve the resource as.</typeparam>
        /// <param name="root">The FrameworkElement from which to get the resource from.</param>
        /// <param name="resourceName">The name of the resource to retrieve.</param>
        /// <param name="required">A boolean value indicating whether the child is required or optional.</param>
        /// <param name="errors">A list of errors encountered so far (from previous templates parts).</param>
        /// <returns>The specified resource as the specified type.</returns>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var templateResource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T),
                "resource", resourceName, templateResource, required, ref errors);
            return templateResource as T;
        }

        /// <summary>
        /// Retrieves the specified template resource as a Storyboard from a FrameworkElement.
        /// </summary>
        /// <param name="root">The FrameworkElement from which to get the resource from.</param>
        /// <param name="resourceName">The name of the resource to retrieve.</param>
        /// <param name="required">A boolean value indicating whether the child is required or optional.</param>
        /// <param name="errors">A list of errors encountered so far (from previous templates parts).</param>
        /// <returns>The specified resource as a Storyboard.</returns>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        /// <summary>
        /// The collection of template elements applied to the currently displayed items
        /// </summary>
        protected internal C1ListViewerPanel Panel
        {
            get
            {
                // The items host is resolved lazily, and InitializePanel runs once for each newly
                // resolved panel. The getter returns null until an items host exists, so callers
                // check for null.
                if (_panel == null)
                {
                    _panel = Extensions.GetItemsHost(this) as C1ListViewerPanel;
                    if (_panel != null)
                    {
                        InitializePanel();
                    }
                }
                return _panel;
            }
        }

        /// <summary>
        /// Gets whether the viewer is currently scrolling.
        /// </summary>
        public bool IsScrolling
        {
            get { return _isScrolling; }
        }

        /// <summary>
        /// Gets the <see cref="System.Windows.Controls.ScrollViewer"/> container (if applied).
        /// </summary>
        protected internal ScrollViewer ScrollViewer
        {
            get { return _elementScrollViewer; }
        }

        /// <summary>
        /// Gets the actual zoom of the viewport.
        /// </summary>
        public double ActualZoom
        {
            get
            {
                if (Panel != null)
                {
                    return Panel.ActualZoom;
                }
                else return 1.0;
            }
        }

        /// <summary>
        /// Gets the actual minimum zoom of the viewport.
        /// </summary>
        public double ActualMinZoom
        {
            get
            {
                // NaN, infinite or negative limits fall back to 0, which means no lower bound.
                if (!double.IsNaN(MinZoom) && !double.IsInfinity(MinZoom) && MinZoom >= 0)
                    return MinZoom;
                else return 0;
            }
        }

        /// <summary>
        /// Gets the actual maximum zoom of the viewport.
        /// </summary>
        public double ActualMaxZoom
        {
            get
            {
                // NaN, infinite or negative limits fall back to positive infinity, which means no
                // upper bound.
                if (!double.IsNaN(MaxZoom) && !double.IsInfinity(MaxZoom) && MaxZoom >= 0)
                    return MaxZoom;
                else return double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Gets the flag indicating if a manipulation was initiated, but it is not completed (due to velocity)
        /// </summary>
        public bool IsZooming
        {
            get { return _isZooming; }
            private set
            {
                _isZooming = value;
                // PropertyChanged is raised on every set, even when the value does not change.
                RaisePropertyChanged("IsZooming");
            }
        }

        internal BitmapCache ResizableCache
        {
            get
            {
                // The cache is created on first use and gets its RenderAtScale at once, so it
                // never starts at the default scale.
                if (_resizeableCache == null)
                {
                    _resizeableCache = new BitmapCache();
                    UpdateRenderAtScale();
                }
                return _resizeableCache;
            }
        }

        internal BitmapCache FixedCache
        {
            get { return _cache; }
        }

        /// <summary>
        /// Sets the zoom to a new value and keep the offsets.
        /// </summary>
        /// <param name="zoom">The new zoom.</param>
        private void SetZoom(C1ZoomUnit zoom)
        {
            // The flag is cleared only for the duration of the assignment, so later Zoom changes
            // from outside still rescale the offsets.
            _updatePostionOnZoomChanged = false;
            Zoom = zoom;
            _updatePostionOnZoomChanged = true;
        }

        /// <summary>
        /// Handles changes to the <see cref="MinZoom"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnMinZoomChanged(double oldValue)
        {
            if (Panel != null)
                Panel.Refresh();
        }

        /// <summary>
        /// Handles changes to the <see cref="MaxZoom"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnMaxZoomChanged(double oldValue)
        {
            if (Panel != null)
                Panel.Refresh();
        }

        /// <summary>
        /// Handles changes to the <see cref="Zoom"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnZoomChanged(C1ZoomUnit oldValue)
        {
            if (ScrollViewer != null && Panel != null)
            {
                if (_updatePostionOnZoomChanged)
                {
                    // Offsets are read before the panel zoom changes, so they are still in the old
                    // zoom's scale.
                    var previousHorizonalOffset = ScrollViewer.HorizontalOffset;
                    var previousVerticalOffset = ScrollViewer.VerticalOffset;

                    var previousZoom = Panel.ActualZoom;
                    Panel.Zoom = Zoom;
                    // The layout pass is needed so Panel.ActualZoom reflects the new Zoom value.
                    // The actual zoom can differ from the requested C1ZoomUnit.
                    Panel.UpdateLayout();
                    var newZoom = Panel.ActualZoom;

                    // Offsets are scaled by the zoom ratio so the same content stays at the
                    // top-left corner. Example: offset 300 at zoom 1 becomes 600 at zoom 2.
                    ScrollViewer.ScrollToHorizontalOffset(previousHorizonalOffset * newZoom / previousZoom);
                    ScrollViewer.ScrollToVerticalOffset(previousVerticalOffset * newZoom / previousZoom);
                }
                else
                {
                    Panel.Zoom = Zoom;
                }
            }
            // ZoomChanged is raised even when there is no template or panel yet.
            if (ZoomChanged != null)
                ZoomChanged(this, new EventArgs());
        }

        /// <summary>
        /// Gets the index of the item shown at a point on the screen (zero based).
        /// </summary>
        /// <param name="screenPoint">A point (screen coordinates) on the items host that contains all the items</param>
        /// <returns>The item index, or -1 if there is no item on that certain position.</returns>
        public int GetIndexAt(Point screenPoint)
        {
            if (Panel != null)
            {
                // Returns -1 when there is no panel yet.
                return Panel.GetIndexAt(GetAbsolutePoint(screenPoint));
            }
            else return -1;
        }

        /// <summary>
        /// Converts a point in the viewer screen coordinate system to an absolute item point.
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        private Point GetAbsolutePoint(Point screenPoint)
        {
            // The screen point plus the scroll offsets gives a render-space point within the
            // panel, which the panel then converts to absolute coordinates.
            return Panel.ConvertToAbsoluteCoordinates(new Point(ScrollViewer.HorizontalOffset + screenPoint.X, ScrollViewer.VerticalOffset + screenPoint.Y));
        }

        /// <summary>
        /// Scrolls the viewer to the specified vertical offset (absolute coordinates).
        /// </summary>
        /// <param name="offset">The vertical offset from the top of the scrolling viewport.</param>
        public void ScrollToVerticalOffset(double offset)
        {
            // Without an applied template the call is ignored; ScrollToHorizontalOffset behaves
            // the same way.
            if (ScrollViewer != null)
                ScrollViewer.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// Scrolls the viewer to the specified horizontal offset (absolute coordinates).
        /// </summary>
        /// <param name="offset">The horizontal offset from the top of the scrolling viewport.</param>
        public void ScrollToHorizontalOffset(double offset)
        {
            if (_elementScrollViewer != null)
                _elementScrollViewer.ScrollToHorizontalOffset(offset);
        }

        /// <summary>
        /// Updates the panel orientation when the property value has changed.
        /// </summary>
        private void UpdatePanelOrientation()
        {
            var panel = Panel;
        }

        /// <summary>
        /// Updates the ScrollViewer visibility properties based on the settings and orientation.
        /// </summary>
        private void UpdateScrollViewer()
        {
            if (ScrollViewer != null)
            {
                // While swipe is enabled, the scroll bar along the orientation axis is disabled
                // regardless of the user setting. The other axis keeps the user's visibility.
                ScrollViewer.HorizontalScrollBarVisibility = IsSwipeEnabled && Orientation == Orientation.Horizontal ? ScrollBarVisibility.Disabled : HorizontalScrollBarVisibility;
                ScrollViewer.VerticalScrollBarVisibility = IsSwipeEnabled && Orientation == Orientation.Vertical ? ScrollBarVisibility.Disabled : VerticalScrollBarVisibility;
            }
         }

        /// <summary>
        /// Handles changes to the <see cref="Orientation"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnOrientationChanged(Orientation oldValue)
        {
            UpdatePanelOrientation();
            UpdateScrollViewer();
            if (Panel != null)
                Panel.Refresh();
        }

        /// <summary>
        /// Handles changes to the <see cref="ZoomMode"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnZoomModeChanged(ZoomMode oldValue)
        {
            UpdateScrollViewer();
        }

        /// <summary>
        /// Handles changes to the <see cref="VerticalScrollBarVisibility"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnVerticalScrollBarVisibilityChanged(ScrollBarVisibility oldValue)
        {
            UpdateScrollViewer();
        }

        /// <summary>
        /// Handles changes to the <see cref="HorizontalScrollBarVisibility"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnHorizontalScrollBarVisibilityChanged(ScrollBarVisibility oldValue)
        {
            UpdateScrollViewer();
        }

        /// <summary>
        /// Handles changes to the <see cref="ItemWidth"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnItemWidthChanged(double oldValue)
        {
            UpdateViewport();
        }

        /// <summary>
        /// Handles changes to the <see cref="ItemHeight"/> property.
        /// </summary>
        /// <param name="oldValue">The old property value.</param>
        private void OnItemHeightChanged(double oldValue)
        {
            UpdateViewport();
        }

        #region ItemsControl Overrides

        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The object to check.</param>
        /// <returns>true if the object is its own container; otherwise, false.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is C1ListViewerItem);
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>The element that is used to display the given item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            C1ListViewerItem item = new C1ListViewerItem();
            // The container's Style is bound to ItemStyle, so later changes to ItemStyle reach
            // containers that already exist.
            item.SetBinding(FrameworkElement.StyleProperty, new Binding().From(this, x => x.ItemStyle));
            return item;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">The element that is used to display the given item.</param>
        /// <param name="item">The item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            C1ListViewerItem c1ListBoxItem = element as C1ListViewerItem;

            // A container that is its own item keeps its content; only generated containers
            // receive preview content and templates.
            if (element != item)
            {
                C1DataTemplateSelector actualItemTemplateSelector = this.ItemTemplateSelector;
                // A template chosen by the selector wins over ItemTemplate. A null result from the
                // selector falls back to ItemTemplate.
                DataTemplate itemTemplate = (actualItemTemplateSelector != null) ? actualItemTemplateSelector.SelectTemplate(item, element) : null;
                if (itemTemplate == null)
                {
                    itemTemplate = this.ItemTemplate;
                }
                var normalTemplate = itemTemplate;

                // FrameworkElement items are not placed as preview content.
                if (!(item is FrameworkElement))
                {
                    c1ListBoxItem.PreviewContent = item;
                }
                // Without a PreviewItemTemplate, the preview uses the same template as the normal
                // content.
                c1ListBoxItem.PreviewContentTemplate = PreviewItemTemplate ?? normalTemplate;
            }
            c1ListBoxItem.IsPrepared = true;
            // The container, not the viewer, is the sender of ItemContainerLoaded.
            if (ItemContainerLoaded != null)
                ItemContainerLoaded(c1ListBoxItem, new EventArgs());
        }

        /// <summary>
        /// Undoes the effects of the PrepareContainerForItemOverride method.
        /// </summary>
        /// <param name="element">The container element.</param>
        /// <param name="item">The item.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            C1ListViewerItem c1ListBoxItem = element as C1ListViewerItem;
            // The container is marked unprepared and ItemContainerUnloading is raised before its
            // content is cleared, so handlers still see the item's content.
            c1ListBoxItem.IsPrepared = false;
            if (ItemContainerUnloading != null)
                ItemContainerUnloading(c1ListBoxItem, new EventArgs());
            if (element != item)
            {
                c1ListBoxItem.PreviewContent = null;
                c1ListBoxItem.PreviewContentTemplate = null;
                c1ListBoxItem.ContentTemplate = null;
                c1ListBoxItem.Content = null;
                // Reused containers go back to the Preview state so they start from preview when
                // prepared for another item.
                c1ListBoxItem.State = C1ListBoxItemState.Preview;
            }
        }

        #endregion

        /// <summary>
        /// Handles the scrolling state changes.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnScrollingStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            // Any other state name leaves _isScrolling unchanged, yet IsScrolling is still
            // announced below.
            if (e.NewState.Name == ScrollingVisualStateName)
            {
                _isScrolling = true;
                UpdateViewport();
            }
            if (e.NewState.Name == NotScrollingVisualStateName)
            {
                _isScrolling = false;
                UpdateViewport();
            }
            RaisePropertyChanged("IsScrolling");
        }

        /// <summary>
        /// Handles vertical offset changes.
        /// </summary>
        private void OnVerticalOffsetChanged()
        {
            // In horizontal orientation only vertical offset changes remeasure the panel;
            // OnHorizontalOffsetChanged mirrors this for vertical orientation. The event is raised
            // in both cases.
            if (Orientation == Orientation.Horizontal)
            {
                UpdateViewport();
            }
            RaiseVerticalOffsetChanged();
        }

        /// <summary>
        /// Handles horizontal offset changes.
        /// </summary>
        private void OnHorizontalOffsetChanged()
        {
            if (Orientation == Orientation.Vertical)
            {
                UpdateViewport();
            }
            RaiseHorizontalOffsetChanged();
        }

        /// <summary>
        /// Raises the VerticalOffsetChanged event.
        /// </summary>
        private void RaiseVerticalOffsetChanged()
        {
            if (VerticalOffsetChanged != null)
                VerticalOffsetChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raises the HorizontalOffsetChanged event.
        /// </summary>
        private void RaiseHorizontalOffsetChanged()
        {
            if (HorizontalOffsetChanged != null)
                HorizontalOffsetChanged(this, new EventArgs());
        }

        /// <summary>
        /// Handles the SizeChanged of the ScrollViewer object.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnScrollViewerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Panel != null)
            {
                // The panel's size-dependent zoom values are invalidated before remeasuring so the
                // next measure uses the new viewport size.
                Panel.InvalidateOneItemZoom();
                Panel.InvalidateFillZoom();
            }
            UpdateViewport();
        }

        /// <summary>
        /// Update the viewport by invalidating the measure of the panel.
        /// </summary>
        internal void UpdateViewport()
        {
            if (Panel != null)
                Panel.InvalidateMeasure();
        }

        /// <summary>
        /// Handles a tap on an item.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnItemTapped(object sender, C1TappedEventArgs e)
        {
            if (Panel != null)
            {
                var point = e.GetPosition(null);
                // The hit test uses root coordinates, and the first C1ListViewerItem found is the
                // one reported.
                var item = Extensions.HitTest(this, point).FirstOrDefault(uie => uie is C1ListViewerItem) as C1ListViewerItem;
                if (item != null)
                {
                    OnItemClick(item, e.OriginalEventArgs);
                }
            }
        }

        /// <summary>
        /// Notifies that a C1ListBoxItem has been clicked.
        /// </summary>
        /// <param name="listBoxItem"></param>
        /// <param name="e"></param>
        private void OnItemClick(C1ListViewerItem listBoxItem, RoutedEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(listBoxItem, new EventArgs());
        }

        /// <summary>
        /// When overridden in a derived class, is called when a tap is detected on that element.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        private void OnTap(GestureEventArgs e)
        {
            if (Panel != null)
            {
                // This looks for C1ListBoxItem elements under the tap. ItemTap is raised only when
                // one is found, with that element as sender.
                var item = System.Windows.Media.VisualTreeHelperExtensions.FindElementsInHostCoordinates(e.GetPosition(null), null).FirstOrDefault(uie => uie is C1ListBoxItem) as C1ListBoxItem;
                if (item != null)
                {
                    OnItemTap(item, e);
                }
            }
        }

        /// <summary>
        /// When overridden in a derived class, is called when an element is held.
        /// </summary>
        /// <param name="e">The event arguments</param>
        private void OnHold(GestureEventArgs e)
        {
            if (Panel != null)
            {
                var item = System.Windows.Media.VisualTreeHelperExtensions.FindElementsInHostCoordinates(e.GetPosition(null), null).FirstOrDefault(uie => uie is C1ListBoxItem) as C1ListBoxItem;
                if (item != null)
                {
                    OnItemHold(item, e);
                }
            }
        }

        /// <summary>
        /// Notifies the tap on a C1ListBoxItem item.
        /// </summary>
        /// <param name="sender">The object that fires the event.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnItemTap(object sender, GestureEventArgs e)
        {
            if (ItemTap != null)
                ItemTap(sender, e);
        }

        /// <summary>
        /// Handles the hold gesture on a C1ListBoxItem.
        /// </summary>
        /// <param name="sender">The object that fires the event.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnItemHold(object sender, GestureEventArgs e)
        {
            if (ItemHold != null)
                ItemHold(sender, e);
        }

        /// <summary>
        /// When overridden in a derived class, is called when a double-tap is detected on that element.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        private void OnDoubleTap(GestureEventArgs e)
        {
            if (ZoomMode == ZoomMode.Enabled)
            {
                var zoom = ActualZoom;
                var screenPoint = e.GetPosition(this);
                var itemScreenPoint = e.GetPosition(Panel);
                itemScreenPoint = new Point(itemScreenPoint.X / zoom, itemScreenPoint.Y / zoom);

                var fillZoom = Panel.FillZoom;

                double targetZoom;
                // The values are compared at three decimals so floating-point noise does not stop
                // an exact fill zoom from being recognised. A first double tap goes to fill zoom;
                // a double tap while at fill zoom doubles it.
                if (Math.Round(zoom, 3) != Math.Round(fillZoom, 3))
                    targetZoom = fillZoom;
                else targetZoom = zoom * 2;

                // The tap point is used as the anchor, so the content under the finger stays in
                // place while zooming. The target is clamped to MinZoom and MaxZoom inside
                // BeginMoveStoryboard.
                BeginMoveStoryboard(anchoredScreenPosition: screenPoint, finalZoom: targetZoom);
            }
        }

        /// <summary>
        /// Handles the zoom start event.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnZoomStarted(object sender, C1ZoomStartedEventArgs e)
        {
            if (ZoomMode == ZoomMode.Enabled)
            {
                IsZooming = true;

                _startZoom = ActualZoom;
                var startPoint = e.GetPosition(ScrollViewer);
                _startManipulationX = startPoint.X;
                _startManipulationY = startPoint.Y;
                // The pinch start point is stored in unzoomed content coordinates, so OnZoomDelta
                // can keep it under the fingers at any zoom. Example: finger at Y 200, offset 600,
                // zoom 2 gives 400.
                _startVerticalOffset = (_startManipulationY + ScrollViewer.VerticalOffset) / ActualZoom;

                double extentWidth = ScrollViewer.ExtentWidth;
                double viewportWidth = ScrollViewer.ViewportWidth;
                // When the content is narrower than the viewport, the effective offset is negative
                // half the difference. Example: extent 300 and viewport 480 give -90.
                var horizontalOffset = extentWidth >= viewportWidth ? ScrollViewer.HorizontalOffset : (extentWidth - viewportWidth) / 2;
                _startHorizontalOffset = (horizontalOffset + _startManipulationX) / ActualZoom;
            }
        }

        /// <summary>
        /// Handles the zoom changed event.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnZoomDelta(object sender, C1ZoomDeltaEventArgs e)
        {
            if (IsZooming)
            {
                // The new zoom is the zoom at gesture start times the cumulative pinch scale,
                // clamped to the actual limits. SetZoom prevents OnZoomChanged from also moving
                // the offsets.
                SetZoom(new C1ZoomUnit(Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, _startZoom * e.UniformCumulativeScale))));
                // A layout pass runs so ActualZoom and Panel sizes reflect the new zoom before the
                // offsets are computed.
                UpdateLayout();

                // The offset that keeps the stored pivot under the fingers, shifted by the
                // cumulative pan. Example: pivot 400, zoom 3, finger Y 200 and no pan give 1000.
                // The value is clamped to 0 and the panel's height.
                var offsetTop = Math.Max(0, Math.Min(Panel.ActualHeight, _startVerticalOffset * ActualZoom - _startManipulationY + e.CumulativeTranslation.Y));
                var offsetLeft = Math.Max(0, Math.Min(Panel.ActualWidth, _startHorizontalOffset * ActualZoom - _startManipulationX + e.CumulativeTranslation.X));

                ScrollViewer.ScrollToVerticalOffset(offsetTop);
                ScrollViewer.ScrollToHorizontalOffset(offsetLeft);
            }
        }

        /// <summary>
        /// Handles the zoom complete event.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event data</param>
        private void OnZoomCompleted(object sender, C1ZoomCompletedEventArgs e)
        {
            if (IsZooming)
            {
                // The cache scale is refreshed only once the gesture ends, not on every delta.
                UpdateRenderAtScale();

                IsZooming = false;
                UpdateViewport();

            }
        }

        /// <summary>
        /// Updates the RenderAtScale property for the cache
        /// </summary>
        private void UpdateRenderAtScale()
        {
            var maxScale = CalculateMaxScaleForBitmapCache();
            ResizableCache.RenderAtScale = maxScale;
        }

        /// <summary>
        /// Moves the viewport to the final position set as parameter
        /// <param name="anchoredScreenPosition">The anchored screen position (optional</param>
        /// <param name="finalPosition">The final position (optional)</param>
        /// <param name="finalZoom">The final zoom (optional)</param>
        /// <param name="completed">The action to complete the movement (optional)</param>
        /// </summary>
        private void BeginMoveStoryboard(Point? anchoredScreenPosition = null, Point? finalPosition = null, double? finalZoom = null, Action completed = null)
        {
            // With no move running, the anchor and the starting point are taken fresh from the
            // arguments.
            if (_moveStoryboard.GetCurrentState() != ClockState.Active)
            {
                _initialScreenPosition = anchoredScreenPosition ?? new Point();
                _initialPosition = GetAbsolutePoint(_initialScreenPosition);
                _initialZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, ActualZoom));
            }
            else
            {
                _moveStoryboard.Stop();
                _initialPosition = GetAbsolutePoint(_initialScreenPosition);
                _initialZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, ActualZoom));
            }
            // IsZooming stays true for the whole animation and is reset only in
            // OnMoveAnimationCompleted.
            IsZooming = true;
            // Only one completion action is held; starting a new move replaces the pending one.
            _moveCompleted = completed;
            // Without a final position the absolute point under the anchor stays where it is, so
            // the move becomes a zoom around that point.
            _finalPosition = (finalPosition ?? _initialPosition);
            // The target zoom is clamped to the actual limits. If MinZoom exceeds MaxZoom, this
            // clamp always yields ActualMinZoom.
            _finalZoom = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, (finalZoom ?? ActualZoom)));
            // The storyboard drives MoveAnimation from 0 to 1, and each value reaches
            // MoveAnimationStep through the property callback.
            _moveStoryboard.Begin();
        }

        /// <summary>
        /// Handles the move to position storyboard completed event
        /// </summary>
        /// <param name="sender">The object sender</param>
        /// <param name="e">The event args</param>
        private void OnMoveAnimationCompleted(object sender, EventArgs e)
        {
            // The cache scale is updated once the zoom has settled, then IsZooming is cleared.
            UpdateRenderAtScale();

            IsZooming = false;
            UpdateViewport();

            if (_moveCompleted != null)
            {
                // The action is cleared after it runs, so it runs at most once.
                _moveCompleted();
                _moveCompleted = null;
            }
        }

        /// <summary>
        /// Sets the zoom to a temporary value with a coef from 0 to 1.
        /// </summary>
        /// <param name="coef"></param>
        private void MoveAnimationStep(double coef)
        {
            // Zoom is interpolated geometrically, not linearly: zoom = initial * r^coef, written
            // as Exp(Log(r) * coef). Each equal step of coef multiplies the zoom by the same
            // factor, so zooming in and out feel equally paced. Example: from 1 to 4, coef 0.5
            // gives 2 rather than the linear 2.5.
            var zoom = _initialZoom;
            var r = _finalZoom / _initialZoom;

            // When the start and end zoom are equal, the zoom is left untouched and only the
            // position is animated.
            if (r != 1)
            {                
                zoom = _initialZoom * Math.Exp(Math.Log(r) * coef);
                // SetZoom is used so OnZoomChanged does not rescale the offsets; this method sets
                // them itself below. UpdateLayout must then run so the panel's coordinate
                // conversions use the new zoom.
                SetZoom(new C1ZoomUnit(zoom));
                UpdateLayout();
            }

            // The position is interpolated linearly in absolute (zoom-independent) coordinates.
            // This keeps the path the same whatever the zoom is doing at each step.
            var x = _initialPosition.X + (_finalPosition.X - _initialPosition.X) * coef;
            var y = _initialPosition.Y + (_finalPosition.Y - _initialPosition.Y) * coef;

            double top, left;

            // This is the panel's full size in render coordinates at the current zoom. It serves
            // as the upper bound for the scroll offsets below.
            var actualSize = Panel.ConvertToRenderCoordinates(Panel.ConvertFromLayoutCoordinates(Panel.RenderSize));
            // The offset places absolute point x under the anchored screen position; subtracting
            // the screen position keeps that spot fixed under the finger. Example: x rendered at
            // 900 with the anchor at screen 200 gives offset 700. The result is clamped to 0 and
            // the panel width.
            left = Math.Max(0, Math.Min(actualSize.Width, Panel.ConvertToRenderCoordinates(x) - _initialScreenPosition.X));
            top = Math.Max(0, Math.Min(actualSize.Height, Panel.ConvertToRenderCoordinates(y) - _initialScreenPosition.Y));

            ScrollViewer.ScrollToHorizontalOffset(left);
            ScrollViewer.ScrollToVerticalOffset(top);
        }

        /// <summary>
        /// Brings the area specified into the visible area.
        /// </summary>
        /// <param name="area">The area to bring in view.</param>
        /// <param name="changeZoomIfNecessary">If we should change the zoom to the fill zoom.</param>
        /// <param name="completed">The action to execute when we finish the movement.</param>
        public void BringIntoView(Rect area, bool changeZoomIfNecessary = true, Action completed = null)
        {
            if (ScrollViewer != null)
            {
                var zoom = ActualZoom;
                Point position;

                var zoomNew = zoom;
                // The zoom only ever decreases here, to at most the fill zoom, then it is clamped
                // to the limits. A viewer zoomed out below fill zoom keeps its zoom.
                if (changeZoomIfNecessary)
                    zoomNew = Math.Max(ActualMinZoom, Math.Min(ActualMaxZoom, Math.Min(zoom, Panel.FillZoom)));

                if (Orientation == Orientation.Horizontal)
                {
                    // In horizontal orientation the horizontal offset is kept and the area is
                    // centred vertically. Example: a viewer 800 high and an area 200 high leave
                    // 300 above it. A taller area is aligned to the top.
                    var centerWidthOfset = Math.Max(0, (ScrollViewer.ActualHeight - area.Height) / 2);

                    // The area and offsets are in render coordinates and are turned into absolute
                    // ones, which is what BeginMoveStoryboard interpolates.
                    var x = Panel.ConvertToAbsoluteCoordinates(ScrollViewer.HorizontalOffset);
                    var y = Panel.ConvertToAbsoluteCoordinates(area.Top - centerWidthOfset);

                    position = new Point(x, y);
                }
                else
                {
                    // In vertical orientation the vertical offset is kept and the area is centred
                    // horizontally in the same way.
                    var centerHeightOffset = Math.Max(0, (ScrollViewer.ActualWidth - area.Width) / 2);

                    var x = Panel.ConvertToAbsoluteCoordinates(area.Left - centerHeightOffset);
                    var y = Panel.ConvertToAbsoluteCoordinates(ScrollViewer.VerticalOffset);

                    position = new Point(x, y);
                }

                // No anchor is passed, so the target position is placed at the viewport's top-left
                // corner (screen point 0,0).
                BeginMoveStoryboard(finalPosition: position, finalZoom: zoomNew, completed: completed);
            }
        }

        /// <summary>
        /// Brings the item at a specific index to the visible area
        /// </summary>
        /// <param name="index">The index of the item</param>
        /// <param name="subOffset">The offset from the item to bring to visible area (relative coordinates)</param>
        /// <param name="changeZoomIfNecessary">If we should change the zoom to the fill zoom</param>
        /// <param name="completed">The action to execute when we finish the movement</param>
        public void BringIndexIntoView(int index, Rect subOffset = default(Rect), bool changeZoomIfNecessary = true, Action completed = null)
        {
            // The item's rectangle comes from the panel. It requires a resolved panel.
            var area = Panel.GetItemPosition(index);
            if (!subOffset.IsEmpty)
            {
                // subOffset is given in relative coordinates and is converted to render
                // coordinates before it is added to the item's origin. Its size replaces the
                // item's size.
                subOffset = Panel.ConvertToRenderCoordinates(subOffset);
                area = new Rect(area.X + subOffset.X, area.Y + subOffset.Y, subOffset.Width, subOffset.Height);
            }
            BringIntoView(area, changeZoomIfNecessary, completed);
        }

        /// <summary>
        /// Changes the zoom to a targetZoom with an animation
        /// </summary>
        /// <param name="targetZoom">The target zoom</param>
        /// <param name="screenPoint">The point on screen</param>
        /// <param name="completed">The action to execute when we finish the movement</param>
        public void ZoomAnimation(double targetZoom, Point screenPoint, Action completed)
        {
            BeginMoveStoryboard(finalZoom: targetZoom, anchoredScreenPosition: screenPoint, completed: completed);
        }

        /// <summary>
        /// Returns the maximum RenderAtScale which can be used for cache
        /// </summary>
        /// <returns></returns>
        private double CalculateMaxScaleForBitmapCache()
        {
            // 2048 pixels is the cap placed on the largest item side when rendered through the
            // cache.
            const int maxSide = 2048;
            var size = Panel.GetMaximumItemSize();
            // This is the largest scale at which the largest item still fits within maxSide on
            // both axes. Example: a 512 x 1024 item gives min(4, 2) = 2.
            var res = Math.Min(maxSide / size.Width, maxSide / size.Height);

            // The cache never renders above the current zoom. Example: zoom 1.5 with limit 2 gives
            // 1.5, and zoom 3 gives 2.
            return Math.Min(ActualZoom, res);
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Notifies that a certain property has been changed.
        /// </summary>
        /// <param name="propertyName">The property name which has been changed.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The width of an item
        /// </summary>
        public double ItemWidth
        {
            get
            {
                return (double)GetValue(ItemWidthProperty);
            }
            set
            {
                SetValue(ItemWidthProperty, value);
            }
        }

        private static void OnItemWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            double oldValue = (double)e.OldValue;
            o.OnItemWidthChanged(oldValue);
        }

        /// <summary>
        /// The height of an item
        /// </summary>
        public double ItemHeight
        {
            get
            {
                return (double)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }

        private static void OnItemHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            double oldValue = (double)e.OldValue;
            o.OnItemHeightChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the template used for the preview content of the items.
        /// </summary>
        public DataTemplate PreviewItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PreviewItemTemplateProperty);
            }
            set
            {
                SetValue(PreviewItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// The orientation of the scroll
        /// </summary>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            Orientation oldValue = (Orientation)e.OldValue;
            o.OnOrientationChanged(oldValue);
        }

        /// <summary>
        /// If we should refresh the viewport while scrolling
        /// </summary>
        public bool RefreshWhileScrolling
        {
            get
            {
                return (bool)GetValue(RefreshWhileScrollingProperty);
            }
            set
            {
                SetValue(RefreshWhileScrollingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the gap. Each item that is very close to the edges of the viewport is instantiated.
        /// After scrolling, those items are used in a pool, until there are no more visual items left.
        /// The visual items are also moved to the potential positions where they will be used next time,
        /// so that in all cases, no visual element may be added in the visual tree.
        /// </summary>
        public double ViewportGap
        {
            get
            {
                return (double)GetValue(ViewportGapProperty);
            }
            set
            {
                SetValue(ViewportGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the gap for preview.
        /// </summary>
        public double ViewportPreviewGap
        {
            get
            {
                return (double)GetValue(ViewportPreviewGapProperty);
            }
            set
            {
                SetValue(ViewportPreviewGapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
        public C1ZoomUnit Zoom
        {
            get
            {
                return (C1ZoomUnit)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        private static void OnZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            C1ZoomUnit oldValue = (C1ZoomUnit)e.OldValue;
            o.OnZoomChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum zoom.
        /// </summary>
        public double MinZoom
        {
            get
            {
                return (double)GetValue(MinZoomProperty);
            }
            set
            {
                SetValue(MinZoomProperty, value);
            }
        }

        private static void OnMinZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            double oldValue = (double)e.OldValue;
            o.OnMinZoomChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the maximum zoom.
        /// </summary>
        public double MaxZoom
        {
            get
            {
                return (double)GetValue(MaxZoomProperty);
            }
            set
            {
                SetValue(MaxZoomProperty, value);
            }
        }

        private static void OnMaxZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            double oldValue = (double)e.OldValue;
            o.OnMaxZoomChanged(oldValue);
        }

        public ZoomMode ZoomMode
        {
            get
            {
                return (ZoomMode)GetValue(ZoomModeProperty);
            }
            set
            {
                SetValue(ZoomModeProperty, value);
            }
        }

        private static void OnZoomModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            ZoomMode oldValue = (ZoomMode)e.OldValue;
            o.OnZoomModeChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the vertical scroll bar visibility.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        private static void OnVerticalScrollBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            ScrollBarVisibility oldValue = (ScrollBarVisibility)e.OldValue;
            o.OnVerticalScrollBarVisibilityChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the horizontal scroll bar visibility.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(HorizontalScrollBarVisibilityProperty, value);
            }
        }

        private static void OnHorizontalScrollBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ListViewer o = d as C1ListViewer;
            ScrollBarVisibility oldValue = (ScrollBarVisibility)e.OldValue;
            o.OnHorizontalScrollBarVisibilityChanged(oldValue);
        }
      
       public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Gets/set if the swipe is enabled
        /// </summary>
        public bool IsSwipeEnabled
        {
            get
            {
                return (bool)GetValue(IsSwipeEnabledProperty);
            }
            set
            {
                SetValue(IsSwipeEnabledProperty, value);
            }
        }
        #endregion
    }
}
