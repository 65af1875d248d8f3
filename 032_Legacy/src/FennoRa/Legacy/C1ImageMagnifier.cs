/*
 * Shows an image in a templated control and places a draggable Border over it that shows an
 * enlarged copy of the image, shifted so the point under the Border's center sits at the center of
 * its content. OnApplyTemplate looks up five named parts. Only when the lookups report no errors
 * does _isLoaded become true and the current Zoom and Source get pushed into the parts. Every move
 * goes through UpdateMagnifierPosition, whether it comes from a drag, an arrow key or an arrange
 * pass. That method clamps the offset, applies it as a TranslateTransform and calls
 * UpdateZoomedImage. Zoom changes from keys, the wheel or the property also end in
 * UpdateZoomedImage, while mouse, focus and enabled changes drive the CommonStates and FocusStates
 * visual states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using FennoRa.Legacy;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;

namespace FennoRa.Legacy
{
    /// <summary>
    /// Control for magnifying parts of large images.
    /// </summary>
    [TemplatePart(Name = C1ImageMagnifier.RootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1ImageMagnifier.MagnifierElementName, Type = typeof(Border))]
    [TemplatePart(Name = C1ImageMagnifier.ImageElementName, Type = typeof(Image))]
    [TemplatePart(Name = C1ImageMagnifier.MagnifierContentElementName, Type = typeof(Grid))]
    [TemplatePart(Name = C1ImageMagnifier.MagnifiedImageElementName, Type = typeof(Image))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    public class C1ImageMagnifier : Control
    {

        #region Constants

        /// <summary>
        /// These names must match the x:Name values in the control template; OnApplyTemplate looks
        /// each part up by this name, and the TemplatePart attributes advertise the same names and
        /// types.
        /// </summary>
        internal const string RootElementName = "Root";
        internal const string MagnifierElementName = "Magnifier";
        internal const string ImageElementName = "Image";
        internal const string MagnifierContentElementName = "MagnifierContent";
        internal const string MagnifiedImageElementName = "MagnifiedImage";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Current translation of the magnifier Border, applied through its RenderTransform and set
        /// through the MagnifierOffset property.
        /// </summary>
        Point _magnifierOffset;
        /// <summary>
        /// Offset captured when a drag begins; each DragDelta adds the cumulative translation to
        /// this value, not to the live offset.
        /// </summary>
        Point _dragStart;

        /// <summary>
        /// Set only when OnApplyTemplate's lookups report no errors; the Source, Zoom and Loaded
        /// handlers leave the parts alone until it is true.
        /// </summary>
        internal bool _isLoaded;
        /// <summary>
        /// Template parts, null until OnApplyTemplate runs; the layout math uses _elementImage for
        /// the shown picture, _elementMagnifier for the moving frame, _elementMagnifierContent for
        /// the clipped area and _elementMagnifiedImage for the enlarged copy.
        /// </summary>
        internal FrameworkElement _elementRoot;
        internal Border _elementMagnifier;
        internal Image _elementImage;
        internal Grid _elementMagnifierContent;
        internal Image _elementMagnifiedImage;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ImageMagnifier"/> class.
        /// </summary>
        public C1ImageMagnifier()
        {
            // Selects the default style keyed by this type, which supplies the template holding
            // the named parts.
            this.DefaultStyleKey = typeof(C1ImageMagnifier);
            // Sets the initial visual states without transitions once the control is loaded.
            this.Loaded += delegate { ChangeVisualStateCommon(false); ChangeVisualStateFocus(false); };
            this.IsEnabledChanged += (s, a) =>
            {
                // A disabled control cannot be hovered, so the flag is cleared; after re-enabling
                // it stays in Normal until the mouse enters again.
                if (!this.IsEnabled)
                {
                    this.IsMouseOver = false;
                }
                // Runs on both transitions so the Disabled state is entered or left.
                this.ChangeVisualStateCommon(true);
            };

            this.GotFocus += C1Control_GotFocus;
            this.LostFocus += C1Control_LostFocus;
            this.MouseEnter += C1Control_MouseEnter;
            this.MouseLeave += C1Control_MouseLeave;
            SetCustomDefaultValues();
        }
        #endregion Constructor

        #region Private void Members

        /// <summary>
        /// Sets the custom default values.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // seting some custom default values
            this.IsTabStop = true;
            // A second Loaded handler besides the constructor's; this one refreshes the magnified
            // image once the parts exist.
            this.Loaded += new RoutedEventHandler(ImageMagnifier_Loaded);
            this.KeyDown += new KeyEventHandler(Control_KeyDown);
        }

        void ImageMagnifier_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the tree; the refresh runs
            // only after a successful template load, since UpdateZoomedImage reads every part.
            if (_isLoaded)
            {
                UpdateZoomedImage();
            }
        }

        /// <summary>
        /// Initializes the parts of the Magnifier element.
        /// </summary>
        private void InitializeMagnifierPart()
        {
            // Lets the user drag the magnifier Border on both axes; the helper reports a start
            // event and cumulative deltas, handled further down.
            var magnifierMouseHelper = new C1DragHelper(_elementMagnifier, C1DragHelperMode.TranslateXY, 1, true, false, false, false);
            magnifierMouseHelper.DragStarted += new EventHandler<C1DragStartedEventArgs>(magnifierMouseHelper_DragStarted);
            magnifierMouseHelper.DragDelta += new EventHandler<C1DragDeltaEventArgs>(magnifierMouseHelper_DragDelta);

            // Only wheel events over the magnifier change Zoom.
            _elementMagnifier.MouseWheel += _elementMagnifier_MouseWheel;

            // Starts with an identity translation; the MagnifierOffset setter replaces this
            // transform on every move.
            _elementMagnifier.RenderTransform = new TranslateTransform();
        }

        private void OnAfterApplyTemplate()
        {
            // Zoom and Source may have been set before the template existed and were ignored then
            // because _isLoaded was false, so both are pushed into the parts here.
            OnZoomChanged(Zoom);
            OnSourceChanged(Source);
            // Recomputed after the Source is assigned, because the image's RenderSize, and with it
            // the copy's size and margin, depends on the picture.
            UpdateZoomedImage();
        }

        #endregion Private void Members

        #region Public Properties

        /// <summary>
        /// Gets the border object that represents the magnifier.
        /// </summary>
        public Border Magnifier
        {
            // Null until the template has been applied.
            get { return _elementMagnifier; }
        }
        #endregion Public Properties

        #region <prOverride>
        /// <summary>
        /// The old value is not used; both Image parts receive the current Source so the enlarged
        /// copy shows the same picture as the main one.
        /// </summary>
        private void OnSourceChanged(ImageSource oldValue)
        {
            if (_isLoaded)
            {
                _elementImage.Source = Source;
                _elementMagnifiedImage.Source = Source;
            }
        }

        /// <summary>
        /// Ignores oldValue and recomputes the copy's size and margin from the current Zoom.
        /// </summary>
        private void OnZoomChanged(double oldValue)
        {
            if (_isLoaded)
            {
                UpdateZoomedImage();
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var baseResult = base.ArrangeOverride(finalSize);
            // Re-applies the stored offset after every arrange, so the clamp range and the
            // enlarged copy follow changes in the image's size or position, for example when the
            // image shrinks and the old offset would fall outside it.
            UpdateMagnifierPosition(MagnifierOffset.X, MagnifierOffset.Y);
            return baseResult;
        }
        #endregion Protected Properties

        #region Private Helper Methods

        /// <summary>
        /// Clips the content area to its own rendered rectangle, using the Border's top-left radius
        /// for all four corners, so the enlarged copy does not draw past the frame.
        /// </summary>
        private void ApplyClip()
        {
            var clip = new RectangleGeometry();
            var size = _elementMagnifierContent.RenderSize;
            clip.Rect = new Rect(0, 0, size.Width, size.Height);
            clip.RadiusX = clip.RadiusY = _elementMagnifier.CornerRadius.TopLeft;
            _elementMagnifierContent.Clip = clip;
        }

        private void UpdateMagnifierPosition(double x, double y)
        {
            // Clamps the requested offset so the image stays under the magnifier, then stores it
            // and redraws the copy.
            Size imageSize = _elementImage.RenderSize;
            Size magnifierContentSize = _elementMagnifierContent.RenderSize;

            var borderThickness = _elementMagnifier.BorderThickness;
            // The offset moves the whole Border, so its border thickness is added to the content
            // size to get the outer size used for the bounds.
            magnifierContentSize.Width += borderThickness.Left + borderThickness.Right;
            magnifierContentSize.Height += borderThickness.Top + borderThickness.Bottom;

            Point origin = ImageOrigin;

            // The bounds keep offset plus half the outer size between the image origin and origin
            // plus image size. Example: origin (10,20), image 400×300, outer size 104×84: X is
            // clamped to [10−52, 10+400−52] = [−42, 358], so x = 500 becomes 358 and x = −100
            // becomes −42.
            MagnifierOffset = new Point(
                Math.Max(origin.X - magnifierContentSize.Width / 2,
                    Math.Min(x, origin.X + imageSize.Width - magnifierContentSize.Width / 2)),
                Math.Max(origin.Y - magnifierContentSize.Height / 2,
                    Math.Min(y, origin.Y + imageSize.Height - magnifierContentSize.Height / 2)));

            // Each move also recomputes the copy's margin so it follows the new offset.
            UpdateZoomedImage();
        }

        private void UpdateZoomedImage()
        {
            // Force layout pass to recalculate positions
            _elementImage.UpdateLayout();
            // The Border is laid out too, because its outer RenderSize, not the content's, is used
            // below for centering.
            _elementMagnifier.UpdateLayout();

            // Set zoomed image size
            Size imageSize = this._elementImage.RenderSize;
            // Unlike UpdateMagnifierPosition, this uses the Border's outer RenderSize, which
            // already includes its border thickness.
            Size magnifierContentSize = this._elementMagnifier.RenderSize;
            // The copy is the shown image's size times Zoom, e.g. 400×300 at Zoom 1.5 gives
            // 600×450; this is set even when a size is zero.
            _elementMagnifiedImage.Width = this._elementImage.RenderSize.Width * Zoom;
            _elementMagnifiedImage.Height = this._elementImage.RenderSize.Height * Zoom;

            // The image size is a divisor below, so the margin is skipped when any size is zero
            // and the previous margin stays.
            if (imageSize.Width > 0 && imageSize.Height > 0 && magnifierContentSize.Width > 0 && magnifierContentSize.Height > 0)
            {
                // Set zoomed image position
                double widthOffset = (MagnifierOffset.X + magnifierContentSize.Width / 2) / imageSize.Width;
                // widthOffset and heightOffset are the offset plus half the magnifier size,
                // divided by the image size.
                double heightOffset = (MagnifierOffset.Y + magnifierContentSize.Height / 2) / imageSize.Height;

                Point origin = ImageOrigin;

                // Simplified, Left = w/2 − borderLeft − Zoom·(offset.X + w/2 − origin.X). Example:
                // magnifier 100 wide with a 2 border, image 400 at origin 0, offset 150, Zoom 2:
                // widthOffset is 0.5 and Left = 50 − 400 − 2 = −352, so copy pixel 400 (image
                // pixel 200) lands at 48, the middle of a 96-wide content area.
                this._elementMagnifiedImage.Margin = new Thickness()
                {
                    Left = magnifierContentSize.Width / 2 - widthOffset * Zoom * imageSize.Width - _elementMagnifier.BorderThickness.Left + origin.X * Zoom,
                    Top = magnifierContentSize.Height / 2 - heightOffset * Zoom * imageSize.Height - _elementMagnifier.BorderThickness.Top + origin.Y * Zoom
                };
            }

            // Re-clipped on every update because the content's RenderSize can change between
            // layouts.
            ApplyClip();
        }
        #endregion Private Helper Methods

        #region Private Properties
        private Point ImageOrigin
        {
            get
            {
                // Maps the point (0,0) of the image into the root part's coordinates through
                // C1TransformToVisual; the clamp and the margin are both measured against this
                // origin.
                return this._elementImage.C1TransformToVisual(this._elementRoot).Transform(new Point());
            }
        }

        private Point MagnifierOffset
        {
            get { return _magnifierOffset; }
            set
            {
                _magnifierOffset = value;
                // Storing the offset also moves the Border; a new TranslateTransform replaces the
                // old one. The setter does no clamping, which is done by UpdateMagnifierPosition.
                _elementMagnifier.RenderTransform = new TranslateTransform()
                {
                    X = value.X,
                    Y = value.Y
                };
            }
        }
        #endregion Private Properties

        #region Private Event Handlers

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            // With HandleKeyboard false, every key is ignored, including the arrows and the zoom
            // keys.
            if (!this.HandleKeyboard)
            {
                return;
            }

            // zooms in using + (the = key with the Shift key)
            if (e.PlatformKeyCode() == 187 && (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                // Clamped to ZoomMaximum; e.g. Zoom 9.95 with the default 0.1 step becomes 10, not
                // 10.05.
                this.Zoom = Math.Min(this.Zoom + this.ZoomIncrement, this.ZoomMaximum);
                return;
            }

            // zooms out using - (without the Shift key)
            if (e.PlatformKeyCode() == 189 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                // Clamped to ZoomMinimum, which defaults to 1.
                this.Zoom = Math.Max(this.Zoom - this.ZoomIncrement, this.ZoomMinimum);
                return;
            }

            // Key.Add and Key.Subtract zoom the same way as the two platform key codes above; any
            // other key not listed falls through without effect.
            switch (e.Key)
            {
                case Key.Add:
                    this.Zoom = Math.Min(this.Zoom + this.ZoomIncrement, this.ZoomMaximum); // zoom in
                    break;
                case Key.Subtract:
                    this.Zoom = Math.Max(this.Zoom - this.ZoomIncrement, this.ZoomMinimum); // zoom out
                    break;

                case Key.Up:
                    // Arrow keys move the offset by PanStep and rely on UpdateMagnifierPosition to
                    // stop at the image edges.
                    UpdateMagnifierPosition(MagnifierOffset.X, MagnifierOffset.Y - PanStep); // scroll up
                    break;

                case Key.Down:
                    UpdateMagnifierPosition(MagnifierOffset.X, MagnifierOffset.Y + PanStep); // scroll down
                    break;

                case Key.Left:
                    UpdateMagnifierPosition(MagnifierOffset.X - PanStep, MagnifierOffset.Y); // scroll left
                    break;

                case Key.Right:
                    UpdateMagnifierPosition(MagnifierOffset.X + PanStep, MagnifierOffset.Y); // scroll right
                    break;
            }
        }

        private void magnifierMouseHelper_DragStarted(object sender, C1DragStartedEventArgs e)
        {
            // The offset at drag start is the base for every later delta, so the magnifier follows
            // the pointer without drift from summed increments.
            _dragStart = MagnifierOffset;

            // Taking focus on drag lets the keyboard shortcuts act right after the user grabs the
            // magnifier; skipped when the control is not a tab stop.
            if (this.IsTabStop)
            {
                this.Focus();
            }
        }

        private void magnifierMouseHelper_DragDelta(object sender, C1DragDeltaEventArgs e)
        {
            // CumulativeTranslation is measured from the drag start, so it is added to _dragStart
            // and the sum is then clamped.
            UpdateMagnifierPosition(_dragStart.X + e.CumulativeTranslation.X, _dragStart.Y + e.CumulativeTranslation.Y);
        }

        /// <summary>
        /// Only the sign of Delta counts, so a large delta still moves a single step and a delta of
        /// 0 leaves Zoom unchanged.
        /// </summary>
        private void _elementMagnifier_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event moves zoom by one ZoomIncrement in the direction of the wheel.
            // The result is still kept between ZoomMinimum and ZoomMaximum.
            this.Zoom = Math.Max(ZoomMinimum, Math.Min(ZoomMaximum, Zoom + Math.Sign(e.Delta) * ZoomIncrement));
        }

        #endregion Private Event Handlers

        #region VisualState methods

        /// <summary>
        /// Changes the visual state from group CommonStates.
        /// </summary>
        /// <param name="useTransitions"> If set to <c>true</c> use transitions. </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // States are set in sequence and the last call wins: a disabled control ends in
            // Disabled, and an enabled one goes to MouseOver and then to Normal unless IsMouseOver
            // or ForceMouseOver keeps it there.
            if (!this.IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (this.IsEnabled)
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            if (this.IsEnabled && !this.IsMouseOver && !this.ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Changes the visual state for group FocusStates.
        /// </summary>
        /// <param name="useTransitions"> If set to <c>true</c> use transitions. </param>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            // Driven by this class's IsFocused property, which the GotFocus and LostFocus handlers
            // keep up to date.
            if (!this.IsFocused)
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }

            if (this.IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
        }

        #endregion

        #region ZoomMaximum

        /// <summary>
        ///  Dependency Property for ZoomMaximum
        /// </summary>
        public static readonly DependencyProperty ZoomMaximumProperty =
            DependencyProperty.Register("ZoomMaximum", typeof(double), typeof(C1ImageMagnifier),
            new PropertyMetadata((double)10));

        /// <summary>
        /// Upper bound applied by the keyboard and wheel handlers, default 10; Zoom registers no
        /// coercion, so setting Zoom directly is not limited by it.
        /// </summary>
        public double ZoomMaximum
        {
            get
            {
                return (double)GetValue(ZoomMaximumProperty);
            }
            set
            {
                SetValue(ZoomMaximumProperty, value);
            }
        }
        #endregion ZoomMaximum

        #region ZoomMinimum

        /// <summary>
        /// Dependency Property for ZoomMinimum
        /// </summary>
        public static readonly DependencyProperty ZoomMinimumProperty =
            DependencyProperty.Register("ZoomMinimum", typeof(double), typeof(C1ImageMagnifier),
            new PropertyMetadata((double)1));

        /// <summary>
        /// Lower bound for keyboard and wheel zoom, default 1, where the copy matches the shown
        /// image's size.
        /// </summary>
        public double ZoomMinimum
        {
            get
            {
                return (double)GetValue(ZoomMinimumProperty);
            }
            set
            {
                SetValue(ZoomMinimumProperty, value);
            }
        }
        #endregion ZoomMinimum

        #region ZoomIncrement

        /// <summary>
        ///  Dependency Property for ZoomIncrement
        /// </summary>
        public static readonly DependencyProperty ZoomIncrementProperty =
            DependencyProperty.Register("ZoomIncrement", typeof(double), typeof(C1ImageMagnifier),
            new PropertyMetadata(0.1));

        /// <summary>
        /// Amount added or removed per zoom key press or wheel event, default 0.1.
        /// </summary>
        public double ZoomIncrement
        {
            get
            {
                return (double)GetValue(ZoomIncrementProperty);
            }
            set
            {
                SetValue(ZoomIncrementProperty, value);
            }
        }
        #endregion ZoomIncrement

        #region PanStep

        /// <summary>
        /// Dependency Property for PanStep
        /// </summary>
        public static readonly DependencyProperty PanStepProperty =
            DependencyProperty.Register("PanStep", typeof(double), typeof(C1ImageMagnifier),
            new PropertyMetadata((double)5));

        /// <summary>
        /// Distance the offset moves per arrow key, in the same units as MagnifierOffset, default
        /// 5.
        /// </summary>
        public double PanStep
        {
            get
            {
                return (double)GetValue(PanStepProperty);
            }
            set
            {
                SetValue(PanStepProperty, value);
            }
        }
        #endregion PanStep

        #region HandleKeyboard

        /// <summary>
        /// Dependency Property for HandleKeyboard
        /// </summary>
        public static readonly DependencyProperty HandleKeyboardProperty =
            DependencyProperty.Register("HandleKeyboard", typeof(bool), typeof(C1ImageMagnifier),
            new PropertyMetadata(true));

        /// <summary>
        /// Checked first in Control_KeyDown, default true.
        /// </summary>
        public bool HandleKeyboard
        {
            get
            {
                return (bool)GetValue(HandleKeyboardProperty);
            }
            set
            {
                SetValue(HandleKeyboardProperty, value);
            }
        }
        #endregion HandleKeyboard

        #region Zoom
        /// <summary>
        /// Dependency Property for Zoom
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(C1ImageMagnifier),
            new PropertyMetadata(1.5, OnZoomPropertyChanged));

        /// <summary>
        /// Enlargement factor, default 1.5; changes go through OnZoomPropertyChanged.
        /// </summary>
        public double Zoom
        {
            get
            {
                return (double)GetValue(ZoomProperty);
            }
            set
            {
                SetValue(ZoomProperty, value);
            }
        }

        /// <summary>
        /// Backing delegate for ZoomChanged, raised only while _throwZoomChanged is true.
        /// </summary>
        EventHandler<PropertyChangedEventArgs<double>> _zoomChanged = null;
        bool _throwZoomChanged = true;

        public event EventHandler<PropertyChangedEventArgs<double>> ZoomChanged
        {
            add { _zoomChanged += value; }
            remove { _zoomChanged -= value; }
        }

        /// <summary>
        /// PropertyChangedCallback for ZoomProperty dependency property.
        /// </summary>
        private static void OnZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this only when the value actually changes; the copy is redrawn first, so
            // ZoomChanged handlers see the updated image, and then the event is raised with both
            // values.
            C1ImageMagnifier c1imagemagnifier = d as C1ImageMagnifier;
            var oldValue = (double)e.OldValue;
            c1imagemagnifier.OnZoomChanged(oldValue);
            if ((c1imagemagnifier._zoomChanged != null) && (c1imagemagnifier._throwZoomChanged))
            {
                c1imagemagnifier._zoomChanged(c1imagemagnifier, new PropertyChangedEventArgs<double>
                {
                    OldValue = (double)e.OldValue,
                    NewValue = (double)e.NewValue
                });

            }
        }
        #endregion Zoom
        #region Source

        /// <summary>
        /// Dependency Property for Source
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(C1ImageMagnifier),
            new PropertyMetadata(OnSourcePropertyChanged));

        /// <summary>
        /// Shared by both Image parts; assigned to them when the template loads and on every later
        /// change.
        /// </summary>
        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// PropertyChangedCallback for SourceProperty dependency property.
        /// </summary>
        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Hands the change to OnSourceChanged, which acts only once the template has loaded.
            C1ImageMagnifier c1imagemagnifier = d as C1ImageMagnifier;
            var oldValue = (ImageSource)e.OldValue;
            c1imagemagnifier.OnSourceChanged(oldValue);
        }
        #endregion Source

        #region IsMouseOver

        /// <summary>
        /// Dependency Property for IsMouseOver
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1ImageMagnifier),
            new PropertyMetadata(OnIsMouseOverPropertyChanged));

        /// <summary>
        /// Set only inside the assembly, by MouseEnter and MouseLeave for mouse pointers and
        /// cleared when the control is disabled.
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return (bool)GetValue(IsMouseOverProperty);
            }
            internal set
            {
                SetValue(IsMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Backing delegate for IsMouseOverChanged, raised only while _throwIsMouseOverChanged is
        /// true.
        /// </summary>
        EventHandler<PropertyChangedEventArgs<bool>> _isMouseOverChanged = null;
        bool _throwIsMouseOverChanged = true;

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
        {
            add { _isMouseOverChanged += value; }
            remove { _isMouseOverChanged -= value; }
        }

        /// <summary>
        /// PropertyChangedCallback for IsMouseOverProperty dependency property.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ImageMagnifier c1imagemagnifier = d as C1ImageMagnifier;

            if ((c1imagemagnifier._isMouseOverChanged != null) && (c1imagemagnifier._throwIsMouseOverChanged))
            {
                c1imagemagnifier._isMouseOverChanged(c1imagemagnifier, new PropertyChangedEventArgs<bool>
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });

            }
            // Runs whether or not the event was raised, so the visual state follows every change.
            c1imagemagnifier.ChangeVisualStateCommon(true);
        }
        #endregion IsMouseOver

        #region ForceMouseOver

        /// <summary>
        /// Dependency Property for ForceMouseOver
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1ImageMagnifier),
            new PropertyMetadata(OnForceMouseOverPropertyChanged));

        /// <summary>
        /// While true, keeps the control out of the Normal state even without the pointer over it.
        /// </summary>
        internal bool ForceMouseOver
        {
            get
            {
                return (bool)GetValue(ForceMouseOverProperty);
            }
            set
            {
                SetValue(ForceMouseOverProperty, value);
            }
        }

        /// <summary>
        /// PropertyChangedCallback for ForceMouseOverProperty dependency property.
        /// </summary>
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ImageMagnifier c1imagemagnifier = d as C1ImageMagnifier;

            // Any change re-evaluates the CommonStates group.
            c1imagemagnifier.ChangeVisualStateCommon(true);
        }
        #endregion ForceMouseOver

        #region IsFocused

        /// <summary>
        /// Dependency Property for IsFocused
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1ImageMagnifier),
            new PropertyMetadata(OnIsFocusedPropertyChanged));

        /// <summary>
        /// Set by the GotFocus and LostFocus handlers; its callback switches the FocusStates group.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                return (bool)GetValue(IsFocusedProperty);
            }
            internal set
            {
                SetValue(IsFocusedProperty, value);
            }
        }

        /// <summary>
        /// PropertyChangedCallback for IsFocusedProperty dependency property.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ImageMagnifier c1imagemagnifier = d as C1ImageMagnifier;
            c1imagemagnifier.ChangeVisualStateFocus(true);
        }
        #endregion IsFocused

        #region <proExtra>

        #region Event handlers

        /// <summary>
        /// GotFocus and LostFocus are routed events, so focus moving to or from an element inside
        /// the template also reaches these handlers.
        /// </summary>
        private void C1Control_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = false;
        }

        private void C1Control_GotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = true;
        }

        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only mouse pointers change the hover flag; other pointer types leave it as it was.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                this.IsMouseOver = false;
            }
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                this.IsMouseOver = true;
            }
        }

        #endregion Event handlers
        #endregion

        #region OnApplyTemplate

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // Set before the lookups and cleared again if any of them reports an error.
            _isLoaded = true;
            // Controls
            this._elementRoot = this.GetTemplateChild<FrameworkElement>(RootElementName, true, ref errors);
            this._elementMagnifier = this.GetTemplateChild<Border>(MagnifierElementName, true, ref errors);

            // Drag and wheel handling is attached as soon as the Border is found, before the
            // remaining parts are looked up.
            if (this._elementMagnifier != null)
                InitializeMagnifierPart();

            this._elementImage = this.GetTemplateChild<Image>(ImageElementName, true, ref errors);
            this._elementMagnifierContent = this.GetTemplateChild<Grid>(MagnifierContentElementName, true, ref errors);
            this._elementMagnifiedImage = this.GetTemplateChild<Image>(MagnifiedImageElementName, true, ref errors);

            // A non-empty errors string, filled by VerifyTemplateChild, leaves the control
            // unloaded.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;

                // With no template at all, the method returns without reporting.
                if (Template == null)
                {
                    return;
                }

                // In a designer the errors are tolerated; at run time the collected messages are
                // thrown.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ImageMagnifier.\nDetails: {0}", errors));
                }
            }
            else
            {
                // Visual states are set without transitions for the new template before Zoom and
                // Source are pushed into the parts.
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);

                OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Gets a template child of the specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The child type.
        /// </typeparam>
        /// <param name="childName">
        /// The name of the child.
        /// </param>
        /// <param name="required">
        /// value indicating if the child is part of the control default template.
        /// </param>
        /// <param name="errors">
        /// cumulative message with reported errors searching for template children.
        /// </param>
        /// <returns>
        /// The child specified by name, or null if the child was not found.
        /// </returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // Every lookup passes the shared errors string to VerifyTemplateChild, so messages for
            // several parts collect in one pass; the as cast yields null for a missing part or one
            // of another type.
            DependencyObject child = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Gets a template child resource of the specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The child type.
        /// </typeparam>
        /// <param name="root">
        /// The root framework element the containers the specified resource.
        /// </param>
        /// <param name="resourceName">
        /// The name of the resource.
        /// </param>
        /// <param name="required">
        /// value indicating if the child is part of the control default template.
        /// </param>
        /// <param name="errors">
        /// cumulative message with reported errors searching for template children.
        /// </param>
        /// <returns>
        /// The resource specified by name, or null if the resource was not found.
        /// </returns>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Reads a resource by key from the given element's own Resources dictionary and checks
            // it the same way as template parts.
            object child = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Gets a template child resource of type Storyboard.
        /// </summary>
        /// <param name="root">
        /// The root framework element the containers the specified resource.
        /// </param>
        /// <param name="resourceName">
        /// The name of the resource.
        /// </param>
        /// <param name="required">
        /// value indicating if the child is part of the control default template.
        /// </param>
        /// <param name="errors">
        /// cumulative message with reported errors searching for template children.
        /// </param>
        /// <returns>
        /// The resource specified by name, or null if the resource was not found.
        /// </returns>
        private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            // Storyboard shortcut for the generic resource lookup.
            return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
        }
        #endregion
    }
}
