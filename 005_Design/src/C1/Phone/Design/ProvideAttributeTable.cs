/*
 * Registers design-time metadata for the phone control library by running one override,
 * AttributeTableHook, as a flat sequence of calls to helpers inherited from
 * ProvideAttributeTableBase. Each control type is first given a classification (Main, Part, Panel,
 * NoBrowsable or BasicBlendOnly), and attributes are then attached to the type or to single
 * properties through AddCustomAttributes. Properties are picked by lambdas, so renaming or
 * removing a property breaks compilation instead of silently dropping its attribute. The
 * attributes used are standard designer ones: item types for collection editors, default binding
 * properties, value editors and property-grid categories.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Linq.Expressions;

using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.PropertyEditing;
using Microsoft.Windows.Design.Services;
using C1.Util.Licensing;
using C1.Design;
using C1.Phone;
using FennoRa.Design.Common;


namespace C1.Phone.Design
{
	/// <summary>
	/// Class providing attributes for the design-time.
	/// </summary>
	public class ProvideAttributeTable : ProvideAttributeTableBase, IProvideAttributeTable
	{
		protected override void AttributeTableHook()
		{
			// The boolean passed to Main, Part and NoBrowsable differs from type to type here, and
			// its meaning is defined in the base class. Keep each value as it stands when adding
			// or moving entries.
			Main<C1ListBox>(false);
			Main<C1TileListBox>(false);
			Part<C1ListBoxItem>(false);
			NoBrowsable<C1ListViewer>(true);
			NoBrowsable<C1ListViewerItem>(true);
		    NoBrowsable<C1ListViewerPanel>(false);
			NoBrowsable<C1TileListBoxPanel>(false);
		    NoBrowsable<C1ItemsControl>(false);

			// NewItemTypesAttribute on Items limits what the designer's collection editor offers
			// to create; for C1ListViewer that is only C1ListViewerItem.
			AddCustomAttributes<C1ListViewer>(x => x.Items, 
				new NewItemTypesAttribute(typeof(C1ListViewerItem)));

			Panel<C1DockPanel>();
		
			Part<C1MenuItem>();
			// StringConverter lets Header be typed as plain text in the property grid.
			AddCustomAttributes<C1MenuItem>(x => x.Header, 
				new TypeConverterAttribute(typeof(StringConverter)));
			// Both menu items and the context menu accept C1MenuItem and C1Separator as new
			// children, so the collection editor can build nested submenus and separators.
			AddCustomAttributes<C1MenuItem>(x => x.Items, 
				new NewItemTypesAttribute(typeof(C1MenuItem), typeof(C1Separator)));

			BasicBlendOnly<C1Separator>();

			Main<C1ContextMenu>();
			AddCustomAttributes<C1ContextMenu>(x => x.Items,
				new NewItemTypesAttribute(typeof(C1MenuItem), typeof(C1Separator)));

			Part<C1BrushBuilder>();
			Part<C1LayoutTransformer>();
			Main<C1Popup>();

			#region C1DateTimePicker

			Main<C1DateTimePicker>();
			// DefaultBindingPropertyAttribute names SelectedDate as the property the designer
			// binds by default. GetMemberName takes the name from a lambda rather than from a
			// string literal.
			AddCustomAttributes<C1DateTimePicker>(new DefaultBindingPropertyAttribute(GetMemberName<C1DateTimePicker>((n) => n.SelectedDate)));
			// CreateEditorAttribute makes DateTimeEditor the property-grid value editor for
			// MinDate and MaxDate.
			AddCustomAttributes<C1DateTimePicker>(x => x.MinDate, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
			AddCustomAttributes<C1DateTimePicker>(x => x.MaxDate, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
			// A property can receive several attributes through separate calls; MaxDate gets both
			// an editor and a category.
			AddCustomAttributes<C1DateTimePicker>(x => x.MaxDate, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1DateTimePicker>(x => x.SelectedDate, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1DateTimePicker>(x => x.MinDate, new CategoryAttribute("Common Properties"));

			#endregion

			Part<C1DateSelector>();
			AddCustomAttributes<C1DateSelector>(new DefaultBindingPropertyAttribute(GetMemberName<C1DateSelector>((n) => n.SelectedDate)));

			Part<C1TimeSelector>();
			AddCustomAttributes<C1TimeSelector>(new DefaultBindingPropertyAttribute(GetMemberName<C1TimeSelector>((n) => n.SelectedTime)));

			Part<C1LoopingList>();
			Part<C1LoopingPanel>();
			Main<C1ToggleSwitch>();
			NoBrowsable<C1LoopingListItem>();
			Main<C1MaskedTextBox>();

			#region C1NumericBox

			Main<C1NumericBox>();
			// Watermark is edited with UntypedStringEditor, registered as a PropertyValueEditor.
			AddCustomAttributes<C1NumericBox>(x => x.Watermark, new EditorAttribute(typeof(UntypedStringEditor), typeof(PropertyValueEditor)));
			AddCustomAttributes<C1NumericBox>(new DefaultBindingPropertyAttribute(GetMemberName<C1NumericBox>((n) => n.Value)));
			// CategoryAttribute groups each of these properties under "Common Properties" in the
			// property grid.
			AddCustomAttributes<C1NumericBox>(x => x.Value, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Maximum, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Minimum, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Increment, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Format, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.IsReadOnly, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Delay, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Interval, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.Culture, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.ShowButtons, new CategoryAttribute("Common Properties"));
			AddCustomAttributes<C1NumericBox>(x => x.TextAlignment, new CategoryAttribute("Common Properties"));

			#endregion

			Panel<C1UniformGrid>();
			Part<C1ValidationDecorator>();
			Panel<C1WrapPanel>();
			Part<C1LayoutRounder>();

			BasicBlendOnly<C1TextBoxBase>();
			// The same Watermark editor as on C1NumericBox, registered here on the text box base
			// type.
			AddCustomAttributes<C1TextBoxBase>(x => x.Watermark, new EditorAttribute(typeof(UntypedStringEditor), typeof(PropertyValueEditor)));

		}

		
	}
}
