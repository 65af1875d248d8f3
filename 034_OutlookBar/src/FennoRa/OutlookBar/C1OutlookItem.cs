using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Linq;
using System.Windows.Resources;

namespace FennoRa.OutlookBar
{
	/// <summary>
	/// Represents the content of each tab in the <see cref="C1OutlookBar"/> control.
	/// </summary>
	[TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
	[TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
	[TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
	[TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
	[TemplateVisualState(GroupName = "StateStates", Name = "Expanded")]
	[TemplateVisualState(GroupName = "StateStates", Name = "Collapsed")]
	[TemplateVisualState(GroupName = "StateStates", Name = "Overflow")]
	[TemplatePart(Name = C1OutlookItem.IconPresenterElementName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = C1OutlookItem.HeaderPresenterElementName, Type = typeof(ContentPresenter))]
	public class C1OutlookItem : ContentControl
	{
		private const string DefaultDataTrmplate =
	@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml""> <Image Source=""{0}""/> </DataTemplate>";

		internal const string IconPresenterElementName = "IconPresenter";
		internal const string HeaderPresenterElementName = "HeaderPresenter";

		private AutomationPeer _peer;
		internal C1OutlookBar OutlookBar;

		// Private Fields

		private OutlookItemState _state = OutlookItemState.Normal;
		private DataTemplate _defaultTemplate;

		internal ContentPresenter _elementIconPresenter = null;
		internal ContentPresenter _elementHeaderPresenter = null;

		private bool _throwIsMouseOverChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1OutlookItem"/> class.
		/// </summary>
		public C1OutlookItem()
		{
			_throwIsMouseOverChanged = true;
			this.DefaultStyleKey = typeof(C1OutlookItem);

			// Visual states are applied again on Loaded without transitions, so the item starts in
			// the right state even when the template was applied earlier.
			this.Loaded += (s, e) =>
			{
				ChangeVisualStateSelection(false);
				ChangeVisualStateCommon(false);
			};

			this.IsEnabledChanged += (s, a) =>
			{
				// A disabled item drops its hover flag so that it is not still shown as hovered
				// once re-enabled.
				if (!this.IsEnabled)
					IsMouseOver = false;
				ChangeVisualStateCommon(true);
			};

			this.MouseEnter += new MouseEventHandler(C1Control_MouseEnter);
			this.MouseLeave += new MouseEventHandler(C1Control_MouseLeave);

			SetCustomDefaultValues();
		}

		/// <summary>
		/// Creates the automation peer for this item.
		/// </summary>
		/// <returns>
		/// The automation peer for this item.
		/// </returns>
		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
		{
			// The peer is created once and cached. If the factory returns null, the base peer is
			// used.
			if (_peer == null)
			{
				_peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1OutlookItem));
			}

			if (_peer == null)
			{
				return base.OnCreateAutomationPeer();
			}
			return _peer;
		}

		private void SetCustomDefaultValues()
		{
			// Clicking only selects. Clicking an already selected item does not deselect it.
			this.MouseLeftButtonDown += (s, e) =>
			{
				this.IsSelected = true;
			};
		}

		/// <summary>
		/// Builds the visual tree from the control template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Content is cleared from the old presenters before the new template replaces them.
			OnBeforeApplyTemplate();
			string errors = string.Empty;
			base.OnApplyTemplate();

			_elementIconPresenter = GetTemplateChild<ContentPresenter>(IconPresenterElementName, false, ref errors);
			if (_elementIconPresenter != null)
				InitializeIconPresenterPart();

			_elementHeaderPresenter = GetTemplateChild<ContentPresenter>(HeaderPresenterElementName, false, ref errors);
			if (_elementHeaderPresenter != null)
				InitializeHeaderPresenterPart();

			// A missing part puts a message into errors and aborts template application, except at
			// design time or when no Template is set. Visual states and presenter content are
			// updated only on success.
			if (!string.IsNullOrEmpty(errors))
			{
				if (Template != null && !PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OutlookItem.\nDetails: {0}", errors));
				}
			}
			else
			{
				ChangeVisualStateSelection(false);
				ChangeVisualStateCommon(false);
				OnAfterApplyTemplate();
			}
		}

		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		private void OnBeforeApplyTemplate()
		{
			if (_elementIconPresenter != null)
				_elementIconPresenter.Content = null;
			if (_elementHeaderPresenter != null)
				_elementHeaderPresenter.Content = null;
		}

		private void OnAfterApplyTemplate()
		{
			ItemUpdate();
		}

		/// <summary>
		/// Selection is reported to the parent bar by index. Deselecting clears the bar's selection
		/// only when this item is the bar's current SelectedItem, so unselecting some other item
		/// never clears the real selection. With no OutlookBar the flag only changes the visual
		/// state.
		/// </summary>
		private void OnIsSelectedChanged(bool oldValue)
		{
			if (OutlookBar != null)
			{
				if (IsSelected)
				{
					OutlookBar.SelectedIndex = OutlookBar.IndexFromOutlookItem(this);
				}
				else
				{
					if (object.ReferenceEquals(OutlookBar.SelectedItem, this))
					{
						OutlookBar.SelectedIndex = -1;
					}
				}
			}
		}

		// Properties C1OutlookItem

		#region IsSelected
		/// <summary>
		/// Identifies the <see cref="IsSelected"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty =
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1OutlookItem), new PropertyMetadata(OnIsSelectedPropertyChanged));

		/// <summary>
		/// Gets or sets whether the item is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			bool oldValue = (bool)e.OldValue;
			item.OnIsSelectedChanged(oldValue);
			item.ChangeVisualStateSelection(true);
		}
		#endregion //End of IsSelected

		#region State
		/// <summary>
		/// Setting the same value does nothing. A new value moves to the matching StateStates
		/// visual state and rebuilds the presenters. Normal maps to Expanded; every other enum
		/// member's name must match a visual state in the template.
		/// </summary>
		internal OutlookItemState State
		{
			get
			{
				return _state;
			}

			set
			{
				if (_state != value)
				{
					_state = value;

					VisualStateHelper.GoToState(this, _state == OutlookItemState.Normal ? "Expanded" : _state.ToString(), true);
					ItemUpdate();
				}
			}
		}
		#endregion //End of State

		internal DataTemplate GetDefaultDataTemplate()
		{
			// The {0} slot becomes "{Binding}", so the Image Source binds to the presenter's
			// content. The template is built once per item and cached in _defaultTemplate.
			string xaml = string.Format(DefaultDataTrmplate, "{Binding}");
			return PlatformIndependent.C1LoadXaml<DataTemplate>(xaml);
		}
		/// <summary>
		/// This method is used to update the presenters.
		/// </summary>
		private void ItemUpdate()
		{
			if (_defaultTemplate == null)
			{
				_defaultTemplate = GetDefaultDataTemplate();
			}

			object icon;
			DataTemplate template;
			object header;
			DataTemplate headerTemplate;
			// Normal shows the large icon with the header. Collapsed shows the large icon with no
			// header. Every other state, such as Overflow, shows the small icon with no header. An
			// item-level template takes precedence, and the bar's template is the fallback when
			// the item has none.
			if (State == OutlookItemState.Normal)
			{
				icon = LargeIcon;
				template = LargeIconTemplate;
				if (template == null)
				{
					if (OutlookBar != null)
						template = OutlookBar.LargeIconTemplate;
				}
				header = Header;
				headerTemplate = HeaderTemplate;
			}
			else if (State == OutlookItemState.Collapsed)
			{
				icon = LargeIcon;
				template = LargeIconTemplate;
				if (template == null)
				{
					if (OutlookBar != null)
						template = OutlookBar.LargeIconTemplate;
				}
				header = null;
				headerTemplate = null;
			}
			else
			{
				icon = SmallIcon;
				template = SmallIconTemplate;
				if (template == null)
				{
					if (OutlookBar != null)
						template = OutlookBar.SmallIconTemplate;
				}
				header = null;
				headerTemplate = null;
			}

			if (_elementIconPresenter != null)
			{
				// The icon, or DataContext when a template exists but no icon is set, is assigned
				// before any template is applied. Templates applied further down then render this
				// content.
				_elementIconPresenter.Content = icon;
				if (template == null)
					_elementIconPresenter.Content = icon;
				else
				{
					if (icon != null)
						_elementIconPresenter.Content = icon;
					else
						_elementIconPresenter.Content = DataContext;
				}

				// With a template but no icon, the template renders DataContext, so it is applied
				// here. When an icon is present, the template is applied only on the ValidatePath
				// branch below.
				if (template != null && icon == null)
					C1OutlookBar.FastUpdateTemplate(_elementIconPresenter, template);
				if (template == null)
					template = _defaultTemplate;

				// Only when OutlookBar.ValidatePath accepts the icon is the image template
				// applied; the default template shows the value through an Image bound to
				// {Binding}. OutlookBar is read here without a null check, so this point assumes
				// the item has been attached to a bar.
				if (OutlookBar.ValidatePath(icon))
				{
					// At design time the path is loaded as an application resource stream and
					// wrapped in an Image by hand, instead of going through the template.
					if (PlatformIndependent.IsInDesignMode(this))
					{
						Uri uri = new Uri(icon as string, UriKind.RelativeOrAbsolute);
						StreamResourceInfo sri = Application.GetResourceStream(uri);
						BitmapImage image = new BitmapImage();
						image.SetSource(sri.Stream);
						Image img = new Image();
						img.Source = image;
						_elementIconPresenter.Content = img;
					}
					else
						C1OutlookBar.FastUpdateTemplate(_elementIconPresenter, template);
				}
			}
			if (_elementHeaderPresenter != null)
			{
				// Header content is null in the collapsed and overflow states, which hides the
				// header.
				_elementHeaderPresenter.Content = header;
				if (headerTemplate != null)
					C1OutlookBar.FastUpdateTemplate(_elementHeaderPresenter, headerTemplate);
			}
		}

		void ParentUpdate()
		{
			if (OutlookBar != null)
			{
				OutlookBar.ParentUpdate();
			}
		}

		#region Header
		/// <summary>
		/// Identifies the <see cref="Header"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof(object), typeof(C1OutlookItem), new PropertyMetadata(OnHeaderPropertyChanged));

		/// <summary>
		/// Gets or sets the header of the item.
		/// </summary>
		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			item.OnHeaderChanged(e.OldValue);
		}

		/// <summary>
		/// Identifies the <see cref="HeaderTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderTemplateProperty =
			DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1OutlookItem), new PropertyMetadata(OnHeaderTemplatePropertyChanged));

		/// <summary>
		/// Gets or sets the template used to display the header.
		/// </summary>
		public DataTemplate HeaderTemplate
		{
			get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
			set { SetValue(HeaderTemplateProperty, value); }
		}

		private static void OnHeaderTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
			item.OnHeaderTemplateChanged(oldValue);
		}

		private void OnHeaderChanged(object oldValue)
		{
			ItemUpdate();
			ParentUpdate();
		}


		private void OnHeaderTemplateChanged(object oldValue)
		{
			ItemUpdate();
			ParentUpdate();
		}
		#endregion //End of Header

		#region SmallIcon
		/// <summary>
		/// Identifies the <see cref="SmallIcon"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SmallIconProperty =
			DependencyProperty.Register("SmallIcon", typeof(object), typeof(C1OutlookItem), new PropertyMetadata(OnSmallIconPropertyChanged));

		/// <summary>
		/// Gets or sets the icon shown when the item is in the overflow area.
		/// </summary>
		[TypeConverter(typeof(ImageSourceConverter))]
		public object SmallIcon
		{
			get { return GetValue(SmallIconProperty); }
			set { SetValue(SmallIconProperty, value); }
		}

		private static void OnSmallIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			item.OnSmallIconChanged(e.OldValue);
		}

		/// <summary>
		/// Identifies the <see cref="SmallIconTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SmallIconTemplateProperty =
			DependencyProperty.Register("SmallIconTemplate", typeof(DataTemplate), typeof(C1OutlookItem), new PropertyMetadata(OnSmallIconTemplatePropertyChanged));

		/// <summary>
		/// Gets or sets the template used to display the small icon.
		/// </summary>
		public DataTemplate SmallIconTemplate
		{
			get { return (DataTemplate)GetValue(SmallIconTemplateProperty); }
			set { SetValue(SmallIconTemplateProperty, value); }
		}

		private static void OnSmallIconTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
			item.OnSmallIconTemplateChanged(oldValue);
		}

		private void OnSmallIconChanged(object oldValue)
		{
			// The icon value is shown in more than one place, and a UIElement can have only one
			// visual parent, so element instances are rejected here.
			if (SmallIcon is UIElement)
			{
				throw new Exception("SmallIcon cannot be a UIElement because it's placed in the visual tree twice");
			}

			ItemUpdate();
			ParentUpdate();
		}


		private void OnSmallIconTemplateChanged(DataTemplate oldValue)
		{
			ItemUpdate();
			ParentUpdate();
		}
		#endregion //End of SmallIcon

		#region LargeIcon
		/// <summary>
		/// Identifies the <see cref="LargeIcon"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LargeIconProperty =
			DependencyProperty.Register("LargeIcon", typeof(object), typeof(C1OutlookItem), new PropertyMetadata(OnLargeIconPropertyChanged));

		/// <summary>
		/// Gets or sets the icon shown when the item is expanded or collapsed.
		/// </summary>
		[TypeConverter(typeof(ImageSourceConverter))]
		public object LargeIcon
		{
			get { return GetValue(LargeIconProperty); }
			set { SetValue(LargeIconProperty, value); }
		}

		private static void OnLargeIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			item.OnLargeIconChanged(e.OldValue);
		}

		/// <summary>
		/// Identifies the <see cref="LargeIconTemplate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LargeIconTemplateProperty =
			DependencyProperty.Register("LargeIconTemplate", typeof(DataTemplate), typeof(C1OutlookItem), new PropertyMetadata(OnLargeIconTemplatePropertyChanged));

		/// <summary>
		/// Gets or sets the template used to display the large icon.
		/// </summary>
		public DataTemplate LargeIconTemplate
		{
			get { return (DataTemplate)GetValue(LargeIconTemplateProperty); }
			set { SetValue(LargeIconTemplateProperty, value); }
		}

		private static void OnLargeIconTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			DataTemplate oldValue = (DataTemplate)e.OldValue;
			item.OnLargeIconTemplateChanged(oldValue);
		}

		/// <summary>
		/// Unlike the small icon and header handlers, this does not call ItemUpdate. The item's own
		/// presenter picks up the new large icon on the next State change or template application.
		/// </summary>
		private void OnLargeIconChanged(object oldValue)
		{
			ParentUpdate();
		}


		private void OnLargeIconTemplateChanged(DataTemplate oldValue)
		{
			ParentUpdate();
		}
		#endregion //End of LargeIcon

		#region IsMouseOver
		/// <summary>
		/// Identifies the <see cref="IsMouseOver"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsMouseOverProperty =
			DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1OutlookItem), new PropertyMetadata(OnIsMouseOverPropertyChanged));

		/// <summary>
		/// Gets whether the mouse is over the item.
		/// </summary>
		public bool IsMouseOver
		{
			get { return (bool)GetValue(IsMouseOverProperty); }
			internal set { SetValue(IsMouseOverProperty, value); }
		}

		/// <summary>
		/// Occurs when the <see cref="IsMouseOver"/> property changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			// _throwIsMouseOverChanged gates the public event. The visual state is updated
			// regardless.
			if (item.IsMouseOverChanged != null && item._throwIsMouseOverChanged)
			{
				item.IsMouseOverChanged(item, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
			}
			item.ChangeVisualStateCommon(true);
		}
		#endregion //End of IsMouseOver

		#region ForceMouseOver
		internal static readonly DependencyProperty ForceMouseOverProperty =
			DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1OutlookItem), new PropertyMetadata(OnForceMouseOverPropertyChanged));

		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}

		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1OutlookItem item = d as C1OutlookItem;
			item.ChangeVisualStateCommon(true);
		}
		#endregion //End of ForceMouseOver

		#region Brushes
		/// <summary>
		/// Identifies the <see cref="MouseOverBrush"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1OutlookItem), null);

		/// <summary>
		/// Gets or sets the brush used when the mouse is over the item.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="SelectedBackground"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty =
			DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(C1OutlookItem), null);

		/// <summary>
		/// Gets or sets the background used when the item is selected.
		/// </summary>
		public Brush SelectedBackground
		{
			get { return (Brush)GetValue(SelectedBackgroundProperty); }
			set { SetValue(SelectedBackgroundProperty, value); }
		}
		#endregion //End of Brushes

		private void C1Control_MouseLeave(object sender, MouseEventArgs e)
		{
			// Only real mouse pointers change IsMouseOver; other pointer types, for example touch,
			// leave it unchanged.
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
				IsMouseOver = false;
		}

		private void C1Control_MouseEnter(object sender, MouseEventArgs e)
		{
			if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
				IsMouseOver = true;
		}

		void InitializeIconPresenterPart()
		{
		}

		void InitializeHeaderPresenterPart()
		{
		}

		#region ChangeVisualState

		/// <summary>
		/// Changes the control's current selection visual state.
		/// </summary>
		/// <param name="useTransitions">indicates whether state transitions should
		/// use standard transitions or occur immediately.</param>
		protected void ChangeVisualStateSelection(bool useTransitions)
		{
			// Unselected and Selected are mutually exclusive, so exactly one of them is entered.
			if (!IsSelected) VisualStateHelper.GoToState(this, "Unselected", useTransitions);
			if (IsSelected) VisualStateHelper.GoToState(this, "Selected", useTransitions);
		}

		/// <summary>
		/// Changes the control's current common visual state.
		/// </summary>
		/// <param name="useTransitions">indicates whether state transitions should
		/// use standard transitions or occur immediately.</param>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			// Disabled, MouseOver and Normal all belong to the CommonStates group, so the last
			// GoToState call wins. An enabled item first enters MouseOver and then drops to Normal
			// only when neither IsMouseOver nor ForceMouseOver is set. ForceMouseOver lets the bar
			// hold the hover look without the pointer being over the item.
			if (!IsEnabled) VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			if (IsEnabled) VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
			if (IsEnabled && !IsMouseOver && !ForceMouseOver) VisualStateHelper.GoToState(this, "Normal", useTransitions);
		}
		#endregion
	}
}
