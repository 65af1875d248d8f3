using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace FennoRa.Toolbar
{
	/// <summary>
    /// The C1ToolbarStrip control contains a set of commands; it allows the children items to move 
    /// into an overflow area when the parent control is constrained.
	/// </summary>
    public class C1ToolbarStrip : ItemsControl
    {
        #region Fields
        /// <summary>
        /// Identifies the Overflow dependency property.
        /// </summary>
        public static readonly DependencyProperty OverflowProperty = DependencyProperty.Register(
            "Overflow", typeof(ToolbarOverflow), 
            typeof(C1ToolbarStrip), new PropertyMetadata(ToolbarOverflow.Panel, OnOverflowChanged));

        /// <summary>
        /// Identifies the OverflowPanel dependency property.
        /// </summary>
        public static readonly DependencyProperty OverflowPanelProperty = DependencyProperty.Register(
            "OverflowPanel", typeof(DataTemplate), typeof(C1ToolbarStrip), new PropertyMetadata(null, OnOverflowPanelChanged));

        /// <summary>
        /// Identifies the Orientation dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(C1ToolbarStrip), new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        /// <summary>
        /// Identifies the MouseOverBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
            "MouseOverBrush", typeof(Brush), typeof(C1ToolbarStrip), null);

        /// <summary>
        /// Identifies the PressedBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
            "PressedBrush", typeof(Brush), typeof(C1ToolbarStrip), null);

		/// <summary>
        /// Identifies the ButtonBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register(
			"ButtonBackground", typeof(Brush), typeof(C1ToolbarStrip), null);

		/// <summary>
        /// Identifies the ButtonForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register(
			"ButtonForeground", typeof(Brush), typeof(C1ToolbarStrip), null);

        /// <summary>
        /// Identifies the FocusBrush dependency property.
        /// </summary>
		public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register(
			"FocusBrush", typeof(Brush), typeof(C1ToolbarStrip), null);
        
        // Store a reference to the panel that is used in the ToolbarOverflow
        private Panel overflowPanel;
        // Store a reference to the C1ContextMenu which will be used by the ToolbarOverflow
        private C1ContextMenu menu;
        // Store a reference to the C1ToolbarDropDown which represents the ToolbarOverflow
        private C1ToolbarDropDown overflow;
        private Grid root;
        Size ddsize = new Size();
        private bool isMenuOpen = false;

        // list of items that are too wide to fit in the parent available space; 
        // these items will be put in the ToolbarOverflow
        private List<object> overItems = new List<object>(); 
        #endregion

        #region ctor
        /// <summary>
        /// Initializes a new instance of the C1ToolbarStrip class.
        /// </summary>
        public C1ToolbarStrip()
        {
            DefaultStyleKey = typeof(C1ToolbarStrip);
            SetCustomDefaultValues();
        }
        #endregion

        #region public
        /// <summary>
        /// Gets or sets a value indicating whether the toolbar strip supports the toolbar overflow area.
        /// </summary>
        public ToolbarOverflow Overflow
        {
            get { return (ToolbarOverflow)GetValue(OverflowProperty); }
            set { SetValue(OverflowProperty, value); }
        }

        /// <summary>
        /// Gets or sets a DataTemplate containing the overflow area
        /// for the Overflow property value ToolbarOverflow.Panel.
        /// </summary>
        public DataTemplate OverflowPanel
        {
            get { return (DataTemplate)GetValue(OverflowPanelProperty); }
            set { SetValue(OverflowPanelProperty, value); }
        }

        /// <summary>
        /// Gets or sets an Orientation value that indicates whether the 
        /// C1ToolbarStrip should be horizontal or vertical.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Occurs when an item (passed as the sender) is moved into the overflow area.
        /// </summary>
        public event EventHandler OverflowItemAdded;

        /// <summary>
        /// Occurs when an item (passed as the sender) is moved out of the overflow area.
        /// </summary>
        public event EventHandler OverflowItemRemoved;

        // The list of items in the C1ContextMenu associated with the ToolbarOverflow
        ObservableCollection<object> _menuItems;
        /// <summary>
        /// Gets a list of items in the C1ContextMenu associated
        /// with the toolbar overflow and available when the Overflow
        /// property value is ToolbarOverflow.Menu.
        /// </summary>
        public ObservableCollection<object> OverflowMenuItems
        {
            get
            {
                if (_menuItems == null)
                {
                    _menuItems = new ObservableCollection<object>();
                }

                return _menuItems;
            }
        }
        #endregion

        #region API overrides
        /// <summary>
        /// Update the appearance of the C1ToolbarStrip. 
        /// Attach events to parts and handle the "Opened" and "Closed" events of the 
        /// ToolbarOverflow's C1ContextMenu, if the ToolbarOverflow is supported.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Initialize the resources for the overflow area and clear the controls before measuring them:
            if (overflowPanel != null)
                overflowPanel.Children.Clear();

            if (root != null )
                root.Children.Clear();


            if (overItems != null && overItems.Count > 0)
            {
                foreach (var obj in overItems)
                {
                    try
                    {
                        UIElement child = obj as UIElement;
                        if (child != null)
                        {
                            var parent = VisualTreeHelper.GetParent(child) as Panel;
                            if (parent != null && parent.Children.Contains(child))
                            {
                                parent.Children.Remove(child);
                            }
                        }
                    }
                    catch { }
                }
            }

            overflow = GetTemplateChild("overflow") as C1ToolbarDropDown;
            menu = GetTemplateChild("menu") as C1ContextMenu;

            root = GetTemplateChild("root") as Grid;
            if (menu != null)
            {
                menu.Opened += (s, e) =>
                {
                    isMenuOpen = true;

                };
                // Closing the menu also closes the drop-down, so the two never show different open
                // states.
                menu.Closed += (s, e) =>
                {
                    menu.DetectBoundaries = false;
                    isMenuOpen = false;
                    overflow.IsDropDownOpen = false;

                };
              
            }

            if (overflow != null) //put toolbarDropDown or panel in Overflow
            {
                overflow.IsDropDownOpenChanged += (s, e) =>
                    {
                        
                        if (overflow.IsDropDownOpen)
                        {
                            switch (Overflow) //depending on Overflow type add either to Panel or Menu
                            {
                                case ToolbarOverflow.Menu:
                                    
                                    // In Menu mode the drop-down's own popup is made invisible and
                                    // zero-width. This lets the context menu stand in for it while
                                    // the drop-down still counts as open.
                                    if (overflow.popup != null && overflow.popup.Child != null)
                                    {
                                        overflow.popup.Child.Opacity = 0;
                                        overflow.popup.Width = 0;
                                    }

                                    if (menu.Items.Count > 0)
                                    {
                                        var root = Application.Current.RootVisual();
                                        var point = overflow.TransformToVisual(root).Transform(new Point());
                                        menu.DetectBoundaries = true;
                                        // The menu opens at the drop-down's bottom-right corner,
                                        // given in RootVisual coordinates. DetectBoundaries is on
                                        // only while the menu is shown this way.
                                        menu.Show(null, new Point(point.X + overflow.ActualWidth, point.Y + overflow.ActualHeight));
                                       

                                    }
                                    else
                                        overflow.IsDropDownOpen = false;

                                    break;

                                case ToolbarOverflow.Panel:
                                    // Undo the Menu-mode hiding in case Overflow was switched
                                    // while the popup existed.
                                    if (overflow.popup != null && overflow.popup.Child != null)
                                    {
                                        overflow.popup.Child.Opacity = 1;
                                        overflow.popup.ClearValue(FrameworkElement.WidthProperty);
                                    }

                                    var view = Application.Current.RootVisual() as FrameworkElement;
                                    // The panel is kept 10 pixels narrower than the root visual so
                                    // the popup stays inside the application area. This assumes
                                    // RootVisual is a FrameworkElement.
                                    var width = view.ActualWidth - 10;
                                    if (overflowPanel != null)
                                        overflowPanel.MaxWidth = width;

                                    break;
                            }
                        }
                    };
            }
        }

        /// <summary>
        /// Computes the desired size of C1ToolbarStrip.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child
        /// elements. This size can inform the C1ToolbarStrip of how big its children can be.</param>
        /// <returns>The desired size of the C1ToolbarStrip.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Before the template is applied there is no drop-down, so the strip takes all the
            // available space.
            if (overflow == null)
                return availableSize;

            
            // Close the drop-down before the overflow set is rebuilt, so an open popup never shows
            // a panel that is being cleared and refilled.
            overflow.IsDropDownOpen = false;

            ToolbarOverflow overflowType = Overflow;
            // A strip hosted directly in a C1ToolbarGroup never overflows, whatever Overflow is
            // set to.
            if (Parent is C1ToolbarGroup) //no overflow in toolbarGroup
                overflowType = ToolbarOverflow.None;

            // Close an open overflow menu because its contents are about to change.
            if (isMenuOpen && menu != null)
                menu.Hide();


            //measure the overflow control only one in the begining
            if (ddsize.Width == 0 && ddsize.Height == 0) //ddsize is zero only in the beginning
            {
                overflow.Measure(availableSize);
                ddsize = overflow.DesiredSize;
            }

            //make sure toolbarDropDown size matches the content size
            if (overflow.ActualWidth > ddsize.Width)
            {
                ddsize.Width = overflow.ActualWidth;
            }

            if (overflow.ActualHeight > ddsize.Height)
            {
                ddsize.Height = overflow.ActualHeight;
            }

            // Clear the overflow panel
            if (overflowPanel != null)
            {
                // Empty each wrapper Grid first, so the items it held lose their parent and can go
                // back into their strip containers.
                foreach (UIElement child in overflowPanel.Children)
                {
                    Grid g = child as Grid;
                    if (g != null)
                        g.Children.Clear();
                }
                overflowPanel.Children.Clear();
            }

            // Keep the previous overflow set so that only the items whose overflow membership
            // changed raise an event.
            List<object> old = new List<object>(); // old items that don't have item over space
            old.AddRange(overItems);
            overItems.Clear();

            // Set the Orientation for the StackPanel
            StackPanel panel = GetItemsPanel();
            if (panel != null)
                panel.Orientation = Orientation;

            bool isVertical = Orientation == Orientation.Vertical;
            Size original = availableSize;
            // The base pass creates the containers. Its size sets the minimum size across the
            // layout axis.
            Size measured = base.MeasureOverride(availableSize);// desired size of the C1ToolbarStrip
        
            double width = base.Padding.Left + base.Padding.Right;
            double height = base.Padding.Top + base.Padding.Bottom;
            // minWidth starts at the base measured width. minHeight starts at zero and is raised
            // to the tallest item that stays in the strip.
            double minHeight = 0, minWidth = measured.Width;
            int count = base.Items.Count;
            for (int i = 0; i < count; i++)
            {
                var item = base.Items[i]; // item is the item in the Items or ItemsSource collections
                C1ToolbarStripItem cont = this.ItemContainerGenerator.ContainerFromItem(item) as C1ToolbarStripItem;// cont is the actual UI presented in C1ToolbarStrip
                if (cont != null)
                {
                    cont.SetOrientation(Orientation);
                    cont.Visibility = Visibility.Visible;

                    UIElement element = item as UIElement;
                    if (element != null)
                    {
                        // The container follows the wrapped element's own Visibility, so an item
                        // hidden by its owner stays hidden in the strip. This replaces the Visible
                        // value set just above.
                        cont.SetBinding(UIElement.VisibilityProperty, new Binding("Visibility") { Source = element });
                    }

                    // determine the state of the item based on orientation
                    string state = "None";
                    if (IsToolStripControl(item))
                    {
                        // Runs of adjacent toolbar controls get grouped visual states. An item is
                        // First when no toolbar control comes before it and Last when none comes
                        // after it. A single item on its own is Alone, and non-toolbar items stay
                        // None.
                        bool first = i == 0 || (i > 0 && !IsToolStripControl(base.Items[i - 1]));
                        bool last = i == count - 1 || (i < count - 1 && !IsToolStripControl(base.Items[i + 1]));
                        if (first && last)
                            state = "Alone";
                        else if (first)
                            state = "First";
                        else if (last)
                            state = "Last";
                        else
                            state = "Middle";
                    }

                    // Go to the state of the item that corresponds with its position
                    VisualStateManager.GoToState(cont, state, false);

                    // set the child and measure with infinite space
                    if (item != null && cont != null)
                    {
                        cont.SetOrientation(Orientation);

                        // Put the item back into its container in case an earlier pass moved it
                        // into the overflow panel.
                        if (cont != item && cont.Content != item)
                            cont.Content = item;

                        cont.Measure(availableSize);
                        Size ds = cont.DesiredSize;

                        if (isVertical)
                            height += ds.Height;

                        else
                            width += ds.Width;

                        // set the child and measure with the remaining space
                        bool hasOverflow = overItems.Count > 0 || overflow.Visibility == Visibility.Visible;
                        // An item counts as too big once the running total reaches the available
                        // length, and the drop-down's size is reserved only after overflow has
                        // started. For example, with 200 available, a 30-wide drop-down and items
                        // 60 wide each, the third item brings the total to 180 and stays; the
                        // fourth brings it to 240 plus 30 and goes to the overflow. Once overflow
                        // has started, every later item reserves the drop-down's size too. The
                        // test uses >=, so an item that exactly fills the space also overflows.
                        bool tooBig = isVertical ? (height + (hasOverflow ? ddsize.Height : 0.0)) >= original.Height : (width + (hasOverflow ? ddsize.Width : 0.0)) >= original.Width;

                        // With overflow off (also inside a C1ToolbarGroup), nothing is hidden and
                        // the desired size can exceed the available size. An item that is its own
                        // container cannot leave the strip's panel, so it stays in the strip too.
                        if (overflowType != ToolbarOverflow.None && tooBig && cont != item)
                        {
                            // Take the item's size back out so the later items and the final size
                            // only count what stays visible in the strip.
                            if (isVertical) height -= ds.Height; else width -= ds.Width;

                            cont.Visibility = Visibility.Collapsed;

                            // Detach the item from its container so it can be re-parented into the
                            // overflow Grid below. A UIElement can have only one parent.
                            cont.Content = null;

                            if (overflowPanel != null)
                            {
                                // the background of the SpannedButton and the actual UI control must match
                                // hence we need a container that will hold both the actual image of the button as well
                                // as the transparent measuring control
                                Grid g = new Grid();

                                if (item is UIElement)
                                {
                                    // Adding can throw if the element still has a parent or the
                                    // visual tree is locked. The item is then left out of the
                                    // panel but still counts as overflowed.
                                    try
                                    {
                                        g.Children.Add(item as UIElement);
                                    }
                                    catch { }//the item is either already in the visual tree or the VT is locked 
                                }
                                else
                                {
                                    g.Children.Add(new ContentPresenter() { Content = item });
                                }

                                // the transparent item
                                C1ToolbarStripItem transp = new C1ToolbarStripItem();

                                // A separator keeps its natural size so it can follow the overflow
                                // panel's layout. Other items are given the exact size they
                                // measured in the strip.
                                if (!(item is C1Separator))
                                {
                                    transp.Width = ds.Width;
                                    transp.Height = ds.Height;
                                }

                                g.Children.Add(transp);
                                overflowPanel.Children.Add(g);
                                // The placeholder gets the same First/Middle/Last/Alone state as
                                // the strip item, so its background matches.
                                transp.InitialState = state;// copy the same state to the transparent item so that it looks just like the original one
                            }

                            overItems.Add(item);
                        }
                        else if (isVertical)
                        {
                            minWidth = Math.Max(minWidth, ds.Width);
                        }
                        else
                        {
                            minHeight = Math.Max(minHeight, ds.Height);
                        }
                    }
                }
                else if (item is UIElement)
                {
                    // An item without a generated container adds both its width and its height,
                    // whatever the orientation.
                    UIElement uie = item as UIElement;
                    uie.Measure(availableSize);
                    width += uie.DesiredSize.Width;
                    height += uie.DesiredSize.Height;
                }
            }


            //fire Overflow events
            for (int i = count - 1; i >= 0; i--)
            {
                var item = Items[i];
                if (old.Contains(item) && !overItems.Contains(item))
                    FireOverflowItemRemoved(item, EventArgs.Empty);
                else if (!old.Contains(item) && overItems.Contains(item))
                    FireOverflowItemAdded(item, EventArgs.Empty);
            }

            // Fill the content property of the ToolbarDropDown
            if (overItems.Count > 0)
            {
                // In Menu mode the drop-down has no content. It only serves as the anchor and
                // toggle for the context menu.
                if (overflowType == ToolbarOverflow.Panel)
                    overflow.Content = overflowPanel;
                else
                    overflow.Content = null;

                // In Menu mode with no OverflowMenuItems the drop-down is hidden, even though
                // items overflowed. Those items then stay collapsed with no way to reach them.
                if (!UpadateMenu() && overflowType == ToolbarOverflow.Menu)
                    overflow.Visibility = Visibility.Collapsed;
                else
                    overflow.Visibility = Visibility.Visible;
            }
            
            else
                overflow.Visibility = Visibility.Collapsed;


            // Along the layout axis the size is the sum of the visible items plus padding plus the
            // drop-down. Across it, the size is the largest visible item, but never less than the
            // base measured size.
            if (isVertical)
            {
                if (overflow.Visibility == Visibility.Visible)
                    height += ddsize.Height;

                original.Height = height;
                original.Width = Math.Max(minWidth, measured.Width);
            }
            else
            {
                if (overflow.Visibility == Visibility.Visible)
                    width += ddsize.Width;

                original.Width = width;
                original.Height = Math.Max(minHeight, measured.Height);
            }
            
            return original;
        }

        /// <summary>
        /// Arranges the child elements of the C1ToolbarStrip.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that the C1ToolbarStrip should use to arrange its child elements.</param>
        /// <returns>An actual Size that represents the amount of space that was used by the C1ToolbarStrip.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The strip always reports the full final size as used.
            base.ArrangeOverride(finalSize);

            return finalSize;
        }

        /// <summary>
        /// Creates or identifies a C1ToolbarStripItem element, which is used to wrap each items in Items collection.
        /// </summary>
        /// <returns>A C1ToolbarStripItem element.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // New containers get the current Orientation at once. Later changes are pushed again
            // in MeasureOverride.
            C1ToolbarStripItem item = new C1ToolbarStripItem();
            item.SetOrientation(Orientation);
            return item;
        }

        /// <summary>
        /// Determines if the specified item is (or is eligible to be) its own container.
        /// </summary>
        /// <param name="item">The item to check.</param>
        /// <returns>
        /// true if the item is (or is eligible to be) its own container; otherwise, false.
        /// </returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Toolbar strip items and separators are used as they are. Anything else is wrapped in
            // a C1ToolbarStripItem.
            return item is C1ToolbarStripItem || item is C1Separator;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            C1ToolbarStripItem cont = element as C1ToolbarStripItem;
            if (cont != null)
            {
                if (cont != item) // items will be wrapped in C1ToolbarStripItems
                    cont.Content = item;

                // set the items colors
                cont.SetBinding(Control.BackgroundProperty, this, ts => ts.ButtonBackground);
                cont.SetBinding(Control.ForegroundProperty, this, ts => ts.ButtonForeground);
                cont.SetBinding(Control.BorderBrushProperty, this, ts => ts.BorderBrush);
                cont.SetBinding(C1ToolbarStripItem.MouseOverBrushProperty, this, ts => ts.MouseOverBrush);
                cont.SetBinding(C1ToolbarStripItem.PressedBrushProperty, this, ts => ts.PressedBrush);
                cont.SetBinding(C1ToolbarStripItem.FocusBrushProperty, this, ts => ts.FocusBrush);

                var mybutton = item as C1ToolbarButton;
                if (mybutton != null)
                {
                    mybutton.SetBinding(Control.BackgroundProperty, this, ts => ts.ButtonBackground);
                    mybutton.SetBinding(Control.ForegroundProperty, this, ts => ts.ButtonForeground);
                    mybutton.SetBinding(Control.BorderBrushProperty, this, ts => ts.BorderBrush);
                    mybutton.SetBinding(C1ToolbarButton.MouseOverBrushProperty, this, ts => ts.MouseOverBrush);
                    mybutton.SetBinding(C1ToolbarButton.PressedBrushProperty, this, ts => ts.PressedBrush);
                }

                var toggleButton = item as C1ToolbarToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.SetBinding(Control.BackgroundProperty, this, ts => ts.ButtonBackground);
                    toggleButton.SetBinding(Control.ForegroundProperty, this, ts => ts.ButtonForeground);
                    toggleButton.SetBinding(Control.BorderBrushProperty, this, ts => ts.BorderBrush);
                    toggleButton.SetBinding(C1ToolbarToggleButton.MouseOverBrushProperty, this, ts => ts.MouseOverBrush);
                    toggleButton.SetBinding(C1ToolbarToggleButton.PressedBrushProperty, this, ts => ts.PressedBrush);
                }
                

                var dropdown = item as C1ToolbarDropDown;
                if (dropdown != null)
                {
                    dropdown.SetBinding(Control.BackgroundProperty, this, ts => ts.ButtonBackground);
                    dropdown.SetBinding(Control.ForegroundProperty, this, ts => ts.ButtonForeground);
                    dropdown.SetBinding(Control.BorderBrushProperty, this, ts => ts.BorderBrush);
                    dropdown.SetBinding(C1ToolbarDropDown.MouseOverBrushProperty, this, ts => ts.MouseOverBrush);
                    dropdown.SetBinding(C1ToolbarDropDown.PressedBrushProperty, this, ts => ts.PressedBrush);
                }
            }
            C1Separator separator = element as C1Separator;
            if (separator != null)
            {
                // The separator runs across the strip, so its orientation is the opposite of the
                // strip's: a horizontal strip gets vertical separators.
                separator.SetBinding(C1Separator.OrientationProperty, new Binding() { Converter = CustomConverter.Create((value, type, parameter, culture) => (Orientation)value == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal) }.From(this, x => x.Orientation)); 
                separator.SetBinding(Control.BackgroundProperty, this, ts => ts.Background);
            } 
        }
        #endregion

        #region private
        // Fills the C1ContextMenu of ToolbarOverflow
        private bool UpadateMenu()
        {
            if (menu != null)
            {
                menu.Items.Clear();

                // The count is read once before the loop. Items added to OverflowMenuItems while
                // copying are not picked up.
                for (int i = OverflowMenuItems.Count, j = 0; j < i; j++)
                {
                    menu.Items.Add(OverflowMenuItems[j]);
                }
            }

            return menu != null && menu.Items.Count > 0;
        }

        /// <summary>
        /// The menu item's Tag holds the original control. Toolbar controls are clicked directly,
        /// and plain buttons and toggle buttons are driven through their automation peers so their
        /// normal click and toggle logic runs.
        /// </summary>
        private void mi_Click(object sender, SourcedEventArgs e)
        {
            C1MenuItem _sender = (C1MenuItem)sender;
            sender = _sender.Tag;

            var item = sender as IC1ToolbarControl;
            if (item != null)
            {
                item.FireClick();
                return;
            }

            var button = sender as Button;
            if (button != null)
            {
                var buttonPeer = new ButtonAutomationPeer(button);
                var invokeProvider = buttonPeer.GetPattern(PatternInterface.Invoke) 
                                as IInvokeProvider;
                invokeProvider.Invoke();
                return;
            }

            var toggleButton = sender as ToggleButton;
            if (toggleButton != null)
            {
                var toggleButtonPeer = new ToggleButtonAutomationPeer(toggleButton);
                var toggleProvider = toggleButtonPeer.GetPattern(PatternInterface.Toggle) 
                                as IToggleProvider;
                toggleProvider.Toggle();
            }
        }

 

        /// <summary>
        /// Copies the image from the content, if available.
        /// </summary>
        private Image GetImage(object content)
        {
            Image img = content as Image;

            if (img != null)
            {
                img = new Image()
                {
                    Source = img.Source,
                    Stretch = Stretch.None,
                    HorizontalAlignment = HorizontalAlignment.Center
                };
            }
            return img;
        }

        /// <summary>
        /// Returns the first visual child of the "ip" presenter if it is a StackPanel. Before the
        /// template is applied, or with any other panel, the result is null and orientation is not
        /// pushed to the panel.
        /// </summary>
        private StackPanel GetItemsPanel()
        {
            var pres = GetTemplateChild("ip") as ItemsPresenter;

            if (pres != null && VisualTreeHelper.GetChildrenCount(pres) > 0 )
            {
                    var panel = VisualTreeHelper.GetChild(pres, 0) as StackPanel;
                    if (panel != null)
                    {
                        return panel;
                    }
            }

                return null;
        }

      /// <summary>
      /// Get the Text corresponding to the object.
      /// </summary>
      /// <param name="content">The object to determine the Text from. A null object returns null.</param>
      /// <returns>The Text of the object.</returns>
        private string GetContent(object content)
        {
            if (content != null)
            {
                return content.ToString();
            }
            return null;
        }

        private bool IsToolStripControl(object obj)
        {
            return obj is IC1ToolbarControl;
        }

        private void FireOverflowItemAdded(object sender, EventArgs args)
        {
            if (OverflowItemAdded != null)
                OverflowItemAdded(sender, args);
        }

        private void FireOverflowItemRemoved(object sender, EventArgs args)
        {
            if (OverflowItemRemoved != null)
                OverflowItemRemoved(sender, args);
        }
        #endregion

        #region Custom default values
        // Setup custom default values for the properties in this class
        private void SetCustomDefaultValues()
        {
            // Overflow panel
            overflowPanel = new StackPanel() { Orientation = Orientation.Horizontal };

            //mark as trial
            C1Toolbar.LicenseHelper(typeof(C1ToolbarStrip), this);
        }
        #endregion

        #region Property change callbacks
        private static void OnOverflowChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1ToolbarStrip strip = (C1ToolbarStrip)sender;
            // A new overflow mode changes which items fit, so layout is run again.
            strip.InvalidateMeasure();
        }

        private static void OnOverflowPanelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Clear the old panel so its overflowed elements lose their parent before the panel is
            // replaced.
            C1ToolbarStrip strip = (C1ToolbarStrip)sender;
            if (strip.overflowPanel != null)
                strip.overflowPanel.Children.Clear();

            strip.overflowPanel = null;
            DataTemplate template = args.NewValue as DataTemplate;
            if (template != null)
            {
                // A null template, or one whose root is not a Panel, leaves no overflow panel.
                // Items still overflow and are collapsed, but nothing shows them.
                strip.overflowPanel = template.LoadContent() as Panel;
            }
            strip.InvalidateMeasure();
        }
     
        private static void OnOrientationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            C1ToolbarStrip strip = (C1ToolbarStrip)sender;
            bool vert = strip.Orientation == Orientation.Vertical;

            if (strip.overflow != null)
            {
                // Row and column placement
                if (vert)
                {
                    Grid.SetRow(strip.overflow, 1);
                    Grid.SetColumn(strip.overflow, 0);
                    strip.overflow.VerticalAlignment = VerticalAlignment.Bottom;
                    strip.overflow.ClearValue(FrameworkElement.HorizontalAlignmentProperty);
                }
                else
                {
                    Grid.SetRow(strip.overflow, 0);
                    Grid.SetColumn(strip.overflow, 1);
                    strip.overflow.HorizontalAlignment = HorizontalAlignment.Right;
                    strip.overflow.ClearValue(FrameworkElement.VerticalAlignmentProperty);
                }
            }

            strip.InvalidateMeasure();
        }
        #endregion

        #region Dependency Properties Convenience Wrappers
        /// <summary>
        /// Gets or sets the brush that will be used when the cursor hovers over the C1ToolbarStrip.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush to be used when the left mouse button is down.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background brush applied to the buttons of the C1ToolbarStrip.
        /// </summary>
        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the forground brush applied to the buttons of the C1ToolbarStrip.
        /// </summary>
        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush applied to focused items of the C1ToolbarStrip.
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }
        #endregion
    }
}
