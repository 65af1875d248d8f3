using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// The base class for <see cref="C1MaskedTextBox"/> and <see cref="C1TextBox"/>.
	/// </summary>
	[TemplatePart(Name = "Watermark", Type = typeof(ContentControl))]
	[TemplatePart(Name = "ContentElement", Type = typeof(ScrollViewer))]
	[TemplatePart(Name = "FocusVisual", Type = typeof(FrameworkElement))]
	[TemplatePart(Name = "RootElement", Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = "Watermarked", GroupName = "WatermarkStates")]
	[TemplateVisualState(Name = "Unwatermarked", GroupName = "WatermarkStates")]
	[TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
	[TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
	[StyleTypedProperty(Property = "ValidationDecoratorStyle", StyleTargetType = typeof(C1ValidationDecorator))]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class C1TextBoxBase : TextBox, INotifyPropertyChanged
	{
		internal const string WatermarkElementName = "Watermark";
		internal const string ContentElementElementName = "ContentElement";
		internal const string FocusVisualElementName = "FocusVisual";
		internal const string RootElementElementName = "RootElement";

		// internal variables
		internal Storyboard _currentState;

		private bool? _isTabStop;
		private Flags _flags;

		// template parts
		internal ContentControl _elementWatermark;
		internal ScrollViewer _elementContentElement;
		internal FrameworkElement _elementFocusVisual;
		internal FrameworkElement _elementRootElement;

		// custom control events
		private KeyEventHandler _keyDown;
		
		// custom control dependency properties
		public static readonly DependencyProperty C1TextProperty;
		private static readonly DependencyProperty InternalTextProperty;


		/// <summary>
		/// Occurs when a key is pressed while the control has focus.
		/// </summary>
		public event KeyEventHandler KeyDown
		{
			// Lock-free add. Delegates are immutable, so Combine builds a new one. CompareExchange
			// stores it only if _keyDown still holds the value read, and the loop retries if
			// another thread changed it in between.
			add
			{
				KeyEventHandler _oldKeyDown;
				KeyEventHandler _oldRefValue;
				do
				{
					_oldKeyDown = _keyDown;
					var _newValue = (KeyEventHandler)Delegate.Combine(_oldKeyDown, value);
					_oldRefValue = System.Threading.Interlocked.CompareExchange(ref _keyDown, _newValue, _oldKeyDown);
				}
				while (_oldKeyDown != _oldRefValue);
			}
			remove
			{
				KeyEventHandler _oldKeyDown;
				KeyEventHandler _oldRefValue;
				do
				{
					_oldKeyDown = _keyDown;
					var _newValue = (KeyEventHandler)Delegate.Remove(_oldKeyDown, value);
					_oldRefValue = System.Threading.Interlocked.CompareExchange(ref _keyDown, _newValue, _oldKeyDown);
				}
				while (_oldKeyDown != _oldRefValue);
			}
		}
		
		static C1TextBoxBase()
		{
			// C1Text starts as "", matching an empty Text.
			C1TextProperty = DependencyProperty.Register("C1Text", typeof(string), typeof(C1TextBoxBase), 
				new PropertyMetadata("", OnTextChanged));
			// The lambda forwards to the virtual instance method so derived boxes can extend the
			// reaction to Text changes.
			InternalTextProperty = DependencyProperty.Register("InternalText", typeof(string), typeof(C1TextBoxBase), 
				new PropertyMetadata("", (d,a) => (d as C1TextBoxBase).OnTextChanged(a)));

			// Registered under the name "Watermark", taken from the template part name constant.
			WatermarkProperty = DependencyProperty.Register(WatermarkElementName, typeof(object), typeof(C1TextBoxBase), 
				new PropertyMetadata(OnWatermarkPropertyChanged));
			IsFocusedProperty = DependencyProperty.Register("IsFocused", typeof(bool), typeof(C1TextBoxBase), 
				new PropertyMetadata(OnIsFocusedPropertyChanged));
			CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1TextBoxBase), null);
			// By default a preexisting selection is kept on focus; see DoSelectOnFocus.
			SelectOnFocusProperty = DependencyProperty.Register("SelectOnFocus", typeof(SelectOnFocusCondition), 
				typeof(C1TextBoxBase), new PropertyMetadata(SelectOnFocusCondition.OnDefaultSelection));
			FocusCuesVisibilityProperty = DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), 
				typeof(C1TextBoxBase), new PropertyMetadata(Visibility.Visible));
			DisabledCuesVisibilityProperty = DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), 
				typeof(C1TextBoxBase), new PropertyMetadata(Visibility.Visible));
			ValidationDecoratorStyleProperty = DependencyProperty.Register("ValidationDecoratorStyle", 
				typeof(Style), typeof(C1TextBoxBase), null);
			MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TextBoxBase), null);
			FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1TextBoxBase), null);
		}

		/// <summary>
		/// Gets or sets the value content of the <strong>C1TextBoxBase </strong>.
		/// </summary>
		public string C1Text
		{
			get { return (string)GetValue(C1TextProperty); }
			set { SetValue(C1TextProperty, value); }
		}

		/// <summary>
		/// Occurs when the value of a property changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Performs actual firing of the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">Property name</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void SetCustomDefaultValues()
		{
			this.IsEnabled = true;
			// This runs in the constructor, before any template exists. Loaded and OnApplyTemplate
			// set the state again once parts are present.
			this.UpdateIsWatermarked();
			
			// connect TextChanged to C1Text property
			this.TextChanged += delegate { SetValue(C1TextProperty, Text); };

			// other handlers
			this.TextChanged += c1MaskedTextBox_TextChanged;
		}

		private void OnAfterApplyTemplate()
		{
			// OnWatermarkChanged does nothing while the Watermark part is missing. Calling it here
			// applies the settings to a Watermark assigned before the template existed.
			OnWatermarkChanged(null);
			// Binding InternalText to Text means every Text change, including ones made in code,
			// reaches the instance OnTextChanged. That keeps C1Text and the watermark state in
			// step. This is set up only when the template has all required parts.
			base.SetBinding(InternalTextProperty, new Binding().From(this, x => x.Text));
			this.UpdateIsWatermarked();
		}

		/// <summary>
		/// Gets a value indicating whether the current value of the control is a watermark.
		/// </summary>
		public virtual bool IsWatermarked
		{
			// A read-only box shows the watermark whenever its text is empty, even while focused.
			// An editable box shows it only when empty and unfocused. For example, "" plus focus
			// gives false when editable and true when read-only.
			get { return IsReadOnly ? string.IsNullOrEmpty(Text) : !IsFocused && string.IsNullOrEmpty(this.Text); }
		}

		private EventHandler _textTranslation;

		internal event EventHandler TextTranslation
		{
			// Same compare-and-retry pattern as KeyDown, so concurrent subscribers are not lost.
			add
			{
				EventHandler _oldTextTranslation;
				EventHandler _oldRefValue;
				do
				{
					_oldTextTranslation = _textTranslation;
					var _newValue = (EventHandler)Delegate.Combine(_oldTextTranslation, value);
					_oldRefValue = System.Threading.Interlocked.CompareExchange(ref _textTranslation, _newValue, _oldTextTranslation);
				}
				while (_oldTextTranslation != _oldRefValue);
			}
			remove
			{
				EventHandler _oldTextTranslation;
				EventHandler _oldRefValue;
				do
				{
					_oldTextTranslation = _textTranslation;
					var _newValue = (EventHandler)Delegate.Remove(_oldTextTranslation, value);
					_oldRefValue = System.Threading.Interlocked.CompareExchange(ref _textTranslation, _newValue, _oldTextTranslation);
				}
				while (_oldTextTranslation != _oldRefValue);
			}
		}
		internal virtual void OnTextTranslation()
		{
			if (_textTranslation != null)
				_textTranslation(this, EventArgs.Empty);
		}

		internal virtual void DoSelectOnFocus()
		{
			// OnDefaultSelection selects all only when the caret is at 0 with nothing selected. An
			// existing selection or caret position therefore survives refocusing.
			if (SelectOnFocus == SelectOnFocusCondition.Always ||
			    (SelectOnFocus == SelectOnFocusCondition.OnDefaultSelection && SelectionStart == 0 && SelectionLength == 0))
			{
				try
				{
					// non-atomic actions are not allowed on mobile platform, so Select could produce exceptions
					Select(0, Text.Length);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// IsFocused property has changed.
		/// </summary>
		/// <param name="oldValue">Old property value.</param>
		protected virtual void OnIsFocusedChanged(bool oldValue)
		{
			// Text is selected only for an enabled control gaining focus. The watermark is
			// refreshed on both focus gain and loss, because IsWatermarked depends on IsFocused.
			if (IsFocused && IsEnabled)
				DoSelectOnFocus();

			UpdateIsWatermarked();
		}

		/// <summary>
		/// Raises when Text property changed
		/// </summary>
		/// <param name="e">An <see cref="DependencyPropertyChangedEventArgs"/>
		/// instance that contains the event data.</param>
		protected virtual void OnTextChanged(DependencyPropertyChangedEventArgs e)
		{
			// Setting C1Text here fires the static callback. That callback finds Text already
			// equal and leaves it alone.
			SetValue(C1TextProperty, e.NewValue);
			UpdateIsWatermarked();
		}

		/// <summary>
		/// Manually updates IsWatermarked property (and corresponding visual state).
		/// </summary>
		protected void UpdateIsWatermarked()
		{
			// The visual state changes before listeners are told, so a handler reading the visuals
			// sees the new state.
			ChangeVisualStateWatermark(true);
			RaisePropertyChanged("IsWatermarked");
		}

		/// <summary>
		/// Raises the KeyDown event.
		/// </summary>
		/// <param name="e">An <see cref="KeyEventArgs"/>
		/// instance that contains the event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// KeyDown subscribers run before the TextBox. If one sets Handled, base handling is
			// skipped for that key.
			if (_keyDown != null) 
				_keyDown(this, e);

			if (!e.Handled)
				base.OnKeyDown(e);
		}

		private void OnIsEnabledChanged(bool oldValue)
		{
			if (IsEnabled)
			{
				if (_isTabStop.HasValue)
					this.IsTabStop = _isTabStop.Value;
			}
			else
			{
				_isTabStop = this.IsTabStop;
				this.IsTabStop = false;
			}
		}

		internal virtual void OnWatermarkChanged(object oldValue)
		{
			if (_elementWatermark != null)
			{
				// A Control used as the watermark is kept out of tab order and hit testing, so
				// taps on it fall through to the text box.
				if (Watermark is Control)
				{
					(Watermark as Control).IsTabStop = false;
					(Watermark as Control).IsHitTestVisible = false;
				}
			}
		}

		/// <summary>
		/// Runs when C1Text changes. Text is written only when it differs, which breaks the loop
		/// Text → TextChanged → C1Text → Text. A null C1Text becomes an empty Text, so Text never
		/// receives null from here.
		/// </summary>
		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var Control = d as C1TextBoxBase;
			var value = e.NewValue as string;
			if (Control.Text != value)
				Control.Text = value ?? "";
		}

#region IME text processing

		private void c1MaskedTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			ProcessTextChangedEvent(e);
		}

		/// <summary>
		/// The flags are checked in a fixed priority, and each check clears only its own flag.
		/// ImeReplaceStarted or ImeUpdated swallows one TextChanged without raising
		/// TextTranslation. ImeStarted clears itself and still raises it. With no flags set, every
		/// change raises it.
		/// </summary>
		private void ProcessTextChangedEvent(TextChangedEventArgs e)
		{
			if (GetFlag(Flags.ImeReplaceStarted))
			{
				SetFlag(Flags.ImeReplaceStarted, false);
				return;
			}
			if (GetFlag(Flags.ImeUpdated))
			{
				SetFlag(Flags.ImeUpdated, false);
				return;
			}
			if (GetFlag(Flags.ImeStarted))
			{
				SetFlag(Flags.ImeStarted, false);
				OnTextTranslation();
				return;
			}

			OnTextTranslation();
		}

		/// <summary>
		/// Gets whether the specified flag is set.
		/// </summary>
		private bool GetFlag(Flags flag)
		{
			// This is true only when every bit of flag is set, not just any of them.
			return (_flags & flag) == flag;
		}

		/// <summary>
		/// Sets or clears the specified flag.
		/// </summary>
		private void SetFlag(Flags flag, bool on)
		{
			if (on)
				_flags |= flag;
			else
				_flags &= ~flag;
		}

#endregion

		/// <summary>
		/// Updates IsWatermarked property (and corresponding visual state) using animation or not.
		/// </summary>
		/// <param name="useTransitions"><c>True</c> if use animation, otherwise <c>false</c>.</param>
		protected void ChangeVisualStateWatermark(bool useTransitions)
		{
			// IsWatermarked is read twice, so exactly one of the two states is entered on each
			// call.
			if (IsWatermarked)
				VisualStateHelper.GoToState(this, "Watermarked", useTransitions);

			if (!IsWatermarked)
				VisualStateHelper.GoToState(this, "Unwatermarked", useTransitions);
		}

#region Properties

		/// <summary>
		/// Identifies the <see cref="Watermark"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WatermarkProperty;
		
		/// <summary>
		/// Gets or sets the element that appears as the watermark.
		/// </summary>
		public object Watermark
		{
			get { return GetValue(WatermarkProperty); }
			set { SetValue(WatermarkProperty, value); }
		}

		private static void OnWatermarkPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var Control = d as C1TextBoxBase;
			object oldValue = e.OldValue;

			Control.OnWatermarkChanged(oldValue);
		}

		/// <summary>
		/// Identifies the <see cref="IsFocused"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty;
		
		/// <summary>
		/// Gets a value indicating whether the C1TextBoxBase has focus.
		/// </summary>
		public bool IsFocused
		{
			get { return (bool)GetValue(IsFocusedProperty); }
			private set { SetValue(IsFocusedProperty, value); }
		}

		private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var Control = d as C1TextBoxBase;
			bool oldValue = (bool)e.OldValue;

			Control.OnIsFocusedChanged(oldValue);
		}

		/// <summary>
		/// Identifies the <see cref="CornerRadius"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty;
		
		/// <summary>
		/// Gets or sets the radius for the corners of the editor's border.
		/// </summary>
		public CornerRadius CornerRadius
		{
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="SelectOnFocus"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectOnFocusProperty;
		
		/// <summary>
		/// Gets or sets a value indicating under what conditions the <strong>Text</strong> 
		/// content of the editor will be selected when the control gets focus.
		/// </summary>
		public SelectOnFocusCondition SelectOnFocus
		{
			get { return (SelectOnFocusCondition)GetValue(SelectOnFocusProperty); }
			set { SetValue(SelectOnFocusProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusCuesVisibilityProperty;
		
		/// <summary>
		/// Gets or sets focus-state cues visibility condition.
		/// </summary>
		public Visibility FocusCuesVisibility
		{
			get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
			set { SetValue(FocusCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DisabledCuesVisibilityProperty;
		
		/// <summary>
		/// Gets or sets disabled-state cues visibility condition.
		/// </summary>
		public Visibility DisabledCuesVisibility
		{
			get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
			set { SetValue(DisabledCuesVisibilityProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ValidationDecoratorStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ValidationDecoratorStyleProperty;
		
		/// <summary>
		/// Gets or sets the style that is used when displaying the editor's validation decorator.<br/>
		/// This style is typically used to provide a graphical indicator of the validation status.
		/// </summary>
		/// <remarks>
		/// The style's target type should be <see cref="C1ValidationDecorator"/> so that its properties 
		/// affect the visual state of the validation decorator.<br/>
		/// A built-in visual state controls the visibility of the validation decorator's error content.
		/// </remarks>
		public Style ValidationDecoratorStyle
		{
			get { return (Style)GetValue(ValidationDecoratorStyleProperty); }
			set { SetValue(ValidationDecoratorStyleProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="MouseOverBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty;
		
		/// <summary>
		/// Gets or sets the brush that's used when the mouse is over the editor.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="FocusBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty FocusBrushProperty;
		
		/// <summary>
		/// Gets or sets the brush that's used when the editor has focus.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}

#endregion

#region UI

		private void C1Control_LostFocus(object sender, RoutedEventArgs e)
		{
			// IsFocused is driven only by these focus events; its setter is private.
			IsFocused = false;
		}

		private void C1Control_GotFocus(object sender, RoutedEventArgs e)
		{
			IsFocused = true;
		}

#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="C1TextBoxBase"/> class.
		/// </summary>
		public C1TextBoxBase()
		{
			DefaultStyleKey = typeof(C1TextBoxBase);
			// Without transitions, the first display shows the state directly instead of animating
			// to it.
			this.Loaded += (o, e) => ChangeVisualStateWatermark(false);
			this.GotFocus += C1Control_GotFocus;
			this.LostFocus += C1Control_LostFocus;

			SetCustomDefaultValues();
		}
	
		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes 
		/// (such as a rebuilding layout pass) call <strong>ApplyTemplate</strong>. In simplest terms, 
		/// this means the method is called just before a UI element displays in an application. 
		/// For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()  
		{
			//validate template
			var errors = string.Empty;

			//apply template
			base.OnApplyTemplate();

			//get named elements in visual tree and type-check them
			_elementWatermark = GetTemplateChild<ContentControl>(WatermarkElementName, false, ref errors);
			// ContentElement and RootElement are required. Watermark and FocusVisual are optional
			// and may stay null.
			_elementContentElement = GetTemplateChild<ScrollViewer>(ContentElementElementName, true, ref errors);
			_elementFocusVisual = GetTemplateChild<FrameworkElement>(FocusVisualElementName, false, ref errors);
			_elementRootElement = GetTemplateChild<FrameworkElement>(RootElementElementName, true, ref errors);

			//validate template before use
			if (!string.IsNullOrEmpty(errors))
			{
				// With no template there is nothing to validate, so it returns quietly. Missing
				// parts throw at run time but are tolerated in the designer. OnAfterApplyTemplate
				// is then skipped, so the InternalText binding is absent.
				if (Template == null) return;

				// check for design-time
				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1TextBoxBase.\nDetails: {0}", errors));
			}

			//setup control properties according to visuals
			else
			{
				// The watermark state is set without transitions before the binding is created, so
				// the freshly templated control does not animate into place.
				ChangeVisualStateWatermark(false);
				OnAfterApplyTemplate();
			}
		}

		/// <summary>
		/// A child of the wrong type also comes back null through the as cast.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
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

		/// <summary>
		/// Each member is a single bit so they can be combined in _flags. LASTCOMMON has the same
		/// value as IgnorePromptChange, so testing either tests the same bit.
		/// </summary>
		private enum Flags : int
		{
			ImeStarted = 4,
			ImeUpdated = 8,
			ImeReplaceStarted = 16,
			IgnorePromptChange = 32,
			LASTCOMMON = 32,
			IsLoaded = 64,
		}
	}
}
