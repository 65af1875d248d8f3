namespace FennoRa.Docking
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Controls;
	using System.Windows.Automation;
	using System.Windows.Automation.Peers;
	using System.Windows.Media.Animation;
	using System.Linq.Expressions;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Globalization;


	/// <summary>
	/// Represents a <see cref="C1TabControl"/> that is deemed to be a part of the docking layout,
	/// supporting docking, sliding, floating and hiding behavior.
	/// </summary>
	[TemplatePart(Name = C1DockTabControl.TabPanelPresenterElementName, Type = typeof(System.Windows.Controls.ContentPresenter))]
	[TemplatePart(Name = C1DockTabControl.DockedMenuItemElementName, Type = typeof(C1MenuItem))]
	[TemplatePart(Name = C1DockTabControl.SlidingMenuItemElementName, Type = typeof(C1MenuItem))]
	[TemplatePart(Name = C1DockTabControl.FloatingMenuItemElementName, Type = typeof(C1MenuItem))]
	[TemplatePart(Name = C1DockTabControl.HiddenMenuItemElementName, Type = typeof(C1MenuItem))]
	[TemplatePart(Name = C1DockTabControl.DockedButtonElementName, Type = typeof(System.Windows.Controls.Button))]
	[TemplatePart(Name = C1DockTabControl.SlidingButtonElementName, Type = typeof(System.Windows.Controls.Button))]
	[TemplatePart(Name = C1DockTabControl.FloatingButtonElementName, Type = typeof(System.Windows.Controls.Button))]
	[TemplatePart(Name = C1DockTabControl.HiddenButtonElementName, Type = typeof(System.Windows.Controls.Button))]
	[TemplatePart(Name = C1DockTabControl.PickerElementName, Type = typeof(C1DockPicker))]
	[TemplatePart(Name = C1DockTabControl.PreviewElementName, Type = typeof(C1DockPreview))]
	[TemplatePart(Name = C1DockTabControl.StackPanelButtonsElementName, Type = typeof(System.Windows.FrameworkElement))]
	[StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(C1DockTabItem))]
	[TemplateVisualState(Name = "DockModeDocked", GroupName = "DockModeStates")]
	[TemplateVisualState(Name = "DockModeSliding", GroupName = "DockModeStates")]
	[TemplateVisualState(Name = "DockModeFloating", GroupName = "DockModeStates")]
	public class C1DockTabControl : C1TabControl
	{
		// Private shadow of the Style property, kept in sync by a binding set in
		// SetCustomDefaultValues. Any change of Style, whatever its source, reaches this callback.
		private static readonly DependencyProperty StyleShadowProperty = DependencyProperty.Register("StyleShadow", typeof(Style), typeof(C1DockTabControl), new PropertyMetadata(
			delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
			{
				// Clearing the flag records that the current style no longer comes from the dock
				// control, so the next assignment from the dock control can tell a user-set style
				// from its own.
				C1DockTabControl tc = (C1DockTabControl)s;
				tc.IsStyleSetFromDockControl = false;	
			}));

		/// <summary>
		/// Identifies the <see cref="Dock"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
			"Dock",
			typeof(Dock),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					// The splitter's orientation follows the docking side, so it must be refreshed
					// before the panels are invalidated and laid out again.
					C1DockTabControl tc = (C1DockTabControl)s;
					tc.Splitter.Orientation = tc.Dock.GetOrientation();
					tc.UpdateVisualState();
					C1DockControl.InvalidatePanels(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="DockMinWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockMinWidthProperty = DependencyProperty.Register(
			"DockMinWidth",
			typeof(double),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				0d,
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="DockMinHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockMinHeightProperty = DependencyProperty.Register(
			"DockMinHeight",
			typeof(double),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				0d,
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="DockWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockWidthProperty = DependencyProperty.Register(
			"DockWidth",
			typeof(double),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				200d,
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="DockHeight"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockHeightProperty = DependencyProperty.Register(
			"DockHeight",
			typeof(double),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				200d,
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="HorizontalFill"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HorizontalFillProperty = DependencyProperty.Register(
			"HorizontalFill",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="VerticalFill"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalFillProperty = DependencyProperty.Register(
			"VerticalFill",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					C1DockTabControl tc = (C1DockTabControl)s;
					C1DockControl.InvalidateLength(tc);
				}));

		/// <summary>
		/// Identifies the <see cref="Drag"/> attached property.
		/// </summary>
		public static readonly DependencyProperty DragProperty = DependencyProperty.RegisterAttached(
			"Drag",
			typeof(C1DockTabControl),
			typeof(C1DockTabControl),
			new PropertyMetadata(delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
				{
					// The handler is attached only on a null to non-null change and removed only
					// on a non-null to null change. Moving from one tab control to another leaves
					// the single subscription in place, so the handler is never added twice.
					UIElement element = (UIElement)s;
					if (e.OldValue != null && e.NewValue == null)
					{
						element.MouseLeftButtonDown -= DragSource_MouseLeftButtonDown;
					}
					else if (e.OldValue == null && e.NewValue != null)
					{
						element.MouseLeftButtonDown += DragSource_MouseLeftButtonDown;
					}
				}));

		/// <summary>
		/// Gets the value of the <see cref="Drag"/> attached property.
		/// </summary>
		/// <param name="element">The element from which to read the attached property.</param>
		/// <returns>
		/// The value of the <see cref="Drag"/> attached property.
		/// </returns>
		public static C1DockTabControl GetDrag(UIElement element)
		{
			return (C1DockTabControl)element.GetValue(DragProperty);
		}

		/// <summary>
		/// Sets the value of the <see cref="Drag"/> attached property.
		/// </summary>
		/// <param name="element">The element on which to set the attached property.</param>
		/// <param name="value">The property value to set.</param>
		public static void SetDrag(UIElement element, C1DockTabControl value)
		{
			element.SetValue(DragProperty, value);
		}

		// Reads the attached value at press time rather than capturing it, so the drag always
		// carries the tab control currently assigned to the element.
		private static void DragSource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			UIElement element = (UIElement)sender;
			var dragTabControl = GetDrag(element);
			var data = new DockDragDropData { SourceTabControl = dragTabControl };
			data.DoDragDrop(e);
		}

		/// <summary>
		/// Handles any changes that happen to the collection of items.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// fix to set selected item
			foreach (object item in Items)
			{
				// Only dock tab items take part. Other items in the collection leave the selection
				// alone.
				if (item is C1DockTabItem)
				{
					var dockTabItem = item as C1DockTabItem;
					if (dockTabItem.IsSelected)
					{
						int index = IndexFromTabItem(item as C1TabItem);
						SelectedIndex = index;
					}
				}
			}
			// The base call comes after the selection sync, so base handling already sees the
			// corrected SelectedIndex.
			base.OnItemsChanged(e);
		}

		/// <summary>
		/// Indicates the manner in which the <see cref="C1DockTabControl"/> should be docked.
		/// </summary>
		public Dock Dock
		{
			get
			{
				return (Dock)GetValue(DockProperty);
			}
			set
			{
				SetValue(DockProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the minimum width of this <see cref="C1DockTabControl"/>.
		/// </summary>
		public double DockMinWidth
		{
			get
			{
				return (double)GetValue(DockMinWidthProperty);
			}
			set
			{
				SetValue(DockMinWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the minimum height of this <see cref="C1DockTabControl"/>.
		/// </summary>
		public double DockMinHeight
		{
			get
			{
				return (double)GetValue(DockMinHeightProperty);
			}
			set
			{
				SetValue(DockMinHeightProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the fixed width of this <see cref="C1DockTabControl"/>.
		/// </summary>
		public double DockWidth
		{
			get
			{
				return (double)GetValue(DockWidthProperty);
			}
			set
			{
				SetValue(DockWidthProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the fixed height of this <see cref="C1DockTabControl"/>.
		/// </summary>
		public double DockHeight
		{
			get
			{
				return (double)GetValue(DockHeightProperty);
			}
			set
			{
				SetValue(DockHeightProperty, value);
			}
		}

		/// <summary>
		/// Indicates whether the width of this <see cref="C1DockTabControl"/> fills its parent when docked.
		/// </summary>
		public bool HorizontalFill
		{
			get
			{
				return (bool)GetValue(HorizontalFillProperty);
			}
			set
			{
				SetValue(HorizontalFillProperty, value);
			}
		}

		/// <summary>
		/// Indicates whether the height of this <see cref="C1DockTabControl"/> fills its parent when docked.
		/// </summary>
		public bool VerticalFill
		{
			get
			{
				return (bool)GetValue(VerticalFillProperty);
			}
			set
			{
				SetValue(VerticalFillProperty, value);
			}
		}

		// Leaf nodes for this pane in the horizontal and vertical layout trees used by the dock
		// control.
		internal LeafNode HorizontalNode;
		internal LeafNode VerticalNode;

		internal DockAdapter<ContentPresenter> Adapter;
		internal bool IsStyleSetFromDockControl;

		// Position kept for the floating window of this pane while it is floating.
		internal Point FloatingWindowLocation;

		// Created once in SetCustomDefaultValues and reoriented whenever Dock changes.
		internal C1DockSplitter Splitter;
		private AutomationPeer _peer;

		/// <summary>
		/// Defines the name of the optional <see cref="System.Windows.Controls.ContentPresenter"/> part.
		/// </summary>
		internal const string TabPanelPresenterElementName = "TabPanelPresenter";
		internal System.Windows.Controls.ContentPresenter _elementTabPanelPresenter;

		/// <summary>
		/// Defines the name of the optional <see cref="C1MenuItem"/> part.
		/// </summary>
		internal const string DockedMenuItemElementName = "DockedMenuItem";
		internal C1MenuItem _elementDockedMenuItem;

		/// <summary>
		/// Defines the name of the optional <see cref="C1MenuItem"/> part.
		/// </summary>
		internal const string SlidingMenuItemElementName = "SlidingMenuItem";
		internal C1MenuItem _elementSlidingMenuItem;

		/// <summary>
		/// Defines the name of the optional <see cref="C1MenuItem"/> part.
		/// </summary>
		internal const string FloatingMenuItemElementName = "FloatingMenuItem";
		internal C1MenuItem _elementFloatingMenuItem;

		/// <summary>
		/// Defines the name of the optional <see cref="C1MenuItem"/> part.
		/// </summary>
		internal const string HiddenMenuItemElementName = "HiddenMenuItem";
		internal C1MenuItem _elementHiddenMenuItem;

		/// <summary>
		/// Defines the name of the optional <see cref="Button"/> part.
		/// </summary>
		internal const string DockedButtonElementName = "DockedButton";
		internal System.Windows.Controls.Button _elementDockedButton;

		/// <summary>
		/// Defines the name of the optional <see cref="Button"/> part.
		/// </summary>
		internal const string SlidingButtonElementName = "SlidingButton";
		internal System.Windows.Controls.Button _elementSlidingButton;

		/// <summary>
		/// Defines the name of the optional <see cref="Button"/> part.
		/// </summary>
		internal const string FloatingButtonElementName = "FloatingButton";
		internal System.Windows.Controls.Button _elementFloatingButton;

		/// <summary>
		/// Defines the name of the optional <see cref="Button"/> part.
		/// </summary>
		internal const string HiddenButtonElementName = "HiddenButton";
		internal System.Windows.Controls.Button _elementHiddenButton;

		/// <summary>
		/// Defines the name of the optional <see cref="C1DockPicker"/> part.
		/// </summary>
		internal const string PickerElementName = "Picker";
		internal C1DockPicker _elementPicker;

		/// <summary>
		/// Defines the name of the optional <see cref="C1DockPreview"/> part.
		/// </summary>
		internal const string PreviewElementName = "Preview";
		internal C1DockPreview _elementPreview;

		/// <summary>
		/// Defines the name of the optional <see cref="System.Windows.FrameworkElement"/> part.
		/// </summary>
		internal const string StackPanelButtonsElementName = "StackPanelButtons";
		internal System.Windows.FrameworkElement _elementStackPanelButtons;

		/// <summary>
		/// Creates a new instance of the <see cref="C1DockTabControl"/> class.
		/// </summary>
		public C1DockTabControl()
		{
			// The Loaded handler applies the dock-mode visual state without transitions, so a pane
			// that is already floating or sliding does not animate into place on first display.
			DefaultStyleKey = typeof(C1DockTabControl);
			this.Loaded += (s, e) =>
			{
				ChangeVisualStateDockMode(false);
			};
			SetCustomDefaultValues();
		}

		private void SetCustomDefaultValues()
		{
			// Binds the private StyleShadow property to this control's own Style, so its change
			// callback fires whenever Style changes.
			SetBinding(StyleShadowProperty, new Binding().From<C1DockTabControl>(this, x => x.Style, null));
			Splitter = new C1DockSplitter { Orientation = Orientation.Horizontal, TabControl = this };
			// Any change of tab selection is reported to the root dock control, if the pane is
			// attached to one.
			SelectionChanged += (s, e) =>
			{
				var parent = C1DockControl.GetRoot(this);
				if (parent != null)
				{
					parent.OnViewChanged();
				}
			};
			// Each pane owns a separate ContentPresenter inside its adapter. OnDockModeChanged
			// makes that presenter visible again on every mode change.
			Adapter = new DockAdapter<ContentPresenter> { Control = this, Presenter = new ContentPresenter() };
		}

		/// <summary>
		/// Creates the automation peer of this <see cref="C1DockTabControl"/>.
		/// </summary>
		/// <returns>The automation peer.</returns>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// The peer is created once and cached. If the factory yields null, the base peer is
			// returned each time and creation is tried again on the next call.
			if (_peer == null)
			{
				_peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1DockTabControl));
			}
			if (_peer == null)
			{
				return base.OnCreateAutomationPeer();
			}
			return _peer;
		}
		
		/// <summary>
		/// Identifies the <see cref="DockMode"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DockModeProperty = DependencyProperty.Register(
			"DockMode",
			typeof(DockMode),
			typeof(C1DockTabControl),
			new PropertyMetadata(OnDockModePropertyChanged));

		/// <summary>
		/// Specifies whether this <see cref="C1DockTabControl"/> appears in the expanded (<see cref="DockMode.Floating"/> or <see cref="DockMode.Docked"/>), prominent (<see cref="DockMode.Sliding"/>) or compressed (<see cref="DockMode.Hidden"/>) state.
		/// </summary>
		public DockMode DockMode
		{
			get
			{
				return (DockMode)GetValue(DockModeProperty);
			}
			set
			{
				SetValue(DockModeProperty, value);
			}
		}

		// Mode actually in effect, which can differ from the requested DockMode. For example,
		// DockFloatingGroup reads ActualDockMode as Floating right after setting DockMode to
		// Docked. The visual state and the checked menu item follow this value.
		internal static readonly DependencyProperty ActualDockModeProperty = DependencyProperty.Register(
			"ActualDockMode",
			typeof(DockMode),
			typeof(C1DockTabControl),
			new PropertyMetadata(OnActualDockModePropertyChanged));

		internal DockMode ActualDockMode
		{
			get
			{
				return (DockMode)GetValue(ActualDockModeProperty);
			}
			set
			{
				SetValue(ActualDockModeProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="ShowHeader"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowHeaderProperty = DependencyProperty.Register(
			"ShowHeader",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(true));

		/// <summary>
		/// Indicates whether the header of this <see cref="C1DockTabControl"/> is displayed.
		/// </summary>
		public bool ShowHeader
		{
			get
			{
				return (bool)GetValue(ShowHeaderProperty);
			}
			set
			{
				SetValue(ShowHeaderProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="ShowMenu"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowMenuProperty = DependencyProperty.Register(
			"ShowMenu",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(true));

		/// <summary>
		/// Indicates whether the menu of this <see cref="C1DockTabControl"/> is displayed.
		/// </summary>
		public bool ShowMenu
		{
			get
			{
				return (bool)GetValue(ShowMenuProperty);
			}
			set
			{
				SetValue(ShowMenuProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="CanUserDock"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserDockProperty = DependencyProperty.Register(
			"CanUserDock",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				true,
				OnCanUserDockPropertyChanged));

		private static void OnCanUserDockPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			bool oldValue = (bool)e.OldValue;
			tc.OnCanUserDockChanged(oldValue);
		}

		private void OnCanUserDockChanged(bool oldValue)
		{
			UpdateStackPanelButtonsVisibility();
		}

		private static void OnDockModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			DockMode oldValue = (DockMode)e.OldValue;			
			tc.OnDockModeChanged(oldValue);
		}
		
		private static void OnActualDockModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			DockMode oldValue = (DockMode)e.OldValue;
			tc.OnActualDockModeChanged(oldValue);
			// The visual-state change runs after UpdateVisualState, with transitions, because this
			// is a runtime mode change.
			tc.ChangeVisualStateDockMode(true);
		}

		private void OnActualDockModeChanged(DockMode oldValue)
		{
			this.UpdateVisualState();			
		}

		private void OnDockModeChanged(DockMode oldValue)
		{
			// A pane not yet placed under a dock control only records the new mode. Layout and the
			// DockModeChanged event wait until the pane has a root.
			var dockControl = C1DockControl.GetRoot(this);
			if (dockControl != null)
			{
				Adapter.Presenter.Visibility = Visibility.Visible;
				dockControl.InvalidatePanels();
				dockControl.OnDockModeChanged(new ItemDockModeChangedEventArgs { TabControl = this, OldValue = oldValue, NewValue = DockMode });
			}
		}

		/// <summary>
		/// Moves the visual state of this <see cref="C1DockTabControl"/> to the one matching its current dock mode.
		/// </summary>
		/// <param name="useTransitions">Whether to use transitions when changing the state.</param>
		protected void ChangeVisualStateDockMode(bool useTransitions)
		{
			// Hidden has no visual state of its own, so the pane keeps its previous DockMode
			// state.
			if (ActualDockMode == DockMode.Floating)
			{
				VisualStateHelper.GoToState(this, "DockModeFloating", useTransitions);
			}
			if (ActualDockMode == DockMode.Sliding)
			{
				VisualStateHelper.GoToState(this, "DockModeSliding", useTransitions);
			}
			if (ActualDockMode == DockMode.Docked)
			{
				VisualStateHelper.GoToState(this, "DockModeDocked", useTransitions);
			}
		}

		// Checks only the menu item that matches the current mode. The other items are not
		// unchecked here, so clearing them depends on the menu itself.
		internal override void UpdateVisualState()
		{
			switch (ActualDockMode)
			{
				case DockMode.Docked:
					if (_elementDockedMenuItem != null)
						_elementDockedMenuItem.IsChecked = true;
					break;
				case DockMode.Sliding:
					if (_elementSlidingMenuItem != null)
						_elementSlidingMenuItem.IsChecked = true;
					break;
				case DockMode.Floating:
					if (_elementFloatingMenuItem != null)
						_elementFloatingMenuItem.IsChecked = true;
					break;
				case DockMode.Hidden:
					if (_elementHiddenMenuItem != null)
						_elementHiddenMenuItem.IsChecked = true;
					break;
			}
			base.UpdateVisualState();
		}

		/// <summary>
		/// Indicates whether this <see cref="C1DockTabControl"/> can be dragged around and redocked.
		/// </summary>
		public bool CanUserDock
		{
			get
			{
				return (bool)GetValue(CanUserDockProperty);
			}
			set
			{
				SetValue(CanUserDockProperty, value);
			}
		}

		internal override Dock ActualTabStripPlacement
		{
			get
			{
				// A sliding pane shows its tab strip on the side opposite its docking side. This
				// tests the requested DockMode, not ActualDockMode.
				if (DockMode == DockMode.Sliding)
				{
					return Dock.GetOpposite();
				}
				else
				{
					return base.TabStripPlacement;
				}
			}
		}

		// Replaces this pane in its parent with a new group that holds both panes. The group
		// inherits this pane's Dock and DockMode, and this pane becomes Docked inside it.
		internal void Anchor(C1DockTabControl moving, Dock position)
		{
			if (moving == this)
				return;
			// A pane with no ItemsControl parent cannot be split. The cast throws if the parent is
			// some other element.
			ItemsControl parent = (ItemsControl)Parent;
			if (parent == null)
				throw new InvalidOperationException();
			var newParent = new C1DockGroup();
			newParent.Dock = Dock;
			newParent.DockMode = DockMode;
			DockMode = DockMode.Docked;
			// Remove and insert at the same index, so the group takes this pane's exact slot among
			// its siblings.
			int index = parent.Items.IndexOf(this);
			parent.Items.RemoveAt(index);
			parent.Items.Insert(index, newParent);
			// The moving pane is detached from its old location before it is repositioned, so it
			// is never in two item collections at once.
			moving.Orphan();
			moving.Dock = position;
			moving.DockMode = DockMode.Docked;
			// The moving pane is added first, then this pane, so the moving pane precedes this one
			// in the group.
			newParent.Items.Add(moving);
			newParent.Items.Add(this);
		}

		// Merges all tabs of the moving pane into this one. Dropping a pane onto itself does
		// nothing.
		internal void DropTabControl(C1DockTabControl moving)
		{
			if (moving == this)
				return;
			moving.Orphan();
			// Taking items from the end and inserting each at index 0 keeps their original order,
			// placed before this pane's existing tabs. For example, tabs A, B moved onto X give A,
			// B, X.
			while (moving.Items.Count > 0)
			{
				object item = moving.Items[moving.Items.Count - 1];
				moving.Items.Remove(item);
				Items.Insert(0, item);
			}
		}

		internal override void OnTabItemClosing(int index)
		{
			base.OnTabItemClosing(index);
			// A floating pane whose last tab was closed is hidden rather than left as an empty
			// window.
			if(DockMode == DockMode.Floating && this.Items.Count == 0)
			{
				DockMode = DockMode.Hidden;
			}
		}

		// A local binding is copied as a binding, so the target stays bound to the same source.
		// Anything else is copied as the current effective value, which turns inherited, styled or
		// default values into local values on this control.
		private void CopyBindingExpression(C1DockTabControl tabControl, DependencyProperty property)
		{
			Binding bindingExpressionBase = null;
			if (tabControl.ReadLocalValue(property) is BindingExpressionBase)
			{
				bindingExpressionBase = ((BindingExpression)tabControl.ReadLocalValue(property)).ParentBinding;
			}

			if (bindingExpressionBase != null)
			{
				base.SetBinding(property, bindingExpressionBase);
			}
			else
			{
				base.SetValue(property, tabControl.GetValue(property));
			}
		}

		// Walks up from type1 to the first type that type2 can be assigned to. If none is found
		// before object, it returns object.
		private static Type GetCommonAncestorType(Type type1, Type type2)
		{
			Type type = type1;
			while (type != typeof(object))
			{
				if (type.IsAssignableFrom(type2))
				{
					return type;
				}
				type = type.BaseType;
			}
			return type;
		}

		// Collects public static fields of type DependencyProperty declared on the given type.
		// Properties declared only on base types are not included, because no FlattenHierarchy
		// flag is passed.
		private static IEnumerable<FieldInfo> GetDependencyProperties(Type type)
		{
			var query =
				from f in type.GetFields(BindingFlags.Public | BindingFlags.Static)
				where f.FieldType == typeof(DependencyProperty)
				select f;

			return query;
		}

		// Copies every public dependency property declared from the common ancestor of both
		// controls up to C1TabControl.
		internal void Clone(C1DockTabControl tabControl)
		{
			IEnumerable<FieldInfo> t = null;
			t = new List<FieldInfo>();

            Type type = GetCommonAncestorType(GetType(), tabControl.GetType());

			// The loop stops only after reaching C1TabControl. Both types derive from
			// C1DockTabControl, so the common ancestor is at or below C1TabControl and the walk
			// always ends there.
			while (true)
			{
				// Union drops duplicate FieldInfo entries. The query is lazy and is evaluated in
				// the foreach below.
				t = t.Union(GetDependencyProperties(type));

				if (type == typeof(C1TabControl))
					break;

				type = type.BaseType;
			}


			foreach (FieldInfo fieldInfo in t)
			{
				DependencyProperty depProperty = fieldInfo.GetValue(null) as DependencyProperty;
				if (depProperty != null)
				{
					CopyBindingExpression(tabControl, depProperty);
				}
			}
		}

		/// <summary>
		/// Identifies the <see cref="CanUserSlide"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserSlideProperty = DependencyProperty.Register(
			"CanUserSlide",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				true,
				OnCanUserSlidePropertyChanged));

		/// <summary>
		/// Identifies the <see cref="CanUserFloat"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserFloatProperty = DependencyProperty.Register(
			"CanUserFloat",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				true,
				OnCanUserFloatPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="CanUserHide"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CanUserHideProperty = DependencyProperty.Register(
			"CanUserHide",
			typeof(bool),
			typeof(C1DockTabControl),
			new PropertyMetadata(
				true,
				OnCanUserHidePropertyChanged));

		private static void OnCanUserSlidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			bool oldValue = (bool)e.OldValue;
			tc.OnCanUserSlideChanged(oldValue);
		}

		private static void OnCanUserFloatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			bool oldValue = (bool)e.OldValue;
			tc.OnCanUserFloatChanged(oldValue);
		}

		private static void OnCanUserHidePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockTabControl tc = d as C1DockTabControl;
			bool oldValue = (bool)e.OldValue;
			tc.OnCanUserHideChanged(oldValue);
		}

		private void OnCanUserSlideChanged(bool oldValue)
		{
			UpdateStackPanelButtonsVisibility();
		}

		private void OnCanUserFloatChanged(bool oldValue)
		{
			UpdateStackPanelButtonsVisibility();
		}

		private void OnCanUserHideChanged(bool oldValue)
		{
			UpdateStackPanelButtonsVisibility();
		}

		/// <summary>
		/// Indicates whether this <see cref="C1DockTabItem"/> can be made sliding.
		/// </summary>
		public bool CanUserSlide
		{
			get
			{
				return (bool)GetValue(CanUserSlideProperty);
			}
			set
			{
				SetValue(CanUserSlideProperty, value);
			}
		}

		/// <summary>
		/// Indicates whether this <see cref="C1DockTabItem"/> can be made floating.
		/// </summary>
		public bool CanUserFloat
		{
			get
			{
				return (bool)GetValue(CanUserFloatProperty);
			}
			set
			{
				SetValue(CanUserFloatProperty, value);
			}
		}

		/// <summary>
		/// Indicates whether this <see cref="C1DockTabItem"/> can be made hidden.
		/// </summary>
		public bool CanUserHide
		{
			get
			{
				return (bool)GetValue(CanUserHideProperty);
			}
			set
			{
				SetValue(CanUserHideProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="MouseOverBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
			"MouseOverBrush",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Indicates the <see cref="Brush"/> with which to display the header items when the mouse is over them.
		/// </summary>
		public Brush MouseOverBrush
		{
			get
			{
				return (Brush)GetValue(MouseOverBrushProperty);
			}
			set
			{
				SetValue(MouseOverBrushProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="PressedBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
			"PressedBrush",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> with which to display the header items when they are pressed.
		/// </summary>
		public Brush PressedBrush
		{
			get
			{
				return (Brush)GetValue(PressedBrushProperty);
			}
			set
			{
				SetValue(PressedBrushProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="HeaderBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
			"HeaderBackground",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> with which to fill the background of a header item.
		/// </summary>
		public Brush HeaderBackground
		{
			get
			{
				return (Brush)GetValue(HeaderBackgroundProperty);
			}
			set
			{
				SetValue(HeaderBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="HeaderForeground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register(
			"HeaderForeground",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> with which to draw the text of a header item.
		/// </summary>
		public Brush HeaderForeground
		{
			get
			{
				return (Brush)GetValue(HeaderForegroundProperty);
			}
			set
			{
				SetValue(HeaderForegroundProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="SelectedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register(
			"SelectedBackground",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Indicates the <see cref="Brush"/> to use when drawing the background of a selected header item.
		/// </summary>
		public Brush SelectedBackground
		{
			get
			{
				return (Brush)GetValue(SelectedBackgroundProperty);
			}
			set
			{
				SetValue(SelectedBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> that was used to paint the background of the <see cref="C1TabControl"/> header.
		/// </summary>
		public Brush TabStripBackground
		{
			get
			{
				return (Brush)GetValue(TabStripBackgroundProperty);
			}
			set
			{
				SetValue(TabStripBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="TabStripBackground"/> dependency property.
		/// </summary>
		public static new readonly DependencyProperty TabStripBackgroundProperty = DependencyProperty.Register(
			"TabStripBackground",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> used to paint foreground part of the <see cref="C1DockTabControl"/> header.
		/// </summary>
		public Brush TabStripForeground
		{
			get
			{
				return (Brush)GetValue(TabStripForegroundProperty);
			}
			set
			{
				SetValue(TabStripForegroundProperty, value);
			}
		}

		/// <summary>
		/// Identifies the <see cref="TabStripForeground"/> dependency property.
		/// </summary>
		public static new readonly DependencyProperty TabStripForegroundProperty = DependencyProperty.Register(
			"TabStripForeground",
			typeof(Brush),
			typeof(C1DockTabControl),
			null);

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.ContentPresenter"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.Controls.ContentPresenter TabPanelPresenter
		{
			get
			{
				return this._elementTabPanelPresenter;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1MenuItem"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1MenuItem DockedMenuItem
		{
			get
			{
				return this._elementDockedMenuItem;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1MenuItem"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1MenuItem SlidingMenuItem
		{
			get
			{
				return this._elementSlidingMenuItem;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1MenuItem"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1MenuItem FloatingMenuItem
		{
			get
			{
				return this._elementFloatingMenuItem;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1MenuItem"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1MenuItem HiddenMenuItem
		{
			get
			{
				return this._elementHiddenMenuItem;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.Button"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.Controls.Button DockedButton
		{
			get
			{
				return this._elementDockedButton;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.Button"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.Controls.Button SlidingButton
		{
			get
			{
				return this._elementSlidingButton;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.Button"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.Controls.Button FloatingButton
		{
			get
			{
				return this._elementFloatingButton;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.Controls.Button"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.Controls.Button HiddenButton
		{
			get
			{
				return this._elementHiddenButton;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1DockPicker"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1DockPicker Picker
		{
			get
			{
				return this._elementPicker;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="C1DockPreview"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal C1DockPreview Preview
		{
			get
			{
				return this._elementPreview;
			}
		}

		/// <summary>
		/// Gets a reference to the <see cref="System.Windows.FrameworkElement"/> within the visual tree of the <see cref="C1DockTabControl"/>.
		/// </summary>
		internal System.Windows.FrameworkElement StackPanelButtons
		{
			get
			{
				return this._elementStackPanelButtons;
			}
		}

		private void InitializeStackPanelButtonsPart()
		{
			UpdateStackPanelButtonsVisibility();
		}

		private void UpdateStackPanelButtonsVisibility()
		{
			if (_elementStackPanelButtons != null)
			{
				// The button panel shows if at least one user action is allowed, and collapses
				// only when all four are off.
				_elementStackPanelButtons.Visibility = (CanUserDock | CanUserSlide | CanUserFloat | CanUserHide).ToVisibility();
			}
		}

		private void InitializeDockedButtonPart()
		{
			_elementDockedButton.Click += (s, e) =>
			{
				DockFloatingGroup();
			};
		}

		private void InitializeDockedMenuItemPart()
		{
			_elementDockedMenuItem.Click += (s, e) =>
			{
				DockFloatingGroup();
				_elementDockedMenuItem.IsChecked = true;
			};
		}

		// Besides docking this pane, a pane that is still floating because an enclosing group
		// floats docks the nearest floating ancestor group instead.
		private void DockFloatingGroup()
		{
			DockMode = DockMode.Docked;
			// When the pane stops floating on its own, nothing further is needed.
			if (ActualDockMode != DockMode.Floating)
				return;
			FrameworkElement element = this;
			while (true)
			{
				// Climbs through C1DockGroup parents only. The walk ends at the first parent that
				// is not a group.
				var group = element.Parent as C1DockGroup;
				if (group == null)
					return;
				if (group.DockMode == DockMode.Floating)
				{
					group.DockMode = DockMode.Docked;
					return;
				}
				element = group;
			}
		}

		private void InitializeSlidingButtonPart()
		{
			_elementSlidingButton.Click += (s, e) =>
			{
				DockMode = DockMode.Sliding;
			};
		}

		private void InitializeSlidingMenuItemPart()
		{
			_elementSlidingMenuItem.Click += (s, e) =>
			{
				DockMode = DockMode.Sliding;
				_elementSlidingMenuItem.IsChecked = true;
			};
		}

		private void InitializeFloatingButtonPart()
		{
			_elementFloatingButton.Click += (s, e) =>
			{
				DockMode = DockMode.Floating;
			};
		}

		private void InitializeFloatingMenuItemPart()
		{
			_elementFloatingMenuItem.Click += (s, e) =>
			{
				DockMode = DockMode.Floating;
				_elementFloatingMenuItem.IsChecked = true;
			};
		}

		private void InitializeHiddenButtonPart()
		{
			_elementHiddenButton.Click += (s, e) =>
			{
				DockMode = DockMode.Hidden;
				// Closes the drop-down so its menu does not stay open on a hidden pane. This
				// assumes the drop-down button is the first child of a StackPanel.
				var stackPanel = _elementStackPanelButtons as StackPanel;
				if (stackPanel != null && stackPanel.Children.Count > 0)
				{
					var dropDownButton = stackPanel.Children[0] as C1DropDownButton;
					if (dropDownButton != null)
					{
						dropDownButton.IsDropDownOpen = false;
					}
				}
			};
		}

		private void InitializeHiddenMenuItemPart()
		{
			_elementHiddenMenuItem.Click += (s, e) =>
			{
				DockMode = DockMode.Hidden;
				_elementHiddenMenuItem.IsChecked = true;
			};
		}

		private void OnAfterApplyTemplate()
		{
			UpdateVisualState();
			var dockControl = C1DockControl.GetRoot(this);
			if (dockControl != null)
			{
				dockControl.InvalidateSlidingHeaders();
			}
		}

		/// <summary>
		/// Opens this <see cref="C1DockTabControl"/> in the sliding host when it is in the <see cref="DockMode.Sliding"/> state.
		/// </summary>
		public void SlideOpen()
		{
			// Works only while the pane is in sliding mode and attached to a dock control that has
			// a sliding host. Otherwise the call does nothing.
			if (DockMode != DockMode.Sliding)
				return;
			var dockControl = C1DockControl.GetRoot(this);
			if (dockControl == null || dockControl._elementSlidingHost == null)
				return;
			dockControl._elementSlidingHost.SetTabControl(this);
		}
		
		/// <summary>
		/// Gets though whether the template can be applied or rendered.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Collects error messages from every part lookup, so all missing parts are reported
			// together.
			string errorMessage = String.Empty;
			base.OnApplyTemplate();
			// Parts flagged true here, namely the tab panel presenter, picker, preview and button
			// panel, are required. Each optional button or menu item is wired only if it exists.
			this._elementTabPanelPresenter = this.GetTemplateChild<System.Windows.Controls.ContentPresenter>(TabPanelPresenterElementName, true, ref errorMessage);
			this._elementDockedMenuItem = this.GetTemplateChild<C1MenuItem>(DockedMenuItemElementName, false, ref errorMessage);
			if (_elementDockedMenuItem != null)
				InitializeDockedMenuItemPart();
			this._elementSlidingMenuItem = this.GetTemplateChild<C1MenuItem>(SlidingMenuItemElementName, false, ref errorMessage);
			if (_elementSlidingMenuItem != null)
				InitializeSlidingMenuItemPart();
			this._elementFloatingMenuItem = this.GetTemplateChild<C1MenuItem>(FloatingMenuItemElementName, false, ref errorMessage);
			if (_elementFloatingMenuItem != null)
				InitializeFloatingMenuItemPart();
			this._elementHiddenMenuItem = this.GetTemplateChild<C1MenuItem>(HiddenMenuItemElementName, false, ref errorMessage);
			if (_elementHiddenMenuItem != null)
				InitializeHiddenMenuItemPart();
			this._elementDockedButton = this.GetTemplateChild<System.Windows.Controls.Button>(DockedButtonElementName, false, ref errorMessage);
			if (_elementDockedButton != null)
				InitializeDockedButtonPart();
			this._elementSlidingButton = this.GetTemplateChild<System.Windows.Controls.Button>(SlidingButtonElementName, false, ref errorMessage);
			if (_elementSlidingButton != null)
				InitializeSlidingButtonPart();
			this._elementFloatingButton = this.GetTemplateChild<System.Windows.Controls.Button>(FloatingButtonElementName, false, ref errorMessage);
			if (_elementFloatingButton != null)
				InitializeFloatingButtonPart();
			this._elementHiddenButton = this.GetTemplateChild<System.Windows.Controls.Button>(HiddenButtonElementName, false, ref errorMessage);
			if (_elementHiddenButton != null)
				InitializeHiddenButtonPart();
			this._elementPicker = this.GetTemplateChild<C1DockPicker>(PickerElementName, true, ref errorMessage);
			this._elementPreview = this.GetTemplateChild<C1DockPreview>(PreviewElementName, true, ref errorMessage);
			this._elementStackPanelButtons = this.GetTemplateChild<System.Windows.FrameworkElement>(StackPanelButtonsElementName, true, ref errorMessage);
			if (this._elementStackPanelButtons != null)
			{
				InitializeStackPanelButtonsPart();
			}
			// A missing part throws at run time only when a template is set and the control is not
			// in design mode. In the designer the error is silent, and the visual state and
			// sliding headers are not refreshed.
			if (!string.IsNullOrEmpty(errorMessage))
			{
				// there were some errors when trying to get from a template.

				if (base.Template != null)
				{
					if (!PlatformIndependent.IsInDesignMode(this))
					{
						throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1DockTabControl.\nDetails: {0}", new object[]
						{
							errorMessage
						}));
					}
				}
			}
			else
			{

				this.ChangeVisualStateDockMode(false);
				this.OnAfterApplyTemplate();
			}
		}
		
		// Looks up a named part and checks its type, appending to errors when a required part is
		// missing or of the wrong type. Returns null on a type mismatch.
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			var child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			var resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
	}
}
