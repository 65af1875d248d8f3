using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
#if PHONE
using C1.Phone;
#else
using FennoRa;
#endif

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
    /// <summary>
    /// Represents a CoverFlow control. CoverFlow organizes items such as album cover images,
    /// New form documents and images in a flow-like user interface.
    /// </summary>
    [TemplatePart(Name = CoversElementName, Type = typeof(Panel))]
    [TemplatePart(Name = CoversMaskElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ScrollElementName, Type = typeof(ScrollBar))]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1CoverFlowItem))]
    [StyleTypedProperty(Property = "ScrollBarStyle", StyleTargetType = typeof(ScrollBar))]
    public class C1CoverFlow : ItemsControl
    {
        internal const string CoversElementName = "Covers";
        internal const string CoversMaskElementName = "CoversMask";
        internal const string ScrollElementName = "Scroll";

        double _offset;
        int _selectedIndex;
        double? _itemAngleSpeed;
        double? _itemSpeed;
        double? _eyeSpeed;
        double? _selectedOffset;
        double? _itemAngle;
        double? _selectedSeparation;
        double? _nearSeparation;
        double? _farSeparation;
        Panel _panel;
        double _eye;
        Matrix3D? _viewProjection;
        internal Panel _elementCovers;
        internal FrameworkElement _elementCoversMask;
        internal ScrollBar _elementScroll;
        bool _throwSelectedIndexChanged;
        bool _throwIsMouseOverChanged;

        #region Automation

        AutomationPeer _peer;

        /// <summary>
        /// Provides automation properties and controls for C1CoverFlow.
        /// </summary>
#if !PHONE
        // the phone has no automation peers of its own
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and reused. If the factory returns null, the base peer is
            // used.
            if (null == _peer)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1CoverFlow));
            }
            return _peer ?? base.OnCreateAutomationPeer();
        }
#endif
		#endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the C1CoverFlow control.
        /// </summary>
        public C1CoverFlow()
        {
            _itemAngleSpeed = null;
            _itemSpeed = null;
            _eyeSpeed = null;
            _selectedOffset = null;
            _itemAngle = null;
            _selectedSeparation = null;
            _nearSeparation = null;
            _farSeparation = null;
            _viewProjection = null;
            _throwSelectedIndexChanged = true;
            _throwIsMouseOverChanged = true;
            this.DefaultStyleKey = typeof(C1CoverFlow);
            // The visual state is applied without transitions on load.
            this.Loaded += (s, e) => ChangeVisualStateCommon(false);
            this.IsEnabledChanged += (s, a) =>
            {
                // A disabled control clears its hover flag, so that it does not return in the
                // MouseOver state when re-enabled.
                if (!IsEnabled)
                {
                    this.IsMouseOver = false;
                }
                ChangeVisualStateCommon(true);
            };
            MouseEnter += C1Control_MouseEnter;
            MouseLeave += C1Control_MouseLeave;
            SetCustomDefaultValues();
        }

        #endregion

        #region CustomDefaultValues

        void SetCustomDefaultValues()
        {
            // Any separation derived from the view height is cleared on resize, so that it is
            // recomputed from the new size on the next frame.
            SizeChanged += (s, e) =>
            {
                _viewProjection = null;
                _selectedOffset = null;
                _nearSeparation = null;
                _farSeparation = null;
                _selectedSeparation = null;
                StartAnimation();
            };
            // Horizontal drag only. The handlers below map the drag distance and the inertia onto
            // the cover offset.
            C1DragHelper dh = new C1DragHelper(this, C1DragHelperMode.DragHorizontal, 1, false, false, false, false);
            dh.DragStarted += OnDragStarted;
            dh.DragDelta += OnDragDelta;
            dh.DragInertiaStarted += OnDragInertiaStarted;
            dh.DragCompleted += OnDragCompleted;
        }

        #endregion

        #region Size Changed

        /// <summary>
        /// The panel and projection are cleared, because a new template may host the covers in a
        /// different panel.
        /// </summary>
        void OnBeforeApplyTemplate()
        {
            _panel = null;
            _viewProjection = null;
        }

        void OnAfterApplyTemplate()
        {
            // The scroll bar is optional in the template. When it is present, its bounds and value
            // are set before its change handler is attached.
            if (null != _elementScroll)
            {
                UpdateScrollBounds();
                UpdateScrollBarSelectedIndex();
                // The scroll bar drives the selection. Its value is truncated to an int index.
                _elementScroll.ValueChanged += (s, e) => { SelectedIndex = (int)_elementScroll.Value; };
            }
            StartAnimation();
        }

        #endregion

        #region Drag&Drop
        void OnDragStarted(object sender, C1DragStartedEventArgs e)
        {
            _offset = _selectedIndex;
            StartAnimation();
        }
        void OnDragDelta(object sender, C1DragDeltaEventArgs e)
        {
            // Inertial deltas are skipped, because OnDragInertiaStarted has already chosen the
            // final cover.
            if (e.IsInertial == false)
            {
                // Dragging to the left moves the offset forward. One cover step equals half a
                // NearSeparation in pixels, and the offset is clamped to the range 0 to
                // Items.Count.
                _offset = Math.Max(0, Math.Min(Items.Count, _offset - e.DeltaTranslation.X / (NearSeparation / 2)));
                SelectedIndex = GetClosestCoverIndex(_offset);
            }
        }
        void OnDragInertiaStarted(object sender, C1DragInertiaStartedEventArgs e)
        {
            // Inertia projects the release velocity into extra offset. The closest cover is set
            // through the SelectedIndex property, so the scroll bar and the SelectedIndexChanged
            // event follow.
            _offset = Math.Max(0, Math.Min(Items.Count, _offset - e.Velocity.X / 10 / NearSeparation));
            int ind = GetClosestCoverIndex(_offset);
            if (ind != _selectedIndex)
                SelectedIndex = ind;
        }
        void OnDragCompleted(object sender, C1DragCompletedEventArgs e)
        {
        }
        #endregion

        #region Events handlers

        /// <summary>
        /// Mirrors the property value into the field read by the animation and layout code, then
        /// keeps the scroll bar in step with it.
        /// </summary>
        void OnSelectedIndexChanged(int old)
        {
            _selectedIndex = SelectedIndex;
            UpdateScrollBarSelectedIndex();
            StartAnimation();
        }

        void UpdateScrollBarSelectedIndex()
        {
            // Writing the value only when it differs prevents a loop with the scroll bar's
            // ValueChanged handler, which sets SelectedIndex.
            if (null != _elementScroll &&
                _selectedIndex != _elementScroll.Value)
            {
                _elementScroll.Value = _selectedIndex;
            }
        }

        void OnEyeDistanceChanged(double old)
        {
            _viewProjection = null;
            StartAnimation();
        }

        void OnEyeHeightChanged(double old)
        {
            _viewProjection = null;
            StartAnimation();
        }

        void OnItemSizeChanged(double old)
        {
            StartAnimation();
        }

        void OnItemsVisibleChanged(int old)
        {
            UpdateScrollBounds();
            StartAnimation();
        }

        void OnItemDistanceChanged(double old)
        {
            _nearSeparation = null;
            StartAnimation();
        }

        void OnSelectedItemDistanceChanged(double old)
        {
            _selectedSeparation = null;
            StartAnimation();
        }

        void OnItemAngleChanged(double old)
        {
            _itemAngle = null;
            StartAnimation();
        }

        void OnSelectedItemOffsetChanged(double old)
        {
            _selectedOffset = null;
            StartAnimation();
        }

        void OnItemContainerStyleChanged(Style old)
        {
            for (int i = 0; i < Items.Count; ++i)
            {
                var c = ItemContainerGenerator.ContainerFromIndex(i) as C1CoverFlowItem;
                if (null != c && c.Style != ItemContainerStyle)
                {
                    c.Style = ItemContainerStyle;
                }
            }
        }

        void OnItemAngleSpeedChanged(double oldValue)
        {
            _itemAngleSpeed = null;
            StartAnimation();
        }

        void OnItemSpeedChanged(double oldValue)
        {
            _itemSpeed = null;
            StartAnimation();
        }

        void OnEyeSpeedChanged(double oldValue)
        {
            _eyeSpeed = null;
            StartAnimation();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Cached depth for the covers that are not selected, as a fraction of the view height.
        /// Cleared on resize or when SelectedItemOffset changes.
        /// </summary>
        double SelectedOffset
        {
            get
            {
                if (!_selectedOffset.HasValue)
                {
                    _selectedOffset = View.Height * Math.Abs(SelectedItemOffset);
                }
                return _selectedOffset ?? default(double);
            }
        }

        /// <summary>
        /// The speed caches are read on every frame and are cleared when the matching property
        /// changes.
        /// </summary>
        double _ItemAngleSpeed
        {
            get
            {
                if (!_itemAngleSpeed.HasValue)
                {
                    _itemAngleSpeed = ItemAngleSpeed;
                }
                return _itemAngleSpeed ?? default(double);
            }
        }

        double _ItemSpeed
        {
            get
            {
                if (!_itemSpeed.HasValue)
                {
                    _itemSpeed = ItemSpeed;
                }
                return _itemSpeed ?? default(double);
            }
        }

        double _EyeSpeed
        {
            get
            {
                if (!_eyeSpeed.HasValue)
                {
                    _eyeSpeed = EyeSpeed;
                }
                return _eyeSpeed ?? default(double);
            }
        }

        /// <summary>
        /// The sign is dropped here. CalcAngle applies -Angle to covers on the left of the
        /// selection and +Angle to those on the right.
        /// </summary>
        double Angle
        {
            get
            {
                if (!_itemAngle.HasValue)
                {
                    _itemAngle = Math.Abs(ItemAngle);
                }
                return _itemAngle ?? default(double);
            }
        }

        double NearSeparation
        {
            get
            {
                if (!_nearSeparation.HasValue)
                {
                    _nearSeparation = View.Height * Math.Abs(ItemDistance);
                }
                return _nearSeparation ?? default(double);
            }
        }

        /// <summary>
        /// Cached and cleared on resize.
        /// </summary>
        double FarSeparation
        {
            get
            {
                if (!_farSeparation.HasValue)
                {
                    _farSeparation = View.Height;
                }
                return _farSeparation ?? default(double);
            }
        }

        double SelectedSeparation
        {
            get
            {
                if (!_selectedSeparation.HasValue)
                {
                    _selectedSeparation = View.Height * Math.Abs(SelectedItemDistance);
                }
                return _selectedSeparation ?? default(double);
            }
        }

        double Eye
        {
            get { return _eye; }
        }

        /// <summary>
        /// Falls back to 200 by 200 until a panel hosting the containers has been found, so the
        /// derived distances stay finite.
        /// </summary>
        Size View
        {
            get
            {
                if (null != Panel)
                {
                    return new Size(Panel.ActualWidth, Panel.ActualHeight);
                }
                return new Size(200, 200);
            }
        }

        /// <summary>
        /// Found lazily as the visual parent of the first generated container. It stays null while
        /// there are no items or containers.
        /// </summary>
        Panel Panel
        {
            get
            {
                if (null == _panel &&
                    Items.Count > 0)
                {
                    var child = ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
                    if (null != child &&
                        VisualTreeHelper.GetParent(child) is Panel)
                    {
                        _panel = VisualTreeHelper.GetParent(child) as Panel;
                    }
                }
                return _panel;
            }
        }

        /// <summary>
        /// Builds the camera transform. It moves the view up by EyeHeight and back by EyeDistance,
        /// both in view heights, then applies a perspective projection whose vertical field of view
        /// frames one view height at that distance. The result is mapped to pixels and shifted
        /// back. With EyeDistance 1.5, the field of view is 2·atan(1/3).
        /// </summary>
        Matrix3D ViewProjection
        {
            get
            {
                if (!_viewProjection.HasValue)
                {
                    _viewProjection = MatrixUtil.Translation(0, -View.Height * EyeHeight, -EyeDistance * View.Height) *
                        MatrixUtil.PerspectiveFovRH(
                        Math.Atan(0.5 / EyeDistance) * 2, View.Width / View.Height,
                        1.0, Math.Max(View.Width, View.Height) * 2) *
                        MatrixUtil.Scale(View.Width / 2, View.Height / 2, 1) *
                        MatrixUtil.Translation(0, View.Height * EyeHeight, 0);
                }
                return _viewProjection ?? Matrix3D.Identity;
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// Called when the collection used to generate content for the control changes.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateScrollBounds();
            StartAnimation();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1CoverFlowItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1CoverFlowItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            C1CoverFlowItem i = element as C1CoverFlowItem;
            if (null != i)
            {
                // The layout is forced to left-to-right so that the projection matrices are not
                // mirrored under a right-to-left parent.
                i.FlowDirection = FlowDirection.LeftToRight;
                // New containers start collapsed. StepAnimation shows them once they are
                // positioned within view.
                HideCover(i);
                if (null != ItemContainerStyle)
                {
                    i.Style = ItemContainerStyle;
                }
                i.SizeChanged += ContainerSizeChanged;
                // Selection happens on the button release, despite the handler's name.
                i.MouseLeftButtonUp += ContainerMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Unhooks the handlers attached in PrepareContainerForItemOverride, so that recycled
        /// containers do not stack duplicate subscriptions.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            C1CoverFlowItem i = element as C1CoverFlowItem;
            if (null != i)
            {
                i.SizeChanged -= ContainerSizeChanged;
                i.MouseLeftButtonUp -= ContainerMouseLeftButtonDown;
            }
        }

        void ContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            StartAnimation();
        }

        void ContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IndexFromContainer returns -1 for an unknown container, and that is written to
            // SelectedIndex unchanged.
            SelectedIndex = ItemContainerGenerator.IndexFromContainer(sender as DependencyObject);
        }

        #endregion

        #region Keys&Mouse

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                    // The index is clamped to the range 0 to Items.Count - 1. With no items this
                    // yields 0.
                    SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, _selectedIndex - 1));
                    break;
                case Key.Right:
                case Key.Down:
                    SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, _selectedIndex + 1));
                    break;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A standard wheel notch is 120, so each notch moves one cover. Scrolling up moves to
            // a lower index. The result is clamped to the range of valid items.
            SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, _selectedIndex - e.Delta / 120));
        }

        #endregion

        #region Animation

        /// <summary>
        /// Removing the handler before adding it keeps StepAnimation attached at most once, however
        /// many times this is called.
        /// </summary>
        void StartAnimation()
        {
            CompositionTarget.Rendering -= StepAnimation;
            CompositionTarget.Rendering += StepAnimation;
        }

        void UpdateScrollBounds()
        {
            if (null != _elementScroll)
            {
                // The scroll range covers item indices 0 to Count - 1. With no items, Maximum
                // becomes -1.
                _elementScroll.Maximum = Items.Count - 1;
                _elementScroll.LargeChange = 3;
            }
        }

        void StepAnimation(object s, EventArgs args)
        {
            // Set to true while any cover is still moving or has not been placed yet. When no
            // cover changes during a frame, the Rendering handler is detached.
            bool dirty = false;

            // Nothing can be laid out until the template has supplied the Covers panel.
            if (null == _elementCovers)
            {
                return;
            }

            // Number of covers on each side of the selected one, rounded up: ItemsVisible 17 gives
            // 8 per side, and an even value such as 6 gives 3.
            int half = ((ItemsVisible - 1) / 2) + ((ItemsVisible - 1) % 2);
            int vis = half;
            // Width of the visible band: twice the span from the selected cover to the last
            // visible neighbour, plus one view height for the outer covers' own width, capped at
            // the panel width.
            double visW = Math.Min((CalcCoverX(_selectedIndex + vis) - CalcCoverX(_selectedIndex)) * 2 + View.Height, _elementCovers.ActualWidth);
            if (_elementCoversMask != null && _elementCoversMask.OpacityMask is LinearGradientBrush)
            {
                var brush = _elementCoversMask.OpacityMask as LinearGradientBrush;
                // Scale and centre the opacity mask so that its gradient lines up with the visible
                // band instead of the whole panel. With visW at half the panel width, sc is 0.5
                // and the mask shifts by 0.25.
                double sc = visW / _elementCovers.ActualWidth;
                TransformGroup tg = new TransformGroup();
                tg.Children.Add(new ScaleTransform() { ScaleX = sc });
                tg.Children.Add(new TranslateTransform() { X = (1 - sc) / 2 });
                brush.RelativeTransform = tg;
            }
            // Clip the covers panel to the same centred band so that covers beyond ItemsVisible
            // are cut off. A negative left edge is clamped to zero.
            _elementCovers.Clip = new RectangleGeometry()
            {
                Rect = new Rect(Math.Max((_elementCovers.ActualWidth - visW) / 2, 0),
                0,
                Math.Min(visW, _elementCovers.ActualWidth),
                _elementCovers.ActualHeight)
            };

            for (int i = 0; i < Items.Count; ++i)
            {
                C1CoverFlowItem cover = ItemContainerGenerator.ContainerFromIndex(i) as C1CoverFlowItem;
                if (cover != null)
                {
                    double? angle = cover.Angle;
                    double newAngle = CalcAngle(i);
                    double resAngle = newAngle;
                    if (angle.HasValue)
                    {
                        resAngle = Lerp(angle.Value, newAngle, _ItemAngleSpeed);
                    }
                    // The && binds tighter than ||, so this test is true when something changed,
                    // or when the cover had no angle before and is being placed for the first
                    // time.
                    if (dirty == false && resAngle != (angle ?? default(double)) || null == angle)
                    {
                        dirty = true;
                    }
                    cover.Angle = resAngle;

                    Point? pos = cover.Position;
                    // The selected cover sits at depth 0, and every other cover is pushed back
                    // along Z by SelectedOffset.
                    Point newPos = new Point(CalcCoverX(i), _selectedIndex == i ? 0 : -SelectedOffset);
                    Point resPos = newPos;
                    if (pos.HasValue)
                    {
                        resPos = new Point(Lerp(pos.Value.X, newPos.X, _ItemSpeed), Lerp(pos.Value.Y, newPos.Y, _ItemSpeed));
                    }
                    if (dirty == false && resPos != (pos ?? default(Point)) || null == pos)
                    {
                        dirty = true;
                    }
                    cover.Position = resPos;

                    // Only project and show covers whose X position falls within half a view
                    // height beyond either edge of the view, measured from the Eye offset. All
                    // others are collapsed, so no projection work is spent on them.
                    if (cover.Position.Value.X < View.Width / 2 + Eye + View.Height / 2 &&
                        cover.Position.Value.X > -View.Width / 2 + Eye - View.Height / 2)
                    {
                        Matrix3DProjection proj = cover.ContentProjection as Matrix3DProjection;
                        if (proj == null)
                        {
                            proj = new Matrix3DProjection();
                            cover.ContentProjection = proj;
                        }

                        // Move the cover's centre-bottom to the origin, rotate it about Y, then
                        // place it at its flow position. unTrans then reverses the first shift
                        // after the view projection has been applied.
                        Matrix3D newTrans =
                            MatrixUtil.Translation(-cover.ActualWidth / 2, View.Height - cover.ActualHeight, 0) *
                            MatrixUtil.RotationY(cover.Angle.Value) *
                            MatrixUtil.Translation(cover.Position.Value.X - Eye, 0, cover.Position.Value.Y);
                        Matrix3D unTrans = MatrixUtil.Translation(cover.ActualWidth / 2, -View.Height + cover.ActualHeight, 0);

                        proj.ProjectionMatrix = newTrans * this.ViewProjection * unTrans;
                        // Covers nearer the centre get a higher Z-index. The target X is used, not
                        // the animated X, so the stacking order changes as soon as the selection
                        // does.
                        Canvas.SetZIndex(cover, -Math.Abs((int)newPos.X));
                        ShowCover(cover);
                    }
                    else
                    {
                        HideCover(cover);
                    }
                }

            }
            // Animation stops only after a full frame in which no cover changed. Every property
            // change calls StartAnimation to resume it.
            if (dirty == false)
            {
                CompositionTarget.Rendering -= StepAnimation;
            }
        }

        double CalcAngle(int i)
        {
            return i == _selectedIndex ? 0 : (i < _selectedIndex ? -Angle : Angle);
        }

        /// <summary>
        /// Rounds the fractional offset to the nearest index and clamps it to the valid range. An
        /// empty list yields 0.
        /// </summary>
        int GetClosestCoverIndex(double offset)
        {
            return Math.Max(0, Math.Min(Items.Count - 1, (int)Math.Round(offset, 0)));
        }

        double CalcCoverX(int i)
        {
            return CalcCoverX(i, _selectedIndex);
        }

        /// <summary>
        /// The offset from the selected cover to its first neighbour is half the selected gap plus
        /// half the normal gap. Each further cover adds one NearSeparation. With a height of 200,
        /// ItemDistance 0.25 and SelectedItemDistance 0.9, that gives NearSeparation 50 and
        /// SelectedSeparation 180, so diff 1 maps to 115, diff 2 to 165, and diff -1 to -115.
        /// </summary>
        double CalcCoverX(int i, int selected)
        {
            int diff = i - selected;
            return diff == 0 ? 0 : (SelectedSeparation / 2 + NearSeparation / 2) * Math.Sign(diff) + (diff - Math.Sign(diff)) * NearSeparation;
        }

        /// <summary>
        /// Blends the value a fraction lerp of the way toward the target on each frame. It snaps to
        /// the target once within 1 unit, which lets the dirty check settle. For example, x=0, y=10
        /// and lerp 0.4 gives 4, then 6.4, and so on.
        /// </summary>
        private double Lerp(double x, double y, double lerp)
        {
            double r = x * (1 - lerp) + y * lerp;
            return Math.Abs(r - y) < 1 ? y : r;
        }

        private static void ShowCover(C1CoverFlowItem container)
        {
            container.Visibility = Visibility.Visible;
        }

        private static void HideCover(C1CoverFlowItem container)
        {
            container.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Visual States

        /// <summary>
        /// Changes the visual state of the control.
        /// </summary>
        /// <param name="useTransitions">
        /// A value indicating whether to automatically generate transitions to the new state, 
        /// or instantly transition to the new state.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Disabled wins. When the control is enabled, the MouseOver state is entered first and
            // then replaced by Normal when neither IsMouseOver nor ForceMouseOver is set.
            if (!IsEnabled)
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);

            if (IsEnabled)
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
        }

        #endregion

        #region SelectedIndexProperty

        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(OnSelectedIndexPropertyChanged));

        /// <summary>
        /// Gets or sets selected cover by index. -1 means not found.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return (int)base.GetValue(SelectedIndexProperty);
            }
            set
            {
                base.SetValue(SelectedIndexProperty, value);
            }
        }

        /// <summary>
        /// Occurs after the <see cref="FennoRa.Extended.C1CoverFlow.SelectedIndex"/> property value has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> SelectedIndexChanged;

        private static void OnSelectedIndexPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            int oldValue = (int)e.OldValue;
            _this.OnSelectedIndexChanged(oldValue);
            // The internal handler always runs. The public event is raised only while
            // _throwSelectedIndexChanged is set.
            if (_this.SelectedIndexChanged != null && _this._throwSelectedIndexChanged)
            {
                _this.SelectedIndexChanged(_this, new PropertyChangedEventArgs<int>() { OldValue = oldValue, NewValue = (int)e.NewValue });
            }
        }

        #endregion SelectedIndexProperty

        #region EyeDistanceProperty

        public static readonly DependencyProperty EyeDistanceProperty = DependencyProperty.Register("EyeDistance", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(1.5d, OnEyeDistancePropertyChanged));

        public double EyeDistance
        {
            get
            {
                return (double)base.GetValue(EyeDistanceProperty);
            }
            set
            {
                base.SetValue(EyeDistanceProperty, value);
            }
        }

        private static void OnEyeDistancePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnEyeDistanceChanged(oldValue);
        }

        #endregion EyeDistanceProperty

        #region ItemsVisibleProperty

        public static readonly DependencyProperty ItemsVisibleProperty = DependencyProperty.Register("ItemsVisible", typeof(int), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(17, OnItemsVisiblePropertyChanged));

        public int ItemsVisible
        {
            get
            {
                return (int)base.GetValue(ItemsVisibleProperty);
            }
            set
            {
                base.SetValue(ItemsVisibleProperty, value);
            }
        }

        private static void OnItemsVisiblePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            int oldValue = (int)e.OldValue;
            _this.OnItemsVisibleChanged(oldValue);
        }

        #endregion ItemsVisibleProperty

        #region ItemDistanceProperty

        public static readonly DependencyProperty ItemDistanceProperty = DependencyProperty.Register("ItemDistance", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.25d, OnItemDistancePropertyChanged));

        public double ItemDistance
        {
            get
            {
                return (double)base.GetValue(ItemDistanceProperty);
            }
            set
            {
                base.SetValue(ItemDistanceProperty, value);
            }
        }

        private static void OnItemDistancePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnItemDistanceChanged(oldValue);
        }

        #endregion ItemDistanceProperty

        #region SelectedItemDistanceProperty

        public static readonly DependencyProperty SelectedItemDistanceProperty = DependencyProperty.Register("SelectedItemDistance", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.9d, OnSelectedItemDistancePropertyChanged));

        public double SelectedItemDistance
        {
            get
            {
                return (double)base.GetValue(SelectedItemDistanceProperty);
            }
            set
            {
                base.SetValue(SelectedItemDistanceProperty, value);
            }
        }

        private static void OnSelectedItemDistancePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnSelectedItemDistanceChanged(oldValue);
        }

        #endregion SelectedItemDistanceProperty

        #region ItemAngleProperty

        public static readonly DependencyProperty ItemAngleProperty = DependencyProperty.Register("ItemAngle", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(60d, OnItemAnglePropertyChanged));

        public double ItemAngle
        {
            get
            {
                return (double)base.GetValue(ItemAngleProperty);
            }
            set
            {
                base.SetValue(ItemAngleProperty, value);
            }
        }

        private static void OnItemAnglePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnItemAngleChanged(oldValue);
        }

        #endregion ItemAngleProperty

        #region SelectedItemOffsetProperty

        public static readonly DependencyProperty SelectedItemOffsetProperty = DependencyProperty.Register("SelectedItemOffset", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.6d, OnSelectedItemOffsetPropertyChanged));

        public double SelectedItemOffset
        {
            get
            {
                return (double)base.GetValue(SelectedItemOffsetProperty);
            }
            set
            {
                base.SetValue(SelectedItemOffsetProperty, value);
            }
        }

        private static void OnSelectedItemOffsetPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnSelectedItemOffsetChanged(oldValue);
        }

        #endregion SelectedItemOffsetProperty

        #region ItemAngleSpeedProperty

        public static readonly DependencyProperty ItemAngleSpeedProperty = DependencyProperty.Register("ItemAngleSpeed", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.5d, OnItemAngleSpeedPropertyChanged));

        public double ItemAngleSpeed
        {
            get
            {
                return (double)base.GetValue(ItemAngleSpeedProperty);
            }
            set
            {
                base.SetValue(ItemAngleSpeedProperty, value);
            }
        }

        private static void OnItemAngleSpeedPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnItemAngleSpeedChanged(oldValue);
        }

        #endregion ItemAngleSpeedProperty    

        #region ItemSpeedProperty

        public static readonly DependencyProperty ItemSpeedProperty = DependencyProperty.Register("ItemSpeed", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.4d, OnItemSpeedPropertyChanged));

        public double ItemSpeed
        {
            get
            {
                return (double)base.GetValue(ItemSpeedProperty);
            }
            set
            {
                base.SetValue(ItemSpeedProperty, value);
            }
        }

        private static void OnItemSpeedPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnItemSpeedChanged(oldValue);
        }

        #endregion ItemSpeedProperty  

        #region EyeSpeedProperty

        public static readonly DependencyProperty EyeSpeedProperty = DependencyProperty.Register("EyeSpeed", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.25d, OnEyeSpeedPropertyChanged));

        public double EyeSpeed
        {
            get
            {
                return (double)base.GetValue(EyeSpeedProperty);
            }
            set
            {
                base.SetValue(EyeSpeedProperty, value);
            }
        }

        private static void OnEyeSpeedPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnEyeSpeedChanged(oldValue);
        }

        #endregion EyeSpeedProperty  

        #region ItemContainerStyleProperty

        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(OnItemContainerStylePropertyChanged));

        public Style ItemContainerStyle
        {
            get
            {
                return (Style)base.GetValue(ItemContainerStyleProperty);
            }
            set
            {
                base.SetValue(ItemContainerStyleProperty, value);
            }
        }

        private static void OnItemContainerStylePropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            Style oldValue = (Style)e.OldValue;
            _this.OnItemContainerStyleChanged(oldValue);
        }

        #endregion ItemContainerStyleProperty

        #region EyeHeightProperty

        public static readonly DependencyProperty EyeHeightProperty = DependencyProperty.Register("EyeHeight", typeof(double), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(0.25d, OnEyeHeightPropertyChanged));

        public double EyeHeight
        {
            get
            {
                return (double)base.GetValue(EyeHeightProperty);
            }
            set
            {
                base.SetValue(EyeHeightProperty, value);
            }
        }

        private static void OnEyeHeightPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            double oldValue = (double)e.OldValue;
            _this.OnEyeHeightChanged(oldValue);
        }

        #endregion EyeHeightProperty

        #region ScrollBarStyleProperty

        public static readonly DependencyProperty ScrollBarStyleProperty = DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1CoverFlow), null);

        public Style ScrollBarStyle
        {
            get
            {
                return (Style)base.GetValue(ScrollBarStyleProperty);
            }
            set
            {
                base.SetValue(ScrollBarStyleProperty, value);
            }
        }

        #endregion ScrollBarStyleProperty

        #region ButtonBackgroundProperty

        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1CoverFlow), null);

        public Brush ButtonBackground
        {
            get
            {
                return (Brush)base.GetValue(ButtonBackgroundProperty);
            }
            set
            {
                base.SetValue(ButtonBackgroundProperty, value);
            }
        }

        #endregion ButtonBackgroundProperty

        #region ButtonForegroundProperty

        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1CoverFlow), null);

        public Brush ButtonForeground
        {
            get
            {
                return (Brush)base.GetValue(ButtonForegroundProperty);
            }
            set
            {
                base.SetValue(ButtonForegroundProperty, value);
            }
        }

        #endregion ButtonForegroundProperty

        #region IsMouseOverProperty

        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(OnIsMouseOverPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the mouse is over the control.
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return (bool)base.GetValue(IsMouseOverProperty);
            }
            internal set
            {
                base.SetValue(IsMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Occurs after the <see cref="FennoRa.Extended.C1CoverFlow.IsMouseOver"/> property value has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private static void OnIsMouseOverPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            // Fire the event
            if (_this.IsMouseOverChanged != null && _this._throwIsMouseOverChanged)
            {
                _this.IsMouseOverChanged(_this, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
            _this.ChangeVisualStateCommon(true);
        }

        #endregion IsMouseOverProperty

        #region ForceMouseOverProperty

        internal static readonly DependencyProperty ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1CoverFlow), new System.Windows.PropertyMetadata(OnForceMouseOverPropertyChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the control should always show the
        /// mouseover state.
        /// </summary>
        internal bool ForceMouseOver
        {
            get
            {
                return (bool)base.GetValue(ForceMouseOverProperty);
            }
            set
            {
                base.SetValue(ForceMouseOverProperty, value);
            }
        }

        private static void OnForceMouseOverPropertyChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1CoverFlow _this = d as C1CoverFlow;
            _this.ChangeVisualStateCommon(true);
        }

        #endregion ForceMouseOverProperty

        #region MouseOverBrushProperty

        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1CoverFlow), null);

        public Brush MouseOverBrush
        {
            get
            {
                return (Brush)base.GetValue(MouseOverBrushProperty);
            }
            set
            {
                base.SetValue(MouseOverBrushProperty, value);
            }
        }

        #endregion MouseOverBrushProperty

        #region PressedBrushProperty

        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1CoverFlow), null);

        public Brush PressedBrush
        {
            get
            {
                return (Brush)base.GetValue(PressedBrushProperty);
            }
            set
            {
                base.SetValue(PressedBrushProperty, value);
            }
        }

        #endregion PressedBrushProperty

        #region EventHandlers

        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only a real mouse changes the hover state. Other pointer types leave it as it is.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
                IsMouseOver = false;
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
                IsMouseOver = true;
        }

        #endregion EventHandlers

        #region Utils

        /// <summary>
        /// Attempts to retrieve a generated template part.
        /// </summary>
        /// <typeparam name="T">The expected type of the template part.</typeparam>
        /// <param name="childName">The name of the template part.</param>
        /// <param name="required">A value indicating whether the template part
        /// is required or optional.</param>
        /// <param name="errors">A string to which error messages should be appended.</param>
        /// <returns>The template part, if found; otherwise, null.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root,
            string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(
                typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root,
            string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion Utils

        #region Apply Template

        /// <summary>
        /// Builds the visual tree for the control when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            OnBeforeApplyTemplate();
            string errors = string.Empty;
            base.OnApplyTemplate();
            _elementCovers = GetTemplateChild<Panel>(CoversElementName, true, ref errors);
            _elementCoversMask = GetTemplateChild<FrameworkElement>(CoversMaskElementName, false, ref errors);
            _elementScroll = GetTemplateChild<ScrollBar>(ScrollElementName, false, ref errors);
            // Covers is a required part. At design time a bad template is tolerated, but at run
            // time it throws. A null Template returns silently.
            if (!string.IsNullOrEmpty(errors))
            {
                if (null == this.Template)
                    return;

                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Template cannot be applied to C1CoverFlow.\nDetails: {0}", errors));
            }
            else
            {
                // Runs only once every required part is present, so OnAfterApplyTemplate can rely
                // on _elementCovers.
                ChangeVisualStateCommon(false);
                OnAfterApplyTemplate();
            }
        }

        #endregion Apply Template

    }
}
