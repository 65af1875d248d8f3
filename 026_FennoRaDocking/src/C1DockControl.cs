using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Windows.Data;
using FennoRa;
using System.Linq;
using System.Globalization;

namespace FennoRa.Docking
{
	[global::System.Windows.StyleTypedPropertyAttribute(Property="WindowStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockWindow))]
	[global::System.Windows.TemplatePartAttribute(Name="Picker", Type=typeof(global::FennoRa.Docking.C1DockPicker))]
	[global::System.Windows.StyleTypedPropertyAttribute(Property="InnerPickerStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockPicker))]
	[global::System.Windows.TemplatePartAttribute(Name="LeftSlidingHeader", Type=typeof(global::System.Windows.Controls.StackPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="TopSlidingHeader", Type=typeof(global::System.Windows.Controls.StackPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="RightSlidingHeader", Type=typeof(global::System.Windows.Controls.StackPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="BottomSlidingHeader", Type=typeof(global::System.Windows.Controls.StackPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="SlidingHost", Type=typeof(global::FennoRa.Docking.C1DockSlidingPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="FloatingHost", Type=typeof(global::System.Windows.Controls.Canvas))]
	[global::System.Windows.TemplatePartAttribute(Name="DockedHost", Type=typeof(global::FennoRa.Docking.C1DockControlPanel))]
	[global::System.Windows.TemplatePartAttribute(Name="Preview", Type=typeof(global::FennoRa.Docking.C1DockPreview))]
	[global::System.Windows.StyleTypedPropertyAttribute(Property="PreviewStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockPreview))]
	[global::System.Windows.StyleTypedPropertyAttribute(Property="DockTabControlStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockTabControl))]
	[global::System.Windows.StyleTypedPropertyAttribute(Property="SplitterStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockSplitter))]
	[global::System.Windows.StyleTypedPropertyAttribute(Property="OuterPickerStyle", StyleTargetType=typeof(global::FennoRa.Docking.C1DockPicker))]
	public class C1DockControl : ItemsControl
	{
		#region Template part names

		internal const string DockedHostElementName = "DockedHost";
		internal const string LeftSlidingHeaderElementName = "LeftSlidingHeader";
		internal const string TopSlidingHeaderElementName = "TopSlidingHeader";
		internal const string RightSlidingHeaderElementName = "RightSlidingHeader";
		internal const string BottomSlidingHeaderElementName = "BottomSlidingHeader";
		internal const string SlidingHostElementName = "SlidingHost";
		internal const string FloatingHostElementName = "FloatingHost";

		/// <summary>
		/// Defines the name of the C1DockPicker template part.
		/// </summary>
		internal const string PickerElementName = "Picker";
		internal const string PreviewElementName = "Preview";

		#endregion

		#region Template parts and state

		internal bool Anchoring;
		internal bool Populating;
		internal bool _isDragOut;
		internal bool _isLoaded;

		internal C1DockControlPanel _elementDockedHost;
		internal StackPanel _elementLeftSlidingHeader;
		internal StackPanel _elementTopSlidingHeader;
		internal StackPanel _elementRightSlidingHeader;
		internal StackPanel _elementBottomSlidingHeader;
		internal C1DockSlidingPanel _elementSlidingHost;
		internal Canvas _elementFloatingHost;
		internal C1DockPicker _elementPicker;
		internal C1DockPreview _elementPreview;

		#endregion

		/// <summary>
		/// Identifies the SlidingDuration dependency property.
		/// </summary>
		public static readonly DependencyProperty SlidingDurationProperty = DependencyProperty.Register(
			"SlidingDuration",
			typeof(TimeSpan),
			typeof(C1DockControl),
			new PropertyMetadata(TimeSpan.FromSeconds(0.2)));

		/// <summary>
		/// Identifies the PreviewStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty PreviewStyleProperty = DependencyProperty.Register(
			"PreviewStyle",
			typeof(Style),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the DockTabControlStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty DockTabControlStyleProperty = DependencyProperty.Register(
			"DockTabControlStyle",
			typeof(Style),
			typeof(C1DockControl),
			new PropertyMetadata(OnDockTabControlStylePropertyChanged));

		/// <summary>
		/// Identifies the SplitterStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty SplitterStyleProperty = DependencyProperty.Register(
			"SplitterStyle",
			typeof(Style),
			typeof(C1DockControl),
			new PropertyMetadata(OnSplitterStylePropertyChanged));

		/// <summary>
		/// Identifies the OuterPickerStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty OuterPickerStyleProperty = DependencyProperty.Register(
			"OuterPickerStyle",
			typeof(Style),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the InnerPickerStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty InnerPickerStyleProperty = DependencyProperty.Register(
			"InnerPickerStyle",
			typeof(Style),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the WindowStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register(
			"WindowStyle",
			typeof(Style),
			typeof(C1DockControl),
			new PropertyMetadata(OnWindowStylePropertyChanged));

		/// <summary>
		/// Identifies the MouseOverBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
			"MouseOverBrush",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the PressedBrush dependency property.
		/// </summary>
		public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
			"PressedBrush",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the HeaderBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register(
			"HeaderBackground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the HeaderForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register(
			"HeaderForeground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the SelectedBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedBackgroundProperty = DependencyProperty.Register(
			"SelectedBackground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the TabStripBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty TabStripBackgroundProperty = DependencyProperty.Register(
			"TabStripBackground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the TabStripForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty TabStripForegroundProperty = DependencyProperty.Register(
			"TabStripForeground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the TabControlBackground dependency property.
		/// </summary>
		public static readonly DependencyProperty TabControlBackgroundProperty = DependencyProperty.Register(
			"TabControlBackground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Identifies the TabControlForeground dependency property.
		/// </summary>
		public static readonly DependencyProperty TabControlForegroundProperty = DependencyProperty.Register(
			"TabControlForeground",
			typeof(Brush),
			typeof(C1DockControl),
			null);

		/// <summary>
		/// Occurs when a C1DockPicker is about to display.
		/// </summary>
		public event EventHandler<PickerLoadingEventArgs> PickerLoading = delegate { return; };


		/// <summary>
		/// Occurs when a view of C1DockControl changed.
		/// </summary>
		public event EventHandler<EventArgs> ViewChanged = delegate { return; };

		/// <summary>
		/// Occurs when a C1DockTabControl is about to slide up.
		/// </summary>
		public event EventHandler<SlidingEventArgs> SlidingOpening = delegate { return; };

		/// <summary>
		/// Occurs when a C1DockTabControl slides up.
		/// </summary>
		public event EventHandler<SlidingEventArgs> SlidingOpened = delegate { return; };

		/// <summary>
		/// Occurs when a C1DockTabControl is about to slide down.
		/// </summary>
		public event EventHandler<SlidingEventArgs> SlidingClosing = delegate { return; };

		/// <summary>
		/// Occurs when a C1DockTabControl slides down.
		/// </summary>
		public event EventHandler<SlidingEventArgs> SlidingClosed = delegate { return; };


		/// <summary>
		/// Occurs when a C1DockTabControl.DockMode or C1DockGroup.DockMode is changed.
		/// </summary>
		public event EventHandler<ItemDockModeChangedEventArgs> ItemDockModeChanged = delegate { return; };

		/// <summary>
		/// Raises the PickerLoading event.
		/// </summary>
		/// <param name="e">Event data.</param>
		internal void OnPickerLoading(PickerLoadingEventArgs e)
		{
			PickerLoading(this, e);
		}

		/// <summary>
		/// Raises the ViewChanged event.
		/// </summary>
		internal void OnViewChanged()
		{
			ViewChanged(this, new EventArgs());
		}

		/// <summary>
		/// Raises the SlidingOpening event of a C1DockControl instance.
		/// </summary>
		/// <param name="args">Event data.</param>
		internal void OnSlidingOpening(SlidingEventArgs args)
		{
			SlidingOpening(this, args);
		}

		/// <summary>
		/// Raises the SlidingOpened event of a C1DockControl instance.
		/// </summary>
		/// <param name="args">Event data.</param>
		internal void OnSlidingOpened(SlidingEventArgs args)
		{
			SlidingOpened(this, args);
		}

		/// <summary>
		/// Raises the SlidingClosing event of a C1DockControl instance.
		/// </summary>
		/// <param name="args">Event data.</param>
		internal void OnSlidingClosing(SlidingEventArgs args)
		{
			SlidingClosing(this, args);
		}

		/// <summary>
		/// Raises the SlidingClosed event of a C1DockControl instance.
		/// </summary>
		/// <param name="args">Event data.</param>
		internal void OnSlidingClosed(SlidingEventArgs args)
		{
			SlidingClosed(this, args);
		}

		/// <summary>
		/// Raises the ItemDockModeChanged event.
		/// </summary>
		/// <param name="args">The data for the ItemDockModeChanged event.</param>
		internal void OnDockModeChanged(ItemDockModeChangedEventArgs args)
		{
			ItemDockModeChanged(this, args);
		}

		

		#region Invalidate

		private bool NeedToRefresh = false;

		private void OnAfterApplyTemplate()
		{
			// NeedToRefresh is true only during the first full rebuild after the template is
			// applied.
			NeedToRefresh = true;
			this.InvalidatePanels();
			NeedToRefresh = false;
		}

		private void CollectAllTabControls(List<C1DockTabControl> acc, IEnumerable items)
		{
			foreach (var item in items)
			{
				if (item is C1DockGroup)
				{
					var group = (C1DockGroup)item;
					CollectAllTabControls(acc, group.Items);
				}
				else if (item is C1DockTabControl)
				{
					var tab = (C1DockTabControl)item;
					acc.Add(tab);
				}
			}
		}

		private void CleanSlidingHeaders()
		{
			_elementLeftSlidingHeader.Children.Clear();
			_elementTopSlidingHeader.Children.Clear();
			_elementRightSlidingHeader.Children.Clear();
			_elementBottomSlidingHeader.Children.Clear();

			_elementLeftSlidingHeader.InvalidateMeasure();
			_elementTopSlidingHeader.InvalidateMeasure();
			_elementRightSlidingHeader.InvalidateMeasure();
			_elementBottomSlidingHeader.InvalidateMeasure();
		}

		/// <summary>
		/// Cleans a C1DockControl element.
		/// </summary>
		/// <param name="applyTemplate">
		/// A value indicates whether the C1DockControl control calls its template to clean itself.
		/// </param>
		public void Clean(bool applyTemplate)
		{
			// 0. Clean C1DockSlidingPanel
			_elementSlidingHost.SetTabControl(null);

			// 1. Clean "Docked" panels
			if (applyTemplate)
			{
				_elementDockedHost.Children.Clear();
			}

			// 2. Clean "Sliding" headers (panels)
			CleanSlidingHeaders();

			// 3. Clean "Floating" panels
			int i = 0;
			// The index moves forward only when a window is kept. Removing a window shifts the
			// list down, so the same index is checked again. Floating tab controls that are still
			// members are always kept.
			while (i < FloatingWindows.Count)
			{
				var window = FloatingWindows[i];
				var adapter = window.Adapter;

				ItemsControl control = adapter.Control;

				if (!Items.Contains(control))
				{
					// The item in the "floating" adapter isn't a member of me any more
					// (reordered, removed, or another new control is added).
					window.AsControl.Content = null;
				}
				else if (control is C1DockGroup)
				{
					// A floating group's window content is its C1DockControlPanel. Clearing it
					// releases the tab presenters so they can be re-parented during the rebuild.
					var adptC1DockControlPanel = (C1DockControlPanel)adapter.WindowContent;
					adptC1DockControlPanel.Children.Clear();

					window.AsControl.Content = null;
				}
				else if (((C1DockTabControl)control).DockMode != DockMode.Floating)
				{
					window.AsControl.Content = null;
				}
				else
				{
					i++;
					continue;
				}

				// A normal refresh (applyTemplate false) keeps a window whose control still
				// belongs to this dock control, so the next pass can reuse it. A template reapply,
				// or a control now owned elsewhere, detaches adapter and window from each other
				// and closes the window. The adapter is cleared first, so window_Closing returns
				// early and does not turn the pane Hidden.
				if (!applyTemplate && GetRoot(control) == this)
				{
					i++;
				}
				else
				{
					adapter.Window = null;
					window.Adapter = null;
					window.Close();
					FloatingWindows.Remove(window);
				}
			}

			// 4. Force Refresh
			_elementDockedHost.InvalidateMeasure();
		}

		internal void InvalidatePanels()
		{
			// The Anchoring and Populating flags stop re-entry. Clean and PopulatePanels change
			// children and dock modes, and those changes can call back into InvalidatePanels.
			// Without this guard the rebuild would recurse. Before the template is applied
			// (_isLoaded false) the template parts are null, so nothing can be built.
			if (!_isLoaded || Anchoring || Populating)
			{
				return;
			}

			// Populating stays true for the whole Clean plus PopulatePanels pass. OnViewChanged is
			// raised only after the flag is cleared, so handlers see a finished layout and may
			// trigger a new rebuild.
			Populating = true;
			Clean(false);
			PopulatePanels();
			Populating = false;

			OnViewChanged();
		}

		internal void InvalidateSlidingHeaders()
		{
			if (!_isLoaded || Anchoring || Populating)
			{
				return;
			}

			CleanSlidingHeaders();

			PopulateSlidingHeaders(Items);
		}


		#endregion Invalidate

		/// <summary>
		/// Gets all of docked, floating, and sliding C1DockTabControl controls except 
		/// those hidden ones.
		/// </summary>
		public IEnumerable<C1DockTabControl> NestedItems
		{
			get
			{
				List<C1DockTabControl> accumulator = new List<C1DockTabControl>();
				CollectAllTabControls(accumulator, Items);
				// The result is a read-only snapshot of the item tree at the time of the call. It
				// includes tab controls of every mode, and only groups are searched recursively.
				return accumulator.AsReadOnly();
			}
		}

		private void SetCustomDefaultValues()
		{
			// Whenever the size of C1DockControl has changed, refresh its looking accordingly.
			SizeChanged += C1DockControl_SizeChanged;

			// Disables tab stops as they are tedious with hundreds of Sliding TSs.
			IsTabStop = false;
		}

		private void C1DockControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void SetupTabControlStyle(C1DockTabControl tabControl)
		{
			// The shared DockTabControlStyle is applied only when the tab has no style of its own,
			// or when its current style came from this control. A style set by the user on a
			// single tab is never replaced. Setting the shared style to null clears only styles
			// this control applied.
			if (tabControl.ReadLocalValue(Control.StyleProperty) == DependencyProperty.UnsetValue ||
				tabControl.IsStyleSetFromDockControl)
			{
				if (DockTabControlStyle != null)
				{
					tabControl.Style = DockTabControlStyle;
					tabControl.IsStyleSetFromDockControl = true;
				}
				else
				{
					tabControl.ClearValue(Control.StyleProperty);
					tabControl.IsStyleSetFromDockControl = false;
				}
			}

			// From theme plugin. Add one by one if needed.
			// (Reason is that one of bindings property triggers another one by some reason.)
			tabControl.SetBinding<C1DockControl>(
				Control.BackgroundProperty,
				this, dc => dc.TabControlBackground);
			tabControl.SetBinding<C1DockControl>(
				Control.ForegroundProperty,
				this, dc => dc.TabControlForeground);
			tabControl.SetBinding<C1DockControl>(
				Control.BorderBrushProperty,
				this, dc => dc.BorderBrush);
			tabControl.SetBinding<C1DockControl>(
				Control.BorderThicknessProperty,
				this, dc => dc.BorderThickness);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.TabStripBackgroundProperty,
				// BackgroundColor
				this, dc => dc.TabStripBackground);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.TabStripForegroundProperty,
				// ForegroundColor
				this, dc => dc.TabStripForeground);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.SelectedBackgroundProperty,
				// TitleBackgroundBrush
				this, dc => dc.SelectedBackground);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.HeaderBackgroundProperty,
				// TitleBackgroundBrush
				this, dc => dc.HeaderBackground);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.HeaderForegroundProperty,
				// TitleForegroundBrush
				this, dc => dc.HeaderForeground);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.MouseOverBrushProperty,
				// ActiveTitleBackground
				this, dc => dc.MouseOverBrush);
			tabControl.SetBinding<C1DockControl>(
				C1DockTabControl.PressedBrushProperty,
				// PressedTitleForeground
				this, dc => dc.PressedBrush);
		}

		private void SetupStyle(C1DockSplitter splitter)
		{
			// Unlike tab controls, splitters always get SplitterStyle, including null. Any local
			// style on a splitter is replaced on every rebuild.
			splitter.Style = SplitterStyle;

			// From theme plugin. Add one by one if needed.
			// (Reason is that one of bindings property triggers another one by some reason.)
			splitter.SetBinding<C1DockControl>(
				Control.BackgroundProperty,
				this, dc => dc.Background);
			splitter.SetBinding<C1DockControl>(
				Control.ForegroundProperty,
				this, dc => dc.Foreground);
			splitter.SetBinding<C1DockControl>(
				Control.BorderBrushProperty,
				this, dc => dc.BorderBrush);
			splitter.SetBinding<C1DockControl>(
				Control.BorderThicknessProperty,
				this, dc => dc.BorderThickness);
			splitter.SetBinding<C1DockControl>(
				Control.FontFamilyProperty,
				this, dc => dc.FontFamily);
			splitter.SetBinding<C1DockControl>(
				Control.FontSizeProperty,
				this, dc => dc.FontSize);
			splitter.SetBinding<C1DockControl>(
				Control.FontStretchProperty,
				this, dc => dc.FontStretch);
			splitter.SetBinding<C1DockControl>(
				Control.FontStyleProperty,
				this, dc => dc.FontStyle);
			splitter.SetBinding<C1DockControl>(
				Control.FontWeightProperty,
				this, dc => dc.FontWeight);
		}

		private void SetupWindowStyle(C1DockWindow dockWindow)
		{
			dockWindow.Style = WindowStyle;

			// From theme plugin. Add one by one if needed.
			// (Reason is that one of bindings property triggers another one by some reason.)
			dockWindow.SetBinding<C1DockControl>(
				Control.BackgroundProperty,
				this, dc => dc.Background);
			dockWindow.SetBinding<C1DockControl>(
				Control.ForegroundProperty,
				this, dc => dc.Foreground);
			dockWindow.SetBinding<C1DockControl>(
				Control.BorderBrushProperty,
				this, dc => dc.BorderBrush);
			dockWindow.SetBinding<C1DockControl>(
				Control.BorderThicknessProperty,
				this, dc => dc.BorderThickness);
			dockWindow.SetBinding<C1DockControl>(
				Control.FontFamilyProperty,
				this, dc => dc.FontFamily);
			dockWindow.SetBinding<C1DockControl>(
				Control.FontSizeProperty,
				this, dc => dc.FontSize);
			dockWindow.SetBinding<C1DockControl>(
				Control.FontStretchProperty,
				this, dc => dc.FontStretch);
			dockWindow.SetBinding<C1DockControl>(
				Control.FontStyleProperty,
				this, dc => dc.FontStyle);
			dockWindow.SetBinding<C1DockControl>(
				Control.FontWeightProperty,
				this, dc => dc.FontWeight);
			dockWindow.SetBinding<C1DockControl>(
				C1HeaderedContentControl.HeaderBackgroundProperty,
				// TitleBackgroundBrush
				this, dc => dc.HeaderBackground);
			dockWindow.SetBinding<C1DockControl>(
				C1HeaderedContentControl.HeaderForegroundProperty,
				// TitleForegroundBrush
				this, dc => dc.HeaderForeground);
			dockWindow.SetBinding<C1DockControl>(
				C1Window.ButtonBackgroundProperty,
				// TitleBackgroundBrush
				this, dc => dc.HeaderBackground);
			dockWindow.SetBinding<C1DockControl>(
				C1Window.ButtonForegroundProperty,
				// TitleForegroundBrush
				this, dc => dc.HeaderForeground);
		}

		private void CollectDockedTabControls(List<C1DockTabControl> acc, IEnumerable items)
		{
			foreach (var item in items)
			{
				if (item is C1DockGroup)
				{
					var group = (C1DockGroup)item;
					if (group.DockMode == DockMode.Docked)
					{
						CollectDockedTabControls(acc, group.Items);
					}
				}
				else if (item is C1DockTabControl)
				{
					var tab = (C1DockTabControl)item;
					if (tab.DockMode == DockMode.Docked)
					{
						acc.Add(tab);
					}
				}
			}
		}

		internal static void AddIfNew(Panel p, FrameworkElement e)
		{
			if (p.Children.Contains(e))
			{
				return;
			}

			// The element is detached from its visual parent first. Silverlight throws when an
			// element that already has a parent is added.
			e.RemoveFromParent();
			p.Children.Add(e);
			p.InvalidateMeasure();
			e.InvalidateMeasure();
		}

		internal static void InsertIfNew(Panel p, FrameworkElement e)
		{
			if (p.Children.Contains(e))
			{
				return;
			}
			e.RemoveFromParent();
			// The logical parent is also detached. A presenter may sit inside a content control,
			// border or popup rather than a panel.
			RemoveFromLogicParent(e);
			p.Children.Insert(0, e);
			p.InvalidateMeasure();
			e.InvalidateMeasure();
		}

		private static void RemoveFromLogicParent(FrameworkElement elem)
		{
			if (elem == null)
			{
				return;
			}
			var parent = elem.Parent;
			if (parent == null)
			{
				return;
			}

			var logicalParentPanel = parent as Panel;
			if (logicalParentPanel != null)
			{
				logicalParentPanel.Children.Remove(elem);
				return;
			}
			var logicalParentControl = parent as ContentControl;
			if (logicalParentControl != null)
			{
				logicalParentControl.Content = null;
				return;
			}
			var logicalParentContentPresenter = parent as ContentPresenter;
			if (logicalParentContentPresenter != null)
			{
				logicalParentContentPresenter.Content = null;
				return;
			}
			var logicalParentItemsControl = parent as ItemsControl;
			if (logicalParentItemsControl != null)
			{
				logicalParentItemsControl.Items.Remove(elem);
				return;
			}
			var logicalParentBorder = parent as Border;
			if (logicalParentBorder != null)
			{
				// The Border's child is replaced with an empty Border, not null, so the parent
				// border keeps a child.
				logicalParentBorder.Child = new Border(); // replace the child with an empty border
				return;
			}
			var logicalParentPopUp = parent as Popup;
			if (logicalParentPopUp != null)
			{
				logicalParentPopUp.Child = null;
				return;
			}
			// Any other parent type throws, so only the listed parent kinds can give up an element
			// here.
			throw new ArgumentException(string.Format("Cannot remove an element from a {0}", elem.Parent.GetType().Name));
		}

		internal static void SetContentIfNew(ContentPresenter p, FrameworkElement e)
		{
			if (p.Content == e)
			{
				return;
			}

			e.RemoveFromParent();
			p.Content = e;
			p.InvalidateMeasure();
			e.InvalidateMeasure();
		}

		internal static void SetContentIfNew(ContentControl p, FrameworkElement e)
		{
			if (p.Content == e)
			{
				return;
			}

			e.RemoveFromParent();
			p.Content = e;
			p.InvalidateMeasure();
			e.InvalidateMeasure();
		}

		void PopulatePanels()
		{
			// Every rebuild starts from the declared DockMode. Changes made during the previous
			// pass, such as a lone tab in a floating group being forced to Floating, then don't
			// carry over.
			foreach (C1DockTabControl tc in NestedItems)
			{
				tc.ActualDockMode = tc.DockMode;
			}

			// Step 1.
			// Create and Fill "Docked" Panel
			PopulatePanels(Items, _elementDockedHost);

			// Step 2.
			// Create "Sliding" Panels
			PopulateSlidingHeaders(Items);
		}

		void PopulatePanels(IEnumerable items, C1DockControlPanel dockedHost)
		{
			var subDockedCtrl = new Dictionary<UIElement, object>();
			PopulatePanels(items, dockedHost, subDockedCtrl);

			// remove unused controls
			int i = 0;
			// Drops docked-host children that this pass did not mark to keep, such as panes that
			// became hidden, sliding or floating. The index moves forward only past kept children,
			// because RemoveAt shifts the rest down.
			while (i < dockedHost.Children.Count)
			{
				if (subDockedCtrl.ContainsKey(dockedHost.Children[i]))
				{
					i++;
					continue;
				}
				dockedHost.Children.RemoveAt(i);
			}
		}

		void PopulatePanels(IEnumerable items, C1DockControlPanel dockedHost, Dictionary<UIElement, object> keep)
		{
			foreach (var item in items)
			{
				if (item is C1DockGroup)
				{
					var group = (C1DockGroup)item;
					switch (group.DockMode)
					{
						case DockMode.Hidden:
							{
								break;
							}
						case DockMode.Docked:
							{
								// If the group is docked, its splitter is displayed.
								SetupStyle(group.Splitter);
								AddIfNew(dockedHost, group.Splitter);
								// Dictionary.Add throws if the same element is added twice. A
								// splitter or presenter must therefore appear only once in the
								// item tree for each rebuild.
								keep.Add(group.Splitter, null);

								PopulatePanels(group.Items, dockedHost, keep);
								break;
							}
						case DockMode.Sliding:
							{
								// A group may only be Docked, Floating or Hidden. Sliding applies
								// to single tab controls, each with its own header strip.
								throw new ArgumentException("C1DockGroup.DockMode can't be Sliding");
							}
						case DockMode.Floating:
							{
								var list = new List<C1DockTabControl>();
								CollectDockedTabControls(list, group.Items);

								// Step 3. Case when the group is floating
								// When we have only one tab control, I consider it to be split-off.
								// Jump C1DockGroup and make a window out of C1DockTabControl.
								if (list.Count == 1)
								{
									// Set DockMode of the tabcontrol to Floating
									var tabControl = list[0];
									// This overrides the ActualDockMode reset done at the start of
									// PopulatePanels. DockMode itself stays Docked, so SetupWindow
									// can find this tab's parent group and take over its window.
									tabControl.ActualDockMode = DockMode.Floating;
								}
								else if (list.Count > 1)
								{
									SetupWindow(group.Adapter, ContentType.Group);
								}

								// The group's children are laid out inside the group's own window
								// panel, not the main docked host. Their Docked/Floating switch
								// then targets that panel.
								PopulatePanels(group.Items, group.Adapter.Presenter);
								break;
							}
					}
				}
				else if (item is C1DockTabControl)
				{
					var tabControl = (C1DockTabControl)item;

					SetupStyle(tabControl.Splitter);
					SetupTabControlStyle(tabControl);
					// _elementTabPanelPresenter exists only after the template is applied.
					// Templates are applied only to elements in the visual tree. Adding the
					// control to the docked host for a moment forces ApplyTemplate. The control is
					// then removed, and later placed through its adapter presenter.
					if (tabControl._elementTabPanelPresenter == null)
					{
						// The presenter is emptied first, so the tab control has no parent while
						// it sits in the docked host. Silverlight rejects an element that has two
						// parents.
						tabControl.Adapter.Presenter.Content = null;
						_elementDockedHost.Children.Add(tabControl);
						tabControl.ApplyTemplate();
						_elementDockedHost.Children.Remove(tabControl);
					}
					tabControl.Adapter.Presenter.Content = tabControl;


					switch (tabControl.ActualDockMode)
					{
						case DockMode.Docked:
							SetContentIfNew(tabControl._elementTabPanelPresenter, tabControl._elementTabPanel);
							// Pane presenters go in at index 0, and splitters are appended at the
							// end. This keeps splitters above the panes in z-order.
							InsertIfNew(dockedHost, tabControl.Adapter.Presenter);
							keep.Add(tabControl.Adapter.Presenter, null);

							AddIfNew(dockedHost, tabControl.Splitter);
							keep.Add(tabControl.Splitter, null);
							break;
						case DockMode.Hidden:
						case DockMode.Sliding:
							// Hidden and sliding tabs give up their tab panel. Sliding tabs show
							// it in a side header strip (PopulateSlidingHeaders), and hidden tabs
							// show it nowhere.
							tabControl._elementTabPanelPresenter.Content = null;
							break;
						case DockMode.Floating:
							// Set up the TabControl's TabItem and its Child Panel
							// Then pass the TabItem object to a Container
							SetContentIfNew(tabControl._elementTabPanelPresenter, tabControl._elementTabPanel);

							// Step 2-A. Create a window. or Step 2-B. Reuse a window.
							SetupWindow(tabControl.Adapter, ContentType.Tab);
							break;
						default:
							break;
					}
				}
			}

			// Refresh the floating windows later on the UI thread.
			if (!scheduledWindowRefresh && FloatingWindows.Count > 0)
			{
				scheduledWindowRefresh = true;
				PlatformIndependent.C1BeginInvoke(this, () =>
				{
					scheduledWindowRefresh = false;
					foreach (var window in FloatingWindows)
					{
						// An empty window belongs to a pane that is no longer floating, so it is
						// hidden rather than closed. Clean may still reuse it.
						if (window.AsControl.Content != null)
						{
							// Show (or refresh if invisible originally) 
							// and Hide alternatively.
							// When a window is hidden, it is empty. (null)
							window.Show();
						}
						else
						{
							window.Hide();
						}
					}
				});
			}
		}

		bool scheduledWindowRefresh;

		void PopulateSlidingHeaders(IEnumerable items)
		{
			foreach (var item in items)
			{
				if (item is C1DockGroup)
				{
					var group = (C1DockGroup)item;
					switch (group.DockMode)
					{
						// Sliding headers are gathered from docked and floating groups. Tabs under
						// hidden groups get no header.
						case DockMode.Docked:
						case DockMode.Floating:
							PopulateSlidingHeaders(group.Items);
							break;
					}
				}
				else if (item is C1DockTabControl)
				{
					var tabControl = (C1DockTabControl)item;

					DockMode dockMode = tabControl.ActualDockMode;
					if (dockMode == DockMode.Sliding)
					{
						switch (tabControl.Dock)
						{
							case Dock.Left:
								AddIfNew(_elementLeftSlidingHeader, tabControl._elementTabPanel);
								break;
							case Dock.Top:
								AddIfNew(_elementTopSlidingHeader, tabControl._elementTabPanel);
								break;
							case Dock.Right:
								AddIfNew(_elementRightSlidingHeader, tabControl._elementTabPanel);
								break;
							case Dock.Bottom:
								AddIfNew(_elementBottomSlidingHeader, tabControl._elementTabPanel);
								break;
						}
					}
				}
			}
		}

		private void SetupWindow(DockAdapter adapter, ContentType contentType)
		{
			var window = adapter.Window;
			if (window == null)
			{
				if (adapter.Control is C1DockGroup)
				{
					var group = (C1DockGroup)adapter.Control;
					var list = new List<C1DockTabControl>();
					CollectDockedTabControls(list, group.Items);

					// A group turning into a floating window takes over a window that one of its
					// docked tabs already owns, such as the tab just dragged out. This avoids
					// opening a second window. The old adapter is cut loose so the two never share
					// it.
					var existingAdapter = (from x in list.Select(tc => tc.Adapter)
										   where x.Window != null
										   select x).FirstOrDefault();
					if (existingAdapter != null)
					{
						window = existingAdapter.Window;
						existingAdapter.Window = null;

						adapter.Window = window;
						window.Adapter = adapter;

					}
					else
					{
						window = this.CreateWindow(adapter);
					}

					// hide header to save space only if we are dragging one tab out of many
					if (window is C1Window && list.Count > 1)
					{
						(window as C1Window).HideHeader();
					}

					// Clearing removes any two-way size bindings left from a single-tab window
					// before the fixed group size of 400 by 300 is applied. Otherwise the new size
					// would be written back into a tab's DockWidth and DockHeight.
					window.AsControl.ClearValue(WidthProperty);
					window.AsControl.ClearValue(HeightProperty);
					window.Width = 400;
					window.Height = 300;

				}
				else if (adapter.Control is C1DockTabControl)
				{
					var tabControl = (C1DockTabControl)adapter.Control;


					// Try to reuse the window of a floating parent group
					if (tabControl.DockMode == DockMode.Docked)
					{
						FrameworkElement parent = tabControl;
						while (true)
						{
							var parentGroup = parent.Parent as C1DockGroup;
							if (parentGroup == null)
							{
								break;
							}

							if (parentGroup.DockMode == DockMode.Floating)
							{
								if (parentGroup.Adapter.Window == null)
								{
									break;
								}
								window = parentGroup.Adapter.Window;
								parentGroup.Adapter.Window = null;

								adapter.Window = window;
								window.Adapter = adapter;

								// The group panel is emptied so the tab's presenter can become the
								// window's direct content without a parent conflict.
								parentGroup.Adapter.Presenter.Children.Clear();

								break;
							}

							parent = parentGroup;
						}
					}

					if (window == null)
					{
						window = this.CreateWindow(adapter);
					}

					// The two-way bindings make the window size and the tab's DockWidth,
					// DockHeight and min/max limits track each other. A user resize is then stored
					// on the tab and survives Save and Load.
					window.AsControl.SetBinding(
						window.WidthProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.DockWidth, null));
					window.AsControl.SetBinding(
						window.HeightProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.DockHeight, null));
					window.AsControl.SetBinding(
						FrameworkElement.MinWidthProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.MinWidth, null));
					window.AsControl.SetBinding(
						FrameworkElement.MaxWidthProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.MaxWidth, null));
					window.AsControl.SetBinding(
						FrameworkElement.MinHeightProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.MinHeight, null));
					window.AsControl.SetBinding(
						FrameworkElement.MaxHeightProperty,
						new Binding { Mode = BindingMode.TwoWay }.From(tabControl, x => x.MaxHeight, null));
				}


			}

			// Must do even when a window has found.
			SetContentIfNew(window.AsControl, adapter.WindowContent);

			window.ContentType = contentType;
		}

		private IWindow CreateWindow(DockAdapter adapter)
		{
			IWindow window = null;
			if (window == null)
			{
				window = CreateDockWindow();
			}

			// Every created window is tracked here. Clean relies on this list to reuse, hide or
			// close windows.
			FloatingWindows.Add(window);
			adapter.Window = window;
			window.Adapter = adapter;

			window.Closing += new CancelEventHandler(window_Closing);

			return window;
		}

		private static void window_Closing(object sender, CancelEventArgs e)
		{
			var window = (IWindow)sender;
			var adapter = window.Adapter;
			if (adapter == null)
			{
				return;
			}

			// Closing is always cancelled and the window only hidden. The pane becomes Hidden,
			// which triggers a rebuild, so the window and pane stay available to show again. This
			// only happens for windows still attached to an adapter; detached ones close normally.
			e.Cancel = true;
			window.Hide();

			if (adapter.Control is C1DockTabControl)
			{
				((C1DockTabControl)adapter.Control).DockMode = DockMode.Hidden;
			}
			else
			{
				((C1DockGroup)adapter.Control).DockMode = DockMode.Hidden;
			}
		}

		int windowCount;
		internal List<IWindow> FloatingWindows = new List<IWindow>();

		private IWindow CreateDockWindow()
		{
			var window = new C1DockWindow();

			window.Canvas = _elementFloatingHost;
			// Cascades new windows so they don't stack exactly. The offset cycles 25, 50, 75, 100
			// and then back to 25 on the fifth window, because windowCount is taken modulo 4. Left
			// and Top get the same value, so each window moves diagonally.
			window.Left = window.Top = ((windowCount++) % 4) * 25 + 25;
			window.SizeChanged += new SizeChangedEventHandler(FloatingDockWindow_SizeChanged);

			SetupWindowStyle(window);

			return window;
		}

		internal bool canUpdate = true;

		/// <summary>
		/// Returns an object that when disposed allows the C1DockControl to refresh itself.
		/// </summary>
		/// <returns>An object that when disposed allows the C1DockControl to refresh itself.</returns>
		/// <example>
		/// using (DeferRefresh())
		///      {
		///      // add and remove panes
		///      // change panel modes
		///      }
		/// </example>
		public IDisposable DeferRefresh()
		{
			return new DeferNotification(this);
		}

		class DeferNotification : IDisposable
		{
			private C1DockControl _dockControl;
			internal DeferNotification(C1DockControl dockControl)
			{
				_dockControl = dockControl;
				// canUpdate is a single flag, not a count. Disposing any DeferRefresh object turns
				// updates back on, even when others are still open.
				dockControl.canUpdate = false;
			}
			public void Dispose()
			{
				_dockControl.canUpdate = true;
				// A null argument stands for "rebuild everything". OnItemsChanged checks for null
				// before it reads OldItems.
				_dockControl.OnItemsChanged(null);
			}
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			// Only groups and tab controls may be direct items. Any other child throws, even while
			// refresh is deferred.
			foreach (var item in Items)
			{
				if (!(item is C1DockGroup || item is C1DockTabControl))
				{
					throw new ArgumentException("Invalid child");
				}
			}

			// Removed tab controls are taken out of their adapter presenter. They can then be
			// added under another parent without a duplicate-parent error.
			if (e != null && e.OldItems != null)
			{
				// reset content of all tabcontrols removed from the template
				foreach (var item in e.OldItems)
				{
					if (item is C1DockTabControl)
					{
						(item as C1DockTabControl).Adapter.Presenter.Content = null;
					}
				}
			}

			if (canUpdate)
			{
				InvalidatePanels();
			}
		}

		private static void OnDockTabControlStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockControl dockControl = d as C1DockControl;
			Style styleValue = (Style)e.OldValue;

			dockControl.OnDockTabControlStyleChanged(styleValue);
		}

		private void OnDockTabControlStyleChanged(Style oldValue)
		{
			InvalidatePanels();
		}

		private static void OnSplitterStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1DockControl dockControl = d as C1DockControl;
			Style styleValue = (Style)e.OldValue;

			dockControl.OnSplitterStyleChanged(styleValue);
		}

		private void OnSplitterStyleChanged(Style oldValue)
		{
			InvalidatePanels();
		}

		private static void OnWindowStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dockControl = d as C1DockControl;
			var styleValue = (Style)e.OldValue;

			dockControl.OnWindowStyleChanged(styleValue);
		}

		private void OnWindowStyleChanged(Style oldValue)
		{
			InvalidatePanels();
		}

		private void OnWPFWindowStyleChanged(Style oldValue)
		{
			InvalidatePanels();
		}


		internal static C1DockControl GetRoot(FrameworkElement element)
		{
			while (true)
			{
				if (element == null)
				{
					return null;
				}

				if (element is C1DockControl)
				{
					return (C1DockControl)element;
				}

				// The walk follows logical parents and casts each one to FrameworkElement. It
				// returns null once it reaches the top without finding a C1DockControl.
				element = (FrameworkElement)element.Parent;
			}
		}

		/// <summary>
		/// When we overrides this method in an inherited type,
		/// we can customize its behavior and return a new type.
		/// </summary>
		protected internal virtual C1DockTabControl CreateDockTabControlOverride()
		{
			return new C1DockTabControl();
		}

		internal static void InvalidateLength(C1DockTabControl tabControl)
		{
			FrameworkElement parent = tabControl;
			// A sliding tab is measured by the dock control's hosts, so floating group windows on
			// the way up are skipped for it. Otherwise the nearest floating group window is enough
			// to remeasure.
			bool isSliding = tabControl.DockMode == DockMode.Sliding;
			while (parent != null)
			{
				if (parent is C1DockControl)
				{
					C1DockControl dc = (C1DockControl)parent;
					if (dc._isLoaded)
					{
						// Before the template is applied, the host parts are null, so the root is
						// not remeasured.
						dc._elementDockedHost.InvalidateMeasure();
						dc._elementSlidingHost.InvalidateMeasure();
					}
					break;
				}
				else if (isSliding == false && parent is C1DockGroup)
				{
					var group = (C1DockGroup)parent;
					if (group.DockMode == DockMode.Floating)
					{
						group.Adapter.Presenter.InvalidateMeasure();
						break;
					}
				}
				parent = (FrameworkElement)parent.Parent;
			}
		}

		internal static void InvalidatePanels(FrameworkElement element)
		{
			C1DockControl dock = GetRoot(element);
			if (dock != null)
			{
				dock.InvalidatePanels();
			}
		}

		private void OnBeforeApplyTemplate()
		{
			// A template being reapplied is first cleaned in full (applyTemplate true). This
			// clears the docked host and closes the floating windows, because the old parts are
			// about to be replaced.
			if (_isLoaded)
			{
				Clean(true);
			}
		}

		/// <summary>
		/// Gets or sets the amount of time to open and close a C1DockTabControl.
		/// </summary>
		public TimeSpan SlidingDuration
		{
			get { return (TimeSpan)GetValue(SlidingDurationProperty); }
			set { SetValue(SlidingDurationProperty, value); }
		}

		/// <summary>
		/// When this method is called with a value of true, the sliding TabControl will
		/// animate off the screen. When it has completed, it will be removed from the 
		/// sliding panel.
		/// </summary>
		/// <param name="animate">
		/// If true, the TabControl slides down, causing the sliding TabControl
		/// to become removed. If false, the TabControl is removed immediately. 
		/// </param>
		public void SlideClose(bool animate)
		{
			if (_elementSlidingHost == null)
			{
				// Before the template is applied there is no sliding host, so the call does
				// nothing.
				return;
			}

			if (animate)
			{
				_elementSlidingHost.Hide();
			}
			else
			{
				_elementSlidingHost.SetTabControl(null);
			}
		}

		private void InitializeDockedHostPart()
		{
			_elementDockedHost.Control = this;

			// When the mouse cursor is on the docked host area, the sliding tabcontrol has to be closed.
			_elementDockedHost.AddHandler(
				MouseLeftButtonDownEvent,
				new MouseButtonEventHandler((s, e) =>
				{
					_elementSlidingHost.Hide();
				}),
				true);

			_elementDockedHost.GotFocus += (s, e) =>
				{
					_elementSlidingHost.Hide();
				};

			// Without a brush the panel is not hit-testable. Clicks under the panes would then
			// miss the handler above.
			if (_elementDockedHost.Background == null)
			{
				//	NOTE: A transparent background brush is used so that mouse events in the area under docking panels
				// are not triggered. If you want to place anything under docking panels and still have some
				// interactions with them, please change Background property of your C1DockControl instance to
				// some other brush.
				_elementDockedHost.Background = new SolidColorBrush(Colors.Transparent);
			}
		}

		private void InitializeFloatingHostPart()
		{
		}

		internal void Anchor(C1DockTabControl moving, Dock position)
		{
			// The pane is taken out of its current parent group before Dock and DockMode change.
			// It can then be inserted as a top-level item.
			moving.Orphan();
			moving.Dock = position;
			moving.DockMode = DockMode.Docked;

			// put first so that it gets opaqueness i.e., z-order
			Items.Insert(0, moving);
		}


		/// <summary>
		/// Saves the state of controls to C1DockSettings instance.
		/// </summary>
		/// <returns>A C1DockSettings object that contains all states of docking controls.</returns>
		public C1DockSettings Save()
		{
			return Save(false);
		}

		/// <summary>
		/// Saves the state of controls to C1DockSettings instance.
		/// </summary>
		/// <param name="preserveTabItems">
		/// true if the C1TabItem objects are preserved; otherwise, false. 
		/// The default is false.
		/// </param>
		/// <returns>A C1DockSettings object that contains all states of docking controls.</returns>
		public C1DockSettings Save(bool preserveTabItems)
		{
			if (preserveTabItems)
			{
				// preserves containers
				return C1DockSettings.SavePreserve(this);
			}
			else
			{
				return C1DockSettings.Save(this);
			}
		}

		/// <summary>
		/// Loads the state of controls to C1DockSettings instance.
		/// </summary>
		/// <param name="elem">An document of C1Workspace.</param>
		/// <returns>A C1DockSettings object that contains all states of docking controls.</returns>
		public C1DockSettings Load(XElement elem)
		{
			return Load(elem, false);
		}

		/// <summary>
		/// Loads the state of controls to C1DockSettings instance.
		/// </summary>
		/// <param name="preserveTabItems">
		/// true if the C1TabItem objects are preserved; otherwise, false. 
		/// The default is false.
		/// </param>
		/// <param name="elem">An document of C1Workspace.</param>
		/// <returns>A C1DockSettings object that contains all states of docking controls.</returns>
		public C1DockSettings Load(XElement elem, bool preserveTabItems)
		{
			return C1DockSettings.Load(this, elem, preserveTabItems);
		}

		private void FloatingDockWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var wnd = (C1DockWindow)sender;

			C1DockTabControl content = ((IWindow)wnd).Adapter.Control as C1DockTabControl;
			if (content != null)
			{
				// The window grows to at least the content's actual size plus the tab control's
				// padding. For example, content 320 wide with padding 4 and 4 in a 300-wide window
				// gives 328.
				if (content.ActualWidth > wnd.Width)
					wnd.Width = content.ActualWidth + content.Padding.Left + content.Padding.Right;
				if (content.ActualHeight > wnd.Height)
					wnd.Height = content.ActualHeight + content.Padding.Top + content.Padding.Bottom;
			}
			// While a pane is being dragged out, the window may extend past the floating host.
			// Clamping is skipped until the drag ends.
			if (_isDragOut)
			{
				return;
			}
			// The window is clipped to the floating host. For example, Left -10 with new width 300
			// gives width 290 and Left 0. Left 500 with width 300 in an 700-wide host gives width
			// 200.
			if (wnd.Left < 0)
			{
				wnd.Width = e.NewSize.Width + wnd.Left;
				wnd.Left = 0;
			}
			else if (wnd.Left + e.NewSize.Width > _elementFloatingHost.ActualWidth)
			{
				wnd.Width = _elementFloatingHost.ActualWidth - wnd.Left;
			}

			if (wnd.Top < 0)
			{
				wnd.Height = e.NewSize.Height + wnd.Top;
				wnd.Top = 0;
			}
			else if (wnd.Top + e.NewSize.Height > _elementFloatingHost.ActualHeight)
			{
				wnd.Height = _elementFloatingHost.ActualHeight - wnd.Top;
			}
		}


		#region Public properties
		/// <summary>
		/// Gets or sets the Style of the preview.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.PreviewStyle> 
		/// <Style TargetType="c1:C1DockPreview">
		///  <Setter Property="Fill" Value="Orange" />
		/// </Style>
		/// </c1:C1DockControl.PreviewStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style PreviewStyle
		{
			get
			{
				return (Style)GetValue(C1DockControl.PreviewStyleProperty);
			}
			set
			{
				SetValue(C1DockControl.PreviewStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Style of the C1DockTabControl controls.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.DockTabControlStyle> 
		/// <Style TargetType="c1:C1DockTabControl">
		///  <Setter Property="Width" Value="26" />
		/// </Style>
		/// </c1:C1DockControl.DockTabControlStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style DockTabControlStyle
		{
			get
			{
				return (Style)GetValue(C1DockControl.DockTabControlStyleProperty);
			}
			set
			{
				SetValue(C1DockControl.DockTabControlStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Style of the splitter.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.SplitterStyle> 
		/// <Style TargetType="c1:C1DockSplitter">
		///  <Setter Property="Width" Value="26" />
		/// </Style>
		/// </c1:C1DockControl.SplitterStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style SplitterStyle
		{
			get
			{
				return (Style)GetValue(SplitterStyleProperty);
			}
			set
			{
				SetValue(SplitterStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Style of the outer picker.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.OuterPickerStyle> 
		/// <Style TargetType="c1:C1DockPicker">
		///  <Setter Property="Width" Value="26" />
		/// </Style>
		/// </c1:C1DockControl.OuterPickerStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style OuterPickerStyle
		{
			get
			{
				return (Style)GetValue(OuterPickerStyleProperty);
			}
			set
			{
				SetValue(OuterPickerStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Style of the inner picker.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.InnerPickerStyle> 
		/// <Style TargetType="c1:C1DockPicker">
		///  <Setter Property="Width" Value="26" />
		/// </Style>
		/// </c1:C1DockControl.InnerPickerStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style InnerPickerStyle
		{
			get
			{
				return (Style)GetValue(InnerPickerStyleProperty);
			}
			set
			{
				SetValue(InnerPickerStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the Style of the floating windows.
		/// </summary>
		/// <remarks>Sample Xaml:
		/// <code >
		/// <![CDATA[
		/// <c1:C1DockControl> 
		/// <c1:C1DockControl.WindowStyle> 
		/// <Style TargetType="c1:C1DockWindow">
		///  <Setter Property="Width" Value="26" />
		/// </Style>
		/// </c1:C1DockControl.WindowStyle> 
		/// </c1:C1DockControl> 
		/// ]]>
		/// </code>
		/// </remarks>
		public Style WindowStyle
		{
			get
			{
				return (Style)GetValue(WindowStyleProperty);
			}
			set
			{
				SetValue(WindowStyleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the mouse hover color of the tabs in an instance of the 
		/// C1DockControl control.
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
		/// Gets or sets the pressed color of the tabs in an instance of the 
		/// C1DockControl control.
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
		/// Gets or sets the title background color of all the included C1DockTabControl controls.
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
		/// Gets or sets the title foreground color of all the included C1DockTabControl controls.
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
		/// Gets or sets the selected color of the tabs in an instance of the 
		/// C1DockControl control.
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
		/// Gets or sets the background color of the tab strip in an instance of the 
		/// C1DockControl control.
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
		/// Gets or sets the color of tab titles in an instance of the 
		/// C1DockControl control.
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
		/// Gets or sets the background color of a tab container in an 
		/// instance of the C1DockControl control.
		/// </summary>
		public Brush TabControlBackground
		{
			get
			{
				return (Brush)GetValue(TabControlBackgroundProperty);
			}
			set
			{
				SetValue(TabControlBackgroundProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the text color of a tab container in an 
		/// instance of the C1DockControl control.
		/// </summary>
		public Brush TabControlForeground
		{
			get
			{
				return (Brush)GetValue(TabControlForegroundProperty);
			}
			set
			{
				SetValue(TabControlForegroundProperty, value);
			}
		}

		#endregion Public properties

		public C1DockControl()
		{
			DefaultStyleKey = typeof(C1DockControl);
			SetCustomDefaultValues();
		}


		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or 
		/// internal processes (such as a rebuilding layout pass) call ApplyTemplate. 
		/// In simplest terms, this means the method is called just before a UI element 
		/// displays in an application.
		/// </summary>
		public override void OnApplyTemplate()
		{
			OnBeforeApplyTemplate();

			// Each missing required part adds to this string instead of throwing at once. One
			// error can then list every missing part.
			string setupTemplatePartsError = string.Empty;

			base.OnApplyTemplate();

			// _isLoaded is set before the parts are read so later calls see the control as loaded.
			// It is set back to false if any part is missing, so the Invalidate methods won't
			// touch null parts.
			_isLoaded = true;

			_elementDockedHost = GetTemplateChild<C1DockControlPanel>(DockedHostElementName, true, ref setupTemplatePartsError);
			if (_elementDockedHost != null)
			{
				InitializeDockedHostPart();
			}

			_elementLeftSlidingHeader = GetTemplateChild<StackPanel>(LeftSlidingHeaderElementName, true, ref setupTemplatePartsError);
			_elementTopSlidingHeader = GetTemplateChild<StackPanel>(TopSlidingHeaderElementName, true, ref setupTemplatePartsError);
			_elementRightSlidingHeader = GetTemplateChild<StackPanel>(RightSlidingHeaderElementName, true, ref setupTemplatePartsError);
			_elementBottomSlidingHeader = GetTemplateChild<StackPanel>(BottomSlidingHeaderElementName, true, ref setupTemplatePartsError);

			_elementSlidingHost = GetTemplateChild<C1DockSlidingPanel>(SlidingHostElementName, true, ref setupTemplatePartsError);

			_elementFloatingHost = GetTemplateChild<Canvas>(FloatingHostElementName, true, ref setupTemplatePartsError);
			if (_elementFloatingHost != null)
			{
				InitializeFloatingHostPart();
			}

			_elementPicker = GetTemplateChild<C1DockPicker>(PickerElementName, true, ref setupTemplatePartsError);

			_elementPreview = GetTemplateChild<C1DockPreview>(PreviewElementName, true, ref setupTemplatePartsError);

			if (!string.IsNullOrEmpty(setupTemplatePartsError))
			{
				_isLoaded = false;
				// With no template at all, the control quietly stays unloaded instead of throwing,
				// as in the designer.
				if (Template == null)
				{
					// design time template missing
					return;
				}

				// A missing part throws at run time but is ignored in design mode, so a designer
				// can still show a partial template.
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture,
									  "Template cannot be applied to C1DockControl.\nDetails: {0}",
									  setupTemplatePartsError));
				}
			}
			else
			{
				OnAfterApplyTemplate();
			}
		}

		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject elem = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, elem, required, ref errors);
			return elem as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object res = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, res, required, ref errors);
			return res as T;
		}

		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
	}
}
