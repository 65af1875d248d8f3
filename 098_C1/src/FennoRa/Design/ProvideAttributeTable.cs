/*
 * Registers design-time metadata for the control library. A single hook method,
 * AttributeTableHook, calls helpers inherited from ProvideAttributeTableBase and
 * AddCustomAttributes for each control type. Those calls attach browsability, property grid
 * categories, type converters, editors, allowed new-item types and designer features. The nested
 * classes are the feature providers named in the FeatureAttribute registrations, so the tab
 * control initializer, parent adapter and selection task provider, and the numeric box value
 * provider, only take effect through the attributes added in the hook. Properties are picked by
 * lambdas such as x => x.Items rather than by strings, so renaming a control property breaks this
 * file at compile time.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using System.Linq.Expressions;
using C1.Design;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Features;

namespace FennoRa.Design
{
	/// <summary>
	/// Implements the designer's IProvideAttributeTable entry point but overrides only
	/// AttributeTableHook; how the registered attributes are collected into a table is left to
	/// ProvideAttributeTableBase.
	/// </summary>
	public class ProvideAttributeTable : ProvideAttributeTableBase, IProvideAttributeTable
	{
		/// <summary>
		/// Registrations for one type are not always grouped: C1Menu entries sit in two regions
		/// that share the same title, and C1TreeViewItem gets its Header converter in a separate
		/// region after its Part call, so search the whole method before adding or changing a type.
		/// </summary>
		protected override void AttributeTableHook()
		{
			Main<C1ListBox>(false);
			Main<C1TileListBox>(false);
			Part<C1ListBoxItem>(false);

			#region C1ListViewer
			NoBrowsable<C1ListViewer>(true);
			NoBrowsable<C1ListViewerItem>(true);
			NoBrowsable<C1ListViewerPanel>(false);
			NoBrowsable<C1TileListBoxPanel>(false);
			NoBrowsable<C1ItemsControl>(false);
			// NewItemTypesAttribute on Items limits what the collection editor offers to add, here
			// only C1ListViewerItem.
			AddCustomAttributes<C1ListViewer>(
				x => x.Items,
				new NewItemTypesAttribute(typeof(C1ListViewerItem)));
			// Replaces the default editor for Zoom with ZoomEditor, shown inline in the property
			// grid as a PropertyValueEditor.
			AddCustomAttributes<C1ListViewer>(
				x => x.Zoom,
				new EditorAttribute(
					typeof(ZoomEditor),
					typeof(PropertyValueEditor)));
			#endregion

			Main<C1ProgressBar>();

			#region C1SlideContentControl
			NoBrowsable<C1SlideContentControl>();
			NoBrowsable<ScrollBarCornerRadiusBuilder>(false);
			NoBrowsable<ScrollViewerCornerRadiusBase>(false);
			NoBrowsable<ScrollViewerCornerRadiusBuilder>(false);
			NoBrowsable<ScrollViewerContentPresenterClip>(false);
			#endregion

			Panel<C1DockPanel>();

			#region C1Menu
			Part<C1MenuItem>();
			// StringConverter lets text typed into the property grid for Header be taken as a
			// plain string value.
			AddCustomAttributes<C1MenuItem>(
				x => x.Header,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			// Listing both types lets the collection editor add nested menu items as well as
			// separators under a menu item, so submenus can be built at design time.
			AddCustomAttributes<C1MenuItem>(
				x => x.Items,
				new NewItemTypesAttribute(
					typeof(C1MenuItem), typeof(C1Separator)));
			BasicBlendOnly<C1Separator>();
			Main<C1ContextMenu>();
			Main<C1ScrollViewer>();
			#endregion

			#region C1TreeView
			Main<C1TreeView>();
			AddCustomAttributes<C1TreeView>(
				x => x.Items,
				new NewItemTypesAttribute(typeof(C1TreeViewItem)));

			Part<C1TreeViewItem>();
			AddCustomAttributes<C1TreeViewItem>(
				x => x.Items,
				new NewItemTypesAttribute(typeof(C1TreeViewItem)));
			NoBrowsable<C1TreeViewExpandButton>();
			NoBrowsable<C1TreeViewLinePanel>();
			NoBrowsable<C1TreeViewPanel>();
			NoBrowsable<C1TreeViewLine>();
			NoBrowsable<C1HierarchicalPresenter>();
			#endregion

			#region C1TabControl
			Main<C1TabControl>();
			AddCustomAttributes<C1TabControl>(
				x => x.Items,
				new NewItemTypesAttribute(typeof(C1TabItem)));
			// Both features below are nested classes in this file: the initializer fills a new tab
			// control, and the adapter reports the selected tab.
			AddCustomAttributes<C1TabControl>(
				new FeatureAttribute(typeof(C1TabControlInitializer)));
			AddCustomAttributes<C1TabControl>(
				new FeatureAttribute(typeof(TabParentAdapter)));
			Part<C1TabItem>();
			AddCustomAttributes<C1TabItem>(
				x => x.Header,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			// Tab items get their own parent adapter plus a selection task provider that brings
			// the clicked tab to the front.
			AddCustomAttributes<C1TabItem>(
				new FeatureAttribute(typeof(ItemParentAdapter<C1TabItem>)));
			AddCustomAttributes<C1TabItem>(
				new FeatureAttribute(typeof(TabItemPrimarySelectionTaskProvider)));
			Part<C1TabItemBorder>();
			Part<C1TabItemPresenter>();
			Part<C1TabPanel>();
			#endregion

			#region C1Menu
			Main<C1Menu>();
			AddCustomAttributes<C1Menu>(
				x => x.Items,
				new NewItemTypesAttribute(
					typeof(C1MenuItem), typeof(C1Separator)));

			AddCustomAttributes<C1Separator>(
				x => x.Orientation,
				new CategoryAttribute("Common Properties"));
			// BrowsableAttribute.No hides FirstLevelTemplate from the property grid without
			// removing it from markup.
			AddCustomAttributes<C1Separator>(
				x => x.FirstLevelTemplate,
				BrowsableAttribute.No);
			#endregion

			Part<C1BrushBuilder>();

			#region C1ComboBox
			Main<C1ComboBox>();
			// MaxDropDownItems and DefaultItemHeight are hidden the same way; the remaining combo
			// box members are only regrouped into categories.
			AddCustomAttributes<C1ComboBox>(
				x => x.MaxDropDownItems,
				BrowsableAttribute.No);
			AddCustomAttributes<C1ComboBox>(
				x => x.DefaultItemHeight,
				BrowsableAttribute.No);
			AddCustomAttributes<C1ComboBox>(
				x => x.Watermark,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			AddCustomAttributes<C1ComboBox>(
				x => x.Items,
				new NewItemTypesAttribute(typeof(C1ComboBoxItem)));
			// Layout category
			AddCustomAttributes<C1ComboBox>(
				x => x.DropDownDirection,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1ComboBox>(
				x => x.DropDownHeight,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1ComboBox>(
				x => x.DropDownWidth,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1ComboBox>(
				x => x.MaxDropDownHeight,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1ComboBox>(
				x => x.MaxDropDownWidth,
				CategoryAttribute.Layout);
			// Common Properties category
			AddCustomAttributes<C1ComboBox>(
				x => x.IsDropDownOpen,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.AutoComplete,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.IsEditable,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.SelectedIndex,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.SelectedItem,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.SelectedValue,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.SelectedValuePath,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1ComboBox>(
				x => x.TextAlignment,
				new CategoryAttribute("Common Properties"));
			Part<C1ComboBoxItem>();
			#endregion

			#region C1DropDownButton
			Main<C1DropDownButton>();
			Main<C1SplitButton>();
			Main<C1DropDown>();
			AddCustomAttributes<C1DropDownButton>(
				x => x.DropDownDirection,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.DropDownHeight,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.DropDownWidth,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.MaxDropDownHeight,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.MaxDropDownWidth,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.MinDropDownHeight,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1DropDownButton>(
				x => x.MinDropDownWidth,
				CategoryAttribute.Layout);
			// Common Properties category
			AddCustomAttributes<C1DropDownButton>(
				x => x.IsDropDownOpen,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1DropDownButton>(
				x => x.AutoClose,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1DropDown>(
				x => x.ShowButton,
				new CategoryAttribute("Common Properties"));
			#endregion

			#region C1FilePicker
			Main<C1FilePicker>();
			AddCustomAttributes<C1FilePicker>(
				x => x.BrowseContent,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			AddCustomAttributes<C1FilePicker>(
				x => x.Watermark,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			#endregion

			#region C1HeaderedContentControl
			NoBrowsable<C1HeaderedContentControl>();
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.Header,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.Header,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HorizontalHeaderAlignment,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.VerticalHeaderAlignment,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderPadding,
				CategoryAttribute.Layout);
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderFontFamily,
				new CategoryAttribute("Text (Header)"));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderFontSize,
				new CategoryAttribute("Text (Header)"));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderFontStretch,
				new CategoryAttribute("Text (Header)"));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderFontStyle,
				new CategoryAttribute("Text (Header)"));
			AddCustomAttributes<C1HeaderedContentControl>(
				x => x.HeaderFontWeight,
				new CategoryAttribute("Text (Header)"));
			#endregion
			
			Main<C1HyperPanel>();
			BasicBlendOnly<C1LayoutTransformer>();
			
			#region C1TreeViewItem
			AddCustomAttributes<C1TreeViewItem>(
				x => x.Header,
				new TypeConverterAttribute(
					typeof(System.ComponentModel.StringConverter)));
			#endregion

			Main<C1MaskedTextBox>();
			
			#region C1NumericBox
			Main<C1NumericBox>();
			AddCustomAttributes<C1NumericBox>(
				x => x.Watermark,
				new EditorAttribute(typeof(UntypedStringEditor),
				typeof(PropertyValueEditor)));
			// GetMemberName turns the lambda into the string "Value", which makes Value the
			// default property offered when binding a C1NumericBox.
			AddCustomAttributes<C1NumericBox>(
				new DefaultBindingPropertyAttribute(
					GetMemberName<C1NumericBox>(n => n.Value)));
			AddCustomAttributes<C1NumericBox>(x => x.Value,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Maximum,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Minimum,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Increment,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Format,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.IsReadOnly,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Delay,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Interval,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Culture,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.ShowButtons,
				new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.TextAlignment,
				new CategoryAttribute("Common Properties"));
			// Attaches the value provider defined at the end of this file, which changes how
			// TextAlignment looks on the design surface only.
			AddCustomAttributes<C1NumericBox>(
				new FeatureAttribute(typeof(NumericBoxTextAlignmentValueProvider)));
			#endregion

			#region Panel
			Panel<C1UniformGrid>();
			#endregion
			
			Part<C1ValidationDecorator>();
			Panel<C1WrapPanel>();
			Part<C1LayoutRounder>();
			Main<C1Window>();
			Part<C1LinePanel>();

			#region C1MessageBox

			Part<C1MessageBoxContent>();
			Part<C1PromptBoxContent>();

			#endregion

			Main<C1RangeSlider>();
			Part<SmallShapePresenter>();
			Part<C1TextEditableContentControl>();

			#region C1TextBoxBase
			BasicBlendOnly<C1TextBoxBase>();
			AddCustomAttributes<C1TextBoxBase>(
				x => x.Watermark,
				new EditorAttribute(
					typeof(UntypedStringEditor),
					typeof(PropertyValueEditor)));
			#endregion
		}

		private class C1TabControlInitializer : DefaultInitializer
		{
			/// <summary>
			/// Runs when the designer creates a new tab control. If the Content collection already
			/// holds items, it leaves them alone. Otherwise it adds one tab, so a control dropped
			/// from the toolbox with zero items ends up with a single C1TabItem whose Header is
			/// "TabItem".
			/// </summary>
			public override void InitializeDefaults(ModelItem tabControl, EditingContext context)
			{
				if (tabControl.Content.Collection.Count > 0)
					return;

				// The tab is made through ModelFactory rather than with new C1TabItem, so it
				// becomes part of the editing model and is written to markup.
				var item = ModelFactory.CreateItem(context,
					typeof(C1TabItem), null);
				// The Header identifier is resolved from a lambda, like the registrations above,
				// so no property name is hard-coded.
				item.Properties[GetPropertyIdentifier<C1TabItem>(
					x => x.Header)].SetValue("TabItem");
				tabControl.Content.Collection.Add(item);
			}
		}

		private class TabItemPrimarySelectionTaskProvider : PrimarySelectionTaskProvider
		{
			/// <summary>
			/// Called when a tab item becomes the primary selection. The base activation runs
			/// first. The code then stops unless the item's parent is a C1TabControl or a subclass
			/// of it; IsAssignableFrom accepts derived types.
			/// </summary>
			protected override void Activate(ModelItem item)
			{
				base.Activate(item);
				if (item.Parent == null || !typeof(C1TabControl).IsAssignableFrom(item.Parent.ItemType))
					return;
				// GetCurrentValue returns the live instances on the design surface; if either is
				// not of the expected type, the cast yields null and nothing changes.
				var control = item.Parent.GetCurrentValue() as C1TabControl;
				var subitem = item.GetCurrentValue() as C1TabItem;
				if (control == null || subitem == null)
					return;
				// The selection is set on the live control rather than through the ModelItem, so
				// the clicked tab is brought to the front while the markup's SelectedItem stays
				// unwritten.
				control.SelectedItem = subitem;
			}
		}

		private class TabParentAdapter : ItemsControlParentAdapter<C1TabControl, C1TabItem>
		{
			/// <summary>
			/// Passes the control's current SelectedItem to the generic base unchanged, including
			/// null when no tab is selected.
			/// </summary>
			protected override object FindSelectedItem(C1TabControl itemControl)
			{
				return itemControl.SelectedItem;
			}
		}

		public class NumericBoxTextAlignmentValueProvider : DesignModeValueProvider
		{
			/// <summary>
			/// Registered by string, unlike the lambdas elsewhere, so this must match the
			/// C1NumericBox property name exactly.
			/// </summary>
			private const string TextAlignmentPropName = "TextAlignment";

			public NumericBoxTextAlignmentValueProvider()
			{
				// Registering here means only C1NumericBox.TextAlignment is routed through
				// TranslatePropertyValue.
				Properties.Add(typeof(C1NumericBox), TextAlignmentPropName);
			}

			public override object TranslatePropertyValue(ModelItem item, PropertyIdentifier identifier, object value)
			{
				// Translate Justify to Center
				if (value is TextAlignment && (TextAlignment)value == TextAlignment.Justify)
				{
					// Only the design surface shows Center; the stored markup keeps Justify.
					return TextAlignment.Center;
				}

				// Every other value goes to the base translation unchanged: Left stays Left, and
				// only Justify becomes Center.
				return base.TranslatePropertyValue(item, identifier, value);
			}
		}
	}
}
