/*
 * Registers design-time metadata for three date and time controls inside the AttributeTableHook
 * override of ProvideAttributeTableBase. Main is called for each control type first, and then
 * attributes are attached to the controls' members, picked mostly through expression lambdas.
 * These attributes hide some inherited members from the property grid, group the rest into Common
 * Properties, Brushes and Calendar categories, and mark some as advanced. They also name a default
 * binding property, make watermarks use a string converter, and assign DateTimeEditor to date
 * values. The category and advanced attribute objects are created once and shared by the sections
 * of all three controls.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using FennoRa.Design;
using FennoRa.Design.Common;
using System.Windows.Controls;
using Microsoft.Windows.Design;
using System.Linq.Expressions;

namespace FennoRa.DateTimeEditors.Design
{
    /// <summary>
    /// Attribute table for DateTimeEditors assembly.
    /// </summary>
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        /// <summary>
        /// Build attribute table for DateTimeEditors
        /// </summary>
        protected override void AttributeTableHook()
        {
            // add metadata:
            Main<C1TimeEditor>();
            Main<C1DatePicker>();
            Main<C1DateTimePicker>();

            #region C1TimeEditor

            // These attribute objects are declared in the C1TimeEditor region but reused by the
            // C1DatePicker and C1DateTimePicker regions, so they must stay ahead of those
            // sections; the same holds for calendarCategory.
            CategoryAttribute commonCategory = new System.ComponentModel.CategoryAttribute("Common Properties");
            // EditorBrowsableState.Advanced marks a property as advanced rather than hiding it;
            // below it is used both alone and together with a category.
            EditorBrowsableAttribute advanced = new EditorBrowsableAttribute(EditorBrowsableState.Advanced);
            CategoryAttribute brushes = new CategoryAttribute("Brushes");

            // hide inherited FrameworkElement properties
            AddCustomAttributes<C1TimeEditor>(x => x.IsMouseOver, new Attribute[] { new BrowsableAttribute(false) });
            // BrowsableAttribute(false) keeps these inherited state flags, IsMouseOver and
            // IsFocused, out of the property grid for the time editor.
            AddCustomAttributes<C1TimeEditor>(x => x.IsFocused, new Attribute[] { new BrowsableAttribute(false) });

            // set default binding property to Value
            AddCustomAttributes<C1TimeEditor>(new Attribute[] { new DefaultBindingPropertyAttribute("Value") });

            // watermark property
            AddCustomAttributes<C1TimeEditor>(x => x.Watermark, new Attribute[] { new TypeConverterAttribute(typeof(StringConverter)) });

            // common category
            AddCustomAttributes<C1TimeEditor>(x => x.IsReadOnly, commonCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.ShowButtons, commonCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.HandleUpDownKeys, commonCategory);
            // ValidationDecoratorStyle gets both the Common Properties category and the advanced
            // flag in a single call that passes several attributes.
            AddCustomAttributes<C1TimeEditor>(x => x.ValidationDecoratorStyle, commonCategory, advanced);
            // FocusCuesVisibility and DisabledCuesVisibility get only the advanced flag; this
            // table gives them no category.
            AddCustomAttributes<C1TimeEditor>(x => x.FocusCuesVisibility, advanced);
            AddCustomAttributes<C1TimeEditor>(x => x.DisabledCuesVisibility, advanced);

            // Brushes category
            AddCustomAttributes<C1TimeEditor>(x => x.SelectionBackground, brushes);
            // All eight brush properties share the single brushes CategoryAttribute instance, and
            // the same list recurs in each control's section.
            AddCustomAttributes<C1TimeEditor>(x => x.SelectionForeground, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.CaretBrush, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.MouseOverBrush, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.FocusBrush, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.PressedBrush, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.ButtonBackground, brushes);
            AddCustomAttributes<C1TimeEditor>(x => x.ButtonForeground, brushes);
            
            // Calendar category
            CategoryAttribute calendarCategory = new CategoryAttribute("Calendar");
            // calendarCategory is created inside the C1TimeEditor region and is also used by both
            // later regions.
            AddCustomAttributes<C1TimeEditor>(x => x.Increment, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.AllowNull, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.Format, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.CustomFormat, calendarCategory);
            // Watermark was given a StringConverter type converter above; this call gives it the
            // Calendar category.
            AddCustomAttributes<C1TimeEditor>(x => x.Watermark, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.Mask, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.Prompt, calendarCategory);
            // Value is also the property named by DefaultBindingPropertyAttribute for C1TimeEditor
            // above.
            AddCustomAttributes<C1TimeEditor>(x => x.Value, calendarCategory);
            // Minimum and Maximum get only the category, with no DateTimeEditor, unlike the range
            // properties of the two pickers.
            AddCustomAttributes<C1TimeEditor>(x => x.Minimum, calendarCategory);
            AddCustomAttributes<C1TimeEditor>(x => x.Maximum, calendarCategory);

            #endregion

            #region C1DatePicker

            // hide inherited FrameworkElement properties
            AddCustomAttributes<C1DatePicker>(x => x.IsMouseOver, new Attribute[] { new BrowsableAttribute(false) });
            AddCustomAttributes<C1DatePicker>(x => x.IsFocused, new Attribute[] { new BrowsableAttribute(false) });
            // BlackoutDates is named by a string through Builder rather than through a lambda, so
            // the compiler does not check that name and a renamed property would go unnoticed at
            // build time.
            Builder.AddCustomAttributes(typeof(C1DatePicker), "BlackoutDates", new BrowsableAttribute(false));
            // IsDropDownOpen is hidden only for C1DatePicker; the C1DateTimePicker section hides
            // no such property.
            AddCustomAttributes<C1DatePicker>(x => x.IsDropDownOpen, new Attribute[] { new BrowsableAttribute(false) });

            // set default binding property to SelectedDate
            AddCustomAttributes<C1DatePicker>(new Attribute[] { new DefaultBindingPropertyAttribute("SelectedDate") });

            // watermark property
            AddCustomAttributes<C1DatePicker>(x => x.Watermark, new Attribute[] { new TypeConverterAttribute(typeof(StringConverter)) });

            // common category
            AddCustomAttributes<C1DatePicker>(x => x.IsReadOnly, commonCategory);
            // Text is placed in Common Properties only for C1DatePicker.
            AddCustomAttributes<C1DatePicker>(x => x.Text, commonCategory);
            AddCustomAttributes<C1DatePicker>(x => x.ValidationDecoratorStyle, commonCategory, advanced);
            // CalendarStyle gets Common Properties plus the advanced flag, in the same way as
            // ValidationDecoratorStyle.
            AddCustomAttributes<C1DatePicker>(x => x.CalendarStyle, commonCategory, advanced);
            AddCustomAttributes<C1DatePicker>(x => x.FocusCuesVisibility, advanced);
            AddCustomAttributes<C1DatePicker>(x => x.DisabledCuesVisibility, advanced);

            // Brushes category
            AddCustomAttributes<C1DatePicker>(x => x.SelectionBackground, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.SelectionForeground, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.CaretBrush, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.MouseOverBrush, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.FocusBrush, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.PressedBrush, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.ButtonBackground, brushes);
            AddCustomAttributes<C1DatePicker>(x => x.ButtonForeground, brushes);

            // Calendar category
            AddCustomAttributes<C1DatePicker>(x => x.AllowNull, calendarCategory);
            // This control's date format goes through SelectedDateFormat, while the other controls
            // use Format, or DateFormat and TimeFormat.
            AddCustomAttributes<C1DatePicker>(x => x.SelectedDateFormat, calendarCategory);
            AddCustomAttributes<C1DatePicker>(x => x.CustomFormat, calendarCategory);
            AddCustomAttributes<C1DatePicker>(x => x.Watermark, calendarCategory);
            AddCustomAttributes<C1DatePicker>(x => x.Mask, calendarCategory);
            AddCustomAttributes<C1DatePicker>(x => x.Prompt, calendarCategory);
            // SelectedDate receives the Calendar category here and again below together with its
            // DateTimeEditor attribute.
            AddCustomAttributes<C1DatePicker>(x => x.SelectedDate, calendarCategory);            
            AddCustomAttributes<C1DatePicker>(x => x.FirstDayOfWeek, calendarCategory);
            AddCustomAttributes<C1DatePicker>(x => x.IsTodayHighlighted, calendarCategory);

            // custom editor attributes
            AddCustomAttributes<C1DatePicker>(x => x.DisplayDate, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            // PropertyValueEditor.CreateEditorAttribute builds an editor attribute that makes the
            // designer use DateTimeEditor as the value editor; a new attribute instance is created
            // for each property.
            AddCustomAttributes<C1DatePicker>(x => x.DisplayDateStart, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            AddCustomAttributes<C1DatePicker>(x => x.DisplayDateEnd, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            AddCustomAttributes<C1DatePicker>(x => x.SelectedDate, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));

            #endregion

            #region C1DateTimePicker

            // hide inherited FrameworkElement properties
            AddCustomAttributes<C1DateTimePicker>(x => x.IsMouseOver, new Attribute[] { new BrowsableAttribute(false) });
            AddCustomAttributes<C1DateTimePicker>(x => x.IsFocused, new Attribute[] { new BrowsableAttribute(false) });
            // As for C1DatePicker, BlackoutDates is named by a string through Builder.
            Builder.AddCustomAttributes(typeof(C1DateTimePicker), "BlackoutDates", new BrowsableAttribute(false));

            // set default binding property to DateTime
            AddCustomAttributes<C1DateTimePicker>(new Attribute[] { new DefaultBindingPropertyAttribute("DateTime") });

            // watermark property
            AddCustomAttributes<C1DateTimePicker>(x => x.DateWatermark, new Attribute[] { new TypeConverterAttribute(typeof(StringConverter)) });
            // C1DateTimePicker has separate date and time watermarks, and both get StringConverter
            // so the designer treats them as text.
            AddCustomAttributes<C1DateTimePicker>(x => x.TimeWatermark, new Attribute[] { new TypeConverterAttribute(typeof(StringConverter)) });

            // common category
            AddCustomAttributes<C1DateTimePicker>(x => x.IsReadOnly, commonCategory);
            // Only IsReadOnly and ValidationDecoratorStyle go into Common Properties for this
            // control.
            AddCustomAttributes<C1DateTimePicker>(x => x.ValidationDecoratorStyle, commonCategory, advanced);
            AddCustomAttributes<C1DateTimePicker>(x => x.FocusCuesVisibility, advanced);
            AddCustomAttributes<C1DateTimePicker>(x => x.DisabledCuesVisibility, advanced);

            // Brushes category
            AddCustomAttributes<C1DateTimePicker>(x => x.SelectionBackground, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.SelectionForeground, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.CaretBrush, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.MouseOverBrush, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.FocusBrush, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.PressedBrush, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.ButtonBackground, brushes);
            AddCustomAttributes<C1DateTimePicker>(x => x.ButtonForeground, brushes);

            // Calendar category
            AddCustomAttributes<C1DateTimePicker>(x => x.AllowNull, calendarCategory);
            AddCustomAttributes<C1DateTimePicker>(x => x.EditMode, calendarCategory);
            // DateTime, which is named above as the default binding property, gets DateTimeEditor
            // along with MinDate and MaxDate.
            AddCustomAttributes<C1DateTimePicker>(x => x.DateTime, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            AddCustomAttributes<C1DateTimePicker>(x => x.MinDate, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            AddCustomAttributes<C1DateTimePicker>(x => x.MaxDate, calendarCategory, PropertyValueEditor.CreateEditorAttribute(typeof(DateTimeEditor)));
            // FirstDayOfWeek is in the Calendar category for both pickers, but not for
            // C1TimeEditor.
            AddCustomAttributes<C1DateTimePicker>(x => x.FirstDayOfWeek, calendarCategory);

            // DateFormat and TimeFormat get only the Calendar category, with no custom editor.
            AddCustomAttributes<C1DateTimePicker>(x => x.DateFormat, calendarCategory);
            AddCustomAttributes<C1DateTimePicker>(x => x.TimeFormat, calendarCategory);

            #endregion
        }
    }
}
