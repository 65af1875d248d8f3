/*
 * Provides an abstract templated control that edits a length (a number plus a unit) for the rich
 * text box's selection; subclasses decide how that length is read from and written to a text
 * range. The Length dependency property is the hub. Update pulls the selection's length into it
 * with _ignoreChange set, and the numeric box and unit combo write user edits into it. Every
 * change runs through OnLengthChanged, which mirrors the value into both template parts and,
 * unless suppressed, writes it back through SetValue as one history group. Visual states follow
 * IsEnabled, IsMouseOver and ForceMouseOver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Globalization;
using FennoRa;
using FennoRa.RichTextBox.Documents;
using System.Collections.ObjectModel;

namespace FennoRa.RichTextBox
{
	[TemplatePart(Name = ValueElementName, Type = typeof(C1NumericBox))]
	[TemplatePart(Name = UnitElementName, Type = typeof(ComboBox))]
	[TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
	public abstract class C1LengthTool : Control, IUpdateableTool
	{
		/// <summary>
		/// Sentinel that is added to Units and selected in the combo while Length is null. It is a
		/// boxed int, not a C1LengthUnitType, so it is removed from Units when the drop-down opens
		/// and OnLengthChanged adds it back.
		/// </summary>
		private const int UnknownUnit = -1;
		internal const string ValueElementName = "Value";
		internal const string UnitElementName = "Unit";
		/// <summary>
		/// True only while Update loads the selection's length, so the OnLengthChanged it triggers
		/// refreshes the parts without writing the same value back into the document.
		/// </summary>
		private bool _ignoreChange;

		/// <summary>
		/// A null result makes OnLengthChanged show an empty value and the unknown-unit sentinel.
		/// </summary>
		protected abstract C1Length? GetValue(C1TextRange range);

		/// <summary>
		/// Called only from OnLengthChanged, inside a DocumentHistoryGroup, and never for changes
		/// made by Update.
		/// </summary>
		protected abstract void SetValue(C1TextRange range, C1Length value);

		protected Collection<object> Units { get; private set; }

		/// <summary>
		/// Runs from the constructor, so Units exists before OnApplyTemplate binds it as the
		/// combo's ItemsSource; the list order Auto, Px, Percent is the order offered to the user.
		/// </summary>
		private void SetCustomDefaultValues()
		{
			C1RichTextTool.Initialize(this, RichTextBoxProperty);

			var units = new ObservableCollection<object>();
			units.Add(C1LengthUnitType.Auto);
			units.Add(C1LengthUnitType.Px);
			units.Add(C1LengthUnitType.Percent);
			this.Units = units;
		}

		#region Initialization

		internal bool _isLoaded = false;
		internal C1NumericBox _elementValue = null;
		private void InitializeValuePart()
		{
			// Value edits keep the current unit and fall back to Px when Length is null; for
			// example, typing 50 while Length is 20% gives 50%. A NaN value, as in an empty box,
			// is ignored and leaves Length unchanged.
			_elementValue.ValueChanged += (s, e) =>
				{
					if (!double.IsNaN(_elementValue.Value))
					{
						this.Length = new C1Length(_elementValue.Value, this.Length.HasValue ? this.Length.Value.UnitType : C1LengthUnitType.Px);
					}
				};
			_elementValue.AllowNull = true;
			// OnLengthChanged returns early until both parts exist, so on first template
			// application only the call at the end of InitializeUnitPart takes effect.
			OnLengthChanged(this.Length);
		}

		internal ComboBox _elementUnit = null;
		private void InitializeUnitPart()
		{
			// A chosen unit keeps the current number, or starts at 1.0 when Length is null;
			// choosing px with no length gives 1px. The sentinel fails the type test, so selecting
			// it changes nothing.
			_elementUnit.SelectionChanged += (s_, e_) =>
				{
					var src = _elementUnit.SelectedItem;
					if (src is C1LengthUnitType)
					{
						var unitType = (int)src;
						if (unitType != UnknownUnit)
						{
							this.Length = new C1Length(this.Length.HasValue ? this.Length.Value.Value : 1.0,
								(C1LengthUnitType)unitType);
						}
					}
				};
			_elementUnit.DropDownOpened += (s, e) => this.Units.Remove(UnknownUnit);
			_elementUnit.ItemsSource = this.Units;
			// The combo is hidden while the tool is disabled; Update keeps this in step later on.
			_elementUnit.Visibility = this.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
			OnLengthChanged(this.Length);
		}

		#endregion

		#region IUpdateableTool

		/// <summary>
		/// Requires RichTextBox to be set, since it is dereferenced without a check. The tool is
		/// enabled only where the selection allows inserting columns or rows and the box is enabled
		/// and not read-only.
		/// </summary>
		public void Update()
		{
			_ignoreChange = true;
			this.Length = GetValue(this.RichTextBox.Selection);
			_ignoreChange = false;

			this.IsEnabled =
				this.RichTextBox.Selection.CanInsertColumnsOrRows() &&
				this.RichTextBox.IsEnabled && !this.RichTextBox.IsReadOnly;

			if (_elementUnit != null)
			{
				_elementUnit.Visibility = this.IsEnabled ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		#endregion

		/// <summary>
		/// Example: 30px puts 30 in the box and selects px; Auto shows NaN and locks the box; null
		/// shows NaN and selects the sentinel. The value is written to the document only when the
		/// change did not come from Update, a box is attached and Length is not null.
		/// </summary>
		private void OnLengthChanged(C1Length? old)
		{
			if (_elementValue == null || _elementUnit == null)
				return;

			if (this.Length != null)
			{
				_elementValue.Value = this.Length.Value.IsAuto ? double.NaN : this.Length.Value.Value;
				_elementUnit.SelectedItem = this.Length.Value.UnitType;
			}
			else
			{
				_elementValue.Value = double.NaN;

				if (!Units.Contains(UnknownUnit))
					Units.Add(UnknownUnit);
				_elementUnit.SelectedItem = UnknownUnit;
			}

            // Auto carries no number, so the value box is locked and ignores the mouse. A null
            // Length leaves it editable, so typing a number creates a Px length.
            _elementValue.IsReadOnly = Length != null && Length.Value.IsAuto;
			_elementValue.IsHitTestVisible = ! _elementValue.IsReadOnly;
			if (!_ignoreChange && this.RichTextBox != null && this.Length != null)
			{
				using (new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
				{
					SetValue(this.RichTextBox.Selection, this.Length.Value);
				}
			}
		}

		#region C1RichTextTool

		public C1RichTextBox RichTextBox
		{
			get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
			set { SetValue(RichTextBoxProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RichTextBox"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RichTextBoxProperty =
			C1RichTextTool.RegisterProperty(typeof(C1LengthTool));

		#endregion

		#region Length properties

		public C1Length? Length
		{
			get { return (C1Length?)GetValue(LengthProperty); }
			set { SetValue(LengthProperty, value); }
		}

		public event EventHandler<PropertyChangedEventArgs<C1Length?>> LengthChanged;
		bool _throwLengthChanged = true;

		/// <summary>
		/// The parts and the document are updated before LengthChanged is raised. The event is
		/// raised only while _throwLengthChanged is true.
		/// </summary>
		private static void OnLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as C1LengthTool;
			var oldValue = (C1Length?)e.OldValue;
			c.OnLengthChanged(oldValue);

			if (c.LengthChanged != null && c._throwLengthChanged)
			{
				c.LengthChanged(c, new PropertyChangedEventArgs<C1Length?>
				{
					OldValue = (C1Length?)e.OldValue,
					NewValue = (C1Length?)e.NewValue
				});
			}
		}

		/// <summary>
		/// Identifies the <see cref="Length"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LengthProperty = DependencyProperty.Register(
			"Length",
			typeof(C1Length?),
			typeof(C1LengthTool),
			new PropertyMetadata(OnLengthPropertyChanged));

		#endregion

		#region Header properties

		/// <summary>
		/// Identifies the <see cref="HeaderTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderTemplateProperty =
			DependencyProperty.Register("HeaderTemplate",
				typeof(DataTemplate), typeof(C1LengthTool), null);

		public DataTemplate HeaderTemplate
		{
			get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
			set { SetValue(HeaderTemplateProperty, value); }
		}

		#endregion

		#region MouseOver property

		/// <summary>
		/// Identifies the <see cref="IsMouseOver"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMouseOverProperty =
			DependencyProperty.Register("IsMouseOver",
				typeof(bool), typeof(C1LengthTool),
				new PropertyMetadata(OnIsMouseOverPropertyChanged));

		public bool IsMouseOver
		{
			get { return (bool)GetValue(IsMouseOverProperty); }
			internal set { SetValue(IsMouseOverProperty, value); }
		}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
		bool _throwIsMouseOverChanged = true;

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as C1LengthTool;
			if (c.IsMouseOverChanged != null && c._throwIsMouseOverChanged)
			{
				c.IsMouseOverChanged(c, new PropertyChangedEventArgs<bool>()
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}

			c.ChangeVisualStateCommon(true);
		}

		#endregion
		#region ForceMouseOver property

		/// <summary>
		/// Identifies the <see cref="ForceMouseOver"/> dependency property.
		/// </summary>
		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register("ForceMouseOver",
				typeof(bool), typeof(C1LengthTool),
				new PropertyMetadata(OnForceMouseOverPropertyChanged));

		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = d as C1LengthTool;
			c.ChangeVisualStateCommon(true);
		}

		#endregion

		/// <summary>
		/// The states are applied one after another, so the last one that applies wins. A disabled
		/// tool ends in Disabled. An enabled tool goes to MouseOver, then on to Normal unless it is
		/// hovered or ForceMouseOver is set.
		/// </summary>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			if (!this.IsEnabled)
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);

			if (this.IsEnabled)
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);

			if (this.IsEnabled && !this.IsMouseOver && !this.ForceMouseOver)
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
		}

		/// <summary>
		/// Only mouse pointers change IsMouseOver, so other pointer types neither set nor clear the
		/// hover state.
		/// </summary>
		private void C1Control_MouseLeave(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
				this.IsMouseOver = false;
		}

		private void C1Control_MouseEnter(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
				this.IsMouseOver = true;
		}

		// Initializes a new instance of the C1LengthTool class.
		public C1LengthTool()
		{
			this.DefaultStyleKey = typeof(C1LengthTool);
			this.Loaded += (s, e) => this.ChangeVisualStateCommon(false);
			// Disabling clears IsMouseOver, so when the tool is enabled again it starts in Normal
			// rather than MouseOver.
			this.IsEnabledChanged += (s, a) =>
				{
					if (!this.IsEnabled)
						this.IsMouseOver = false;
					this.ChangeVisualStateCommon(true);
				};
			this.MouseEnter += C1Control_MouseEnter;
			this.MouseLeave += C1Control_MouseLeave;

			SetCustomDefaultValues();
		}

		/// <summary>
		/// Both parts are required. Any part that is found is wired up even if the other is
		/// missing. When errors were collected, _isLoaded is reset, and outside design mode an
		/// exception is thrown, unless no template is set.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;
			base.OnApplyTemplate();

			_isLoaded = true;

			_elementValue = this.GetTemplateChild<C1NumericBox>(ValueElementName, true, ref errors);
			if (_elementValue != null)
				InitializeValuePart();

			_elementUnit = this.GetTemplateChild<ComboBox>(UnitElementName, true, ref errors);
			if (_elementUnit != null)
				InitializeUnitPart();

			if (!string.IsNullOrEmpty(errors))
			{
				_isLoaded = false;

				if (base.Template == null)
					return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
						"Template cannot be applied to C1LengthTool.\nDetails: {0}", errors));
			}
			else
			{
				// to set initial visual state
				ChangeVisualStateCommon(false);
			}
		}

		/// <summary>
		/// Passes the named part to ApplyTemplateHelper.VerifyTemplateChild, which may append to
		/// errors, then returns it cast to T, or null if it is not a T.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors)
			where T : class
		{
			var obj = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, obj, required, ref errors);
			return obj as T;
		}

		/// <summary>
		/// Performs the same check on an entry in root's Resources instead of a template part.
		/// </summary>
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors)
			where T : class
		{
			var obj = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, obj, required, ref errors);
			return obj as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
	}
}
