using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa.Toolbar
{
	/// <summary>Represents one set of <see cref="C1Toolbar"/> buttons that are in one collapsed state.</summary>
	[TemplatePart(Name = NormalElementName, Type = typeof(Grid))]
	[TemplatePart(Name = DialogLauncherCollapsedElementName, Type = typeof(Button))]
	[TemplatePart(Name = NormalGridElementName, Type = typeof(Grid))]
	[TemplatePart(Name = CollapsedElementName, Type = typeof(Grid))]
	[TemplatePart(Name = CollapsedGridElementName, Type = typeof(Grid))]
	[TemplatePart(Name = ItemsElementName, Type = typeof(ItemsPresenter))]
	[TemplatePart(Name = DropDownElementName, Type = typeof(C1DropDownButton))]
	[TemplatePart(Name = DialogLauncherElementName, Type = typeof(Button))]
	public class C1ToolbarGroup : ItemsControl
	{
		internal const string NormalElementName = "Normal";
		internal const string NormalGridElementName = "NormalGrid";
		internal const string CollapsedElementName = "Collapsed";
		internal const string CollapsedGridElementName = "CollapsedGrid";
		internal const string ItemsElementName = "Items";
		internal const string DropDownElementName = "DropDown";
		internal const string DialogLauncherElementName = "DialogLauncher";
		internal const string DialogLauncherCollapsedElementName = "DialogLauncherCollapsed";

		// state
		private bool invalidate;
		private EventHandler _dialogLauncherClick;
		internal bool _isLoaded;
		internal Grid _elementNormal;
		internal Grid _elementNormalGrid;
		internal Grid _elementCollapsed;
		internal Grid _elementCollapsedGrid;
		internal ItemsPresenter _elementItems;
		internal C1DropDownButton _elementDropDown;
		internal Button _elementDialogLauncher;
		internal Button _elementDialogLauncherCollapsed;

		private void SetCustomDefaultValues()
		{
			// Each group gets its own collection here, because a default given in PropertyMetadata
			// would be one instance shared by every group.
			GroupSizeDefinitions = new Collection<C1ToolbarGroupSizeDefinition>();
			C1Toolbar.LicenseHelper(typeof(C1ToolbarGroup), this);
			this.Loaded += new RoutedEventHandler(C1ToolbarGroup_Loaded);
		}

		private void C1ToolbarGroup_Loaded(object sender, RoutedEventArgs e)
		{
			// The flag is cleared before InvalidateMeasure so the extra measure happens only once
			// for each style taken from the toolbar.
			if (invalidate)
			{
				// recalculate sizes once the actual style is applied
				invalidate = false;
				this.InvalidateMeasure();
			}
		}

		#region " private "

		private void OnAfterApplyTemplate()
		{
			// A Style set locally on this group takes precedence; the toolbar's ToolbarGroupStyle
			// is used only when none was set.
			if (ReadLocalValue(C1ToolbarGroup.StyleProperty) == DependencyProperty.UnsetValue)
			{
				//Checking groupstyle from toolbar
				var tb = this.FindParent<C1Toolbar>();
				if (tb != null && tb.ToolbarGroupStyle != null)
				{
					this.Style = tb.ToolbarGroupStyle;
					// A style set here can change sizes after the first layout pass, so the Loaded
					// handler triggers one more measure.
					invalidate = true;
				}
			}
		}

		#endregion

		#region "public"

		/// <summary>
		/// Gets or sets the header of <see cref="C1ToolbarGroup"/>.
		/// </summary>
		/// <value>
		/// Default value is null.
		/// </value>
		public Object Header
		{
			get
			{
				return this.GetValue(HeaderProperty);
			}
			set
			{
				this.SetValue(HeaderProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a collection of <see cref="C1ToolbarGroupSizeDefinition"/> objects.
		/// </summary>
		/// <value>
		/// Default value is an empty collection.
		/// </value>
		public Collection<C1ToolbarGroupSizeDefinition> GroupSizeDefinitions
		{
			get
			{
				return (Collection<C1ToolbarGroupSizeDefinition>)GetValue(GroupSizeDefinitionsProperty);
			}
			set
			{
				SetValue(GroupSizeDefinitionsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show <see cref="C1ToolbarGroup"/> dialog launcher.
		/// </summary>
		public bool ShowDialogLauncher
		{
			get
			{
				return (bool)GetValue(ShowDialogLauncherProperty);
			}
			set
			{
				SetValue(ShowDialogLauncherProperty, value);
			}
		}
		#endregion

		#region "DependencyProperties"

		/// <summary>
		/// Identifies the <see cref="Header"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register(
				"Header",
				typeof(Object),
				typeof(C1ToolbarGroup),
				new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="GroupSizeDefinitions"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty GroupSizeDefinitionsProperty =
			DependencyProperty.Register(
				"GroupSizeDefinitions",
				typeof(Collection<C1ToolbarGroupSizeDefinition>),
				typeof(C1ToolbarGroup),
				new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="ShowDialogLauncher"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowDialogLauncherProperty =
			DependencyProperty.Register(
				"ShowDialogLauncher",
				typeof(bool),
				typeof(C1ToolbarGroup),
				new PropertyMetadata(false, OnShowDialogLauncherChanged));

		private static void OnShowDialogLauncherChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			C1ToolbarGroup group = (C1ToolbarGroup)obj;
			// This can run before the template is applied, when the parts are still null; the
			// Initialize methods then apply the current value.
			if (group._elementDialogLauncher != null)
			{
				group._elementDialogLauncher.Visibility = (group.ShowDialogLauncher) ? Visibility.Visible : Visibility.Collapsed;
			}
			if (group._elementDialogLauncherCollapsed != null)
			{
				group._elementDialogLauncherCollapsed.Visibility = (group.ShowDialogLauncher) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Occurs when user clicks the dialog launcher.
		/// </summary>
		public event EventHandler DialogLauncherClick
		{
			add
			{
				// Lock-free subscribe: the delegate is rebuilt from the value read and only stored
				// if no other thread replaced it meanwhile, otherwise the loop retries with the
				// newer value.
				EventHandler handler = _dialogLauncherClick;
				EventHandler prevHandler;
				do
				{
					prevHandler = handler;
					EventHandler newHandler = (EventHandler)System.Delegate.Combine(prevHandler, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _dialogLauncherClick, newHandler, prevHandler);
				} while (handler != prevHandler);
			}
			remove
			{
				// Same retry loop as add, so a removal racing with an add cannot be lost.
				EventHandler handler = _dialogLauncherClick;
				EventHandler prevHandler;
				do
				{
					prevHandler = handler;
					EventHandler newHandler = (EventHandler)System.Delegate.Remove(prevHandler, value);
					handler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref _dialogLauncherClick, newHandler, prevHandler);
				} while (handler != prevHandler);
			}
		}


		/// <summary>
		/// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ItemTemplateSelectorProperty =
			DependencyProperty.Register(
				"ItemTemplateSelector",
				typeof(C1DataTemplateSelector),
				typeof(C1ToolbarGroup),
				new PropertyMetadata(null));

		/// <summary>
		/// Gets or sets the template-selection strategy for the item's template.
		/// </summary>
		public C1DataTemplateSelector ItemTemplateSelector
		{
			get
			{
				return (C1DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
			}
			set
			{
				SetValue(ItemTemplateSelectorProperty, value);
			}
		}


		/// <summary>
		/// Called when the System.Windows.Controls.Primitives.Selector.Items property
		///     changes.
		/// </summary>
		/// <param name="e">The System.Windows.Controls.Primitives.Selector.Items collection's changed information.</param>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			// Only ButtonBase items get the Click handler; other items are skipped. Each added
			// button gets one handler and each removed button loses one, so they stay balanced.
			base.OnItemsChanged(e);

			// attach anew
			if (e.NewItems != null)
			{
				foreach (object newItem in e.NewItems)
				{
					ButtonBase b = newItem as ButtonBase;
					if (b != null)
					{
						b.Click += new RoutedEventHandler(btn_Click);
					}
				}
			}

			// remove old
			if (e.OldItems != null)
			{
				foreach (object oldItem in e.OldItems)
				{
					ButtonBase b = oldItem as ButtonBase;
					if (b != null)
					{
						// A new delegate still unsubscribes because delegates to the same method
						// on the same target compare equal.
						b.Click -= new RoutedEventHandler(btn_Click);
					}
				}
			}

		}

		private void btn_Click(object sender, RoutedEventArgs e)
		{
			// Clicking any button in the group closes the drop-down, so a command picked from the
			// collapsed items does not leave the popup open. This assumes the template has already
			// been applied.
			if (this._elementDropDown.IsDropDownOpen)
			{
				this._elementDropDown.IsDropDownOpen = false;
			}
		}

		/// <summary>Measures the space needed for the group, collapsing it into the drop down when it doesn't fit.</summary>
		/// <param name="availableSize">The available size.</param>
		/// <returns>
		/// The desired size.
		/// </returns>
		protected override Size MeasureOverride(Size availableSize)
		{

			// Closing the drop-down first keeps the presenter from being moved between grids while
			// its popup is open.
			_elementDropDown.IsDropDownOpen = false;

			// remove the item presenter from collapsed grid and show the normal grid
			if (_elementCollapsedGrid.Children.Contains(_elementItems))
			{
				_elementCollapsedGrid.Children.Remove(_elementItems);
			}
			if (!_elementNormalGrid.Children.Contains(_elementItems))
			{
				_elementNormalGrid.Children.Add(_elementItems);
			}

			_elementCollapsed.Visibility = Visibility.Collapsed;
			_elementNormal.Visibility = Visibility.Visible;

			// measure to see whether the the available size would be enough
			Size measured = base.MeasureOverride(availableSize);

			// Equal width also counts as not fitting, so a group that exactly fills the space is
			// collapsed. When the available width is infinite this test never holds and the group
			// stays expanded.
			if (measured.Width >= availableSize.Width)
			{
				// The presenter must have one parent only; it is removed from the normal grid
				// before it is added to the collapsed grid, otherwise Add throws.
				_elementNormalGrid.Children.Remove(_elementItems);
				_elementCollapsedGrid.Children.Add(_elementItems);

				_elementCollapsed.Visibility = Visibility.Visible;
				_elementNormal.Visibility = Visibility.Collapsed;

				// measure with drop down
				measured = base.MeasureOverride(availableSize);
			}

			return measured;
		}


		/// <summary>
		/// Prepares the specified element to display the specified item.
		/// </summary>
		/// <param name="element">Element used to display the specified item.</param>
		/// <param name="item">Specified item to display.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			// The selector's template is set after the base call, so it overrides the one the base
			// call set.
			if (ItemTemplateSelector != null)
			{
				ContentPresenter cp = element as ContentPresenter;
				if (cp != null)
				{
					cp.ContentTemplate = ItemTemplateSelector.SelectTemplate(item, element);
				}
			}



			// handle buttons
			var cbStrip = element as C1ToolbarStrip;
			if (cbStrip != null)
			{
				// A transparent background here lets the group's own background show through; the
				// group's Background is bound to ButtonBackground instead.
				cbStrip.Background = new SolidColorBrush(Colors.Transparent);
				// These are one-way bindings to the group, so later changes to the group's brushes
				// reach the items that are already shown.
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.ButtonBackgroundProperty, this, tg => tg.Background);
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.ButtonForegroundProperty, this, tg => tg.Foreground);
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.BorderBrushProperty, this, tg => tg.BorderBrush);
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.MouseOverBrushProperty, this, tg => tg.MouseOverBrush);
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.PressedBrushProperty, this, tg => tg.PressedBrush);
				cbStrip.SetBinding<C1ToolbarGroup>(C1ToolbarStrip.FocusBrushProperty, this, tg => tg.FocusBrush);
			}

			// Plain, toggle and drop-down buttons get only hover and pressed brushes; only the
			// strip also gets focus, border and foreground.
			var cbButton = element as C1ToolbarButton;
			if (cbButton != null)
			{
				cbButton.Background = new SolidColorBrush(Colors.Transparent);
				cbButton.SetBinding<C1ToolbarGroup>(C1ToolbarButton.MouseOverBrushProperty, this, tg => tg.MouseOverBrush);
				cbButton.SetBinding<C1ToolbarGroup>(C1ToolbarButton.PressedBrushProperty, this, tg => tg.PressedBrush);
			}

			var cbButtonTog = element as C1ToolbarToggleButton;
			if (cbButtonTog != null)
			{
				cbButtonTog.Background = new SolidColorBrush(Colors.Transparent);
				cbButtonTog.SetBinding<C1ToolbarGroup>(C1ToolbarToggleButton.MouseOverBrushProperty, this, tg => tg.MouseOverBrush);
				cbButtonTog.SetBinding<C1ToolbarGroup>(C1ToolbarToggleButton.PressedBrushProperty, this, tg => tg.PressedBrush);
			}

			var cbButtonDD = element as C1ToolbarDropDown;
			if (cbButtonDD != null)
			{
				cbButtonDD.Background = new SolidColorBrush(Colors.Transparent);
				cbButtonDD.SetBinding<C1ToolbarGroup>(C1ToolbarDropDown.ContentBackgroundProperty, this, tg => tg.Background);
				cbButtonDD.SetBinding<C1ToolbarGroup>(C1ToolbarDropDown.MouseOverBrushProperty, this, tg => tg.MouseOverBrush);
				cbButtonDD.SetBinding<C1ToolbarGroup>(C1ToolbarDropDown.PressedBrushProperty, this, tg => tg.PressedBrush);
			}
		}

		/// <summary>
		/// Perform actions when the DialogLauncher part of the control template is successfully acquired.
		/// </summary>
		private void InitializeDialogLauncherPart()
		{
			// wire the events
			this._elementDialogLauncher.Click += (s, e) =>
			{
				// Both launcher buttons raise the same event with the group as sender, so handlers
				// cannot tell whether the normal or the collapsed layout was clicked.
				if (_dialogLauncherClick != null)
				{
					_dialogLauncherClick(this, EventArgs.Empty);
				}
			};

			// This applies the current ShowDialogLauncher value, since a change made before the
			// template existed found no part to update.
			_elementDialogLauncher.Visibility = (ShowDialogLauncher) ? Visibility.Visible : Visibility.Collapsed;

		}

		/// <summary>
		/// Perform actions when the DialogLauncherCollapsed part of the control template is successfully acquired.
		/// </summary>
		private void InitializeDialogLauncherCollapsedPart()
		{
			// wire the events
			this._elementDialogLauncherCollapsed.Click += (s, e) =>
			{
				if (_dialogLauncherClick != null)
				{
					_dialogLauncherClick(this, EventArgs.Empty);
				}
			};


			_elementDialogLauncherCollapsed.Visibility = (ShowDialogLauncher) ? Visibility.Visible : Visibility.Collapsed;

		}


		/// <summary>
		/// Identifies the <see cref="MouseOverBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ToolbarGroup), null);
		/// <summary>
		/// Identifies the <see cref="PressedBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ToolbarGroup), null);
		/// <summary>
		/// Identifies the <see cref="FocusBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1ToolbarGroup), null);

		/// <summary>
		/// Gets or sets the brush of the button when the mouse is over it.
		/// </summary>
		/// <value>
		/// Default value is null.
		/// </value>
		public Brush MouseOverBrush { get { return (Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
		/// <summary>
		/// Gets or sets a value that specifies the foreground of the button when it is being pressed.
		/// </summary>
		/// <value>
		/// Default value is null.
		/// </value>
		public Brush PressedBrush { get { return (Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
		/// <summary>
		/// Gets or sets a value that specifies foreground of the focused button.
		/// </summary>
		/// <value>
		/// Default value is null.
		/// </value>
		public Brush FocusBrush { get { return (Brush)GetValue(FocusBrushProperty); } set { SetValue(FocusBrushProperty, value); } }
		#endregion

		/// <summary>
		/// Creates new instance of the <see cref="C1ToolbarGroup"/> class by default.
		/// </summary>
		public C1ToolbarGroup()
		{
			DefaultStyleKey = typeof(C1ToolbarGroup);
			SetCustomDefaultValues();
		}

		public override void OnApplyTemplate()
		{
			var errors = string.Empty;

			base.OnApplyTemplate();

			// This is set before the parts are fetched and reset to false if any required part is
			// missing.
			this._isLoaded = true;

			this._elementNormal = this.GetTemplateChild<Grid>(C1ToolbarGroup.NormalElementName, true, ref errors);
			this._elementNormalGrid = this.GetTemplateChild<Grid>(C1ToolbarGroup.NormalGridElementName, true, ref errors);
			this._elementCollapsed = this.GetTemplateChild<Grid>(C1ToolbarGroup.CollapsedElementName, true, ref errors);
			this._elementCollapsedGrid = this.GetTemplateChild<Grid>(C1ToolbarGroup.CollapsedGridElementName, true, ref errors);
			this._elementItems = this.GetTemplateChild<ItemsPresenter>(C1ToolbarGroup.ItemsElementName, true, ref errors);
			this._elementDropDown = this.GetTemplateChild<C1DropDownButton>(C1ToolbarGroup.DropDownElementName, true, ref errors);
			this._elementDialogLauncher = this.GetTemplateChild<Button>(C1ToolbarGroup.DialogLauncherElementName, true, ref errors);
			if (this._elementDialogLauncher != null)
			{
				this.InitializeDialogLauncherPart();
			}
			this._elementDialogLauncherCollapsed = this.GetTemplateChild<Button>(C1ToolbarGroup.DialogLauncherCollapsedElementName, true, ref errors);
			if (this._elementDialogLauncherCollapsed != null)
			{
				this.InitializeDialogLauncherCollapsedPart();
			}

			// A missing part throws at runtime; in design mode, or when there is no template, the
			// control just stays unloaded.
			if (!string.IsNullOrEmpty(errors))
			{
				this._isLoaded = false;

				if (this.Template == null)
				{
					return;
				}

				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ToolbarGroup.\nDetails: {0}", errors));
				}
			}
			else
			{
				// The toolbar's group style is looked up only after every part was found.
				OnAfterApplyTemplate();
			}

		}

		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			var child = GetTemplateChild(childName);
			// Errors from missing or wrongly typed parts are collected in errors, so every problem
			// is reported together and not only the first.
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
						where T : class
		{
			var resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
		}

	}
}
