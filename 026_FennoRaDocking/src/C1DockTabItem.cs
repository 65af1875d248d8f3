/*
 * Makes a tab item for a dock tab control that shows the parent's DockMode as a visual state,
 * starts a dock drag when pressed, and tracks which header template to show when selected.
 * ActualSelectedHeaderTemplate is recomputed whenever SelectedHeaderTemplate or HeaderTemplate
 * changes. It holds the selected template or, when that is null, the plain header template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Automation.Peers;

namespace FennoRa.Docking
{
	[TemplateVisualState(Name = "DockModeFloating", GroupName = "States")]
	[TemplateVisualState(Name = "DockModeDocked", GroupName = "States")]
	[TemplateVisualState(Name = "DockModeSliding", GroupName = "States")]
	public class C1DockTabItem
		: C1TabItem
	{
		internal override void UpdateVisualState()
		{
			base.UpdateVisualState();

			// Only an item whose logical parent is a C1DockTabControl gets a dock state.
			var parent = this.Parent as C1DockTabControl;

			if (parent != null)
			{
				// The state name comes from the enum name, so DockMode.Sliding gives
				// DockModeSliding, one of the states declared on the class.
				VisualStateHelper.GoToState(this, "DockMode" + parent.DockMode, true);
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Selection and focus come first, then a sliding parent is opened, and then the drag
			// starts with this item and its tab control as the source.
			IsSelected = true;

			Focus();

			var parentControl = this.Parent as C1DockTabControl;

			if (parentControl != null)
			{
				parentControl.SlideOpen();

				DockDragDropData data = new DockDragDropData()
				{
					SourceTabItem = this,
					SourceTabControl = parentControl
				};

				data.DoDragDrop(e);
			}
		}

		public DataTemplate SelectedHeaderTemplate
		{
			get { return (DataTemplate)GetValue(SelectedHeaderTemplateProperty); }
			set { SetValue(SelectedHeaderTemplateProperty, value); }
		}

		public static readonly DependencyProperty SelectedHeaderTemplateProperty =
			DependencyProperty.Register("SelectedHeaderTemplate", typeof(DataTemplate), typeof(C1DockTabItem),
				new PropertyMetadata(
					delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
					{
						var self = (C1DockTabItem)s;
						self.UpdateActualSelectedHeaderTemplate();
					}));

		internal override void OnHeaderTemplatePropertyChanged()
		{
			UpdateActualSelectedHeaderTemplate();
		}

		private static readonly DependencyProperty ActualSelectedHeaderTemplateProperty =
			DependencyProperty.Register("ActualSelectedHeaderTemplate", typeof(DataTemplate), typeof(C1DockTabItem),
				null);

		private void UpdateActualSelectedHeaderTemplate()
		{
			// A null SelectedHeaderTemplate falls back to HeaderTemplate.
			SetValue(ActualSelectedHeaderTemplateProperty, SelectedHeaderTemplate ?? HeaderTemplate);
		}

		public C1DockTabItem()
			: base()
		{
			this.DefaultStyleKey = typeof(C1DockTabItem);
		}

		public override void OnApplyTemplate()
		{
			string errors = string.Empty;

			base.OnApplyTemplate();

			if (!string.IsNullOrEmpty(errors))
			{
				// In designer, use no template.
				if (this.Template == null)
				{
					return;
				}
				else if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1DockTabItem.\nDetails: {0}", errors));
				}
			}
		}
	}
}
