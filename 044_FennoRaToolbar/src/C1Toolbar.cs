using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Markup;

namespace FennoRa.Toolbar
{
	/// <summary>Provides base functionality to create the <see cref="O:FennoRa.C1Toolbar.C1Toolbar"/> control.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class C1ToolbarBase : ItemsControl
	{
		/// <summary>Obsolete. Use <see cref="O:FennoRa.Toolbar.C1Toolbar.ToolbarItems"/> to get list of toolbar items.</summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Please use ToolbarItems instead.")]
		public new ItemCollection Items
		{
			get
			{
				return base.Items;
			}
		}
	}

	/// <summary>
	/// Represents a toolbar styled with the Microsoft Office ribbon.
	/// </summary>
	[ContentProperty("ToolbarItems")]
	public class C1Toolbar : C1ToolbarBase
	{
		private static readonly DependencyProperty ItemsInternalProperty =
#if SILVERLIGHT		
			DependencyProperty.Register("ItemsInternal", typeof(ObservableCollection<object>), typeof(C1Toolbar), new PropertyMetadata(null));
#else
			DependencyProperty.Register("ItemsInternal", typeof(ObservableCollection<object>), typeof(C1Toolbar), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
#endif

		/// <summary>
		/// Dependency Property used for the binding.
		/// </summary>
		public static readonly DependencyProperty TabItemsSourceProperty =
#if SILVERLIGHT
			DependencyProperty.Register("ToolbarItemsSource", typeof(IEnumerable), typeof(C1Toolbar), new PropertyMetadata(null, new PropertyChangedCallback(OnToolbarItemsSourceChanged)));
#else
			DependencyProperty.Register("ToolbarItemsSource", typeof(IEnumerable), typeof(C1Toolbar), new FrameworkPropertyMetadata(null, OnToolbarItemsSourceChanged));
#endif

		private static bool? licCheck = null;

		/// <summary>
		/// Identifies the <see cref="C1Toolbar"/> ShowHelpButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowHelpButtonProperty =
#if SILVERLIGHT
			DependencyProperty.Register("ShowHelpButton", typeof(bool), typeof(C1Toolbar), new PropertyMetadata(false, new PropertyChangedCallback(OnShowHelpButtonPropertyChanged)));
#else
			DependencyProperty.Register("ShowHelpButton", typeof(bool), typeof(C1Toolbar), new FrameworkPropertyMetadata(false, (PropertyChangedCallback)OnShowHelpButtonPropertyChanged));
#endif

		/// <summary>
		/// Identifies the <see cref="C1Toolbar"/> ShowCollapseButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowCollapseButtonProperty =
#if SILVERLIGHT
			DependencyProperty.Register("ShowCollapseButton", typeof(bool), typeof(C1Toolbar), new PropertyMetadata(false, new PropertyChangedCallback(OnShowCollapseButtonPropertyChanged)));
#else
			DependencyProperty.Register("ShowCollapseButton", typeof(bool), typeof(C1Toolbar), new FrameworkPropertyMetadata(false, (PropertyChangedCallback)OnShowCollapseButtonPropertyChanged));
#endif

		/// <summary>
		/// Identifies the <see cref="C1Toolbar"/> ToolbarGroupStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ToolbarGroupStyleProperty =
#if SILVERLIGHT
			DependencyProperty.Register("ToolbarGroupStyle", typeof(Style), typeof(C1Toolbar), new PropertyMetadata(OnToolbarGroupStylePropertyChanged));
#else
			DependencyProperty.Register("ToolbarGroupStyle", typeof(Style), typeof(C1Toolbar), new FrameworkPropertyMetadata((PropertyChangedCallback)OnToolbarGroupStylePropertyChanged));
#endif

		/// <summary>
		/// Identifies the <see cref="C1Toolbar"/> ToolbarTabStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty ToolbarTabStyleProperty =
#if SILVERLIGHT
			DependencyProperty.Register("ToolbarTabStyle", typeof(Style), typeof(C1Toolbar), new PropertyMetadata(OnToolbarTabStylePropertyChanged));
#else
			DependencyProperty.Register("ToolbarTabStyle", typeof(Style), typeof(C1Toolbar), new FrameworkPropertyMetadata((PropertyChangedCallback)OnToolbarTabStylePropertyChanged));
#endif

		/// <summary>Identifies the <see cref="MouseOverBrush"/> dependency property.</summary>
		public static readonly DependencyProperty MouseOverBrushProperty =
			DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1Toolbar), null);
		/// <summary>Identifies the <see cref="PressedBrush"/> dependency property.</summary>
		public static readonly DependencyProperty PressedBrushProperty =
			DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1Toolbar), null);
		/// <summary>Identifies the <see cref="FocusBrush"/> dependency property.</summary>
		public static readonly DependencyProperty FocusBrushProperty =
			DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1Toolbar), null);

		internal void OnHelpClick()
		{
			if (HelpClick != null)
			{
				HelpClick(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Represents an event handler that handles toolbar help button clicks.
		/// </summary>
		public event EventHandler HelpClick;

		private void SetCustomDefaultValues()
		{
			LicenseHelper(typeof(C1Toolbar), this);

			SetValue(ItemsInternalProperty, new ObservableCollection<object>());

			ToolbarItems.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
		}

		private void OnToolbarTabStyleChanged(Style oldValue)
		{
			if (tabControl != null && tabControl.Style == oldValue)
			{
				tabControl.Style = ToolbarTabStyle;
			}
		}

		private void OnToolbarGroupStyleChanged(Style oldValue)
		{
			if (tabControl != null)
			{
				for (int i = 0; i < tabControl.Items.Count; i++)
				{
					var tabItem = tabControl.Items[i] as C1ToolbarTabItem;
					if (tabItem != null)
					{
						foreach (C1ToolbarGroup group in tabItem.Groups)
						{
							if (group.Style == oldValue)
							{
								group.Style = ToolbarGroupStyle;
							}
						}
					}
				}
			}
		}

		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SyncItems();
		}

		/// <summary>
		/// Gets the collection used to generate the content of the Toolbar.
		/// </summary>
		public ObservableCollection<object> ToolbarItems 
		{
			get
			{ 
				return (ObservableCollection<object>)GetValue(ItemsInternalProperty);
			}
		}

		/// <summary>
		/// Gets or sets an enumerable collection that is used to generate a collection of TabItems or ToolbarButtons that represent the tabs and its contents within the toolbar.
		/// </summary>
		public IEnumerable ToolbarItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(TabItemsSourceProperty);
			}
			set
			{
				SetValue(TabItemsSourceProperty, value);
			}
		}

		private static void OnToolbarItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var c1toolbar = (C1Toolbar)obj;
			c1toolbar.SyncItems();
		}

		private C1ToolbarTabControl tabControl;
		private ItemsPresenter itemsPresenter;

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			{
				tabControl = GetTemplateChild("tabControl") as C1ToolbarTabControl;
				if (tabControl != null)
				{
					tabControl.Toolbar = this;
					if (tabControl.ReadLocalValue(FrameworkElement.StyleProperty) == DependencyProperty.UnsetValue && ToolbarTabStyle != null)
					{
						tabControl.Style = ToolbarTabStyle;
					}
					tabControl.SetBinding(Control.ForegroundProperty, this, tb => tb.Foreground);
				}
				itemsPresenter = GetTemplateChild("itemsPresenter") as ItemsPresenter;
				SyncItems();
			}
		}

		private bool insync;

		private void SyncItems()
		{
			if (insync) return;
			insync = true;

			if (ToolbarItemsSource != null)
			{
				ToolbarItems.Clear();

				foreach (var item in ToolbarItemsSource)
				{
					var c1item = new C1ToolbarTabItem() { DataContext = item };
					ToolbarItems.Add(c1item);
				}
			}
			if (tabControl != null && itemsPresenter != null)
			{
				tabControl.Items.Clear();
				Items.Clear();
				var foundT = false;
				foreach (var item in ToolbarItems)
				{
					if (item is C1TabItem)
					{
						foundT = true;
						var newTabItem = (C1TabItem)item;
						newTabItem.SetBinding(Control.FontFamilyProperty, this, tb => tb.FontFamily);
						newTabItem.SetBinding(Control.FontSizeProperty, this, tb => tb.FontSize);
						newTabItem.SetBinding(Control.FontStretchProperty, this, tb => tb.FontStretch);
						newTabItem.SetBinding(Control.FontStyleProperty, this, tb => tb.FontStyle);
						newTabItem.SetBinding(Control.FontWeightProperty, this, tb => tb.FontWeight);
						newTabItem.SetBinding(Control.BackgroundProperty, this, tb => tb.Background);
						newTabItem.SetBinding(Control.BorderBrushProperty, this, tb => tb.BorderBrush);
						
						newTabItem.SetBinding(C1TabItem.PressedBrushProperty, this, tb => tb.PressedBrush);
						newTabItem.SetBinding(C1TabItem.MouseOverBrushProperty, this, tb => tb.MouseOverBrush);
						
						if (newTabItem.Parent != tabControl)
						{
							var parent = newTabItem.Parent as C1TabControl;
							if (parent != null)
							{
								parent.Items.Remove(newTabItem);
							}
						}
						if (!tabControl.Items.Contains(newTabItem))
						{
							tabControl.Items.Add(newTabItem);
						}
					}
					else
					{
						Items.Add(item);
					}
				}
				if (foundT)
				{
					tabControl.Visibility = Visibility.Visible;
					itemsPresenter.Visibility = Visibility.Collapsed;
				}
				else
				{
					tabControl.Visibility = Visibility.Collapsed;
					itemsPresenter.Visibility = Visibility.Visible;
				}
			}
			else
			{
				Items.Clear();
				foreach (var item in ToolbarItems)
				{
					Items.Add(item);
				}
			}
			insync = false;
		}

		/// <summary>
		/// Called when the element and style for the item have been specified so that information from the parent can be transferred to the item.
		/// </summary>
		/// <param name="element">The element that is used to display the specified item.</param>
		/// <param name="item">The specified item.</param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			var el = element as C1ToolbarGroup;
			if (el != null)
			{
				{
					el.SetBinding(Control.FontFamilyProperty, this, tb => tb.FontFamily);
					el.SetBinding(Control.FontSizeProperty, this, tb => tb.FontSize);
					el.SetBinding(Control.FontStretchProperty, this, tb => tb.FontStretch);
					el.SetBinding(Control.FontStyleProperty, this, tb => tb.FontStyle);
					el.SetBinding(Control.FontWeightProperty, this, tb => tb.FontWeight);
					el.SetBinding(Control.ForegroundProperty, this, tb => tb.Foreground);
					el.SetBinding(Control.BackgroundProperty, this, tb => tb.Background);
					el.SetBinding(Control.BorderBrushProperty, this, tb => tb.BorderBrush);

					el.SetBinding(C1ToolbarGroup.PressedBrushProperty, this, tb => tb.PressedBrush);
					el.SetBinding(C1ToolbarGroup.MouseOverBrushProperty, this, tb => tb.MouseOverBrush);
					el.SetBinding(C1ToolbarGroup.FocusBrushProperty, this, tb => tb.FocusBrush);
				}
			}
		}

		private void OnShowCollapseButtonChanged(bool oldValue)
		{
			if (tabControl != null && tabControl._elementCollapseButton != null)
			{
				tabControl._elementCollapseButton.Visibility = ShowCollapseButton ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void OnShowHelpButtonChanged(bool oldValue)
		{
			if (tabControl != null && tabControl._elementHelpButton != null)
			{
				tabControl._elementHelpButton.Visibility = ShowHelpButton ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		internal static void LicenseHelper(Type type, FrameworkElement element)
		{
			if (licCheck == null)
			{
				try
				{
					Assembly assembly = System.Reflection.Assembly.GetCallingAssembly();
					if (assembly.FullName.ToLower().StartsWith("grapecity.silverlight.spreadsheet.ui")
						&& assembly.FullName.EndsWith("PublicKeyToken=3ef656c0a61aba3a"))
						licCheck = false;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Information used to customize the Control's chrome for
		/// displaying the Help Button.
		/// </summary>
		public bool ShowHelpButton
		{
			get
			{
				return (bool)GetValue(ShowHelpButtonProperty);
			}
			set
			{
				SetValue(ShowHelpButtonProperty, value);
			}
		}

		/// <summary>
		/// Handles changes to the ShowHelpButton property.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> on which
		/// the property has changed value.
		/// </param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		private static void OnShowHelpButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1Toolbar ctrl = d as C1Toolbar;
			bool oldValue = (bool)e.OldValue;
			ctrl.OnShowHelpButtonChanged(oldValue);
		}

		/// <summary>
		/// Information used to customize the Control's chrome for
		/// displaying the Collapse Button.
		/// </summary>
		public bool ShowCollapseButton
		{
			get
			{
				return (bool)GetValue(ShowCollapseButtonProperty);
			}
			set
			{ 
				SetValue(ShowCollapseButtonProperty, value);
			}
		}



		/// <summary>
		/// Handles changes to the ShowCollapseButton property.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> on which
		/// the property has changed value.
		/// </param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		private static void OnShowCollapseButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1Toolbar ctrl = d as C1Toolbar;
			bool oldValue = (bool)e.OldValue;
			ctrl.OnShowCollapseButtonChanged(oldValue);
		}

		/// <summary>
		/// Customize the style of the individual toolbar groups.
		/// </summary>
		public Style ToolbarGroupStyle
		{
			get
			{
				return (Style)GetValue(ToolbarGroupStyleProperty);
			}
			set
			{
				SetValue(ToolbarGroupStyleProperty, value);
			}
		}
		/// <summary>
		/// Handles changes to the ToolbarGroupStyle property.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> on which
		/// the property has changed value.
		/// </param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		private static void OnToolbarGroupStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ctrl = d as C1Toolbar;
			Style oldValue = (Style)e.OldValue;
			ctrl.OnToolbarGroupStyleChanged(oldValue);
		}

		/// <summary>
		/// Information used to customize the style of the individual toolbar tab
		/// </summary>
		public Style ToolbarTabStyle
		{
			get
			{
				return (Style)GetValue(ToolbarTabStyleProperty);
			}
			set
			{
				SetValue(ToolbarTabStyleProperty, value);
			}
		}
		/// <summary>
		/// Handles changes to the ToolbarTabStyle property.
		/// </summary>
		/// <param name="d">
		/// The <see cref="DependencyObject"/> on which
		/// the property has changed value.
		/// </param>
		/// <param name="e">
		/// Event data that is issued by any event that
		/// tracks changes to the effective value of this property.
		/// </param>
		private static void OnToolbarTabStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ctrl = d as C1Toolbar;
			Style oldValue = (Style)e.OldValue;
			ctrl.OnToolbarTabStyleChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to highlight tool bar button during mouse over event.
		/// </summary>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to highlight tool bar button during pressed event.
		/// </summary>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="Brush"/> to highlight tool bar button during focused event.
		/// </summary>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1Toolbar"/> control.
		/// </summary>
		public C1Toolbar()
		{
			DefaultStyleKey = typeof(C1Toolbar);
			SetCustomDefaultValues();
		}
	}
}
