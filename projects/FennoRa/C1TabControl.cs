using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// Where the close buttons of a <see cref="C1TabControl"/> are.
    /// </summary>
    public enum C1TabItemCloseOptions
    {
        None,
        /// <summary>
        /// Each tab has its own close button.
        /// </summary>
        InEachTab,
        /// <summary>
        /// One button at the end of the tab strip closes the selected tab.
        /// </summary>
        GlobalClose,
    }

    /// <summary>
    /// Shape of the tabs of a <see cref="C1TabControl"/>.
    /// </summary>
    public enum C1TabItemShape
    {
        Rectangle,
        Rounded,
    }

    /// <summary>
    /// Which of two overlapping tabs is drawn on top.
    /// </summary>
    public enum C1TabStripOverlapDirection
    {
        /// <summary>
        /// Each tab covers the one on its right.
        /// </summary>
        Left,
        /// <summary>
        /// Each tab covers the one on its left.
        /// </summary>
        Right,
        /// <summary>
        /// The selected tab is on top, and the others cover the ones farther from it.
        /// </summary>
        RightLeftFromSelected,
    }

    /// <summary>
    /// A tab control whose tabs can be closed, reordered and listed in a menu, and whose tab
    /// strip can hide when there is a single tab.
    /// </summary>
    [TemplatePart(Name = CloseButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = MenuButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = TabPanelElementName, Type = typeof(C1TabPanel))]
    public class C1TabControl : Selector
    {
        internal const string CloseButtonElementName = "CloseButton";
        internal const string MenuButtonElementName = "MenuButton";
        internal const string TabPanelElementName = "TabPanel";

        public static readonly DependencyProperty TabStripPlacementProperty = DependencyProperty.Register("TabStripPlacement", typeof(Dock), typeof(C1TabControl), new PropertyMetadata(Dock.Top, (s, e) => ((C1TabControl)s).UpdateVisualState()));
        private static readonly DependencyPropertyKey SelectedContentPropertyKey = DependencyProperty.RegisterReadOnly("SelectedContent", typeof(object), typeof(C1TabControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedContentProperty = SelectedContentPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey SelectedContentTemplatePropertyKey = DependencyProperty.RegisterReadOnly("SelectedContentTemplate", typeof(DataTemplate), typeof(C1TabControl), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedContentTemplateProperty = SelectedContentTemplatePropertyKey.DependencyProperty;
        public static readonly DependencyProperty ShowSingleTabProperty = DependencyProperty.Register("ShowSingleTab", typeof(bool), typeof(C1TabControl), new PropertyMetadata(true, (s, e) => ((C1TabControl)s).UpdateVisualState()));
        public static readonly DependencyProperty TabItemCloseProperty = DependencyProperty.Register("TabItemClose", typeof(C1TabItemCloseOptions), typeof(C1TabControl), new PropertyMetadata(C1TabItemCloseOptions.None, (s, e) => ((C1TabControl)s).UpdateVisualState()));
        public static readonly DependencyProperty TabItemShapeProperty = DependencyProperty.Register("TabItemShape", typeof(C1TabItemShape), typeof(C1TabControl), new PropertyMetadata(C1TabItemShape.Rectangle));
        public static readonly DependencyProperty CanUserReorderProperty = DependencyProperty.Register("CanUserReorder", typeof(bool), typeof(C1TabControl), new PropertyMetadata(false));
        public static readonly DependencyProperty TabStripHorizontalAlignmentProperty = DependencyProperty.Register("TabStripHorizontalAlignment", typeof(HorizontalAlignment), typeof(C1TabControl), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty TabStripVerticalAlignmentProperty = DependencyProperty.Register("TabStripVerticalAlignment", typeof(VerticalAlignment), typeof(C1TabControl), new PropertyMetadata(VerticalAlignment.Top));
        public static readonly DependencyProperty TabStripMenuVisibilityProperty = DependencyProperty.Register("TabStripMenuVisibility", typeof(Visibility), typeof(C1TabControl), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty TabStripOverlapProperty = DependencyProperty.Register("TabStripOverlap", typeof(double), typeof(C1TabControl), new PropertyMetadata(0.0, OnTabStripLayoutChanged));
        public static readonly DependencyProperty TabStripOverlapDirectionProperty = DependencyProperty.Register("TabStripOverlapDirection", typeof(C1TabStripOverlapDirection), typeof(C1TabControl), new PropertyMetadata(C1TabStripOverlapDirection.Right, OnTabStripLayoutChanged));

        private ButtonBase _elementCloseButton;
        private ButtonBase _elementMenuButton;

        // the panel of the tab strip (a dock pane shows it in its own header or a sliding strip)
        internal Panel _elementTabPanel;

        public C1TabControl()
        {
            DefaultStyleKey = typeof(C1TabControl);
            SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == this)
                {
                    UpdateSelectedContent();
                    UpdateVisualState();
                }
            };
            ItemContainerGenerator.StatusChanged += (s, e) =>
            {
                if (ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    if (SelectedIndex < 0 && Items.Count > 0)
                    {
                        SelectedIndex = 0;
                    }
                    UpdateSelectedContent();
                }
            };
        }

        /// <summary>
        /// Occurs before a tab closes; a handler may cancel.
        /// </summary>
        public event EventHandler<CancelSourceEventArgs> TabItemClosing;

        /// <summary>
        /// Occurs when a tab has closed; <see cref="SourcedEventArgs.Source"/> is the tab.
        /// </summary>
        public event EventHandler<SourcedEventArgs> TabItemClosed;

        #region properties

        /// <summary>
        /// Gets or sets the side on which the tab strip shows.
        /// </summary>
        public Dock TabStripPlacement
        {
            get { return (Dock)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }

        /// <summary>
        /// Gets the content of the selected tab.
        /// </summary>
        public object SelectedContent
        {
            get { return GetValue(SelectedContentProperty); }
        }

        /// <summary>
        /// Gets the content template of the selected tab.
        /// </summary>
        public DataTemplate SelectedContentTemplate
        {
            get { return (DataTemplate)GetValue(SelectedContentTemplateProperty); }
        }

        /// <summary>
        /// Gets or sets whether the tab strip shows when there is only one tab.
        /// </summary>
        public bool ShowSingleTab
        {
            get { return (bool)GetValue(ShowSingleTabProperty); }
            set { SetValue(ShowSingleTabProperty, value); }
        }

        public C1TabItemCloseOptions TabItemClose
        {
            get { return (C1TabItemCloseOptions)GetValue(TabItemCloseProperty); }
            set { SetValue(TabItemCloseProperty, value); }
        }

        public C1TabItemShape TabItemShape
        {
            get { return (C1TabItemShape)GetValue(TabItemShapeProperty); }
            set { SetValue(TabItemShapeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user drags tabs to reorder them.
        /// </summary>
        public bool CanUserReorder
        {
            get { return (bool)GetValue(CanUserReorderProperty); }
            set { SetValue(CanUserReorderProperty, value); }
        }

        public HorizontalAlignment TabStripHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TabStripHorizontalAlignmentProperty); }
            set { SetValue(TabStripHorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment TabStripVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TabStripVerticalAlignmentProperty); }
            set { SetValue(TabStripVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the button that lists the tabs in a menu.
        /// </summary>
        public Visibility TabStripMenuVisibility
        {
            get { return (Visibility)GetValue(TabStripMenuVisibilityProperty); }
            set { SetValue(TabStripMenuVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets how far neighbouring tabs overlap.
        /// </summary>
        public double TabStripOverlap
        {
            get { return (double)GetValue(TabStripOverlapProperty); }
            set { SetValue(TabStripOverlapProperty, value); }
        }

        public C1TabStripOverlapDirection TabStripOverlapDirection
        {
            get { return (C1TabStripOverlapDirection)GetValue(TabStripOverlapDirectionProperty); }
            set { SetValue(TabStripOverlapDirectionProperty, value); }
        }

        /// <summary>
        /// Gets the side on which the tab strip is shown.
        /// </summary>
        internal virtual Dock ActualTabStripPlacement
        {
            get { return TabStripPlacement; }
        }

        #endregion

        #region items

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new C1TabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is C1TabItem;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (SelectedIndex < 0 && Items.Count > 0)
            {
                SelectedIndex = 0;
            }
            UpdateSelectedContent();
            UpdateVisualState();
        }

        // shows the content of the selected tab in the content area
        internal void UpdateSelectedContent()
        {
            var tab = SelectedIndex < 0 ? null : ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as C1TabItem;
            SetValue(SelectedContentPropertyKey, tab != null ? tab.Content : SelectedItem);
            SetValue(SelectedContentTemplatePropertyKey, tab != null ? tab.ContentTemplate : null);
        }

        /// <summary>
        /// Gets the index of the item that a tab shows.
        /// </summary>
        internal int IndexFromTabItem(C1TabItem tabItem)
        {
            if (tabItem == null)
            {
                return -1;
            }
            int index = ItemContainerGenerator.IndexFromContainer(tabItem);
            return index >= 0 ? index : Items.IndexOf(tabItem);
        }

        /// <summary>
        /// Closes the tab at an index, unless a handler of <see cref="TabItemClosing"/> cancels.
        /// </summary>
        internal virtual void OnTabItemClosing(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return;
            }
            var item = Items[index];
            var tab = ItemContainerGenerator.ContainerFromIndex(index) ?? item;
            var args = new CancelSourceEventArgs { Source = tab };
            if (TabItemClosing != null)
            {
                TabItemClosing(this, args);
            }
            if (args.Cancel)
            {
                return;
            }
            if (ItemsSource == null)
            {
                Items.RemoveAt(index);
            }
            else
            {
                var list = ItemsSource as System.Collections.IList;
                if (list != null && !list.IsReadOnly && !list.IsFixedSize)
                {
                    list.Remove(item);
                }
            }
            if (TabItemClosed != null)
            {
                TabItemClosed(this, new SourcedEventArgs { Source = tab });
            }
        }

        /// <summary>
        /// Moves the tab at an index to another index.
        /// </summary>
        internal void MoveItem(int from, int to)
        {
            if (ItemsSource != null || from == to || from < 0 || to < 0 || from >= Items.Count || to >= Items.Count)
            {
                return;
            }
            var item = Items[from];
            bool selected = SelectedIndex == from;
            Items.RemoveAt(from);
            Items.Insert(to, item);
            if (selected)
            {
                SelectedIndex = to;
            }
        }

        #endregion

        #region template and states

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementCloseButton = GetTemplateChild(CloseButtonElementName) as ButtonBase;
            _elementMenuButton = GetTemplateChild(MenuButtonElementName) as ButtonBase;
            _elementTabPanel = GetTemplateChild(TabPanelElementName) as Panel;
            if (_elementCloseButton != null)
            {
                _elementCloseButton.Click += (s, e) => OnTabItemClosing(SelectedIndex);
            }
            if (_elementMenuButton != null)
            {
                _elementMenuButton.Click += (s, e) => ShowTabMenu();
            }
            UpdateVisualState();
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TabControl)) ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Shows or hides the tab strip and the close buttons as the properties say.
        /// </summary>
        internal virtual void UpdateVisualState()
        {
            var panel = GetTemplateChild(TabPanelElementName) as UIElement;
            if (panel != null)
            {
                panel.Visibility = ShowSingleTab || Items.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            }
            if (_elementCloseButton != null)
            {
                _elementCloseButton.Visibility = TabItemClose == C1TabItemCloseOptions.GlobalClose ? Visibility.Visible : Visibility.Collapsed;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                var tab = ItemContainerGenerator.ContainerFromIndex(i) as C1TabItem;
                if (tab != null)
                {
                    tab.UpdateVisualState();
                }
            }
        }

        private void ShowTabMenu()
        {
            var menu = new ContextMenu { PlacementTarget = _elementMenuButton, Placement = PlacementMode.Bottom };
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                var tab = ItemContainerGenerator.ContainerFromIndex(i) as HeaderedContentControl;
                var entry = new MenuItem { Header = tab != null ? tab.Header : Items[i], IsChecked = i == SelectedIndex };
                entry.Click += (s, e) => SelectedIndex = index;
                menu.Items.Add(entry);
            }
            menu.IsOpen = true;
        }

        private static void OnTabStripLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = ((C1TabControl)d).GetTemplateChild(TabPanelElementName) as UIElement;
            if (panel != null)
            {
                panel.InvalidateMeasure();
            }
        }

        #endregion
    }

    /// <summary>
    /// Data of an event about an object that a handler may cancel.
    /// </summary>
    public class CancelSourceEventArgs : SourcedEventArgs
    {
        public bool Cancel { get; set; }
    }
}
