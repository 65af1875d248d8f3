/*
 * Hosts a list whose layout is delegated to a C1LoopingPanel found as the items host.
 * Dependency-property callbacks copy values into internal fields and then refresh or re-measure
 * the panel. Selection and item changes ask the panel to center the selected item. Manipulation
 * overrides turn vertical drags, XNA flick gestures and releases into panel calls. Containers are
 * C1LoopingListItem instances wired for taps and styled from ItemStyle, and lists sharing a
 * GroupOwner coordinate which of them shows its unselected items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GestureEventArgs = C1.Phone.C1TappedEventArgs;

namespace C1.Phone
{
    [global::System.Windows.StyleTypedPropertyAttribute(Property = "ItemStyle", StyleTargetType = typeof(global::C1.Phone.C1LoopingListItem))]
    public class C1LoopingList : ListBox
    {
        /// <summary>
        /// Called once from the constructor. It subscribes to selection changes and enables only
        /// flick gestures on the XNA TouchPanel, which is a static, app-wide setting, so other
        /// gesture types are not queued for OnManipulationCompleted to read.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            this.SelectionChanged += OnSelectionChanged;
            TouchPanel.EnabledGestures = GestureType.Flick;
        }

        /// <summary>
        /// Runs whenever a panel reference is obtained. The panel can be found after SelectedIndex
        /// was already set, so an existing selection is centered at that point, with false passed.
        /// </summary>
        private void InitializePanel()
        {
            if (this.SelectedIndex >= 0)
            {
                this.Panel.CenterChild(this.SelectedItem, false);
            }
        }

        /// <summary>
        /// Cached items host, filled lazily by the Panel getter; the manipulation overrides read
        /// this field directly rather than the property.
        /// </summary>
        private C1LoopingPanel _panel;
        /// <summary>
        /// Field copy of ShowUnselectedItems, kept in sync by its change callback.
        /// </summary>
        internal bool _showUnselectedItems;
        internal bool _isLoaded;

        internal C1LoopingPanel Panel
        {
            get
            {
                // The host is looked up only while the cache is null, so each access retries until
                // the items host exists; once found, InitializePanel runs for that panel.
                if (this._panel == null)
                {
                    this._panel = this.GetItemsHost() as C1LoopingPanel;
                    if (this._panel != null)
                    {
                        this.InitializePanel();
                    }
                }
                return this._panel;
            }
            set
            {
                this._panel = value;
                if (this._panel != null)
                {
                    this.InitializePanel();
                }
            }
        }

        /// <summary>
        /// Optional. When set, Group lists the sibling lists whose unselected items are hidden when
        /// this list starts a drag.
        /// </summary>
        public ILoopingListGroupOwner GroupOwner { get; set; }

        /// <summary>
        /// Raised from OnItemTap, passing on the tapped container's sender and arguments.
        /// </summary>
        public event EventHandler<GestureEventArgs> ItemTap;

        private void OnShowUnselectedItemsChanged(bool oldValue)
        {
            // The field is updated before ShowOrHideItems is called, so the panel works from the
            // new value.
            this._showUnselectedItems = this.ShowUnselectedItems;
            if (this.Panel != null)
            {
                this.Panel.ShowOrHideItems();
            }
        }

        private void OnItemsHeightChanged(double oldValue)
        {
            // Size changes only copy the value and invalidate the panel's measure; with no panel
            // yet, the field simply holds the value for later layout.
            this._itemsHeight = this.ItemsHeight;
            if (this.Panel != null)
            {
                (this.Panel).InvalidateMeasure();
            }
        }

        private void OnItemsWidthChanged(double oldValue)
        {
            this._itemsWidth = this.ItemsWidth;
            if (this.Panel != null)
            {
                (this.Panel).InvalidateMeasure();
            }
        }

        /// <summary>
        /// Starts true to match the IsCircular default.
        /// </summary>
        internal bool _isCircular = true;

        private void OnIsCircularChanged(bool oldValue)
        {
            this._isCircular = this.IsCircular;
            if (this.Panel != null)
            {
                (this.Panel).InvalidateMeasure();
            }
        }


        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // After any collection change, the selected item is re-centered with false passed, as
            // in InitializePanel.
            if (this.SelectedItem != null && this.Panel != null)
            {
                this.Panel.CenterChild(this.SelectedItem, false);
            }
        }

        private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only selections that add an item re-center the panel; clearing the selection leaves
            // it where it is. Here true is passed, unlike the initial and item-change cases.
            if (this.Panel != null && e.AddedItems.Count > 0)
            {
                this.Panel.CenterChild(this.SelectedItem, true);
            }
        }

        private void OnItemTap(object sender, GestureEventArgs e)
        {
            // A tap collapses the unselected items before ItemTap subscribers run.
            this.ShowUnselectedItems = false;
            if (this.ItemTap != null)
            {
                this.ItemTap(sender, e);
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already C1LoopingListItem instances serve as their own containers;
            // anything else gets a new one from GetContainerForItemOverride.
            return item is C1LoopingListItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1LoopingListItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Each step here is undone in ClearContainerForItemOverride. Without that, a reused
            // container would gain a second Tapped handler.
            C1LoopingListItem container = element as C1LoopingListItem;
            container.IsPrepared = true;
            container.Gestures().Tapped += this.OnItemTap;
            // The container's Style is bound to the list's ItemStyle, so changing ItemStyle
            // restyles existing containers.
            container.SetBinding(StyleProperty, this, x => x.ItemStyle);
            container.CacheMode = new System.Windows.Media.BitmapCache();
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            // Teardown runs after the base call and reverses preparation: the flag is cleared, the
            // bitmap cache dropped, the tap handler detached and the bound style removed.
            base.ClearContainerForItemOverride(element, item);
            C1LoopingListItem container = element as C1LoopingListItem;
            container.IsPrepared = false;
            container.CacheMode = null;
            container.Gestures().Tapped -= this.OnItemTap;
            container.ClearValue(StyleProperty);
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            // Starting a drag stops the panel's animation and shows this list's unselected items.
            // Every other list in the group is told to hide its own, so within a group only the
            // list being touched shows them.
            this._panel.StopAnimation();
            this.ShowUnselectedItems = true;
            if (GroupOwner != null)
            {
                foreach (var x in GroupOwner.Group)
                {
                    if(x != this)
                    {
                        x.ShowUnselectedItems = false;
                    }
                }
            }
            base.OnManipulationStarted(e);
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            base.OnManipulationCompleted(e);

            // For an inertial release, the loop reads every queued gesture, which empties the
            // queue. Each flick hands the final vertical velocity to HandleFlick and marks the
            // event handled.
            if(e.IsInertial)
            {
                while (TouchPanel.IsGestureAvailable)
                {
                    if (TouchPanel.ReadGesture().GestureType == GestureType.Flick)
                    {
                        this._panel.HandleFlick(e.FinalVelocities.LinearVelocity.Y);
                        e.Handled = true;
                    }
                }
            }
            // When no flick marked the event handled, SelectClosest is called instead.
            if(!e.Handled)
            { 
                this._panel.SelectClosest();
            }
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            base.OnManipulationDelta(e);
            // The event is marked handled only when HandleManipulationDelta consumed the delta.
            if (this.HandleManipulationDelta(e.IsInertial, (Point)e.DeltaManipulation.Translation))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forwards only live, non-inertial vertical movement; inertial deltas are left to the
        /// flick path in OnManipulationCompleted. For example, a translation of (0, -12) calls
        /// HandleDragDelta(-12) and returns true, while (8, 0) or any inertial delta returns false.
        /// </summary>
        internal virtual bool HandleManipulationDelta(bool isInertial, Point delta)
        {
            if (this._panel != null && System.Math.Abs(delta.Y) > 0d && !isInertial)
            {
                this._panel.HandleDragDelta(delta.Y);
                return true;
            }
            return false;
        }

        public bool ShowUnselectedItems
        {
            get
            {
                return (bool)base.GetValue(ShowUnselectedItemsProperty);
            }
            set
            {
                base.SetValue(ShowUnselectedItemsProperty, value);
            }
        }
        /// <summary>
        /// Changes flow through OnShowUnselectedItemsChanged into the field and then to the panel.
        /// </summary>
        public static readonly DependencyProperty ShowUnselectedItemsProperty =
          DependencyProperty.Register("ShowUnselectedItems", typeof(bool), typeof(C1LoopingList), new PropertyMetadata(new PropertyChangedCallback(OnShowUnselectedItemsPropertyChanged)));
        private static void OnShowUnselectedItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1LoopingList c1LoopingList = d as C1LoopingList;
            bool oldValue = (bool)e.OldValue;
            c1LoopingList.OnShowUnselectedItemsChanged(oldValue);
        }
        public Style ItemStyle
        {
            get
            {
                return (Style)base.GetValue(ItemStyleProperty);
            }
            set
            {
                base.SetValue(ItemStyleProperty, value);
            }
        }
        /// <summary>
        /// Registered with no change callback; containers follow it through the binding set in
        /// PrepareContainerForItemOverride.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty =
          DependencyProperty.Register("ItemStyle", typeof(Style), typeof(C1LoopingList), null);
        
        public bool IsCircular
        {
            get
            {
                return (bool)base.GetValue(IsCircularProperty);
            }
            set
            {
                base.SetValue(IsCircularProperty, value);
            }
        }
        public static readonly DependencyProperty IsCircularProperty =
          DependencyProperty.Register("IsCircular", typeof(bool), typeof(C1LoopingList), new PropertyMetadata(true, new PropertyChangedCallback(OnIsCircularPropertyChanged)));
        private static void OnIsCircularPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1LoopingList c1LoopingList = d as C1LoopingList;
            bool oldValue = (bool)e.OldValue;
            c1LoopingList.OnIsCircularChanged(oldValue);
        }

        /// <summary>
        /// Starts at 148, the same as the ItemsHeight default, so the field matches the property
        /// before any change callback runs.
        /// </summary>
        internal double _itemsHeight = 148.0;
        public double ItemsHeight
        {
            get
            {
                return (double)base.GetValue(ItemsHeightProperty);
            }
            set
            {
                base.SetValue(ItemsHeightProperty, value);
            }
        }
        public static readonly DependencyProperty ItemsHeightProperty =
          DependencyProperty.Register("ItemsHeight", typeof(double), typeof(C1LoopingList), new PropertyMetadata(148.0, new PropertyChangedCallback(OnItemsHeightPropertyChanged)));
        private static void OnItemsHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1LoopingList c1LoopingList = d as C1LoopingList;
            double oldValue = (double)e.OldValue;
            c1LoopingList.OnItemsHeightChanged(oldValue);
        }

        /// <summary>
        /// Starts at 148 to match the ItemsWidth default.
        /// </summary>
        internal double _itemsWidth = 148.0;
        public double ItemsWidth
        {
            get
            {
                return (double)base.GetValue(ItemsWidthProperty);
            }
            set
            {
                base.SetValue(ItemsWidthProperty, value);
            }
        }
        public static readonly DependencyProperty ItemsWidthProperty =
          DependencyProperty.Register("ItemsWidth", typeof(double), typeof(C1LoopingList), new PropertyMetadata(148.0, new PropertyChangedCallback(OnItemsWidthPropertyChanged)));
        private static void OnItemsWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1LoopingList c1LoopingList = d as C1LoopingList;
            double oldValue = (double)e.OldValue;
            c1LoopingList.OnItemsWidthChanged(oldValue);
        }

        public bool IsVirtualizing
        {
            get
            {
                return (bool)base.GetValue(IsVirtualizingProperty);
            }
            set
            {
                base.SetValue(IsVirtualizingProperty, value);
            }
        }
        public static readonly DependencyProperty IsVirtualizingProperty =
          DependencyProperty.Register("IsVirtualizing", typeof(bool), typeof(C1LoopingList), new PropertyMetadata(false));

        public C1LoopingList()
        {
            // Selection handling and the flick setting are wired here, once per instance.
            this.DefaultStyleKey = typeof(C1LoopingList);
            SetCustomDefaultValues();
        }
    }
}
