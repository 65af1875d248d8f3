/*
 * Designer parent adapters that decide whether a dragged control may be placed inside a container,
 * and how the model tree changes when it is. ContentControlParentAdapter fills an empty Content
 * slot and clears it again on removal. ItemsControlParentAdapter adds and removes children in the
 * Content collection, and RedirectParent can send a drop to the currently selected item instead.
 * The two-type-parameter variant implements the item-type test as a plain assignability check.
 * ItemParentAdapter stops an item from being nested inside another item of the same type.
 */
namespace FennoRa.Design
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using Microsoft.Windows.Design;
	using Microsoft.Windows.Design.Context;
	using Microsoft.Windows.Design.Features;
	using Microsoft.Windows.Design.Interaction;
	using Microsoft.Windows.Design.Metadata;
	using Microsoft.Windows.Design.Model;
	using System.Windows.Controls.Primitives;
	using System.Windows.Controls;

	public partial class ProvideAttributeTableBase
	{
		public class ContentControlParentAdapter : ParentAdapter
		{
			public override bool CanParent(ModelItem parent, Type childType)
			{
				// Parenting is allowed only while Content has no local value, so a second drop
				// onto an occupied ContentControl is refused; childType plays no part.
				return typeof(ContentControl).IsAssignableFrom(parent.ItemType) && !parent.Content.IsSet;
			}

			public override void Parent(ModelItem newParent, ModelItem child)
			{
				// Alignment and margin left over from the previous container are cleared before
				// the child becomes Content, so it takes the default layout values inside its new
				// parent.
				if (newParent != null && child != null && !newParent.Content.IsSet)
				{
					// Clear FrameworkElement.HorizontalAlignment
					child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.HorizontalAlignment)].ClearValue();
					// Clear FrameworkElement.VerticalAlignment
					child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.VerticalAlignment)].ClearValue();
					// Clear FrameworkElement.Margin
					child.Properties[GetPropertyIdentifier<FrameworkElement>(x => x.Margin)].ClearValue();

					// Set child value
					newParent.Content.SetValue(child);
				}
			}

			/// <summary>
			/// The whole Content value of the old parent is cleared whatever it holds; newParent
			/// and child are not consulted.
			/// </summary>
			public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
			{
				// NOTE!!!ModelItem currentParent = child.Parent (child will have been 'unparented' before this!
				if (currentParent != null)
					currentParent.Content.ClearValue();
			}

		} // end class

		public abstract class ItemsControlParentAdapter<TItemsControl> : ParentAdapter where TItemsControl : ItemsControl
		{

			protected abstract bool IsItemAssignableFrom(Type childType);

			protected abstract Object FindSelectedItem(TItemsControl itemControl);

			public override bool CanParent(ModelItem parent, Type childType)
			{
				if (typeof(TItemsControl).IsAssignableFrom(parent.ItemType) && IsItemAssignableFrom(childType))
				{
					return true;
				}
				return false;
			}

			public override void Parent(ModelItem newParent, ModelItem child)
			{
				if (newParent != null && child != null)
				{
					// default add to tree
					newParent.Content.Collection.Add(child);
				}
			}

			public override void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child)
			{
				// NOTE!!!ModelItem currentParent = child.Parent (child will have been 'unparented' before this!
				if (currentParent != null && child != null)
					currentParent.Content.Collection.Remove(child);
			}

			/// <summary>
			/// Example: with TabControl and TabItem as the type arguments, dropping a Button gives
			/// no item match, so if the collection is not empty the live selected tab is found and
			/// its ModelItem becomes the drop target.
			/// </summary>
			public override ModelItem RedirectParent(ModelItem parent, Type childType)
			{

				if (typeof(TItemsControl).IsAssignableFrom(parent.ItemType))
				{
					if (IsItemAssignableFrom(childType))
						return parent;

					if (parent.Content.Collection.Count > 0)
					{
						TItemsControl ic = (TItemsControl)parent.GetCurrentValue();
						object selectedItem = FindSelectedItem(ic);

						if (selectedItem != null)
						{
							// Find the XAML version of the selected item
							ModelItem selectedCollectionItem = null;
							foreach (ModelItem item in parent.Content.Collection)
							{
								// The live instance reported by FindSelectedItem is matched
								// against each model item's current value to get its model
								// counterpart.
								if (item.GetCurrentValue().Equals(selectedItem))
								{
									selectedCollectionItem = item;
									break;
								}
							}

							if (selectedCollectionItem != null)
								return selectedCollectionItem;
						}
					}
				}

				// Reached when the parent is of another type, is empty, has no selection or has no
				// matching model item.
				return base.RedirectParent(parent, childType);
			}
		}

		public abstract class ItemsControlParentAdapter<TItemsControl, TItem> : ItemsControlParentAdapter<TItemsControl>
			where TItemsControl : ItemsControl
		{
			protected override bool IsItemAssignableFrom(Type childType)
			{
				return typeof(TItem).IsAssignableFrom(childType);
			}
		}

		public class ItemParentAdapter<TItem> : ContentControlParentAdapter
		{
			public override bool CanParent(ModelItem parent, Type childType)
			{
				// Dropping a TItem onto another TItem is refused; all other cases fall back to the
				// ContentControl rules.
				if (typeof(TItem).IsAssignableFrom(parent.ItemType) && typeof(TItem).IsAssignableFrom(childType))
				{
					return false;
				}
				return base.CanParent(parent, childType);
			}
		}

	} // end partial
}
