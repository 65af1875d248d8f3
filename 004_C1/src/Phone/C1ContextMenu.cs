#define SILVERLIGHT
#define FEATURE_ITEMS_NO_ONLYSET
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using GestureEventArgs = C1.Phone.C1TappedEventArgs;

namespace C1.Phone
{
    /// <summary>
    /// Represents a control that can be shown from the ApplicationBar in the form of a Menu.
    /// </summary>
    [TemplateVisualState(GroupName = VisibilityGroupName, Name = OpenVisibilityStateName)]
    [TemplateVisualState(GroupName = VisibilityGroupName, Name = ClosedVisibilityStateName)]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's what makes it awesome.")]
    public class C1ContextMenu : ItemsControl
    {
        private const string VisibilityGroupName = "VisibilityStates";
        private const string OpenVisibilityStateName = "Open";
        private const string ClosedVisibilityStateName = "Closed";

        private PhoneApplicationFrame _frame;
        private PhoneApplicationPage _page;
        private Panel _overlay;
        private Popup _popup;
        private Point _popupOffset;
        private Storyboard _resizeStoryboard;
        private Storyboard _openingStoryboard;
        private DateTime _openingStoryboardReleaseThreshold;
        private bool _openingStoryboardPlaying;

        /// <summary>
        /// Occurs when the menu has opened.
        /// </summary>
        public event EventHandler Opened;
        /// <summary>
        /// Occurs when the menu has closed.
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// Occurs when an item in the menu has been tapped.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemTap;
        /// <summary>
        /// Identifies the PlacementTarget dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register("PlacementTarget", typeof(FrameworkElement), typeof(C1ContextMenu), new PropertyMetadata(OnPlacementTargetPropertyChanged));
        /// <summary>
        /// Identifies the IsZoomEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsZoomEnabledProperty = DependencyProperty.Register("IsZoomEnabled", typeof(bool), typeof(C1ContextMenu), new PropertyMetadata(true));

        /// <summary>
        /// Called when the Opened event fires.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.<br/>
        /// </param>
        protected virtual void OnOpened(EventArgs e)
        {
            GoToVisualState(OpenVisibilityStateName, true);

            if (Opened != null)
                Opened(this, e);
        }

        /// <summary>
        /// Called when the Closed event fires.
        /// </summary>
        /// <param name="e">
        /// Event data for the event.<br/>
        /// </param>
        protected virtual void OnClosed(EventArgs e)
        {
            GoToVisualState(ClosedVisibilityStateName, true);

            if (Closed != null)
                Closed(this, e);
        }

        /// <summary>
        /// Called when the ItemTap event fires.
        /// </summary>
        /// <param name="sender">
        /// The sender of this event.  This is the item that was tapped.
        /// </param>
        /// <param name="e">
        /// Event data for the event.<br/>
        /// </param>
        protected virtual void OnItemTap(object sender, GestureEventArgs e)
        {
            if (ItemTap != null)
                ItemTap(sender, e);
        }

        /// <summary>
        /// Shows the menu relative to the top-left of the placement target.
        /// </summary>
        /// <param name="placementTarget">
        /// An element to use for menu placement.
        /// </param>
        /// <param name="offset">
        /// An offset to place the menu relative to the top left corner of the placement target.
        /// </param>
        [SuppressMessage("Microsoft.Mobility.Silverlight", "CA1908", Justification = "VSTS(183172)")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Performance", "CA1809:AvoidExcessiveLocals", Justification = "VSTS(184195)")]
        public void Show(FrameworkElement placementTarget, Point offset)
        {
            InitializeFrame();

            // ensure that the frame has been initialized
            if (_frame != null)
            {
                PlacementTarget = placementTarget;

                // This is the target's top-left in frame coordinates, plus the caller's offset.
                // For example, a target at (20, 300) with offset (0, 50) gives (20, 350).
                // UpdateMenuLocation keeps only the Y part, because X is replaced by the page's
                // left edge.
                var relativePos = PlacementTarget.TransformToVisual(_frame).Transform(new Point(0, 0));
                _popupOffset = new Point(offset.X + relativePos.X, offset.Y + relativePos.Y);

                // set up the overlay that the menu will be placed inside of
                _overlay = this.GetOverlay();

                if (IsZoomEnabled)
                {
                    // When not in portrait, width and height are swapped. This lays the overlay
                    // out in page-oriented terms, and GetOrientationTransforms rotates it into
                    // place.
                    var isPortrait = (PageOrientation.Portrait & _frame.Orientation) == PageOrientation.Portrait;
                    var overlayWidth = isPortrait ? _frame.ActualWidth : _frame.ActualHeight;
                    var overlayHeight = isPortrait ? _frame.ActualHeight : _frame.ActualWidth;

                    // add the background layer
                    var backgroundLayer = GetBackgroundLayer(overlayWidth, overlayHeight);
                    _overlay.Children.Add(backgroundLayer);

                    // create the content layer and prepare it for zooming
                    var contentLayer = GetContentLayer(overlayWidth, overlayHeight);
                    // The scale is centred on the middle of the layer, so the page shrinks towards
                    // the centre. At 0.94, a 480-wide layer gives up 480 × 0.06 / 2 = 14.4 pixels
                    // on each side, and the background layer shows there.
                    var overlayScaleTransform = new ScaleTransform() { CenterX = overlayWidth / 2.0, CenterY = overlayHeight / 2.0 };
                    _resizeStoryboard = GetResizeStoryBoard(overlayScaleTransform, overlayWidth, overlayHeight);
                    contentLayer.RenderTransform = overlayScaleTransform;

                    // add the content layer
                    _overlay.Children.Add(contentLayer);

                    // add a dummy element of the placement target to make it appear flat against the overlay
                    if (PlacementTarget != null)
                    {
                        // The copy of the target goes at the target's unscaled frame position,
                        // above the scaled content layer. This way the target keeps full size
                        // while the page behind it shrinks. The transparent rectangle goes in
                        // first, then the image.
                        var placementTargetPos = PlacementTarget.TransformToVisual(_frame).Transform(new Point(0, 0));

                        var targetBackgroundLayer = GetElementBackgroundLayer();
                        Canvas.SetLeft(targetBackgroundLayer, placementTargetPos.X);
                        Canvas.SetTop(targetBackgroundLayer, placementTargetPos.Y);
                        _overlay.Children.Add(targetBackgroundLayer);

                        // This captures the target's current look as a bitmap at the moment of
                        // opening. Later changes to the target are not reflected.
                        var snapshot = new WriteableBitmap((int)PlacementTarget.ActualWidth, (int)PlacementTarget.ActualHeight, 96, 96, PixelFormats.Pbgra32, null);
                        snapshot.Render(PlacementTarget, null);
                        snapshot.Invalidate();
                        var image = new Image() { Source = snapshot };
                        Canvas.SetLeft(image, placementTargetPos.X);
                        Canvas.SetTop(image, placementTargetPos.Y);
                        _overlay.Children.Add(image);
                    }

                    // play the resizing storyboard
                    _resizeStoryboard.Begin();
                }

                // set the overlay's orientation based on the page's orientation
                _overlay.RenderTransform = GetOrientationTransforms();

                // disable all the ApplicationBarMenuItems and add the Click event handler
                if (_page != null && _page.ApplicationBar != null && _page.ApplicationBar.Buttons != null)
                {
                    foreach (var appBarMenuItem in _page.ApplicationBar.Buttons)
                    {
                        var iconButton = appBarMenuItem as ApplicationBarIconButton;
                        if (iconButton != null)
                        {
                            // Each button is remembered so Hide can remove exactly the handlers
                            // added here. Any app-bar button tap then closes the menu.
                            iconButton.Click += this.CloseMenuHandler;
                            _applicationBarButtons.Add(iconButton);
                        }
                    }
                }

                // add the menu and overlay to the popup.
                _overlay.Children.Add(this);
                _popup = new Popup { Child = _overlay };

                // set handlers for changing the menu's location after the control has changed size or the orientation has change
                this.SizeChanged += this.SizeChangedHandler;
                if (_frame != null)
                    _frame.SizeChanged += this.SizeChangedHandler;
                // This runs before the popup opens, so ActualHeight may still be zero here. The
                // SizeChanged handlers reposition the menu once its real size is known.
                this.UpdateMenuLocation();

                // only set the DataContext if it has not been set already
                if (this.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
                {
                    DependencyObject source = (DependencyObject)PlacementTarget ?? _frame;
                    this.SetBinding(DataContextProperty, new Binding("DataContext") { Source = source });
                }

                // The popup is opened before OnOpened, so the Open visual state and the Opened
                // handlers see the menu already shown.
                _popup.IsOpen = true;
                this.Focus();
                this.OnOpened(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hides the menu.
        /// </summary>
        public void Hide()
        {
            if (_popup != null && _popup.IsOpen)
            {
                // if zooming was enabled then run the storyboard
                if (_resizeStoryboard != null)
                {
                    // reverse the animation for the closing storyboard
                    foreach (DoubleAnimation resizeAnimation in _resizeStoryboard.Children)
                    {
                        var temp = resizeAnimation.From.Value;
                        resizeAnimation.From = resizeAnimation.To;
                        resizeAnimation.To = temp;
                    }

                    // The popup and overlay are captured in locals so that the Completed handler
                    // acts on the ones being closed now. The fields are cleared or replaced before
                    // the animation ends. The popup stays open until the reversed animation
                    // completes.
                    var overlay = _overlay;
                    var popup = this._popup;
                    _resizeStoryboard.Completed += (s, e) =>
                    {
                        if (popup != null)
                        {
                            popup.IsOpen = false;
                            popup.Child = null;
                        }
                        if (overlay != null)
                        {
                            overlay.Children.Clear();
                        }
                    };
                    _resizeStoryboard.Begin();
                    // These are cleared so the next Show builds a fresh storyboard and overlay.
                    _resizeStoryboard = null;
                    _overlay = null;
                }
                else
                {
                    if (_popup != null)
                    {
                        _popup.IsOpen = false;
                        _popup.Child = null;
                        _popup = null;
                    }

                    if (_overlay != null)
                    {
                        _overlay.Children.Clear();
                        _overlay = null;
                    }
                }

                // remove the handler that updates the menu location
                this.SizeChanged -= this.SizeChangedHandler;
                if (_frame != null)
                    _frame.SizeChanged -= this.SizeChangedHandler;

                // reset the ApplicationBarMenuItems and remove the Click handler
                foreach (var applicationBarButton in _applicationBarButtons)
                {
                    applicationBarButton.Click -= this.CloseMenuHandler;
                }
                _applicationBarButtons.Clear();

                this.OnClosed(EventArgs.Empty);
            }
        }

        private readonly List<ApplicationBarIconButton> _applicationBarButtons = new List<ApplicationBarIconButton>();

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Part of normal coding practices.")]
        [SuppressMessage("Microsoft.Mobility", "CA1601:DoNotUseTimersThatPreventPowerStateChanges", Justification = "This is used for transient effects (not a permanant thing)")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The WriteableBitmap won't be disposed.")]
        public C1ContextMenu()
        {
            DefaultStyleKey = typeof(C1ContextMenu);

            SetCustomDefaultValues();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Menu items and separators are used as given. Any other item is wrapped in a new
            // C1MenuItem.
            return item is C1MenuItem || item is C1Separator;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1MenuItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            C1MenuItem itemContainer = element as C1MenuItem;
            if (itemContainer != null)
            {
                itemContainer.ParentMenu = this;
                // A header is only filled from the data item when the container wraps data and has
                // no header set directly.
                if (itemContainer != item)
                {
                    if (itemContainer.ReadLocalValue(C1MenuItem.HeaderProperty) == DependencyProperty.UnsetValue)
                    {
                        itemContainer.Header = item;
                    }
                }

                // These bindings make item text follow the menu's foreground, font family and font
                // size.
                itemContainer.SetBinding(Control.ForegroundProperty, this, m => m.Foreground);
                itemContainer.SetBinding(Control.FontFamilyProperty, this, m => m.FontFamily);
                itemContainer.SetBinding(Control.FontSizeProperty, this, m => m.FontSize);
            }
        }

        private void SetCustomDefaultValues()
        {
            // nothing to do here, as it took care of by the style
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Deliberately gobbling exceptions.")]
        private void OnAfterApplyTemplate()
        {
            // kill existing handler --> prevents leaking memory on multiple calls of OnApplyTemplate
            if (_openingStoryboard != null)
            {
                _openingStoryboard.Completed -= HandleStoryboardCompleted;
                _openingStoryboard = null;
            }
            _openingStoryboardPlaying = false;

            // retrieve opening storyboard
            var visibilityStates = VisualStateHelper.TryGetVisualStateGroup(this, VisibilityGroupName);
            if (visibilityStates != null)
            {
                foreach (VisualState state in visibilityStates.States)
                {
                    if (OpenVisibilityStateName == state.Name && state.Storyboard != null)
                    {
                        _openingStoryboard = state.Storyboard;
                        _openingStoryboard.Completed += HandleStoryboardCompleted;
                    }
                }
            }

            // The control goes to Closed without transitions, and then back to Open if the popup
            // is showing. A template re-applied while the menu is open then matches its real
            // state.
            GoToVisualState(ClosedVisibilityStateName, false);
            if (_popup != null && _popup.IsOpen)
            {
                GoToVisualState(OpenVisibilityStateName, true);
            }
        }

        private void InitializeFrame()
        {
            // The frame is looked up once. The orientation handler is therefore attached only
            // once, and any rotation closes the menu.
            if (_frame == null)
            {
                _frame = Application.Current.RootVisual() as PhoneApplicationFrame;
                if (_frame != null)
                {
                    _page = _frame.Content as PhoneApplicationPage;

                    _frame.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(this.CloseMenuHandler);
                }
            }
        }

        private void OnPlacementTargetChanged(FrameworkElement oldPlacementTarget)
        {
            if (oldPlacementTarget != null)
            {
                oldPlacementTarget.Loaded -= PlacementTarget_Loaded;
                oldPlacementTarget.Unloaded -= PlacementTarget_Unloaded;
            }

            if (PlacementTarget != null)
            {
                PlacementTarget.Loaded += PlacementTarget_Loaded;
                PlacementTarget.Unloaded += PlacementTarget_Unloaded;

                this.InitializeFrame();

                // if the placement target was already loaded use its data context
                if (_frame != null && PlacementTarget.GetAllParents().Contains(_frame))
                    PlacementTarget_Loaded(null, null);
            }
        }

        private void PlacementTarget_Unloaded(object sender, RoutedEventArgs e)
        {
            // When the target leaves the tree, the back-key handler is detached. _page is cleared
            // so Loaded can attach again.
            if (_page != null)
            {
                _page.BackKeyPress -= this._page_BackKeyPress;
                _page = null;
            }
        }

        private void PlacementTarget_Loaded(object sender, RoutedEventArgs e)
        {
            // InitializeFrame may already have set _page without attaching the back-key handler,
            // so the handler is detached and _page cleared before attaching again below.
            if (_page != null)
            {
                _page.BackKeyPress -= this._page_BackKeyPress;
                _page = null;
            }

            if (_page == null)
            {
                this.InitializeFrame();

                if (_frame != null)
                {
                    _page = _frame.Content as PhoneApplicationPage;

                    if (_page != null)
                    {
                        _page.BackKeyPress += this._page_BackKeyPress;
                    }
                }
            }

        }

        /// <summary>
        /// Back closes the open menu, and the cancel keeps the page from navigating away. When the
        /// menu is closed, Back behaves normally.
        /// </summary>
        private void _page_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (_popup != null && _popup.IsOpen)
            {
                Hide();
                e.Cancel = true;
            }
        }

        private Panel GetOverlay()
        {
            // The transparent brush, rather than no brush, makes the whole canvas respond to taps.
            // The canvas is sized to the frame in UpdateMenuLocation, so a tap anywhere outside
            // the menu reaches this handler.
            var overlay = new Canvas() { Background = new SolidColorBrush(Colors.Transparent) };
            overlay.Gestures().Tapped += (s, e) =>
                {
                    var menuPoint = e.GetPosition(this);
                    // The position is taken relative to the menu. Anything outside 0..ActualWidth
                    // by 0..ActualHeight counts as outside and closes the menu. The tap is always
                    // marked handled.
                    if (menuPoint.X > ActualWidth || menuPoint.X < 0 || menuPoint.Y > ActualHeight || menuPoint.Y < 0)
                    {
                        Hide();
                    }
                    e.Handled = true;
                };

            return overlay;
        }

        private UIElement GetBackgroundLayer(double width, double height)
        {
            var backgroundRectangle = new Rectangle();
            backgroundRectangle.Width = width;
            backgroundRectangle.Height = height;
            // The theme background fills the margin left around the shrunk page snapshot.
            backgroundRectangle.Fill = (Brush)Application.Current.Resources["PhoneBackgroundBrush"];
            backgroundRectangle.CacheMode = new BitmapCache();
            return backgroundRectangle;
        }

        private UIElement GetContentLayer(double width, double height)
        {
            // The placement target is made invisible while the frame is rendered, so it is left
            // out of the shrinking snapshot. Show draws its own unscaled copy on top. Its opacity
            // is restored afterwards.
            var placementTargetOpacity = PlacementTarget.Opacity;
            if (PlacementTarget != null)
                PlacementTarget.Opacity = 0;

            // The size is truncated to whole pixels.
            var bitmap = new WriteableBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32, null);
            bitmap.Render(_frame, null);
            // Invalidate is needed for the rendered pixels to show in the bitmap.
            bitmap.Invalidate();

            var imageScaleTransform = new ScaleTransform() { CenterX = width / 2.0, CenterY = height / 2.0 };

            UIElement image = new Image()
            {
                Source = bitmap,
                RenderTransform = imageScaleTransform,
                CacheMode = new BitmapCache()
            };

            if (PlacementTarget != null)
                PlacementTarget.Opacity = placementTargetOpacity;

            return image;
        }

        private UIElement GetElementBackgroundLayer()
        {
            UIElement item;
            var backgroundRectangle = new Rectangle();
            backgroundRectangle.Width = PlacementTarget.ActualWidth;
            backgroundRectangle.Height = PlacementTarget.ActualHeight;
            backgroundRectangle.Fill = new SolidColorBrush(Colors.Transparent);
            backgroundRectangle.CacheMode = new BitmapCache();
            item = backgroundRectangle;

            return item;
        }

        private Storyboard GetResizeStoryBoard(Transform scaleTransform, double width, double height)
        {
            var fromScale = 1.0;
            // The page shrinks to 94 percent over 0.4 seconds, easing out.
            var toScale = 0.94;
            var duration = TimeSpan.FromSeconds(0.4);
            IEasingFunction easingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut };
            Storyboard storyBoard = new Storyboard();

            var scaleAnimationX = new DoubleAnimation { From = fromScale, To = toScale, Duration = duration, EasingFunction = easingFunction };
            Storyboard.SetTarget(scaleAnimationX, scaleTransform);
            Storyboard.SetTargetProperty(scaleAnimationX, new PropertyPath(ScaleTransform.ScaleXProperty));
            storyBoard.Children.Add(scaleAnimationX);

            var scaleAnimationY = new DoubleAnimation { From = fromScale, To = toScale, Duration = duration, EasingFunction = easingFunction };
            Storyboard.SetTarget(scaleAnimationY, scaleTransform);
            Storyboard.SetTargetProperty(scaleAnimationY, new PropertyPath(ScaleTransform.ScaleYProperty));
            storyBoard.Children.Add(scaleAnimationY);

            return storyBoard;
        }

        private TransformGroup GetOrientationTransforms()
        {
            var group = new TransformGroup();

            if (_frame != null)
            {
                switch (_frame.Orientation)
                {
                    // Rotating about the origin swings the overlay out of view. The translation by
                    // the frame size brings it back on screen. Portrait orientations leave the
                    // group empty, which is the identity.
                    case PageOrientation.LandscapeLeft:
                        group.Children.Add(new RotateTransform() { Angle = 90 });
                        group.Children.Add(new TranslateTransform() { X = _frame.ActualWidth });
                        break;
                    case PageOrientation.LandscapeRight:
                        group.Children.Add(new RotateTransform() { Angle = -90 });
                        group.Children.Add(new TranslateTransform() { Y = _frame.ActualHeight });
                        break;
                }
            }

            return group;
        }

        private void UpdateMenuLocation()
        {
            if (_frame != null && _overlay != null)
            {
                double menuX = _popupOffset.X, menuY = _popupOffset.Y;
                var isPortrait = (_frame.Orientation & PageOrientation.Portrait) == PageOrientation.Portrait;
                var frameWidth = isPortrait ? _frame.ActualWidth : _frame.ActualHeight;
                var frameHeight = isPortrait ? _frame.ActualHeight : _frame.ActualWidth;

                Rect bounds = new Rect(0, 0, frameWidth, frameHeight);
                if (_page != null)
                {
                    bounds = _page.TransformToVisual(_frame).TransformBounds(new Rect(0, 0, _page.ActualWidth, _page.ActualHeight));
                }

                // set the menu's left boundary to the edge of the placement target
                menuX = bounds.Left;
                this.Width = bounds.Width;

                // adjust the menu so it fits on the page
                menuY = Math.Min(menuY, bounds.Bottom - this.ActualHeight);
                menuY = Math.Max(menuY, bounds.Top);
                menuX = Math.Max(menuX, 0);
                menuY = Math.Max(menuY, 0);

                // set the menu's position
                Canvas.SetLeft(this, menuX);
                Canvas.SetTop(this, menuY);

                // The overlay is sized to the frame so taps anywhere on screen are caught.
                _overlay.Width = frameWidth;
                _overlay.Height = frameHeight;
            }
        }

        private void CloseMenuHandler(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void SizeChangedHandler(object sender, SizeChangedEventArgs e)
        {
            this.UpdateMenuLocation();
        }

        /// <summary>
        /// ItemTap is raised before Hide, so handlers run while the menu is still open.
        /// </summary>
        internal void ChildMenuItemTapped(object sender, GestureEventArgs e)
        {
            this.OnItemTap(sender, e);
            this.Hide();
        }

        private void GoToVisualState(string stateName, bool useTransitions)
        {
            // If transitioning into the Open state, make sure animations
            // will be updated to reflect new popup offset before it if rendered,
            // since storyboards take offset into account
            if (OpenVisibilityStateName == stateName && _openingStoryboard != null)
            {
                _openingStoryboardPlaying = true;
                _openingStoryboardReleaseThreshold = DateTime.UtcNow.AddSeconds(0.3);
            }

            VisualStateManager.GoToState(this, stateName, useTransitions);
        }

        private void HandleStoryboardCompleted(object sender, EventArgs e)
        {
            _openingStoryboardPlaying = false;
        }

        private void HandleRootVisualManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // This closes only while the opening animation is flagged as playing and no more than
            // 0.3 seconds have passed since it started.
            if (_openingStoryboardPlaying && DateTime.UtcNow <= _openingStoryboardReleaseThreshold)
            {
                // Close the menu
                Hide();
            }
        }

        /// <summary>
        /// Gets or sets an element to use as the "center" from which to calculate the Menu's offset.
        /// </summary>
        public FrameworkElement PlacementTarget
        {
            get { return (FrameworkElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        private static void OnPlacementTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast always succeeds because the property is registered only on this type.
            C1ContextMenu target = d as C1ContextMenu;
            FrameworkElement oldPlacementTarget = (FrameworkElement)e.OldValue;
            target.OnPlacementTargetChanged(oldPlacementTarget);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the menu should zoom in when opened.
        /// </summary>
        public bool IsZoomEnabled
        {
            get { return (bool)GetValue(IsZoomEnabledProperty); }
            set { SetValue(IsZoomEnabledProperty, value); }
        }

        internal bool _isLoaded;
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = String.Empty;

            base.OnApplyTemplate();

            // This is set before the check and reset if the template reports errors. In design
            // mode such errors are ignored rather than thrown.
            _isLoaded = true;
            if (!String.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (this.Template == null)
                    return;

                // If running in design mode then simply skip the exception.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ContextMenu.\nDetails: {0}", errors));
                }
            }
            else
            {
                this.OnAfterApplyTemplate();
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = base.GetTemplateChild(childName);

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];

            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);

            return resource as T;
        }

        private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
        }

    }
}
