/*
 * Registers design-time metadata for the docking controls. Each control type gets a Main, Part or
 * Basic registration, and the container types get attributes naming the child types the designer
 * may add to their Items. Feature attributes attach nested adapters, which decide which children a
 * container accepts and which child counts as selected. An initializer gives each newly created
 * tab control a single tab item with a header.
 */
using System;
using System.Windows.Controls;

using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;
using FennoRa.Design;

namespace FennoRa.Docking.Design
{
	public class ProvideAttributeTable : ProvideAttributeTableBase
	{
		protected override void AttributeTableHook()
		{
			this.Main<C1DockControl>();
			// The dock control and dock groups both accept groups and tab controls as items, so
			// groups can nest inside groups.
			this.AddCustomAttributes<C1DockControl>(x => x.Items,
				new NewItemTypesAttribute(typeof(C1DockGroup), typeof(C1DockTabControl)));
			this.AddCustomAttributes<C1DockControl>(
				new FeatureAttribute(typeof(DockControlParentAdapter)));

			this.Part<C1DockControlPanel>();

			this.Part<C1DockGroup>();
			this.AddCustomAttributes<C1DockGroup>(
				new FeatureAttribute(typeof(ItemParentAdapter<C1DockGroup>)));
			this.AddCustomAttributes<C1DockGroup>(x => x.Items,
				new NewItemTypesAttribute(typeof(C1DockGroup), typeof(C1DockTabControl)));

			this.Part<C1DockPicker>();

			this.Part<C1DockPickerPart>();

			this.Part<C1DockPreview>();

			this.Part<C1DockSlidingPanel>();

			this.Part<C1DockSplitter>();

			this.Basic<C1DockTabControl>();
			// Tab controls accept only tab items, unlike the dock containers above.
			this.AddCustomAttributes<C1DockTabControl>(x => x.Items,
				new NewItemTypesAttribute(typeof(C1DockTabItem)));
			this.AddCustomAttributes<C1DockTabControl>(
				new FeatureAttribute(typeof(DockTabParentAdapter)));
			this.AddCustomAttributes<C1DockTabControl>(
				new FeatureAttribute(typeof(C1DockTabControlInitializer)));

			this.Part<C1DockTabItem>();
			this.AddCustomAttributes<C1DockTabItem>(
				new FeatureAttribute(typeof(ItemParentAdapter<C1DockTabItem>)));

			this.Part<C1DockWindow>();
		}

		private class DockTabParentAdapter : ItemsControlParentAdapter<C1DockTabControl, C1DockTabItem>
		{
			protected override object FindSelectedItem(C1DockTabControl itemControl)
			{
				// The control's own SelectedItem is returned, so the active tab is reported as the
				// selected child.
				return itemControl.SelectedItem;
			}
		}

		private class DockControlParentAdapter : ItemsControlParentAdapter<C1DockControl>
		{
			protected override bool IsItemAssignableFrom(Type childType)
			{
				// IsAssignableFrom is used here, so subclasses of either type are accepted as
				// well.
				return typeof(C1DockGroup).IsAssignableFrom(childType) ||
					typeof(C1DockTabControl).IsAssignableFrom(childType);
			}
			protected override object FindSelectedItem(C1DockControl itemControl)
			{
				// C1DockControl doesn't have the concept of a "selected item"
				return null;
			}
		}

		private class C1DockTabControlInitializer : DefaultInitializer
		{
			public override void InitializeDefaults(
				ModelItem tabControl,
				Microsoft.Windows.Design.EditingContext context)
			{
				// Whatever items the control started with are cleared first, so a new tab control
				// ends up with exactly one tab.
				tabControl.Content.Collection.Clear();
				ModelItem tabItem = ModelFactory.CreateItem(context, typeof(C1DockTabItem));
				// The header is set through the model property, so the designer records "TabItem"
				// as the item's Header value.
				tabItem.Properties[GetPropertyIdentifier<C1DockTabItem>(x => x.Header)].SetValue("TabItem");
				tabControl.Content.Collection.Add(tabItem);
			}
		}
	}
}
