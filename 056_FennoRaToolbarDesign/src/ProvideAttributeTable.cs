using System;
using System.Windows;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.Linq.Expressions;
using Microsoft.Windows.Design.Model;
using FennoRa;
using FennoRa.Toolbar;
using FennoRa.Design;
#region ** ProvideAttributeTable

namespace FennoRa.Toolbar.Design
{
	/// <summary>
	/// PRovideAttributeTable attribute defines editors for C1Toolbar components.
	/// </summary>
	public class ProvideAttributeTable : ProvideAttributeTableBase
	{
		protected override void AttributeTableHook()
		{
			//1. Non-browsable parts and contents  that is  bome contained in C1 controls. EXAMPLE: C1Toolbar's parts and C1MenuBase's contents.

			NoBrowsable<C1ToolbarStripItem>();
			NoBrowsable<C1ToolbarGroupPanel>();
			NoBrowsable<C1ToolbarPanel>();

			NoBrowsable<C1ToolbarBase>();

			NoBrowsable<C1ToolbarTabControl>();
			NoBrowsable<C1ToolbarTabItem>();

			// 2. Organize structure on designer

			Main<C1Toolbar>();
			// A group is registered as a part, while the toolbar, strip and buttons are main
			// entries.
			Part<C1ToolbarGroup>();

			Main<C1ToolbarStrip>();

			Main<C1ToolbarButton>();
			Main<C1ToolbarDropDown>();
			Main<C1ToolbarToggleButton>();

			// 3. Customizing a default behavior that InitializeDefaultContent doing.

			// When clicked "+" of ToolbarGroup[or Strip] on designer.
			// After C1ToolbarStrip[or C1ToolbarGroup] was added , designer asks that who's default type is.
			// Designer ask to this attribute about feature lists.
			// If you want to change some about this, when you set FeatureAttribute Attribute.	

			AddCustomAttributes<C1Toolbar>(x => x.ToolbarItems, new NewItemTypesAttribute(typeof(C1ToolbarGroup)));
			// Groups and strips accept the same four item types from the designer's "+" list.
			AddCustomAttributes<C1ToolbarGroup>(x => x.Items, new NewItemTypesAttribute(new Type[] 
			{
				typeof(C1ToolbarButton), typeof(C1ToolbarToggleButton), 
				typeof(C1ToolbarDropDown), typeof(C1ToolbarSplitButton)
			}));
			AddCustomAttributes<C1ToolbarStrip>(x => x.Items, new NewItemTypesAttribute(new Type[] 
			{
				typeof(C1ToolbarButton), typeof(C1ToolbarToggleButton), 
				typeof(C1ToolbarDropDown), typeof(C1ToolbarSplitButton)
			}));
			// The overflow menu of a strip takes only menu items, not toolbar buttons.
			AddCustomAttributes<C1ToolbarStrip>(x => x.OverflowMenuItems, new NewItemTypesAttribute(typeof(C1MenuItem)));
			AddCustomAttributes<C1ToolbarTabControl>(new FeatureAttribute(typeof(TabParentAdapter)));
			AddCustomAttributes<C1ToolbarTabItem>(new FeatureAttribute(typeof(ItemParentAdapter<C1ToolbarTabItem>)));
			AddCustomAttributes<C1ToolbarTabItem>(new FeatureAttribute(typeof(TabItemPrimarySelectionTaskProvider)));
		}
	}
}

#endregion

#region TabItemPrimarySelectionTaskProvider class

namespace FennoRa.Toolbar.Design
{
	class TabItemPrimarySelectionTaskProvider : Microsoft.Windows.Design.Interaction.PrimarySelectionTaskProvider
	{
		protected override void Activate(ModelItem item)
		{
			// The base activation runs first so the default selection behaviour still happens.
			base.Activate(item);

			ViewItem parentViewItem = item.View.LogicalParent;

			// Only tab items whose logical parent is a C1ToolbarTabControl are handled; a tab item
			// hosted elsewhere is left alone.
			if ((parentViewItem == null) || !typeof(C1ToolbarTabControl).IsAssignableFrom(parentViewItem.ItemType))
				return;

			C1ToolbarTabControl tabControl = parentViewItem.PlatformObject as C1ToolbarTabControl;
			C1ToolbarTabItem tabItem = item.GetCurrentValue() as C1ToolbarTabItem;

			// Either cast can fail when the view or model holds a different runtime object, so
			// both are checked before selecting.
			if (tabControl == null || tabItem == null)
				return;

			// Selecting the tab item in the control makes the designer show the tab the user
			// picked, so its groups can be edited in place.
			tabControl.SelectedItem = tabItem;
		}
	}
}

#endregion

#region TabParentAdapter class

namespace FennoRa.Toolbar.Design
{
	class TabParentAdapter : ProvideAttributeTableBase.ItemsControlParentAdapter<C1ToolbarTabControl, C1ToolbarTabItem>
	{
		/// <summary>
		/// The adapter reports the control's current SelectedItem as the selected child.
		/// </summary>
		protected override object FindSelectedItem(C1ToolbarTabControl itemControl)
		{
			return itemControl.SelectedItem;
		}
	}
}

#endregion

#region HostType enum

/// <summary>
/// Values are fixed explicitly at 0 and 1.
/// </summary>
internal enum HostType
{
	Expression = 0,
	VisualStudio = 1,
}

#endregion
