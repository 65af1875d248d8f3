namespace FennoRa.Carousel
{
    #region Using
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using WpfBinding = System.Windows.Data.Binding;
    using WpfBindingMode = System.Windows.Data.BindingMode;
    using WpfBindingOperations = System.Windows.Data.BindingOperations;
    using WpfXamlReader = System.Windows.Markup.XamlReader;
    #endregion

    public class C1CarouselPanel : VirtualizingPanel, IScrollInfo
    {
        #region ** fields

        private const double ZeroZoomDistance = 500;
        private const double EnterExitEffectsSubSegmentLength = 0.95;
        private const int ItemsAmountAdjustmentDurationMSec = 50;

        private static readonly Dictionary<string, DependencyProperty> DependantAttachedProperties;

        private static readonly FlattenedPathGeometry DefaultGeometry;

        private static readonly DependencyProperty ScrollTransitionFactorProperty = DependencyProperty.Register(
            "ScrollTransitionFactor",
            typeof(double),
            typeof(C1CarouselPanel),
            new PropertyMetadata(0d, OnScrollTransitionFactorChanged));

        private bool _canHorizontallyScroll = true;
        private bool _canVerticallyScroll;
        private ScrollViewer _scrollOwner;
        private double _extentLengthInternal;
        private double _offsetLengthInternal;
        private double _lastOffest;
        private double _offsetRequest;
        private double _viewportLengthInternal;

        private int _firstVisibleChildIdx = -1;
        private int _lastVisibleChildIdx = -1;
        private double _currentTransitionShift;

        private double _actualScrollTransitionFactor;
        private ScrollTransitionStates _scrollTransitionState;

        private VisibleRange _additionScrollVisibleRange;

        private FlattenedPathGeometry _effectiveGeometry;
        private ItemsControl _previousItemsControl;
        private int _negativeExtent;

        private double? _storedScrollBarMinValue = null;

        private readonly Collection<double> _stopShifts = new Collection<double>();
        private Size? _lastChildMeasureSize;

        private bool _isInMeasure;

        private Storyboard _currentScrollTransitionStoryboard;
        private DispatcherOperation _adjustItemsAmountOperation;
        private double? _pendingOffset;

        #endregion

        #region ** ctor

        static C1CarouselPanel()
        {
            var ellipsePathFigure = new PathFigure()
                {
                    StartPoint = new Point(0, 0),
                    Segments = { new LineSegment() { Point = new Point(400, 300) } } };
            var ellipsePathGeometry = new PathGeometry() { Figures = { ellipsePathFigure } };
            DefaultGeometry = new FlattenedPathGeometry(ellipsePathGeometry);

            PathGeometryProperty =
                DependencyProperty.RegisterAttached(
                    "PathGeometry",
                    typeof(PathGeometry),
                    typeof(C1CarouselPanel),
                    new PropertyMetadata(
                        ellipsePathGeometry,
                        OnPathGeometryChanged));

            DependantAttachedProperties =
                new Dictionary<string, DependencyProperty>()
                {
                    {"PageSize", PageSizeProperty},
                    {"Padding", PaddingProperty},
                    {"HorizontalPathAlignment", HorizontalPathAlignmentProperty},
                    {"VerticalPathAlignment", VerticalPathAlignmentProperty},
                    {"HorizontalItemAnchorOnPath", HorizontalItemAnchorOnPathProperty},
                    {"VerticalItemAnchorOnPath", VerticalItemAnchorOnPathProperty},
                    {"PerspectiveAngle", PerspectiveAngleProperty},
                    {"PerspectiveFactor", PerspectiveFactorProperty},
                    {"PathGeometry", PathGeometryProperty},
                };
        }

        public C1CarouselPanel()
        {
            this._effectiveGeometry = DefaultGeometry;
            this._negativeExtent = this.PageSize - 1;

            this.Loaded += VirtualizingFixedPageSizePanel_Loaded;
            this.Unloaded += VirtualizingFixedPageSizePanel_Unloaded;

            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(C1CarouselPanel_MouseLeftButtonUp),
                            true);
        }

        #endregion

        #region ** initialization

        void VirtualizingFixedPageSizePanel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.DetachFromItemsControl(_previousItemsControl);
            _previousItemsControl = null;
            this.BindOrDisconnectAttachedProperties(false);
        }

        void VirtualizingFixedPageSizePanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindOrDisconnectAttachedProperties(true);

            _previousItemsControl = GetItemsControl();
            this.AttachToItemsControl(_previousItemsControl);

            InvalidateScroll();
        }

        public static void ClearCarouselProperties(DependencyObject d)
        {
            if (d == null) return;

            foreach (var dependantProperty in DependantAttachedProperties)
            {
                d.ClearValue(dependantProperty.Value);
            }
        }
        #endregion

        #region ** DPs

        public int PageSize
        {
            get { return (int) GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public static int GetPageSize(DependencyObject d)
        {
            return (int)d.GetValue(PageSizeProperty);
        }

        public static void SetPageSize(DependencyObject d, int value)
        {
            d.SetValue(PageSizeProperty, value);
        }

        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.RegisterAttached(
                "PageSize",
                typeof(int),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    5,
                    OnPageSizeChanged));

        public Thickness Padding
        {
            get { return (Thickness) GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public static Thickness GetPadding(DependencyObject d)
        {
            return (Thickness)d.GetValue(PaddingProperty);
        }

        public static void SetPadding(DependencyObject d, Thickness value)
        {
            d.SetValue(PaddingProperty, value);
        }

        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.RegisterAttached(
                "Padding",
                typeof(Thickness),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    new Thickness(),
                    OnAffectMeasurePropertyChanged));

        [TypeConverter(typeof(PathGeometryConverter))]
        public PathGeometry PathGeometry
        {
            get { return (PathGeometry)GetValue(PathGeometryProperty); }
            set { SetValue(PathGeometryProperty, value); }
        }

        [TypeConverter(typeof(PathGeometryConverter))]
        public static PathGeometry GetPathGeometry(DependencyObject d)
        {
            return (PathGeometry)d.GetValue(PathGeometryProperty);
        }

        
        public static void SetPathGeometry(DependencyObject d, PathGeometry value)
        {
            d.SetValue(PathGeometryProperty, value);
        }

        public static readonly DependencyProperty PathGeometryProperty;

        public HorizontalAlignment HorizontalPathAlignment
        {
            get { return (HorizontalAlignment) GetValue(HorizontalPathAlignmentProperty); }
            set { SetValue(HorizontalPathAlignmentProperty, value); }
        }

        public static HorizontalAlignment GetHorizontalPathAlignment(DependencyObject d)
        {
            return (HorizontalAlignment)d.GetValue(HorizontalPathAlignmentProperty);
        }

        public static void SetHorizontalPathAlignment(DependencyObject d, HorizontalAlignment value)
        {
            d.SetValue(HorizontalPathAlignmentProperty, value);
        }

        public static readonly DependencyProperty HorizontalPathAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalPathAlignment",
                typeof(HorizontalAlignment),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    HorizontalAlignment.Left,
                    OnAffectMeasurePropertyChanged));

        public VerticalAlignment VerticalPathAlignment
        {
            get { return (VerticalAlignment) GetValue(VerticalPathAlignmentProperty); }
            set { SetValue(VerticalPathAlignmentProperty, value); }
        }

        public static VerticalAlignment GetVerticalPathAlignment(DependencyObject d)
        {
            return (VerticalAlignment)d.GetValue(VerticalPathAlignmentProperty);
        }

        public static void SetVerticalPathAlignment(DependencyObject d, VerticalAlignment value)
        {
            d.SetValue(VerticalPathAlignmentProperty, value);
        }

        public static readonly DependencyProperty VerticalPathAlignmentProperty =
            DependencyProperty.RegisterAttached(
                "VerticalPathAlignment",
                typeof(VerticalAlignment),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    VerticalAlignment.Top,
                    OnAffectMeasurePropertyChanged));

        public HorizontalItemAnchor HorizontalItemAnchorOnPath
        {
            get { return (HorizontalItemAnchor) GetValue(HorizontalItemAnchorOnPathProperty); }
            set { SetValue(HorizontalItemAnchorOnPathProperty, value); }
        }

        public static HorizontalItemAnchor GetHorizontalItemAnchorOnPath(DependencyObject d)
        {
            return (HorizontalItemAnchor)d.GetValue(HorizontalItemAnchorOnPathProperty);
        }

        public static void SetHorizontalItemAnchorOnPath(DependencyObject d, HorizontalItemAnchor value)
        {
            d.SetValue(HorizontalItemAnchorOnPathProperty, value);
        }

        public static readonly DependencyProperty HorizontalItemAnchorOnPathProperty =
            DependencyProperty.RegisterAttached(
                "HorizontalItemAnchorOnPath",
                typeof(HorizontalItemAnchor),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    HorizontalItemAnchor.Left,
                    OnAffectMeasurePropertyChanged));

        public VerticalItemAnchor VerticalItemAnchorOnPath
        {
            get { return (VerticalItemAnchor) GetValue(VerticalItemAnchorOnPathProperty); }
            set { SetValue(VerticalItemAnchorOnPathProperty, value); }
        }

        public static VerticalItemAnchor GetVerticalItemAnchorOnPath(DependencyObject d)
        {
            return (VerticalItemAnchor)d.GetValue(VerticalItemAnchorOnPathProperty);
        }

        public static void SetVerticalItemAnchorOnPath(DependencyObject d, VerticalItemAnchor value)
        {
            d.SetValue(VerticalItemAnchorOnPathProperty, value);
        }

        public static readonly DependencyProperty VerticalItemAnchorOnPathProperty =
            DependencyProperty.RegisterAttached(
                "VerticalItemAnchorOnPath",
                typeof(VerticalItemAnchor),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    VerticalItemAnchor.Top,
                    OnAffectMeasurePropertyChanged));

        public double PerspectiveAngle
        {
            get { return (double) GetValue(PerspectiveAngleProperty); }
            set { SetValue(PerspectiveAngleProperty, value); }
        }

        public static double GetPerspectiveAngle(DependencyObject d)
        {
            return (double)d.GetValue(PerspectiveAngleProperty);
        }

        public static void SetPerspectiveAngle(DependencyObject d, double value)
        {
            d.SetValue(PerspectiveAngleProperty, value);
        }

        public static readonly DependencyProperty PerspectiveAngleProperty =
            DependencyProperty.RegisterAttached(
                "PerspectiveAngle",
                typeof(double),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    0d,
                    OnAffectMeasurePropertyChanged));

        public double PerspectiveFactor
        {
            get { return (double) GetValue(PerspectiveFactorProperty); }
            set { SetValue(PerspectiveFactorProperty, value); }
        }

        public static double GetPerspectiveFactor(DependencyObject d)
        {
            return (double)d.GetValue(PerspectiveFactorProperty);
        }

        public static void SetPerspectiveFactor(DependencyObject d, double value)
        {
            d.SetValue(PerspectiveFactorProperty, value);
        }

        public static readonly DependencyProperty PerspectiveFactorProperty =
            DependencyProperty.RegisterAttached(
                "PerspectiveFactor",
                typeof(double),
                typeof(C1CarouselPanel),
                new PropertyMetadata(
                    0d,
                    OnAffectMeasurePropertyChanged));

        protected double ActualScrollTransitionFactor
        {
            get
            {
                return _actualScrollTransitionFactor;
            }
        }

        private double ScrollTransitionFactor
        {
            get
            {
                return (double)GetValue(ScrollTransitionFactorProperty);
            }
            set
            {
                SetValue(ScrollTransitionFactorProperty, value);
            }
        }
        #endregion

        #region *** overrides

        protected override Size MeasureOverride(Size availableSize)
        {
            _lastChildMeasureSize = availableSize;

            _isInMeasure = true;
            var desiredSize = availableSize;

            var itemsControl = this.GetItemsControl();
            var children = base.Children;

            var pageSize = this.PageSize;

            ViewportLengthInternal = pageSize;
            ExtentLengthInternal = 0;

            _firstVisibleChildIdx = -1;
            _lastVisibleChildIdx = -1;
            _currentTransitionShift = 0;

            var stf = this.ActualScrollTransitionFactor;
            bool scrollAnimating = this.ScrollTransitionState == ScrollTransitionStates.Animating;

            _additionScrollVisibleRange = null;

            _stopShifts.Clear();

            if (itemsControl != null)
            {
                var itemContainerGenerator = this.ItemContainerGenerator;
                int itemsCnt = itemsControl.Items.Count;
                if (itemsCnt > 0)
                {
                    ExtentLengthInternal = itemsCnt + _negativeExtent;

                    if (itemContainerGenerator != null)
                    {
                        int actualFirstVisibleChildShift = (int)Math.Round(OffsetLengthInternal - _lastOffest);
                        bool scrollDown = actualFirstVisibleChildShift >= 0;

                        actualFirstVisibleChildShift = Math.Abs(actualFirstVisibleChildShift);

                        int unsignedItemsShift = actualFirstVisibleChildShift;
                        actualFirstVisibleChildShift = Math.Min(actualFirstVisibleChildShift, pageSize);

                        bool isAddition = scrollAnimating && actualFirstVisibleChildShift < unsignedItemsShift;

                        var st = (double)pageSize + 1;
                        var stp = 1 / st;
                        double singleTransitionShift = actualFirstVisibleChildShift * stp;
                        double fractionalShift = singleTransitionShift * stf;

                        if (scrollDown)
                        {
                            fractionalShift = -fractionalShift;
                        }

                        var firstVisibleChildIdxPrecalc = (int)Math.Round(scrollAnimating
                                                                    ? LastOffset -
                                                                      (fractionalShift > 0.0
                                                                           ? Math.Floor(fractionalShift / stp)
                                                                           : Math.Ceiling(fractionalShift / stp))
                                                                    : this.OffsetRequest);

                        if (scrollAnimating)
                        {
                            _currentTransitionShift = scrollDown ? fractionalShift % stp : -(stp - fractionalShift % stp);
                        }
                        else
                            _currentTransitionShift = 0;

                        int firstVisibleChildIdx, lastVisibleChildIdx;

                        if (isAddition)
                        {
                            _additionScrollVisibleRange = new VisibleRange();

                            var diff = (int)Math.Round(Math.Abs(firstVisibleChildIdxPrecalc - LastOffset));
                            var roundOffsetRequest = (int)Math.Round(OffsetRequest);
                            var roundLastOffset = (int)Math.Round(LastOffset);

                            if (scrollDown)
                            {
                                firstVisibleChildIdx = Math.Max(firstVisibleChildIdxPrecalc, 0);
                                lastVisibleChildIdx = Math.Max(firstVisibleChildIdxPrecalc + (actualFirstVisibleChildShift - diff) - 1, 0);
                                _additionScrollVisibleRange.FirstVisibleIndex = roundOffsetRequest;
                                _additionScrollVisibleRange.LastVisibleIndex = roundOffsetRequest + diff;
                            }
                            else
                            {
                                firstVisibleChildIdx = roundLastOffset;
                                lastVisibleChildIdx = (roundLastOffset + (actualFirstVisibleChildShift - diff) - 1);
                                _additionScrollVisibleRange.FirstVisibleIndex = roundOffsetRequest + (actualFirstVisibleChildShift - diff) - 1;
                                _additionScrollVisibleRange.LastVisibleIndex = (_additionScrollVisibleRange.FirstVisibleIndex + diff);
                            }
                        }
                        else
                        {
                            firstVisibleChildIdx =
                                Math.Max(
                                    firstVisibleChildIdxPrecalc -
                                    (scrollAnimating && !scrollDown ? 1 : 0),
                                    0);
                            lastVisibleChildIdx =
                                Math.Min(
                                    firstVisibleChildIdxPrecalc + pageSize +
                                    (scrollAnimating && scrollDown ? 1 : 0),
                                    itemsCnt);

                            lastVisibleChildIdx--;
                        }

                        int	scanCnt = (this._additionScrollVisibleRange != null) ? 2 : 1;
                        for (int k = 0; k < scanCnt;k++)
                        {
                            int addPos = 1;

                            int iterFirstVisibleChildIdx;
                            int iterLastVisibleChildIdx;
                            if (k == 0)
                            {
                                iterFirstVisibleChildIdx = firstVisibleChildIdx;
                                iterLastVisibleChildIdx = lastVisibleChildIdx;

                                if (_additionScrollVisibleRange != null
                                && _additionScrollVisibleRange.FirstVisibleIndex < firstVisibleChildIdx)
                                {
                                    addPos = _additionScrollVisibleRange.Count + 1;
                                }
                            }
                            else
                            {
                                iterFirstVisibleChildIdx = _additionScrollVisibleRange.FirstVisibleIndex;
                                iterLastVisibleChildIdx = _additionScrollVisibleRange.LastVisibleIndex;

                                if (_additionScrollVisibleRange.FirstVisibleIndex > firstVisibleChildIdx)
                                {
                                    addPos = (lastVisibleChildIdx - firstVisibleChildIdx + 2);
                                }
                            }

                            var position = itemContainerGenerator.GeneratorPositionFromIndex(iterFirstVisibleChildIdx);
                            int childIndex = position.Offset == 0 ? position.Index : position.Index + 1;

                            var perspectiveFactor = this.PerspectiveFactor;
                            var transitionEffectsEnterExitShift = stp * EnterExitEffectsSubSegmentLength;
                            var transitionEffectsStartShift = 1 - transitionEffectsEnterExitShift;
                            int idxToFirstItem =
                                firstVisibleChildIdxPrecalc;
                            if (!scrollDown)
                            {
                                if (scrollAnimating)
                                {
                                    idxToFirstItem--;
                                }
                            }

                            double firstShift = 0;
                            if (idxToFirstItem < 0)
                            {
                                firstShift = -idxToFirstItem*stp;
                            }
                            
                            using (itemContainerGenerator.StartAt(position, GeneratorDirection.Forward, true))
                            {
                                int insertPos = childIndex;

                                for (int i = iterFirstVisibleChildIdx;
                                     i <= iterLastVisibleChildIdx;
                                     i++)
                                {
                                    bool newlyRealized;
                                    var child =
                                        itemContainerGenerator.GenerateNext(out newlyRealized) as
                                        UIElement;

                                    if (child == null)
                                    {
                                        break;
                                    }

                                    double childShift = stp*(addPos) + _currentTransitionShift + firstShift;

                                    if (k == 0 || scrollDown)
                                    {
                                        _stopShifts.Add(childShift);
                                    }
                                    else
                                    {
                                        _stopShifts.Insert(addPos - 1, childShift);
                                    }

                                    var childPerspectiveDistanceZ = GetPerspectiveDistance(GetPointAtFractionLength(childShift));
                                    int	zIdx  = (int)Math.Round(-childPerspectiveDistanceZ*1000);
                                    SetZIdx(child, zIdx);

                                    var transitionEffectsOpacity = 1.0;
                                    if (childShift < transitionEffectsEnterExitShift)
                                    {
                                        transitionEffectsOpacity = childShift / transitionEffectsEnterExitShift;
                                    }
                                    else if (childShift > transitionEffectsStartShift)
                                    {
                                        transitionEffectsOpacity = (1 - childShift) / transitionEffectsEnterExitShift;
                                    }

                                    if (transitionEffectsOpacity == 1.0)
                                    {
                                        child.ClearValue(OpacityProperty);
                                    }
                                    else
                                    {
                                        child.Opacity = transitionEffectsOpacity;
                                    }
                                    var childPerspectiveFactor =
                                        1 - childPerspectiveDistanceZ*
                                        (perspectiveFactor + 1)/ZeroZoomDistance;
                                    childPerspectiveFactor *= transitionEffectsOpacity;
                                    childPerspectiveFactor = Math.Max(childPerspectiveFactor, 0);

                                    ScaleTransform scaleXform = null;
                                    if (!NumberUtils.ApproxEqual(childPerspectiveFactor, 1))
                                    {
                                        scaleXform = new ScaleTransform()
                                                         {
                                                             ScaleX = childPerspectiveFactor,
                                                             ScaleY = childPerspectiveFactor
                                                         };
                                    }
                                    child.RenderTransform = scaleXform;

                                    if (newlyRealized)
                                    {
                                        if (insertPos >= children.Count)
                                        {
                                            base.AddInternalChild(child);
                                        }
                                        else
                                        {
                                            base.InsertInternalChild(insertPos, child);
                                        }

                                        if (k == 1 && !scrollDown)
                                        {
                                            _firstVisibleChildIdx++;
                                            _lastVisibleChildIdx++;
                                        }

                                        itemContainerGenerator.PrepareItemContainer(child);
                                    }

                                    child.Measure(availableSize);

                                    insertPos++;
                                    addPos++;
                                }

                                if (k == 0)
                                {
                                    _firstVisibleChildIdx = childIndex;
                                    _lastVisibleChildIdx = insertPos - 1;
                                }
                                else
                                {
                                    _additionScrollVisibleRange.FirstVisibleIndex = childIndex;
                                    _additionScrollVisibleRange.LastVisibleIndex = insertPos - 1;
                                }
                            }
                        }


                        var childConstraint = availableSize;

                        for(int residualItemIdx = 0;
                            residualItemIdx < children.Count;
                            residualItemIdx++)
                        {
                            if (residualItemIdx == _firstVisibleChildIdx)
                            {
                                if (_firstVisibleChildIdx < _lastVisibleChildIdx)
                                    residualItemIdx = _lastVisibleChildIdx;
                            }
                            else if (_additionScrollVisibleRange != null
                                && residualItemIdx == _additionScrollVisibleRange.FirstVisibleIndex)
                            {
                                if (_additionScrollVisibleRange.FirstVisibleIndex < _additionScrollVisibleRange.LastVisibleIndex)
                                    residualItemIdx = _additionScrollVisibleRange.LastVisibleIndex;
                            }
                            else
                            {
                                var child = children[residualItemIdx];
                                child.Measure(childConstraint);
                            }
                        }
                    }
                }

            }

            if (this._scrollTransitionState == ScrollTransitionStates.Finishing)
            {
                this._scrollTransitionState = ScrollTransitionStates.None;
            }
            if (this._scrollTransitionState != ScrollTransitionStates.Animating)
            {
                this._lastOffest = this.OffsetRequest;
                InvalidateScrollOwner();

                EnsureItemsAmountAdjusted();
            }

            if (double.IsInfinity(desiredSize.Height))
                desiredSize.Height = 0;

            if (double.IsInfinity(desiredSize.Width))
                desiredSize.Width = 0;

            _isInMeasure = false;

            return desiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var children = base.Children;

            var contentRect = new Rect(new Point(), finalSize);
            var contentEmptyRect = new Rect();

            var itemStopWidth = 1 / ((double)PageSize + 1);

            var childShift = itemStopWidth;

            bool isAdition =
                this.ScrollTransitionState == ScrollTransitionStates.Animating 
                && NumberUtils.ApproxEqualOrGreater(this.OffsetRequest, _lastOffest); 

            var itemsShift = this.OffsetRequest;
            if (isAdition)
            {
                itemsShift--;
            }

            if (!NumberUtils.ApproxEqualOrGreater(itemsShift, 0))
                childShift += -itemsShift * itemStopWidth;

            var contentPointTransformationMatrix = GetFinalTransform(finalSize);

            var horzAnchor = this.HorizontalItemAnchorOnPath;
            var vertAnchor = this.VerticalItemAnchorOnPath;

            int idx = 0;

            for (int itemIdx = 0; itemIdx < children.Count; itemIdx++)
            {
                var child = children[itemIdx];

                if (
                    (itemIdx >= FirstVisibleChildIdx
                     && itemIdx <= LastVisibleChildIdx)
                    ||
                    (_additionScrollVisibleRange != null
                    && itemIdx >= _additionScrollVisibleRange.FirstVisibleIndex
                     && itemIdx <= _additionScrollVisibleRange.LastVisibleIndex))
                {
                    double stopshift = idx >= _stopShifts.Count ? 0 : _stopShifts[idx];
                    idx++;

                    var anchorPoint = GetPointAtFractionLength(stopshift);
                    anchorPoint = contentPointTransformationMatrix.Transform(anchorPoint);

                    contentRect = GetAnchoredPlacement(anchorPoint, child.DesiredSize, horzAnchor, vertAnchor);
                    child.Arrange(contentRect);

                    childShift += itemStopWidth;
                }
                else
                {
                    var contentHideRect =
                        new Rect(
                            new Point(0, -child.DesiredSize.Height - 2),
                            contentEmptyRect.Size); 

                    child.Arrange(contentHideRect);
                }
            }

            return finalSize;
        }

        private Rect GetAnchoredPlacement(Point anchorPoint, Size elementSize, HorizontalItemAnchor horzAnchor, VerticalItemAnchor vertAnchor)
        {
            var	result = new Rect(new Point(), elementSize);

            switch (horzAnchor)
            {
                case HorizontalItemAnchor.Left:
                    result.X = anchorPoint.X;
                    break;
                case HorizontalItemAnchor.Right:
                    result.X = anchorPoint.X - elementSize.Width;
                    break;
                case HorizontalItemAnchor.Center:
                    result.X = anchorPoint.X - elementSize.Width * 0.5;
                    break;
            }

            switch (vertAnchor)
            {
                case VerticalItemAnchor.Top:
                    result.Y = anchorPoint.Y;
                    break;
                case VerticalItemAnchor.Bottom:
                    result.Y = anchorPoint.Y - elementSize.Height;
                    break;
                case VerticalItemAnchor.Center:
                    result.Y = anchorPoint.Y - elementSize.Height * 0.5;
                    break;
            }

            return result;
        }

        protected Point GetPointAtFractionLength(double length)
        {
            Point tangentDummy; 
            Point point;

            this.EffectiveGeometry.GetPointAtFractionLength(length, out point, out tangentDummy);

            return point;
        }

        protected override void BringIndexIntoView(int index)
        {
            var children = base.Children;

            var itemsCount = GetItemsCount();
            if (index < 0 || index >= itemsCount)
            {
                throw new ArgumentOutOfRangeException();
            }

            var generator = base.ItemContainerGenerator;
            var position = generator.GeneratorPositionFromIndex(index);
            int childIndex = (position.Offset == 0) ? position.Index : position.Index + 1;
            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                bool newlyRealized;
                var child = generator.GenerateNext(out newlyRealized) as UIElement;
                if (child != null)
                {
                    if (newlyRealized)
                    {
                        // Figure out if we need to insert the child at the end or somewhere in the middle
                        if (childIndex >= children.Count)
                        {
                            base.AddInternalChild(child);
                        }
                        else
                        {
                            base.InsertInternalChild(childIndex, child);

                            if (childIndex <= this._firstVisibleChildIdx)
                            {
                                this._firstVisibleChildIdx++;
                            }
                            if (childIndex <= this._lastVisibleChildIdx)
                            {
                                this._lastVisibleChildIdx++;
                            }
                        }

                        generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        protected override void OnClearChildren()
        {
            base.OnClearChildren();

            OffsetLengthInternal = 0;
            this._offsetRequest = 0;

            this._firstVisibleChildIdx = -1;
            this._lastVisibleChildIdx = -1;
            this._lastOffest = 0;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);

            var itemGeneratorPosition = new GeneratorPosition();
            var nUiElementsToRemove = 0;

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    itemGeneratorPosition = args.Position;
                    nUiElementsToRemove = args.ItemUICount;
                    break;
            }

            if (nUiElementsToRemove > 0)
            {
                var startingIndex = itemGeneratorPosition.Index;
                if (itemGeneratorPosition.Offset > 0)
                {
                    startingIndex++;
                }

                var childCount = base.Children.Count;
                if (startingIndex < childCount)
                {
                    base.RemoveInternalChildRange(startingIndex, nUiElementsToRemove);
                }
            }
        }
        #endregion

        #region *** virtual scroll content data
        protected double ExtentLengthInternal
        {
            get
            {
                return _extentLengthInternal;
            }
            set
            {
                _extentLengthInternal = value;
            }
        }

        protected double OffsetLengthInternal
        {
            get
            {
                return _offsetLengthInternal;
            }
            set
            {
                _offsetLengthInternal = value;
            }
        }

        private double LastOffset
        {
            get
            {
                return _lastOffest;
            }
        }

        protected double ViewportLengthInternal
        {
            get
            {
                return _viewportLengthInternal;
            }
            set
            {
                _viewportLengthInternal = value;
            }
        }

        protected int FirstVisibleChildIdx
        {
            get { return _firstVisibleChildIdx; }
        }

        protected int LastVisibleChildIdx
        {
            get { return _lastVisibleChildIdx; }
        }

        protected double OffsetRequest
        {
            get
            {
                return _offsetRequest;
            }
        }

        protected double CurrentTransitionShift
        {
            get
            {
                return _currentTransitionShift;
            }
        }

        protected ScrollTransitionStates ScrollTransitionState
        {
            get { return _scrollTransitionState; }
        }

        private FlattenedPathGeometry EffectiveGeometry
        {
            get { return _effectiveGeometry; }
        }

        protected void SetOffsetLengthInternal(double offset)
        {
            if (_scrollTransitionState != ScrollTransitionStates.None)
            {
                _pendingOffset = offset;
                EnsureItemsAmountAdjusted();
                return;
            }

            var normalizedOffset = GetNormalizedOffset(offset);
            if (!NumberUtils.ApproxEqual(normalizedOffset, OffsetLengthInternal))
            {
                _offsetRequest = normalizedOffset;
                _offsetLengthInternal = normalizedOffset;

                AnimateScrollTransition();
            }
        }


        private void AnimateScrollTransition()
        {
            if (_scrollTransitionState != ScrollTransitionStates.None) return;

            _scrollTransitionState = ScrollTransitionStates.Animating;

            _currentScrollTransitionStoryboard = new Storyboard();

            var transitionAnimation = new DoubleAnimation()
                                          {
                                              To = 1.0,
                                          };
            var transitionAnimationDuration = Math.Max(0.05, 2 / (double)PageSize *
                                                             Math.Min(PageSize,
                                                                      Math.Max(1,
                                                                               Math.Abs(this._lastOffest -
                                                                                        this._offsetRequest))));

            transitionAnimation.Duration = TimeSpan.FromSeconds(transitionAnimationDuration);

            
            _currentScrollTransitionStoryboard.Children.Add(transitionAnimation);

            Storyboard.SetTarget(transitionAnimation, this);
            Storyboard.SetTargetProperty(transitionAnimation, new PropertyPath("ScrollTransitionFactor"));
            _currentScrollTransitionStoryboard.Completed += ScrollTransitionAnimation_Completed;

            _currentScrollTransitionStoryboard.Begin();
        }

        private void ScrollTransitionAnimation_Completed(object sender, EventArgs e)
        {
            if (_currentScrollTransitionStoryboard != null)
            {
                _currentScrollTransitionStoryboard.Completed -= this.ScrollTransitionAnimation_Completed;
            }

            this._scrollTransitionState = ScrollTransitionStates.Finishing;

            try
            {
                if (_currentScrollTransitionStoryboard != null)
                {
                    var stb = _currentScrollTransitionStoryboard;
                    this._currentScrollTransitionStoryboard = null;
                    stb.Stop();

                    this.InvalidateScroll();
                }
            }
            finally
            {
                this._scrollTransitionState = ScrollTransitionStates.None;
            }
            
        }

        private static void OnScrollTransitionFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)        {
            var panel = (C1CarouselPanel)d;
            var newValue = (double) e.NewValue;

            if (newValue < 0.0)
                newValue = 0.0;
            else
            if (newValue > 1.0)
                newValue = 1.0;

            panel._actualScrollTransitionFactor = newValue;

            if (panel._currentScrollTransitionStoryboard != null
               && !NumberUtils.ApproxEqual(newValue, (double)e.OldValue)
               )
                panel.InvalidateScroll();
        }

        protected enum ScrollTransitionStates
        {
            None = 0,
            Animating,
            Finishing,
        }
        #endregion

        #region *** virtual items amount management
        internal class VisibleRange
        {
            private int _firstVisibleIndex = -1;
            private int _lastVisibleIndex = -1;

            public VisibleRange()
            {
            }

            public VisibleRange(int firstVisibleIndex, int lastVisibleIndex)
            {
                _firstVisibleIndex = firstVisibleIndex;
                _lastVisibleIndex = lastVisibleIndex;
            }

            public int FirstVisibleIndex
            {
                get { return _firstVisibleIndex; }
                set { _firstVisibleIndex = value; }
            }

            public int LastVisibleIndex
            {
                get { return _lastVisibleIndex; }
                set { _lastVisibleIndex = value; }
            }

            public int Count
            {
                get
                {
                    if (this.FirstVisibleIndex >= 0
                        && this.LastVisibleIndex >= 0)
                    {
                        return this.LastVisibleIndex - this.FirstVisibleIndex + 1;
                    }

                    return 0;
                }
            }

            public int IndexInRange(int index)
            {
                if (index < 0
                    || index < this.FirstVisibleIndex
                    || index > this.LastVisibleIndex)
                {
                    return -1;
                }

                return index - this.FirstVisibleIndex;
            }
        }
        #endregion

        #region *** IScrollInfo implementation
        public bool CanHorizontallyScroll
        {
            get { return _canHorizontallyScroll; }
            set { _canHorizontallyScroll = value; }
        }

        public bool CanVerticallyScroll
        {
            get { return _canVerticallyScroll; }
            set { _canVerticallyScroll = value; }
        }

        public double ExtentHeight
        {
            get
            {
                return 0;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return ExtentLengthInternal;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return OffsetLengthInternal;
            }
        }

#if !SILVERLIGHT
        public ScrollViewer ScrollOwner
#else
        public System.Windows.Controls.ScrollViewer ScrollOwner
#endif
        {
            get
            {
                return _scrollOwner;
            }

            set
            {
                if (_scrollOwner != value)
                {
                    var oldScrollViewer = _scrollOwner;
                    _scrollOwner = value;
                    UpdateNegativeExtent(value, oldScrollViewer);
                }
            }
        }

        public double VerticalOffset
        {
            get
            {
                return 0;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return 0;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return ViewportLengthInternal;
            }
        }

        public void LineDown()
        {
            IncrementOffset(SmallIncrement);
        }

        public void LineLeft()
        {
            LineUp();
        }

        public void LineRight()
        {
            LineDown();
        }

        public void LineUp()
        {
            IncrementOffset(-SmallIncrement);
        }

        public Rect MakeVisible(UIElement visual, Rect rectangle)
        {
            return ((IScrollInfo)this).MakeVisible(visual, rectangle);
        }

        Rect IScrollInfo.MakeVisible(Visual visual, Rect rectangle)
        {
            if (visual == null
                || rectangle.IsEmpty
                || visual == this
                || !this.IsAncestorOf(visual))
            {
                return Rect.Empty;
            }

            DependencyObject itemW = visual, itemWP = visual;

            while (itemWP != this)
            {
                itemW = itemWP;
                itemWP = VisualTreeHelper.GetParent(itemWP);
            }

            var	iccEx = base.ItemContainerGenerator as System.Windows.Controls.ItemContainerGenerator;
            if (iccEx == null)
            {
                return Rect.Empty;
            }

            int idx = iccEx.IndexFromContainer(itemW);
            if (idx < 0)
            {
                return Rect.Empty;
            }

            var curFirstVisibleChildIdx = (int)Math.Round(OffsetLengthInternal);
            var curLastVisibleChildIdx = (int)Math.Round(OffsetLengthInternal + ViewportLengthInternal);

            if (
                idx < curFirstVisibleChildIdx
                || idx >= curLastVisibleChildIdx)
            {
                if (idx == curLastVisibleChildIdx) // not measurable item as first visible - there's no enter effect for it
                {
                    idx = curFirstVisibleChildIdx + 1;
                }
                this.SetOffsetLengthInternal(idx);
            }

            var transform = visual.TransformToVisual(this);
            var bounds = transform.TransformBounds(rectangle);

            return bounds;
        }

        public void MouseWheelDown()
        {
            IncrementOffset(SystemParameters.WheelScrollLines);
        }

        public void MouseWheelLeft()
        {
            MouseWheelUp();
        }

        public void MouseWheelRight()
        {
            MouseWheelDown();
        }

        public void MouseWheelUp()
        {
            IncrementOffset(-SystemParameters.WheelScrollLines);
        }

        public void PageDown()
        {
            IncrementOffset(LargeIncrement);
        }

        public void PageLeft()
        {
            PageUp();
        }

        public void PageRight()
        {
            PageDown();
        }

        public void PageUp()
        {
            IncrementOffset(-LargeIncrement);
        }

        public void SetHorizontalOffset(double offset)
        {
            SetOffsetLengthInternal(offset);
        }

        public void SetVerticalOffset(double offset)
        {
        }

        void IncrementOffset(int increment)
        {
            SetOffsetLengthInternal(OffsetLengthInternal + increment);
        }

        int GetNormalizedOffset(double offset)
        {
            if (NumberUtils.ApproxEqualOrLess(offset, -_negativeExtent))
            {
	            return -this._negativeExtent;
            }

	        var maxOffset = GetItemsCount() - 1;

	        if (maxOffset == -1)
            {
                return 0;
            }

            if (NumberUtils.ApproxEqualOrGreater(offset, maxOffset))
            {
	            return maxOffset;
            }

            return (int)Math.Round(offset);
        }

        protected ItemsControl GetItemsControl()
        {
            return ItemsControl.GetItemsOwner(this);
        }

        protected int GetItemsCount()
        {
            var itemsControl = GetItemsControl();

            if (itemsControl != null)
            {
                return itemsControl.Items.Count;
            }

            return 0;
        }

        int SmallIncrement
        {
            get { return 1; }
        }

        int LargeIncrement
        {
            get { return PageSize; }
        }
        #endregion

        #region *** panel logic
        void InvalidateScroll()
        {
            base.InvalidateMeasure();
        }

        private void InvalidateScrollOwner()
        {
            if (this.ScrollOwner != null)
            {
                this.ScrollOwner.InvalidateScrollInfo();
            }
        }

        Transform GetFinalTransform(Size panelContentSize)
        {
            var	perspectiveTransform = GetOriginalToPerspectiveTransform();

            var bounds = ShrinkToTopLeftZero(this.EffectiveGeometry.Bounds);

            bounds = perspectiveTransform.TransformBounds(bounds);

            var	alignmentTransform = GetAlignmentTransform(panelContentSize, bounds);

            var	resultTransformGroup = new TransformGroup();
            resultTransformGroup.Children.Add(perspectiveTransform);
            resultTransformGroup.Children.Add(alignmentTransform);

            return resultTransformGroup;
        }

        private Transform GetOriginalToPerspectiveTransform()
        {
            var	cosTheta = Math.Cos(NumberUtils.DegreeToRadian(this.PerspectiveAngle));

            var bottomYOffset = this.EffectiveGeometry.Bounds.Bottom;

            var transformMatrix = new Matrix();
            transformMatrix.M12 = 0;
            transformMatrix.OffsetY = bottomYOffset*(1 - cosTheta);
            transformMatrix.M11 = 1;
            transformMatrix.M21 = 0;
            transformMatrix.OffsetX = 0;
            transformMatrix.M22 = cosTheta;

            var perspectiveMatrixTransform = new MatrixTransform()
                                                 {
                                                     Matrix = transformMatrix
                                                 };

            var boundsTopLeft = ShrinkToTopLeftZero(this.EffectiveGeometry.Bounds);

            var boundsTopLeftPerspectivePoint = perspectiveMatrixTransform.Transform(new Point(
                                                                                         boundsTopLeft.Left,
                                                                                         boundsTopLeft.Top)
                                                                                     );

            var yCorrectionShift = boundsTopLeft.Top - boundsTopLeftPerspectivePoint.Y;
            if (NumberUtils.ApproxEqual(yCorrectionShift, 0))
                return perspectiveMatrixTransform;

            var perspectiveCorrector = new TranslateTransform()
            {
                Y = yCorrectionShift,
            };
            var	combinedTransform = new TransformGroup();
            combinedTransform.Children.Add(perspectiveMatrixTransform);
            combinedTransform.Children.Add(perspectiveCorrector);

            return combinedTransform;
        }

        private Transform GetAlignmentTransform(Size panelContentSize, Rect rotatedPathBounds)
        {
            var paddedContentRect = this.GetPaddedContentRect(panelContentSize);
            
            HorizontalAlignment horzAlign = this.HorizontalPathAlignment;
            VerticalAlignment vertAlign = this.VerticalPathAlignment;

            var	alignmentTransformGroup = new TransformGroup();

            if (horzAlign == HorizontalAlignment.Stretch
                && rotatedPathBounds.Width < 1)
            {
                horzAlign = HorizontalAlignment.Center;
            }

            double horzShift = 0;

            switch (horzAlign)
            {
                case HorizontalAlignment.Stretch:
                    var	scaleX = paddedContentRect.Width / rotatedPathBounds.Width;

                    if (!NumberUtils.ApproxEqual(scaleX, 1))
                    {
                        var	scaleXform = new ScaleTransform()
                        {
                            ScaleX = scaleX
                        };
                        alignmentTransformGroup.Children.Add(scaleXform);

                        horzShift = paddedContentRect.Left;
                    }
                    break;
                case HorizontalAlignment.Left:
                    horzShift = paddedContentRect.Left;
                    break;
                case HorizontalAlignment.Right:
                    horzShift = paddedContentRect.Right - rotatedPathBounds.Width;
                    break;
                case HorizontalAlignment.Center:
                    horzShift = paddedContentRect.Left + (paddedContentRect.Width - rotatedPathBounds.Width)*0.5;
                    break;
            }

            if (!NumberUtils.ApproxEqual(horzShift, 0))
            {
                var translateXform = new TranslateTransform()
                {
                    X = horzShift
                };

                alignmentTransformGroup.Children.Add(translateXform);
            }

            if (vertAlign == VerticalAlignment.Stretch
                && rotatedPathBounds.Height < 1)
            {
                vertAlign = VerticalAlignment.Center;
            }

            double vertShift = 0;

            switch (vertAlign)
            {
                case VerticalAlignment.Stretch:
                    var	scaleY = paddedContentRect.Height / rotatedPathBounds.Height;

                    if (!NumberUtils.ApproxEqual(scaleY, 1))
                    {
                        var	scaleXform = new ScaleTransform() { ScaleY = scaleY };
                        alignmentTransformGroup.Children.Add(scaleXform);

                        vertShift = paddedContentRect.Top;
                    }
                    break;
                case VerticalAlignment.Top:
                    vertShift = paddedContentRect.Top;
                    break;
                case VerticalAlignment.Bottom:
                    vertShift = paddedContentRect.Bottom - rotatedPathBounds.Height;
                    break;
                case VerticalAlignment.Center:
                    vertShift = paddedContentRect.Top + (paddedContentRect.Height - rotatedPathBounds.Height) * 0.5;
                    break;
            }

            if (!NumberUtils.ApproxEqual(vertShift, 0))
            {
                var translateXform = new TranslateTransform()
                {
                    Y = vertShift
                };

                alignmentTransformGroup.Children.Add(translateXform);
            }

            return alignmentTransformGroup;
        }

        Vector3D GetPerspectivePoint(Point point)
        {
            Vector3D result = new Vector3D();

            var alpha = NumberUtils.DegreeToRadian(PerspectiveAngle);

            var bottomYOffset = this.EffectiveGeometry.Bounds.Bottom;

            var distY = point.Y - bottomYOffset;

            result.X = point.X;
            result.Y = distY * Math.Cos(alpha) + bottomYOffset;
            result.Z = -distY * Math.Sin(alpha);

            return result;
        }

        double GetPerspectiveDistance(Vector3D vector)
        {
            return vector.Z;
        }

        double GetPerspectiveDistance(Point point)
        {
            return GetPerspectiveDistance(GetPerspectivePoint(point));
        }

        double GetPerspectiveDistance(double pathFractionalLength)
        {
            return GetPerspectiveDistance(GetPointAtFractionLength(pathFractionalLength));
        }

        Rect GetPaddedContentRect(Size panelContentSize)
        {
            var pType = this.Padding;

            var contentRect = new Rect
            {
                Width = Math.Max(panelContentSize.Width - pType.Left - pType.Right, 0),
                X = pType.Left,

                Height = Math.Max(panelContentSize.Height - pType.Top - pType.Bottom, 0),
                Y = pType.Top
            };

            return contentRect;
        }

        Rect ShrinkToTopLeftZero(Rect rect)
        {
            if (NumberUtils.ApproxEqualOrGreater(rect.Top, 0))
            {
                rect.Height += rect.Top;
                rect.Y = 0;
            }

            if (NumberUtils.ApproxEqualOrGreater(rect.Left, 0))
            {
                rect.Width += rect.Left;
                rect.X = 0;
            }

            return rect;
        }

        void BindOrDisconnectAttachedProperties(bool bind)
        {
            if (bind)    // Bind
            {
                var itemsControl = this.GetItemsControl();
                if (itemsControl == null) return;

                foreach (var dependantProperty in DependantAttachedProperties)
                {
                    if (MiscHelpers.IsDefaultValue(this, dependantProperty.Value))
                    {
                        var tempBinding =
                            "<Binding xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:c1car=\"clr-namespace:FennoRa.Carousel;assembly=FennoRa.Carousel\" Path=\"(c1car:C1CarouselPanel." +
                            dependantProperty.Key +
                            ")\" />";
                        var binding = (WpfBinding)WpfXamlReader.Parse(tempBinding);

                        binding.Mode = WpfBindingMode.TwoWay;
                        binding.Source = itemsControl;

                        WpfBindingOperations.SetBinding(this, dependantProperty.Value, binding);
                    }
                }
            }
            else // Unbind
            {
                foreach (var dependantProperty in DependantAttachedProperties)
                {
                    this.ClearValue(dependantProperty.Value);
                }
            }
        }

        void AttachToItemsControl(ItemsControl itemsControl)
        {
            if (itemsControl != null)
            {
                var selector = itemsControl as Selector;
                if (selector != null)
                {
                    selector.SelectionChanged += Selector_SelectionChanged;
                }
            }
        }

        void DetachFromItemsControl(ItemsControl itemsControl)
        {
            if (itemsControl != null)
            {
                var selector = itemsControl as Selector;
                if (selector != null)
                {
                    selector.SelectionChanged -= Selector_SelectionChanged;
                }
            }
        }
        #endregion

        #region *** BringToFront implementation
        private void Selector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var itemsSelector = this.GetItemsControl() as Selector;
            if (itemsSelector == null) return;

            var selectedIdx = itemsSelector.SelectedIndex;
            if (selectedIdx >= 0)
            {
                BringIndexToFront(selectedIdx);
            }
        }
        #endregion

        #region *** bring to front on mouse click
        private void C1CarouselPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ProcessMouseUp(e);
        }
        private void ProcessMouseUp(MouseButtonEventArgs e)
        {
            var childElement = e.OriginalSource as DependencyObject;

            DependencyObject parentElement;
            while (childElement != null)
            {
                parentElement = VisualTreeHelper.GetParent(childElement);
                if (parentElement == this)
                {
                    BringElementToFront(childElement);
                    break;
                }

                childElement = parentElement;
            }
        }

        private void BringElementToFront(DependencyObject containerItem)
        {
            if (containerItem == null) return;

            var itemsSelector = this.GetItemsControl() as Selector;
            if (itemsSelector == null) return;

            var itemIdx = itemsSelector.ItemContainerGenerator.IndexFromContainer(containerItem);

            BringIndexToFront(itemIdx);
        }

        private void BringIndexToFront(int itemIdx)
        {
            if (itemIdx >= 0)
            {
                var relIdx = itemIdx - (int)Math.Round(OffsetLengthInternal);

                var candidateRelIdx = GetAbsoluteDistanceMimimumIndexes();

                var targetRelIdx = relIdx;

                var curMinDist = int.MaxValue;
                for (int i = 0; i < candidateRelIdx.Count; i++)
                {
                    var curIdx = candidateRelIdx[i];
                    var dist = Math.Abs(curIdx - relIdx);

                    if (dist < curMinDist)
                    {
                        targetRelIdx = curIdx;
                        curMinDist = dist;
                    }
                }

                var offsetAdjustment = relIdx - targetRelIdx;

                if (offsetAdjustment != 0)
                {
                    SetOffsetLengthInternal(OffsetLengthInternal + offsetAdjustment);
                }
            }
        }

        private List<int> GetAbsoluteDistanceMimimumIndexes()
        {
            var result = new List<int>();

            var lastDist = double.MaxValue;

            var pageSize = PageSize;

            var shiftX = 1 / (pageSize + 1.0);

            var shiftCur = shiftX;

            for (int i = 0; i < pageSize; i++)
            {
                var curDist = GetPerspectiveDistance(shiftCur);
                var overlap = NumberUtils.ApproxEqual(lastDist, curDist);
                if (overlap)
                {
                    result.Add(i);
                }
                else if (curDist < lastDist)
                {
                    result.Clear();
                    result.Add(i);

                    lastDist = curDist;
                }

                shiftCur += shiftX;
            }
            
            return result;
        }
        #endregion

        #region *** path bounds change handling
        private static void OnPathGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1CarouselPanel;
            if (panel != null)
            {
                panel.OnPathGeometryChanged((PathGeometry)e.NewValue, (PathGeometry)e.OldValue);
            }
        }

        private void OnPathGeometryChanged(PathGeometry newGeometry, PathGeometry oldGeometry)
        {
            
            if (newGeometry == null)
            {
                this._effectiveGeometry = DefaultGeometry;    
            }
            else
            {
                this._effectiveGeometry = new FlattenedPathGeometry(newGeometry);
            }

            this.InvalidateMeasure();
        }
        #endregion

        #region *** IScrollInfo - negative extent
        protected Orientation LogicalOrientation
        {
            get
            {
                return Orientation.Horizontal;
            }
        }

        private void UpdateNegativeExtent(
#if !SILVERLIGHT
            ScrollViewer newViewer, ScrollViewer oldViewer
#else
            System.Windows.Controls.ScrollViewer newViewer, System.Windows.Controls.ScrollViewer oldViewer
#endif
            )
        {
            bool isVertical = this.LogicalOrientation == Orientation.Vertical;

            this._negativeExtent = PageSize - 1;

            bool replaceCapturedScrollBarValue = (newViewer != oldViewer);

            if (replaceCapturedScrollBarValue && oldViewer != null && _storedScrollBarMinValue.HasValue)
            {
                var scrollBarOld = MiscHelpers.GetScrollViewerScrollBar(oldViewer, isVertical);
                if (scrollBarOld != null)
                {
                    scrollBarOld.Minimum = _storedScrollBarMinValue.Value;
                }
            }

            _storedScrollBarMinValue = null;

            if (newViewer != null)
            {
                var scrollBar = MiscHelpers.GetScrollViewerScrollBar(newViewer, isVertical);
                if (scrollBar != null)
                {
                    if (replaceCapturedScrollBarValue)
                    {
                        _storedScrollBarMinValue = scrollBar.Minimum;
                    }

                    scrollBar.Minimum = -_negativeExtent;
                }
            }
        }
        #endregion

        private static void OnAffectMeasurePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1CarouselPanel;
            if (panel != null)
            {
                panel.InvalidateMeasure();
            }
        }

        private static void OnPageSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = d as C1CarouselPanel;
            if (((int)e.NewValue) <= 0)
            {
                d.SetValue(PageSizeProperty, e.OldValue);
                return;
            }

            if (panel != null)
            {
                panel.UpdateNegativeExtent(panel.ScrollOwner, panel.ScrollOwner);
                panel.InvalidateMeasure();
            }
        }

        private static void SetZIdx(UIElement element, int zIndex)
        {
            if (element == null) return;

            Canvas.SetZIndex(element, zIndex);
        }

        private void EnsureItemsAmountAdjusted()
        {
            if (_adjustItemsAmountOperation != null) return;
            _adjustItemsAmountOperation = Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    if (_pendingOffset.HasValue)
                                    {
                                        var newOffset = _pendingOffset.Value;
                                        _pendingOffset = null;
                                        try
                                        {
                                            SetOffsetLengthInternal(newOffset);
                                        }
                                        finally
                                        {
                                            _adjustItemsAmountOperation = null;
                                            EnsureItemsAmountAdjusted();
                                        }
                                        return;
                                    }

                                    bool	restart;
                                    try
                                    {
                                        restart = AdjustItemsAmount();
                                    }
                                    finally
                                    {
                                        _adjustItemsAmountOperation = null;
                                    }

                                    if (restart)
                                    {
                                        EnsureItemsAmountAdjusted();
                                    }
                                }));
        }

        private bool AdjustItemsAmount()
        {
            var generator = this.ItemContainerGenerator;
            if (generator == null) return false;

            var startTicks = Environment.TickCount;
            var children = base.Children;

            var curAmount = children.Count - 1;
            var gpos = new GeneratorPosition(0, 0);

            int viewPortSz = (int)Math.Round(ViewportWidth);
            int vOffset = (int)Math.Round(HorizontalOffset);

            var sourceItemsCount = GetItemsCount();
            var cacheLength = viewPortSz;
            if (cacheLength == 0 && viewPortSz > 0) cacheLength = 1;

            var viewBegin = vOffset + viewPortSz;
            var newFirstItem = Math.Max(0, vOffset - cacheLength);
            var newLastItem = Math.Min(vOffset + viewPortSz + cacheLength, sourceItemsCount);

            for (int i = curAmount; i >= 0; i--)
            {
                gpos.Index = i;
                var realIndex = generator.IndexFromGeneratorPosition(gpos);

                if (realIndex >= 0)
                {
                    if (realIndex < newFirstItem || realIndex > newLastItem)
                    {
                        var child = children[i];

                        if (!MiscHelpers.IsKeyboardFocusWithin(child))
                        {
                            base.RemoveInternalChildRange(i, 1);
                            generator.Remove(gpos, 1);
                            if (i <= this._firstVisibleChildIdx)
                            {
                                this._firstVisibleChildIdx--;
                                this._lastVisibleChildIdx--;
                            }
                        }
                    }
                }

                if (Environment.TickCount - startTicks > ItemsAmountAdjustmentDurationMSec)
                {
                    return true;
                }
            }

            var chConstraint = _lastChildMeasureSize ?? new Size();

            for (short testing = 0; testing < 2; testing++)
            {
                int itemIndex;
                int lastIndex;
                if (testing == 0)
                {
                    itemIndex = newFirstItem;
                    lastIndex = vOffset - 1;
                }
                else
                {
                    itemIndex = viewBegin + 1;
                    lastIndex = newLastItem;
                }
                gpos = generator.GeneratorPositionFromIndex(itemIndex);
                int childIndex = gpos.Offset == 0 ? gpos.Index : gpos.Index + 1;

                if (childIndex < 0)
                {
                    continue;
                }

                using (generator.StartAt(gpos, GeneratorDirection.Forward, true))
                {
                    for (var itemIdx = itemIndex; itemIdx <= lastIndex; itemIdx++)
                    {
                        if (Environment.TickCount - startTicks > ItemsAmountAdjustmentDurationMSec)
                        {
                            return true;
                        }

                        bool newlyRealized;
                        var child = generator.GenerateNext(out newlyRealized) as UIElement;

                        if (child == null) return false;

                        if (newlyRealized)
                        {
                            if (childIndex >= children.Count)
                            {
                                base.AddInternalChild(child);
                            }
                            else
                            {
                                base.InsertInternalChild(childIndex, child);
                            }
                            generator.PrepareItemContainer(child);

                            if (testing == 0)
                            {
                                _firstVisibleChildIdx++;
                                _lastVisibleChildIdx++;
                            }

                            child.Measure(chConstraint);
                        }

                        childIndex++;
                    }
                }
            }

            return false;
        }
    }
}
