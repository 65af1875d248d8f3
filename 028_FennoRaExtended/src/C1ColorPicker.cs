using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using FennoRa;

namespace FennoRa.Extended
{
	/// <summary>
	/// Represents a control that enables the user to select color from a palette
	/// or define a custom color.
	/// </summary>
	#region Template Parts

	[TemplatePart(Name = DropDownElementName, Type = typeof(C1DropDownButton))]
	[TemplatePart(Name = BasicTabElementName, Type = typeof(C1TabItem))]
	[TemplatePart(Name = AdvancedTabElementName, Type = typeof(C1TabItem))]
	[TemplatePart(Name = TabsElementName, Type = typeof(C1TabControl))]
	[TemplatePart(Name = BasicElementName, Type = typeof(C1BasicColorPickerPart))]
	[TemplatePart(Name = AdvancedElementName, Type = typeof(C1AdvancedColorPickerPart))]

	#endregion
	#region Visual states

	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]

	#endregion
	#region Styles

	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	[StyleTypedProperty(Property = "ColorContainerStyle", StyleTargetType = typeof(ItemsControl))]

	#endregion
	public class C1ColorPicker : Control
	{
		#region parts

		internal const string DropDownElementName = "DropDown";
		internal const string BasicTabElementName = "BasicTab";
		internal const string AdvancedTabElementName = "AdvancedTab";
		internal const string TabsElementName = "Tabs";
		internal const string BasicElementName = "Basic";
		internal const string AdvancedElementName = "Advanced";

		#endregion

		#region Fields (9)

		private IValueConverter _brushConverter;
		private AutomationPeer _peer;
		internal bool _isLoaded;

		internal C1DropDownButton _elementDropDown;
		internal C1TabItem _elementBasicTab;
		internal C1TabItem _elementAdvancedTab;
		internal C1TabControl _elementTabs;
		internal C1BasicColorPickerPart _elementBasic;
		internal C1AdvancedColorPickerPart _elementAdvanced;

		#endregion Fields

		#region Constructor (1)

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ColorPicker"/> class.
		/// </summary>
		public C1ColorPicker()
		{
			DefaultStyleKey = typeof(C1ColorPicker);

			// Visual states setup
			Loaded += delegate { this.ChangeVisualStateCommon(false); this.ChangeVisualStateFocus(false); };
			// Disabling clears IsMouseOver so the control does not show MouseOver again when
			// re-enabled while the pointer is elsewhere.
			IsEnabledChanged += (s, a) => { if (!IsEnabled) { IsMouseOver = false; } this.ChangeVisualStateCommon(true); };
			GotFocus += new RoutedEventHandler(C1Control_GotFocus);
			LostFocus += new RoutedEventHandler(C1Control_LostFocus);
			MouseEnter += new MouseEventHandler(C1Control_MouseEnter);
			MouseLeave += new MouseEventHandler(C1Control_MouseLeave);

			SetCustomDefaultValues();
		}

		#endregion
		#region methods

		/// <summary>
		/// Builds the two-way converter used to keep SelectedColor and SelectedBrush in step; it
		/// must exist before any property change handler runs, which is why the constructor calls
		/// this last but before the control can be used.
		/// </summary>
		private void SetCustomDefaultValues()
		{
			//create the converter
			_brushConverter = CustomConverter.Create((value, type, parameters, culture) =>
			{
				// Color to brush: wraps the color in a new SolidColorBrush, so the returned brush
				// is never the instance already stored.
				if (value is Color)
				{
					return new SolidColorBrush((Color)value);
				}
				else if (value is SolidColorBrush)
				{
					return ((SolidColorBrush)value).Color;
				}
				else if (value is GradientBrush)
				{
					// A gradient collapses to the color of its first stop; for example stops of
					// Red then Blue give Red.
					var gradB = value as GradientBrush;
					if (gradB.GradientStops.Count > 0)
						return gradB.GradientStops[0].Color;
				}
				// Unrecognised values, including null, pass through unchanged, and the callers'
				// "as" casts then turn them into null.
				return value;
			});
		}

		/// <summary>
		/// Runs only after a template with no part errors, so each part here is either present and
		/// verified or null.
		/// </summary>
		private void OnAfterApplyTemplate()
		{
			if (_elementDropDown != null)
			{
				_elementDropDown.KeyDown += Handle_KeyDown;
				_elementDropDown.IsDropDownOpen = IsDropDownOpen;
				// Mirrors the drop-down's own open state back into IsDropDownOpen, so opening by
				// click updates the property and its event.
				_elementDropDown.IsDropDownOpenChanged += (s, e) =>
				{
					IsDropDownOpen = _elementDropDown.IsDropDownOpen;
					if (_elementDropDown.IsDropDownOpen)
					{
						if (_elementTabs != null && _elementBasicTab != null)
						{
							// In Both mode each opening returns to the basic tab, whichever tab
							// was shown when it last closed.
							if (Mode == C1ColorPickerMode.Both)
								_elementTabs.SelectedItem = _elementBasicTab;
						}
					}
				};
			}

			if (_elementBasic != null)
				_elementBasic.KeyDown += Handle_KeyDown;

			if (_elementAdvanced != null)
				_elementAdvanced.KeyDown += Handle_KeyDown;

			if (_elementTabs != null)
			{
				// Tabs stay visible even when only one is present.
				_elementTabs.ShowSingleTab = false;
			}

			// Puts the tab set into line with the current Mode, since Mode changes before the
			// template is loaded do not do so.
			UpdateTabs();
		}

		private void InitializeBasicPart()
		{
			// Focus moves into the part when it loads so that key presses, Escape included, reach
			// Handle_KeyDown.
			_elementBasic.Loaded += (s, e) => { _elementBasic.Focus(); };
			// Two-way binding lets a pick in the part update SelectedColor and a code change of
			// SelectedColor show in the part.
			_elementBasic.SetBinding(C1BasicColorPickerPart.SelectedColorProperty,
				new Binding { Mode = BindingMode.TwoWay }.From(this, x => x.SelectedColor));
			// A pick closes the drop-down and gives focus back to this control; with no drop-down
			// element nothing closes.
			_elementBasic.ColorPicked += (s, e) =>
			{
				if (_elementDropDown != null)
				{
					_elementDropDown.IsDropDownOpen = false;
					Focus();
				}
			};
			_elementBasic.SetBinding(C1BasicColorPickerPart.PaletteProperty,
				new Binding().From(this, x => x.Palette));
			_elementBasic.SetBinding(C1BasicColorPickerPart.ShowRecentColorsProperty,
				new Binding().From(this, x => x.ShowRecentColors));
			_elementBasic.SetBinding(C1BasicColorPickerPart.ShowTransparentColorProperty,
				new Binding().From(this, x => x.ShowTransparentColor));
		}

		private void InitializeAdvancedPart()
		{
			_elementAdvanced.Loaded += (s, e) => { _elementAdvanced.Focus(); };
			_elementAdvanced.SetBinding(C1AdvancedColorPickerPart.SelectedColorProperty,
				new Binding { Mode = BindingMode.TwoWay }.From(this, x => x.SelectedColor));
			_elementAdvanced.ColorPicked += (s, e) =>
			{
				if (_elementDropDown != null)
				{
					_elementDropDown.IsDropDownOpen = false;
					Focus();
				}
			};
			_elementAdvanced.SetBinding(C1AdvancedColorPickerPart.ShowAlphaChannelProperty,
				new Binding().From(this, x => x.ShowAlphaChannel));
		}

		/// <summary>
		/// The peer is created once and reused; when the factory returns none the base peer is used
		/// and the factory is tried again next time.
		/// </summary>
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			if (_peer == null)
			{
				_peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1ColorPicker));
			}
			return _peer != null ? _peer : base.OnCreateAutomationPeer();
		}

		/// <summary>
		/// Pushes property changes to the drop-down; the drop-down's own change handler writes the
		/// same value back, which the property system ignores as no change.
		/// </summary>
		private void OnIsDropDownOpenChanged(bool old)
		{
			if (_elementDropDown != null)
				_elementDropDown.IsDropDownOpen = IsDropDownOpen;
		}

		/// <summary>
		/// Before a successful template the tab elements are not known, so the update waits for
		/// OnAfterApplyTemplate.
		/// </summary>
		private void OnModeChanged(C1ColorPickerMode oldValue)
		{
			if (_isLoaded)
				UpdateTabs();
		}

		/// <summary>
		/// Escape closes the drop-down from the button or from either picker part and returns focus
		/// here; the key is left unhandled when there is no drop-down element.
		/// </summary>
		private void Handle_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				if (_elementDropDown != null)
				{
					IsDropDownOpen = false;
					e.Handled = true;
					Focus();
				}
			}
		}

		private void OnSelectedColorChanged(Color oldValue)
		{
			try
			{
				// The converter maps a Color to a new SolidColorBrush, so SelectedBrush is
				// replaced on every color change; the reference comparison below is always unequal
				// for a fresh brush, and its change handler converts back to the same color, which
				// stops the round trip because SelectedColor then compares equal.
				Brush b = _brushConverter.Convert(SelectedColor, typeof(Brush), null, CultureInfo.InvariantCulture) as Brush;
				if (this.SelectedBrush != b)
					this.SelectedBrush = b;
			}
			catch { }
		}

		private void OnSelectedBrushChanged(Brush oldValue)
		{
			try
			{
				// A SolidColorBrush yields its Color and a GradientBrush yields its first stop's
				// color; a gradient with no stops, or any other brush type, comes back unchanged,
				// fails the "as Color?" cast and leaves SelectedColor as it was.
				var color = _brushConverter.Convert(SelectedBrush, typeof(Color), null, CultureInfo.InvariantCulture) as Color?;
				// Assigning only on a real difference keeps the color-to-brush-to-color cycle from
				// recursing; a brush carrying the current color changes nothing.
				if (color != null && SelectedColor != color)
					SelectedColor = (Color)color;
			}
			catch { }
		}

		/// <summary>
		/// Updates the child tabs in visual tree.
		/// </summary>
		private void UpdateTabs()
		{
			// All three tab elements are needed; if any is missing the tab set is left as the
			// template defined it.
			if (_elementTabs != null && _elementBasicTab != null && _elementAdvancedTab != null)
			{
				switch (Mode)
				{
					case C1ColorPickerMode.Basic:
						// The basic tab is always kept first and the advanced tab last, so Both
						// mode shows them in a fixed order whatever mode came before.
						if (!_elementTabs.Items.Contains(_elementBasicTab))
							_elementTabs.Items.Insert(0, _elementBasicTab);
						_elementTabs.Items.Remove(_elementAdvancedTab);
						_elementTabs.SelectedItem = _elementBasicTab;
						break;
					case C1ColorPickerMode.Advanced:
						_elementTabs.Items.Remove(_elementBasicTab);
						if (!_elementTabs.Items.Contains(_elementAdvancedTab))
							_elementTabs.Items.Add(_elementAdvancedTab);
						_elementTabs.SelectedItem = _elementAdvancedTab;
						break;
					default: // C1ColorPickerMode.Both
						if (!_elementTabs.Items.Contains(_elementBasicTab))
							_elementTabs.Items.Insert(0, _elementBasicTab);
						if (!_elementTabs.Items.Contains(_elementAdvancedTab))
							_elementTabs.Items.Add(_elementAdvancedTab);
						_elementTabs.SelectedItem = _elementBasicTab;
						break;
				}
			}
		}

		/// <summary>
		/// States are entered in turn and the last one wins: Disabled when disabled, otherwise
		/// MouseOver, then Normal when neither the mouse nor ForceMouseOver holds it over.
		/// </summary>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (!IsEnabled)
			{
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			}
			if (IsEnabled)
			{
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
			}

			if (IsEnabled && !IsMouseOver && !ForceMouseOver)
			{
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
			}
		}

		protected void ChangeVisualStateFocus(bool useTransitions)
		{
			if (!IsFocused)
			{
				VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
			}

			if (IsFocused)
			{
				VisualStateHelper.GoToState(this, "Focused", useTransitions);
			}
		}

		#endregion Methods

		#region event handlers

		/// <summary>
		/// Template parts are resolved in this order so the basic and advanced parts can bind to
		/// this control as soon as they are found; only the drop-down is required, the tab and
		/// picker parts may be absent.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;
			base.OnApplyTemplate();
			// Set before the parts are looked up and cleared again below if any part failed
			// verification, so Mode changes rebuild the tabs only after a successful template.
			_isLoaded = true;

			_elementDropDown = GetTemplateChild<C1DropDownButton>(DropDownElementName, true, ref errors);
			_elementBasicTab = GetTemplateChild<C1TabItem>(BasicTabElementName, false, ref errors);
			_elementAdvancedTab = GetTemplateChild<C1TabItem>(AdvancedTabElementName, false, ref errors);
			_elementTabs = GetTemplateChild<C1TabControl>(TabsElementName, false, ref errors);
			_elementBasic = GetTemplateChild<C1BasicColorPickerPart>(BasicElementName, false, ref errors);
			if (_elementBasic != null)
				InitializeBasicPart();
			_elementAdvanced = GetTemplateChild<C1AdvancedColorPickerPart>(AdvancedElementName, false, ref errors);
			if (_elementAdvanced != null)
				InitializeAdvancedPart();

			// Each failed verification appends to errors; any text here means the template is
			// unusable and the post-template wiring is skipped.
			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;

				// on design time we are testing to see if the Template is not null
				// because it can be null if another exception is thrown.
				// (exception messages are suppressed on Design)
				if (Template != null && !PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture,
						"Template cannot be applied to C1ColorPicker.\nDetails: {0}",
						errors));
				}
			}
			else
			{
				// Visual states are applied without transitions so the control starts in its
				// settled look instead of animating from defaults.
				ChangeVisualStateCommon(false);
				ChangeVisualStateFocus(false);
				OnAfterApplyTemplate();
			}
		}

		/// <summary>
		/// Verifies the found child against T, adding a message to errors when it is missing and
		/// required or of the wrong type; the result is null in either case.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object o = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, o, required, ref errors);
			return o as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		private void C1Control_LostFocus(object sender, RoutedEventArgs e)
		{
			IsFocused = false;
		}

		private void C1Control_GotFocus(object sender, RoutedEventArgs e)
		{
			IsFocused = true;
		}

		private void C1Control_MouseLeave(object sender, MouseEventArgs e)
		{
			// Only real mouse pointers change IsMouseOver; other pointer types leave the hover
			// state as it is.
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
			{
				IsMouseOver = false;
			}
		}

		private void C1Control_MouseEnter(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
			{
				IsMouseOver = true;
			}
		}

		#endregion

		#region Properties (22)

		/// <summary>
		/// Gets or sets the selected color.
		/// </summary>
		/// <value>The color of the selected.</value>
		public Color SelectedColor
		{
			get
			{
				return (Color)GetValue(SelectedColorProperty);
			}
			set
			{
				SetValue(SelectedColorProperty, value);
			}
		}
		/// <summary>
		/// Lets SelectedColorChanged be suppressed; while true the event is raised after the brush
		/// has been synced.
		/// </summary>
		private bool _throwSelectedColorChanged = true;
		/// <summary>
		/// Occurs when the selected color has been changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<Color>> SelectedColorChanged;

		/// <summary>
		/// Occurs when the value of the SelectedColor property changes.
		/// </summary>
		private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;
			var oldValue = (Color)e.OldValue;

			// The brush is updated before handlers of SelectedColorChanged run, so they see both
			// properties already matching.
			control.OnSelectedColorChanged(oldValue);

			if (control.SelectedColorChanged != null && control._throwSelectedColorChanged)
			{
				control.SelectedColorChanged(control, new PropertyChangedEventArgs<Color>()
				{
					OldValue = (Color)e.OldValue,
					NewValue = (Color)e.NewValue
				});
			}
		}

		/// <summary>
		/// Color palette used by color picker.
		/// </summary>
		public ColorPalette Palette
		{
			get { return (ColorPalette)GetValue(PaletteProperty); }
			set { SetValue(PaletteProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the drop-down portion of the 
		/// control is visible or collapsed.
		/// </summary>
		/// <value><c>true</c> if the drop-down is displayed; otherwise, 
		/// <c>false</c>.</value>
		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}
		private bool _throwIsDropDownOpenChanged = true;
		/// <summary>
		/// Occurs when the IsDropDownOpen property value changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

		/// <summary>
		/// Occurs when the value of the <see cref="IsDropDownOpen"/> property changes.
		/// </summary>
		private static void OnIsDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;
			var oldValue = (bool)e.OldValue;

			control.OnIsDropDownOpenChanged(oldValue);

			if (control.IsDropDownOpenChanged != null && control._throwIsDropDownOpenChanged)
			{
				control.IsDropDownOpenChanged(control, new PropertyChangedEventArgs<bool>()
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}
		}

		/// <summary>
		/// Pop-up direction.
		/// </summary>
		public DropDownDirection DropDownDirection
		{
			get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
			set { SetValue(DropDownDirectionProperty, value); }
		}

		/// <summary>
		/// Drop down header of C1ColorPicker.
		/// </summary>
		public UIElement DropDownHeader
		{
			get { return (UIElement)GetValue(DropDownHeaderProperty); }
			set { SetValue(DropDownHeaderProperty, value); }
		}

		/// <summary>
		/// Shows Recent Colors on the color picker if true; 
		/// otherwise the area will have white background.
		/// </summary>
		public bool ShowRecentColors
		{
			get
			{
				return (bool)GetValue(ShowRecentColorsProperty);
			}
			set
			{
				SetValue(ShowRecentColorsProperty, value);
			}
		}

		/// <summary>
		/// Determines whether to show each regular color palette, 
		/// advanced and drop-down color picker.
		/// </summary>
		public C1ColorPickerMode Mode
		{
			get
			{
				return (C1ColorPickerMode)GetValue(ModeProperty);
			}
			set
			{
				SetValue(ModeProperty, value);
			}
		}

		/// <summary>
		/// Occurs when the value of the <see cref="Mode"/> property has been changed.
		/// </summary>
		private static void OnModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;
			var oldValue = (C1ColorPickerMode)e.OldValue;

			control.OnModeChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets a reference to a style with customized data-binding
		/// targeting the inner list items.
		/// </summary>
		public Style ColorContainerStyle
		{
			get
			{
				return (Style)GetValue(ColorContainerStyleProperty);
			}
			set
			{
				SetValue(ColorContainerStyleProperty, value);
			}
		}

		/// <summary>
		/// Selected brush to apply.
		/// </summary>
		public Brush SelectedBrush
		{
			get
			{
				return (Brush)GetValue(SelectedBrushProperty);
			}
			set
			{
				SetValue(SelectedBrushProperty, value);
			}
		}

		/// <summary>
		/// Occurs when the value of the SelectedBrush property is changed.
		/// </summary>
		private static void OnSelectedBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;
			var oldValue = (Brush)e.OldValue;

			control.OnSelectedBrushChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Alpha 
		/// input values are enabled for advanced color picker.
		/// </summary>
		/// <value><c>true</c> if the Alpha input values are to be selectable; 
		/// otherwise, <c>false</c>.</value>
		/// <design hidden="true"/>
		public bool ShowAlphaChannel
		{
			get
			{
				return (bool)GetValue(ShowAlphaChannelProperty);
			}
			set
			{
				SetValue(ShowAlphaChannelProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the palette of the
		/// color picker contains the transparent color.
		/// </summary>
		public bool ShowTransparentColor
		{
			get
			{
				return (bool)GetValue(ShowTransparentColorProperty);
			}
			set
			{
				SetValue(ShowTransparentColorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the corner radius of the Control.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// Returns true when the mouse is over this control.
		/// </summary>
		public bool IsMouseOver
		{
			get { return (bool)GetValue(IsMouseOverProperty); }
			internal set { SetValue(IsMouseOverProperty, value); }
		}
		private bool _throwIsMouseOverChanged = true;
		/// <summary>
		/// Occurs when the IsMouseOver property changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		/// <summary>
		/// IsMouseOverProperty property changed handler
		/// </summary>
		/// <param name="d">C1ColorPicker that changed its IsMouseOver.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;

			if (control.IsMouseOverChanged != null && control._throwIsMouseOverChanged)
			{
				control.IsMouseOverChanged(control, new PropertyChangedEventArgs<bool>()
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}

			// Visual state is refreshed even when the event is suppressed or has no handlers.
			control.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Gets a value indicating whether the mouse over state is forced
		/// for the control.
		/// </summary>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		/// <summary>
		/// ForceMouseOverProperty property changed handler
		/// </summary>
		/// <param name="d">C1ColorPicker that changed its ForceMouseOver.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;

			control.ChangeVisualStateCommon(true);
		}

		/// <summary>
		/// Returns true when the control has an Focused state.
		/// </summary>
		public bool IsFocused
		{
			get { return (bool)GetValue(IsFocusedProperty); }
			internal set { SetValue(IsFocusedProperty, value); }
		}


		/// <summary>
		/// IsFocusedProperty property changed handler
		/// </summary>
		/// <param name="d">C1ColorPicker that changed its IsFocused.</param>
		/// <param name="e">EventArgs.</param>
		private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as C1ColorPicker;

			control.ChangeVisualStateFocus(true);
		}

		/// <summary>
		/// Style for validation decorator.
		/// </summary>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// Mouse over brush.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Pressed brush.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}

		/// <summary>
		/// Focus brush.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}

		/// <summary>
		/// Input background.
		/// </summary>
		public Brush InputBackground
		{
			get { return (Brush)GetValue(InputBackgroundProperty); }
			set { SetValue(InputBackgroundProperty, value); }
		}

		/// <summary>
		/// Input foreground.
		/// </summary>
		public Brush InputForeground
		{
			get { return (Brush)GetValue(InputForegroundProperty); }
			set { SetValue(InputForegroundProperty, value); }
		}

		#endregion Properties

		#region Dependency Properties (22)

		/// <summary>
		/// Identifies the SelectedColor dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register(
			"SelectedColor",
			typeof(Color),
			typeof(C1ColorPicker),
			new PropertyMetadata(Colors.Black, OnSelectedColorPropertyChanged));

		/// <summary>
		/// Identifies the Palette dependency property.
		/// </summary>
		public static readonly DependencyProperty PaletteProperty =
			DependencyProperty.Register(
			"Palette",
			typeof(ColorPalette), typeof(C1ColorPicker),
			new PropertyMetadata(ColorPalette.GetColorPalette(Office2007ColorTheme.Office)));

		/// <summary>
		/// Identifies the IsDropDownOpen dependency property.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
			DependencyProperty.Register(
			"IsDropDownOpen",
			typeof(bool), typeof(C1ColorPicker),
			new PropertyMetadata(false, OnIsDropDownOpenPropertyChanged));

		/// <summary>
		/// Identifies the DropDownDirection dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownDirectionProperty =
			DependencyProperty.Register(
			"DropDownDirection",
			typeof(DropDownDirection), typeof(C1ColorPicker),
			new PropertyMetadata(DropDownDirection.Auto));

		/// <summary>
		/// Identifies the DropDownHeader dependency property.
		/// </summary>
		public static readonly DependencyProperty DropDownHeaderProperty =
			DependencyProperty.Register(
			"DropDownHeader",
			typeof(UIElement), typeof(C1ColorPicker),
			null);

		/// <summary>
		/// Identifies the ShowRecentColors dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowRecentColorsProperty =
			DependencyProperty.Register(
			"ShowRecentColors",
			typeof(bool), typeof(C1ColorPicker),
			new PropertyMetadata(true));

		/// <summary>
		/// Identifies the Mode dependency property.
		/// </summary>
		public static readonly DependencyProperty ModeProperty =
			DependencyProperty.Register(
			"Mode",
			typeof(C1ColorPickerMode), typeof(C1ColorPicker),
			new PropertyMetadata(OnModePropertyChanged));

		/// <summary>
		/// Identifies the ColorContainerStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorContainerStyleProperty =
			DependencyProperty.Register(
			"ColorContainerStyle",
			typeof(Style),
			typeof(C1ColorPicker),
			null);

		/// <summary>
		/// Identifies the SelectedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBrushProperty =
			DependencyProperty.Register(
			"SelectedBrush",
			typeof(Brush),
			typeof(C1ColorPicker),
			new PropertyMetadata(new SolidColorBrush(Colors.Black), OnSelectedBrushPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ShowAlphaChannel"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowAlphaChannelProperty =
			DependencyProperty.Register(
				"ShowAlphaChannel",
				typeof(bool),
				typeof(C1ColorPicker),
				new PropertyMetadata(true));

		/// <summary>
		/// Identifies the <see cref="ShowTransparentColorProperty"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowTransparentColorProperty =
			DependencyProperty.Register(
				"ShowTransparentColor",
				typeof(bool),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="CornerRadius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty =
			DependencyProperty.Register(
				"CornerRadius",
				typeof(CornerRadius),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="IsMouseOver"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMouseOverProperty =
			DependencyProperty.Register(
				"IsMouseOver",
				typeof(bool),
				typeof(C1ColorPicker),
				new PropertyMetadata(OnIsMouseOverPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ForceMouseOver"/> dependency property.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register(
				"ForceMouseOver",
				typeof(bool),
				typeof(C1ColorPicker),
				new PropertyMetadata(OnForceMouseOverPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="IsFocused"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty =
			DependencyProperty.Register(
				"IsFocused",
				typeof(bool),
				typeof(C1ColorPicker),
				new PropertyMetadata(OnIsFocusedPropertyChanged));

		/// <summary>
		/// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty =
			DependencyProperty.Register(
				"ValidationDecoratorStyle",
				typeof(Style),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="MouseOverBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register(
				"MouseOverBrush",
				typeof(Brush),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="PressedBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register(
				"PressedBrush",
				typeof(Brush),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="FocusBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty =
			DependencyProperty.Register(
				"FocusBrush",
				typeof(Brush),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="InputBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InputBackgroundProperty =
			DependencyProperty.Register(
				"InputBackground",
				typeof(Brush),
				typeof(C1ColorPicker),
				null);

		/// <summary>
		/// Identifies the <see cref="InputForeground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InputForegroundProperty =
			DependencyProperty.Register(
				"InputForeground",
				typeof(Brush),
				typeof(C1ColorPicker),
				null);

		#endregion Dependency Properties
	}
}
