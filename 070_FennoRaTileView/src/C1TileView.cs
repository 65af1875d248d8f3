using System;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.TileView
{
    /// <summary>
    /// The <see cref="C1TileView"/> contains items (<see cref="C1TileViewItem"/>s) that can be dynamically rearranged, maximized and minimized by the end user.
    /// </summary>
    public class C1TileView : ItemsControl
    {
        /// <summary>
        /// Scale threshold shared with the panel and items; its use is not shown here.
        /// </summary>
        internal const float ScaleThreshold = 0.1f;

        AutomationPeer _peer;
        internal C1TileViewPanel Panel;
        internal Ranking Ranking = new Ranking();
        /// <summary>
        /// -1 means no tile is being dragged; otherwise the index in Items of the grabbed tile.
        /// </summary>
        internal int GrabbedIndex = -1;
        internal bool ShouldAnimate;
        internal System.Nullable<Rect> GrabbedLastRect;

        internal bool _isLoaded;
        /// <summary>
        /// When false, the matching change callback still synchronises state but does not raise its
        /// public event.
        /// </summary>
        private bool _throwMaximizedItemChanged = true;
        private bool _throwMaximizedIndexChanged = true;

        #region Public Events

        #endregion Public Events

        #region Internal Events

        #endregion Internal Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TileView"/> class.
        /// </summary>
        public C1TileView()
        {
            DefaultStyleKey = typeof(C1TileView);
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Returns an object of type <see cref="AutomationPeer"/> to be used by 
        /// the automation infrastructure.
        /// </summary>
        /// <returns>
        /// The <see cref="AutomationPeer"/> for C1TileView.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is created once and cached; if the factory yields none, the base peer is
            // used on every call.
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TileView));
            }
            if (_peer == null)
            {
                return base.OnCreateAutomationPeer();
            }
            return _peer;
        }

        /// <summary>
        /// Set custom default style values.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // Releasing the mouse anywhere on the control ends a drag: capture is released and -1
            // marks no grabbed tile.
            MouseLeftButtonUp += (s, e) =>
                {
                    ReleaseMouseCapture();
                    GrabbedIndex = -1;
                };
        }
        #endregion Constructors

        #region Public Properties

        #region C1TileView
        /// <summary>
        /// The easing function used by the maximization and minimization animation.
        /// </summary>
        public System.Windows.Media.Animation.IEasingFunction AnimationEasingFunction
        {
            get { return (System.Windows.Media.Animation.IEasingFunction)GetValue(AnimationEasingFunctionProperty); }
            set { SetValue(AnimationEasingFunctionProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="AnimationEasingFunction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnimationEasingFunctionProperty = DependencyProperty.Register("AnimationEasingFunction", typeof(System.Windows.Media.Animation.IEasingFunction), typeof(C1TileView), new PropertyMetadata(new QuadraticEase()));

        /// <summary>
        /// The number of columns.
        /// </summary>
        private void OnColumnsChanged(int oldValue)
        {
            // Any grid size change only needs a new measure pass of the panel; before the template
            // supplies a panel nothing happens.
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// The number of rows.
        /// </summary>
        private void OnRowsChanged(int oldValue)
        {
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Updates the states of the items in the collection.
        /// </summary>
        private void UpdateTiledState()
        {
            // Set before changing states so that the panel animates the resulting layout change.
            ShouldAnimate = true;
            for (int i = 0; i < Items.Count; i++)
            {
                C1TileViewItem item = TileViewItemFromIndex(i);
                // Containers not yet generated return null and are skipped; they get their state
                // when prepared.
                if (item != null)
                {
                    // -1 means nothing is maximized: every tile is Tiled. Otherwise exactly one
                    // index is Maximized and all others Minimized.
                    if (MaximizedIndex == -1)
                    {
                        item.TiledState = TiledState.Tiled;
                    }
                    else if (MaximizedIndex == i)
                    {
                        item.TiledState = TiledState.Maximized;
                    }
                    else
                    {
                        item.TiledState = TiledState.Minimized;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the states of the items in the collection.
        /// </summary>
        private void OnMaximizedItemChanged(object oldValue)
        {
            // An object not in Items gives -1, which in turn clears MaximizedItem through the
            // index callback.
            MaximizedIndex = Items.IndexOf(MaximizedItem);
            UpdateTiledState();
        }

        /// <summary>
        /// Updates the states of the items in the collection.
        /// </summary>
        private void OnMaximizedIndexChanged(int oldValue)
        {
            // Any out-of-range index, including an empty collection, is normalised to -1 with a
            // null item. Setting these properties re-enters the change callbacks, which keep the
            // item and the index in step.
            if (MaximizedIndex < 0 || Items.Count <= MaximizedIndex)
            {
                MaximizedIndex = -1;
                MaximizedItem = null;
            }
            else
            {
                MaximizedItem = Items[MaximizedIndex];
            }
            UpdateTiledState();
        }

        /// <summary>
        /// The default implementation forwards the method to the <see cref="ItemContainerGenerator"/>. If you override this method to provide additional processing, call the base implementation to preserve this behavior.
        /// </summary>
        /// <param name="e">Provides information about event arguments of type NotifyCollectionChangedEventArgs.</param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base call runs first so the item container generator reflects the change before
            // containers are looked up below.
            base.OnItemsChanged(e);
            //update maximized values
            MaximizedIndex = Items.IndexOf(MaximizedItem);
            // An item that is its own container and already in the Maximized state overrides the
            // index found from MaximizedItem; if several are maximized, the last one in the
            // collection wins.
            for (int index = 0; index < Items.Count; index++)
            {
                C1TileViewItem item = Items[index] as C1TileViewItem;
                if (item != null && item.TiledState == TiledState.Maximized)
                {
                    MaximizedIndex = index;
                }
            }
            // With nothing maximized, every self-contained item is reset to Tiled so no stale
            // Maximized or Minimized state survives the change.
            if (MaximizedIndex == -1)
            {
                for (int index = 0; index < Items.Count; index++)
                {
                    C1TileViewItem item = Items[index] as C1TileViewItem;
                    if (item != null)
                    {
                        item.TiledState = TiledState.Tiled;
                    }
                }
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Insertions at or before the grabbed position shift it right by the number of
                    // added items, e.g. grabbed 4, two items added at 2 gives 6.
                    if (GrabbedIndex != -1 && e.NewStartingIndex <= GrabbedIndex)
                    {
                        GrabbedIndex += e.NewItems.Count;
                    }
                    Ranking.OnAdded(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removal at or before the grabbed position either drops the grab, when the
                    // grabbed item is inside the removed range, or shifts it left by the removed
                    // count.
                    if (GrabbedIndex != -1 && e.OldStartingIndex <= GrabbedIndex)
                    {
                        // Example: removing 3 items from index 2 covers indices 2 to 4; grabbed 3
                        // is lost, grabbed 6 becomes 3.
                        if (GrabbedIndex < e.OldStartingIndex + e.OldItems.Count)
                        {
                            GrabbedIndex = -1;
                        }
                        else
                        {
                            GrabbedIndex -= e.OldItems.Count;
                        }
                    }
                    Ranking.OnRemoved(e.OldStartingIndex, e.OldItems.Count);
                    // remove orphaned items in the panel
                    if (Panel != null)
                    {
                        // The scan starts at panel child 1, so child 0 is never checked. The first
                        // child that matches no current container marks where the orphaned block
                        // begins, and that many children are removed from there.
                        for (int panelIndex = 1; panelIndex < Panel.Children.Count; panelIndex++)
                        {
                            bool found = false;
                            for (int itemIndex = 0; itemIndex < Items.Count; itemIndex++)
                            {
                                C1TileViewItem itemContainer = (C1TileViewItem)ItemContainerGenerator.ContainerFromIndex(itemIndex);
                                if (itemContainer == (C1TileViewItem)Panel.Children[panelIndex])
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                Panel.RemoveInternalChildRange(panelIndex, e.OldItems.Count);
                                break;
                            }
                        }
                    }
                    break;
                // After a reset old positions mean nothing, so the grab is dropped and the ranking
                // is rebuilt for the new count.
                case NotifyCollectionChangedAction.Reset:
                    GrabbedIndex = -1;
                    Ranking.OnReset(Items.Count);
                    break;
                // A replaced item may be the grabbed one, so the grab is dropped instead of
                // tracking it.
                case NotifyCollectionChangedAction.Replace:
                    GrabbedIndex = -1;
                    break;
            }
            // States are recomputed after the index bookkeeping so that containers see the final
            // MaximizedIndex.
            UpdateTiledState();
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }

        #region TileViewItem
        /// <summary>
        /// Returns the <see cref="C1TileViewItem"/> associated to a given object.
        /// </summary>
        /// <param name="item">A object</param>
        /// <returns>A <see cref="C1TileViewItem"/></returns>
        internal C1TileViewItem TileViewItemFromItem(object item)
        {
            // Items that are their own containers are returned directly; others go through the
            // generator, which gives null for items without a realised container.
            C1TileViewItem tileViewItem = item as C1TileViewItem;
            if (tileViewItem != null)
            {
                return tileViewItem;
            }
            return (C1TileViewItem)ItemContainerGenerator.ContainerFromItem(item);
        }

        /// <summary>
        /// Returns the <see cref="C1TileViewItem"/> found at a given index.
        /// </summary>
        /// <param name="index">The index of a <see cref="C1TileViewItem"/>.</param>
        /// <returns>A <see cref="C1TileViewItem"/></returns>
        internal C1TileViewItem TileViewItemFromIndex(int index)
        {
            C1TileViewItem tileViewItem = Items[index] as C1TileViewItem;
            if (tileViewItem != null)
            {
                return tileViewItem;
            }
            return (C1TileViewItem)ItemContainerGenerator.ContainerFromIndex(index);
        }

        /// <summary>
        /// Returns the index from a <see cref="C1TileViewItem"/>.
        /// </summary>
        /// <param name="item">A <see cref="C1TileViewItem"/></param>
        /// <returns>An index</returns>
        internal int IndexFromTileViewItem(C1TileViewItem item)
        {
            // A null item maps to -1. Self-contained items are found in Items; generated
            // containers are resolved through the generator.
            if (item == null)
            {
                return -1;
            }
            int index = Items.IndexOf(item);
            if (index != -1)
            {
                return index;
            }
            return ItemContainerGenerator.IndexFromContainer(item);
        }
        #endregion
        #endregion

        #region ItemTemplateSelector
        /// <summary>
        /// Selects the DataTemplate for each item to be used by the container.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateSelector
        {
            get { return (C1DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(C1DataTemplateSelector), typeof(C1TileView), new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The header of the item.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateHeaderSelector
        {
            get { return (C1DataTemplateSelector)GetValue(ItemTemplateHeaderSelectorProperty); }
            set { SetValue(ItemTemplateHeaderSelectorProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateHeaderSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateHeaderSelectorProperty = DependencyProperty.Register("ItemTemplateHeaderSelector", typeof(C1DataTemplateSelector), typeof(C1TileView), new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The maximized template of the item.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateMaximizedSelector
        {
            get { return (C1DataTemplateSelector)GetValue(ItemTemplateMaximizedSelectorProperty); }
            set { SetValue(ItemTemplateMaximizedSelectorProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateMaximizedSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateMaximizedSelectorProperty = DependencyProperty.Register("ItemTemplateMaximizedSelector", typeof(C1DataTemplateSelector), typeof(C1TileView), new PropertyMetadata((PropertyChangedCallback)null));
        /// <summary>
        /// The minimized template of the item.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateMinimizedSelector
        {
            get { return (C1DataTemplateSelector)GetValue(ItemTemplateMinimizedSelectorProperty); }
            set { SetValue(ItemTemplateMinimizedSelectorProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateMinimizedSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateMinimizedSelectorProperty = DependencyProperty.Register("ItemTemplateMinimizedSelector", typeof(C1DataTemplateSelector), typeof(C1TileView), new PropertyMetadata((PropertyChangedCallback)null));
        #endregion ItemTemplateSelector

        #region MaximizedItem
        /// <summary>
        /// The maximized <see cref="C1TileViewItem"/>.
        /// Only one item can be maximized at a time. The index of this item is found in MaximizedIndex.
        /// </summary>
        public object MaximizedItem
        {
            get { return GetValue(MaximizedItemProperty); }
            set { SetValue(MaximizedItemProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="MaximizedItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximizedItemProperty = DependencyProperty.Register("MaximizedItem", typeof(object), typeof(C1TileView), new PropertyMetadata(OnMaximizedItemPropertyChanged));
        /// <summary>
        /// Occurs when the MaximizedItem property or MaximizedIndex property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> MaximizedItemChanged;
        /// <summary>
        /// Property changes are mirrored first, then MaximizedItemChanged is raised only when a
        /// handler exists and raising is enabled by the flag.
        /// </summary>
        private static void OnMaximizedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnMaximizedItemChanged(e.OldValue);
            if (ctrl.MaximizedItemChanged != null && ctrl._throwMaximizedItemChanged)
                ctrl.MaximizedItemChanged(ctrl, new PropertyChangedEventArgs<object>()
                {
                    OldValue = e.OldValue,
                    NewValue = e.NewValue
                });
        }
        /// <summary>
        /// The zero-based index current maximized item. 
        /// Only one item can be maximized at a time. The item itself can be found in MaximizedItem.
        /// </summary>
        public int MaximizedIndex
        {
            get { return (int)GetValue(MaximizedIndexProperty); }
            set { SetValue(MaximizedIndexProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="MaximizedIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximizedIndexProperty = DependencyProperty.Register("MaximizedIndex", typeof(int), typeof(C1TileView), new PropertyMetadata(-1, OnMaximizedIndexPropertyChanged));
        /// <summary>
        /// Occurs when the MaximizedItem property or MaximizedIndex property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> MaximizedIndexChanged;
        /// <summary>
        /// Same pattern as the item callback: synchronise MaximizedItem, then raise
        /// MaximizedIndexChanged if enabled.
        /// </summary>
        private static void OnMaximizedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnMaximizedIndexChanged((int)e.OldValue);
            if (ctrl.MaximizedIndexChanged != null && ctrl._throwMaximizedIndexChanged)
                ctrl.MaximizedIndexChanged(ctrl, new PropertyChangedEventArgs<int>()
                {
                    OldValue = (int)e.OldValue,
                    NewValue = (int)e.NewValue
                });
        }
        #endregion MaximizedItem

        #region Properties that propagate
        /// <summary>
        /// The background of the outer border of each <see cref="C1TileViewItem"/>. 
        /// Relays to each <see cref="Control.Background"/> in each <see cref="C1TileViewItem"/>.
        /// </summary>
        public Brush ItemBackground
        {
            get { return (Brush)GetValue(ItemBackgroundProperty); }
            set { SetValue(ItemBackgroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemBackgroundProperty = DependencyProperty.Register("ItemBackground", typeof(Brush), typeof(C1TileView), null);
        /// <summary>
        /// The foreground of the outer border of each <see cref="C1TileViewItem"/>. 
        /// Relays to each <see cref="Control.Foreground"/> in each <see cref="C1TileViewItem"/>.
        /// </summary>
        public Brush ItemForeground
        {
            get { return (Brush)GetValue(ItemForegroundProperty); }
            set { SetValue(ItemForegroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemForegroundProperty = DependencyProperty.Register("ItemForeground", typeof(Brush), typeof(C1TileView), null);
        /// <summary>
        /// The background of the headers and footers in the <see cref="C1TileViewItem"/>. 
        /// Relays to each <see cref="C1HeaderedContentControl.HeaderBackground"/> in each <see cref="C1TileViewItem"/>.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="HeaderBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1TileView), null);
        /// <summary>
        /// The foreground of the headers and footers in the <see cref="C1TileViewItem"/>. 
        /// Relays to each <see cref="C1HeaderedContentControl.HeaderForeground"/> in each <see cref="C1TileViewItem"/>.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="HeaderForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1TileView), null);
        #endregion

        #region ScrollBarVisibility
        /// <summary>
        /// The visibility of the scrollbar used to explore the entire <see cref="C1TileView"/> content.
        /// The value is one of the <see cref="System.Windows.Controls.ScrollBarVisibility"/> values.
        /// </summary>
        public System.Windows.Controls.ScrollBarVisibility ScrollBarVisibility
        {
            get { return (System.Windows.Controls.ScrollBarVisibility)GetValue(ScrollBarVisibilityProperty); }
            set { SetValue(ScrollBarVisibilityProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ScrollBarVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarVisibilityProperty = DependencyProperty.Register("ScrollBarVisibility", typeof(System.Windows.Controls.ScrollBarVisibility), typeof(C1TileView), new PropertyMetadata(System.Windows.Controls.ScrollBarVisibility.Auto, OnScrollBarVisibilityPropertyChanged));
        private static void OnScrollBarVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnScrollBarVisibilityChanged((System.Windows.Controls.ScrollBarVisibility)e.OldValue);
        }
        private void OnScrollBarVisibilityChanged(System.Windows.Controls.ScrollBarVisibility oldValue)
        {
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }
        #endregion ScrollBarVisibility

        #region MinimizedItemsPosition
        /// <summary>
        /// The value (Bottom, Left, Right, Top) to indicates where the minimized items will be positioned.
        /// </summary>
        public Dock MinimizedItemsPosition
        {
            get { return (Dock)GetValue(MinimizedItemsPositionProperty); }
            set { SetValue(MinimizedItemsPositionProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="MinimizedItemsPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimizedItemsPositionProperty = DependencyProperty.Register("MinimizedItemsPosition", typeof(Dock), typeof(C1TileView), new PropertyMetadata(Dock.Top, OnMinimizedItemsPositionPropertyChanged));
        private static void OnMinimizedItemsPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnMinimizedItemsPositionChanged((Dock)e.OldValue);
        }
        private void OnMinimizedItemsPositionChanged(Dock oldValue)
        {
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }
        #endregion MinimizedItemsPosition

        #region ScrollBarStyle
        /// <summary>
        /// The  <see cref="Style"/> used on the <see cref="ScrollBar"/> for the <see cref="C1TileView"/>.
        /// </summary>
        public Style ScrollBarStyle
        {
            get { return (Style)GetValue(ScrollBarStyleProperty); }
            set { SetValue(ScrollBarStyleProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ScrollBarStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarStyleProperty = DependencyProperty.Register("ScrollBarStyle", typeof(Style), typeof(C1TileView), new PropertyMetadata(OnScrollBarStylePropertyChanged));
        private static void OnScrollBarStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnScrollBarStyleChanged((Style)e.OldValue);
        }
        private void OnScrollBarStyleChanged(Style oldValue)
        {
            if (Panel != null)
            {
                Panel.InvalidateMeasure();
            }
        }
        #endregion ScrollBarStyle

        #region AnimationDuration
        /// <summary>
        /// The <see cref="AnimationDuration"/> is a <see cref="TimeSpan"/> that controls the maximization and minimization animation.
        /// </summary>
        public TimeSpan AnimationDuration
        {
            get { return (TimeSpan)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="AnimationDuration"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(TimeSpan), typeof(C1TileView), new PropertyMetadata(TimeSpan.FromSeconds(1.0 / 3.0)));
        #endregion AnimationDuration

        #region Columns
        /// <summary>
        /// The number of columns.
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="Columns"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(C1TileView), new PropertyMetadata(0, OnColumnsPropertyChanged));
        private static void OnColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnColumnsChanged((int)e.OldValue);
        }
        #endregion Columns

        #region Rows
        /// <summary>
        /// The number of rows.
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="Rows"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(C1TileView), new PropertyMetadata(0, OnRowsPropertyChanged));
        private static void OnRowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileView ctrl = d as C1TileView;
            ctrl.OnRowsChanged((int)e.OldValue);
        }
        #endregion Rows

        #region ItemTemplateMaximized
        /// <summary>
        /// The maximized template of the item. If both ItemTemplateMaximized and ItemTemplate are set, the ItemTemplateMaximized will be used.
        /// </summary>
        public DataTemplate ItemTemplateMaximized
        {
            get { return (DataTemplate)GetValue(ItemTemplateMaximizedProperty); }
            set { SetValue(ItemTemplateMaximizedProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateMaximized"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateMaximizedProperty = DependencyProperty.Register("ItemTemplateMaximized", typeof(DataTemplate), typeof(C1TileView), null);
        #endregion ItemTemplateMaximized

        #region ItemTemplateMinimized
        /// <summary>
        /// The minimized template of the item. If both ItemTemplateMinimized and ItemTemplate are set, the ItemTemplateMinimized will be used.
        /// </summary>
        public DataTemplate ItemTemplateMinimized
        {
            get { return (DataTemplate)GetValue(ItemTemplateMinimizedProperty); }
            set { SetValue(ItemTemplateMinimizedProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateMinimized"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateMinimizedProperty = DependencyProperty.Register("ItemTemplateMinimized", typeof(DataTemplate), typeof(C1TileView), null);
        #endregion ItemTemplateMinimized

        #region ItemTemplateHeader
        /// <summary>
        /// The header of the item. If both ItemTemplateHeader and ItemHeaderTemplate are set, the ItemTemplateHeader will be used.
        /// </summary>
        public DataTemplate ItemTemplateHeader
        {
            get { return (DataTemplate)GetValue(ItemTemplateHeaderProperty); }
            set { SetValue(ItemTemplateHeaderProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ItemTemplateHeader"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateHeaderProperty = DependencyProperty.Register("ItemTemplateHeader", typeof(DataTemplate), typeof(C1TileView), null);
        #endregion ItemTemplateHeader

        #region CanUserReorder
        /// <summary>
        /// Indicates if the end user can reorder the tiles.
        /// </summary>
        public bool CanUserReorder
        {
            get { return (bool)GetValue(CanUserReorderProperty); }
            set { SetValue(CanUserReorderProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="CanUserReorder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanUserReorderProperty = DependencyProperty.Register("CanUserReorder", typeof(bool), typeof(C1TileView), new PropertyMetadata(true));
        #endregion CanUserReorder

        #region UpdateSourceCollection
        /// <summary>
        /// Indicates if the end user can update the source collection.
        /// </summary>
        public bool UpdateSourceCollection
        {
            get { return (bool)GetValue(UpdateSourceCollectionProperty); }
            set { SetValue(UpdateSourceCollectionProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="UpdateSourceCollection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UpdateSourceCollectionProperty = DependencyProperty.Register("UpdateSourceCollection", typeof(bool), typeof(C1TileView), new PropertyMetadata(true));
        #endregion UpdateSourceCollection

        #region MouseOverBrush
        /// <summary>
        /// The brush used in the <see cref="C1TileViewItem"/> to highlight the copy when the mouse is over. Default values is null.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TileView), null);
        #endregion MouseOverBrush

        #region PressedBrush
        /// <summary>
        /// The brush used in the <see cref="C1TileViewItem"/> to highlight the copy when it is pressed. Default values is null.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TileView), null);
        #endregion PressedBrush

        #region ButtonBackground
        /// <summary>
        /// The background of the maximize and minimize buttons in the <see cref="C1TileViewItem"/>. Default values is null.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ButtonBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1TileView), null);
        #endregion ButtonBackground

        #region ButtonForeground
        /// <summary>
        /// The foreground of the maximize and minimize buttons in the <see cref="C1TileViewItem"/>. Default values is null.
        /// </summary>
        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="ButtonForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1TileView), null);
        #endregion ButtonForeground

        #region FocusBrush
        /// <summary>
        /// The brush used in the <see cref="C1TileViewItem"/> to highlight the copy when it has the focus. Default values is null.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="FocusBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1TileView), null);
        #endregion FocusBrush

        #endregion Public Properties

        /// <summary>
        /// Builds the visual tree for the <see cref="C1TileView"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            var templateViewerErrorString = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            // check if the loaded template is a derived from the used base template
            if (!string.IsNullOrEmpty(templateViewerErrorString))
            {
                _isLoaded = false;

                if (this.Template == null)
                {
                    return;
                }

                // only throw if not in design mode
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            System.Globalization.CultureInfo.InvariantCulture,
                            "Template cannot be applied to C1TileView.\nDetails: {0}",
                            templateViewerErrorString));
                }
            }
            else
            {
                OnAfterApplyTemplate();
            }
        }
        #region After apply template Logic

        private void OnAfterApplyTemplate()
        {
            // Pushes the control's font onto every realised tile after the template is applied.
            for (int i = 0; i < Items.Count; i++)
            {
                C1TileViewItem item = TileViewItemFromIndex(i);
                if (item != null)
                {
                    item.FontFamily = FontFamily;
                }
            }
        }

        #endregion After apply template Logic

        #region Item Container

        /// <summary>
        /// Overriden from <see cref="ItemsControl"/>.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TileViewItem;
        }

        /// <summary>
        /// Overriden from <see cref="ItemsControl"/>.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TileViewItem();
        }

        #region Item Preparation

        private DataTemplate GetItemDataTemplate(C1TileViewItem tileViewItem, object item)
        {
            // For a self-contained item the data given to selectors is its Header; otherwise the
            // bound item itself.
            object data = tileViewItem == item ? tileViewItem.Header : item;
            DataTemplate result = null;
            // Precedence, lowest to highest: control selector, control ItemTemplate, then for
            // self-contained items their own selector and finally their own template. Each later
            // non-null source overwrites the earlier result.
            if (ItemTemplateSelector != null)
            {
                result = ItemTemplateSelector.SelectTemplate(data, tileViewItem);
            }
            if (ItemTemplate != null)
            {
                result = ItemTemplate;
            }
            if (tileViewItem == item)
            {
                if (tileViewItem.ContentTemplateSelector != null)
                {
                    result = tileViewItem.ContentTemplateSelector.SelectTemplate(data, tileViewItem);
                }
                if (tileViewItem.ContentTemplate != null)
                {
                    result = tileViewItem.ContentTemplate;
                }
            }
            return result;
        }

        /// <summary>
        /// Same precedence chain as content templates, with the header settings; the data passed is
        /// the item's Content when it is its own container.
        /// </summary>
        private DataTemplate GetItemHeaderDataTemplate(C1TileViewItem tileViewItem, object item)
        {
            object data = tileViewItem == item ? tileViewItem.Content : item;
            DataTemplate result = null;
            if (ItemTemplateHeaderSelector != null)
            {
                result = ItemTemplateHeaderSelector.SelectTemplate(data, tileViewItem);
            }
            if (ItemTemplateHeader != null)
            {
                result = ItemTemplateHeader;
            }
            if (tileViewItem == item)
            {
                if (tileViewItem.HeaderTemplateSelector != null)
                {
                    result = tileViewItem.HeaderTemplateSelector.SelectTemplate(data, tileViewItem);
                }
                if (tileViewItem.HeaderTemplate != null)
                {
                    result = tileViewItem.HeaderTemplate;
                }
            }
            return result;
        }

        /// <summary>
        /// Same precedence chain for the maximized template.
        /// </summary>
        private DataTemplate GetMaximizedItemDataTemplate(C1TileViewItem tileViewItem, object item)
        {
            object data = tileViewItem == item ? tileViewItem.Content : item;
            DataTemplate result = null;
            if (ItemTemplateMaximizedSelector != null)
            {
                result = ItemTemplateMaximizedSelector.SelectTemplate(data, tileViewItem);
            }
            if (ItemTemplateMaximized != null)
            {
                result = ItemTemplateMaximized;
            }
            if (tileViewItem == item)
            {
                if (tileViewItem.ContentTemplateMaximizedSelector != null)
                {
                    result = tileViewItem.ContentTemplateMaximizedSelector.SelectTemplate(data, tileViewItem);
                }
                if (tileViewItem.ContentTemplateMaximized != null)
                {
                    result = tileViewItem.ContentTemplateMaximized;
                }
            }
            return result;
        }

        /// <summary>
        /// Same precedence chain for the minimized template.
        /// </summary>
        private DataTemplate GetMinimizedItemDataTemplate(C1TileViewItem tileViewItem, object item)
        {
            object data = tileViewItem == item ? tileViewItem.Content : item;
            DataTemplate result = null;
            if (ItemTemplateMinimizedSelector != null)
            {
                result = ItemTemplateMinimizedSelector.SelectTemplate(data, tileViewItem);
            }
            if (ItemTemplateMinimized != null)
            {
                result = ItemTemplateMinimized;
            }
            if (tileViewItem == item)
            {
                if (tileViewItem.ContentTemplateMinimizedSelector != null)
                {
                    result = tileViewItem.ContentTemplateMinimizedSelector.SelectTemplate(data, tileViewItem);
                }
                if (tileViewItem.ContentTemplateMinimized != null)
                {
                    result = tileViewItem.ContentTemplateMinimized;
                }
            }
            return result;
        }

        /// <summary>
        /// Apply the creation logic to the <see cref="DependencyObject"/> container. Which is a <see cref="C1TileViewItem"/> in this case.
        /// </summary>
        /// <param name="element">The <see cref="DependencyObject"/> to prepare.</param>
        /// <param name="item">Item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            C1TileViewItem tileViewItem = (C1TileViewItem)element;
            tileViewItem.isPrepared = true;
            tileViewItem.TileView = this;
            tileViewItem.LastFinalRect = null;
            // Only generated containers get content, header and templates from the data item;
            // self-contained items keep their own values.
            if (item != tileViewItem)
            {
                tileViewItem.ContentMaximized = item;
                tileViewItem.ContentMinimized = item;
                // FrameworkElements are not used as the header, because one UI element cannot sit
                // in both header and content.
                if (!(item is FrameworkElement))
                {
                    tileViewItem.Header = item;
                }
                tileViewItem.ContentTemplate = GetItemDataTemplate(tileViewItem, item);
                tileViewItem.HeaderTemplate = GetItemHeaderDataTemplate(tileViewItem, item);
                tileViewItem.ContentTemplateMaximized = GetMaximizedItemDataTemplate(tileViewItem, item);
                tileViewItem.ContentTemplateMinimized = GetMinimizedItemDataTemplate(tileViewItem, item);
                // The initial state follows the same rule as UpdateTiledState so newly realised
                // containers match the others.
                if (MaximizedIndex == -1)
                {
                    tileViewItem.TiledState = TiledState.Tiled;
                }
                else if (MaximizedIndex == Items.IndexOf(item))
                {
                    tileViewItem.TiledState = TiledState.Maximized;
                }
                else
                {
                    tileViewItem.TiledState = TiledState.Minimized;
                }
            }
            // The presenter is refreshed after templates and state are set so it shows the right
            // template for the state.
            tileViewItem.UpdatePresenter();
            // update properties
            tileViewItem.SetBinding(Control.BackgroundProperty, this, (C1TileView m) => m.ItemBackground);
            tileViewItem.SetBinding(Control.ForegroundProperty, this, (C1TileView m) => m.ItemForeground);
            tileViewItem.SetBinding(Control.BorderBrushProperty, this, (C1TileView m) => m.BorderBrush);
            tileViewItem.SetBinding(Control.BorderThicknessProperty, this, (C1TileView m) => m.BorderThickness);
            tileViewItem.SetBinding(C1HeaderedContentControl.HeaderBackgroundProperty, this, (C1TileView m) => m.HeaderBackground);
            tileViewItem.SetBinding(C1HeaderedContentControl.HeaderForegroundProperty, this, (C1TileView m) => m.HeaderForeground);
            tileViewItem.SetBinding(C1TileViewItem.MouseOverBrushProperty, this, (C1TileView m) => m.MouseOverBrush);
            tileViewItem.SetBinding(C1TileViewItem.PressedBrushProperty, this, (C1TileView m) => m.PressedBrush);
            tileViewItem.SetBinding(C1TileViewItem.FocusBrushProperty, this, (C1TileView m) => m.FocusBrush);

            // Called last, once the container is fully prepared, so a regenerated tile can take
            // back an in-progress drag.
            tileViewItem.TryReCaptureMouse();
        }
        #endregion Item Preparation

        #region Item Clearance

        /// <summary>
        /// Undo the preparation work.
        /// </summary>
        /// <param name="element">The <see cref="DependencyObject"/> to prepare.</param>
        /// <param name="item">Item to display.</param>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            C1TileViewItem tileViewItem = (C1TileViewItem)element;
            // Clearing the owner reference detaches a recycled or removed container from this
            // control.
            tileViewItem.isPrepared = false;
            tileViewItem.TileView = null;
        }
        #endregion Item Clearance
        #endregion Item Container
    }
}
