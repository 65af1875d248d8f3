using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa.DateTimeEditors
{
    /// <summary>
    /// Edits a date: the framework's date picker (text box, drop-down calendar, blackout dates,
    /// display range) with the look and editing options the suite's editors share. A read-only
    /// picker opens no calendar and takes no typing; one that does not allow null keeps its date
    /// when the text is cleared.
    /// </summary>
    public class C1DatePicker : DatePicker
    {
        /// <summary>Identifies <see cref="Watermark"/>.</summary>
        public static readonly DependencyProperty WatermarkProperty = C1TimeEditor.WatermarkProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="IsReadOnly"/>.</summary>
        public static readonly DependencyProperty IsReadOnlyProperty = C1TimeEditor.IsReadOnlyProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="AllowNull"/>.</summary>
        public static readonly DependencyProperty AllowNullProperty = C1TimeEditor.AllowNullProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="ValidationDecoratorStyle"/>.</summary>
        public static readonly DependencyProperty ValidationDecoratorStyleProperty = C1TimeEditor.ValidationDecoratorStyleProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="FocusCuesVisibility"/>.</summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty = C1TimeEditor.FocusCuesVisibilityProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="DisabledCuesVisibility"/>.</summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty = C1TimeEditor.DisabledCuesVisibilityProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="SelectionBackground"/>.</summary>
        public static readonly DependencyProperty SelectionBackgroundProperty = C1TimeEditor.SelectionBackgroundProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="SelectionForeground"/>.</summary>
        public static readonly DependencyProperty SelectionForegroundProperty = C1TimeEditor.SelectionForegroundProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="CaretBrush"/>.</summary>
        public static readonly DependencyProperty CaretBrushProperty = C1TimeEditor.CaretBrushProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="MouseOverBrush"/>.</summary>
        public static readonly DependencyProperty MouseOverBrushProperty = C1TimeEditor.MouseOverBrushProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="FocusBrush"/>.</summary>
        public static readonly DependencyProperty FocusBrushProperty = C1TimeEditor.FocusBrushProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="PressedBrush"/>.</summary>
        public static readonly DependencyProperty PressedBrushProperty = C1TimeEditor.PressedBrushProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="ButtonBackground"/>.</summary>
        public static readonly DependencyProperty ButtonBackgroundProperty = C1TimeEditor.ButtonBackgroundProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="ButtonForeground"/>.</summary>
        public static readonly DependencyProperty ButtonForegroundProperty = C1TimeEditor.ButtonForegroundProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="CustomFormat"/>.</summary>
        public static readonly DependencyProperty CustomFormatProperty = C1TimeEditor.CustomFormatProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="Mask"/>.</summary>
        public static readonly DependencyProperty MaskProperty = C1TimeEditor.MaskProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Identifies <see cref="Prompt"/>.</summary>
        public static readonly DependencyProperty PromptProperty = C1TimeEditor.PromptProperty.AddOwner(typeof(C1DatePicker));
        /// <summary>Gets or sets what is shown while there is no value.</summary>
        public object Watermark { get { return GetValue(WatermarkProperty); } set { SetValue(WatermarkProperty, value); } }
        /// <summary>Gets or sets whether the value can be changed by the user.</summary>
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        /// <summary>Gets or sets whether the value may be cleared.</summary>
        public bool AllowNull { get { return (bool)GetValue(AllowNullProperty); } set { SetValue(AllowNullProperty, value); } }
        /// <summary>Gets or sets the style of the validation decorator.</summary>
        public Style ValidationDecoratorStyle { get { return (Style)GetValue(ValidationDecoratorStyleProperty); } set { SetValue(ValidationDecoratorStyleProperty, value); } }
        /// <summary>Gets or sets whether the focus cues show.</summary>
        public Visibility FocusCuesVisibility { get { return (Visibility)GetValue(FocusCuesVisibilityProperty); } set { SetValue(FocusCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets whether the disabled cues show.</summary>
        public Visibility DisabledCuesVisibility { get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); } set { SetValue(DisabledCuesVisibilityProperty, value); } }
        /// <summary>Gets or sets the background of selected text.</summary>
        public Brush SelectionBackground { get { return (Brush)GetValue(SelectionBackgroundProperty); } set { SetValue(SelectionBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of selected text.</summary>
        public Brush SelectionForeground { get { return (Brush)GetValue(SelectionForegroundProperty); } set { SetValue(SelectionForegroundProperty, value); } }
        /// <summary>Gets or sets the brush of the caret.</summary>
        public Brush CaretBrush { get { return (Brush)GetValue(CaretBrushProperty); } set { SetValue(CaretBrushProperty, value); } }
        /// <summary>Gets or sets the brush shown under the mouse.</summary>
        public Brush MouseOverBrush { get { return (Brush)GetValue(MouseOverBrushProperty); } set { SetValue(MouseOverBrushProperty, value); } }
        /// <summary>Gets or sets the brush of the focus cue.</summary>
        public Brush FocusBrush { get { return (Brush)GetValue(FocusBrushProperty); } set { SetValue(FocusBrushProperty, value); } }
        /// <summary>Gets or sets the brush of a pressed button.</summary>
        public Brush PressedBrush { get { return (Brush)GetValue(PressedBrushProperty); } set { SetValue(PressedBrushProperty, value); } }
        /// <summary>Gets or sets the background of the buttons.</summary>
        public Brush ButtonBackground { get { return (Brush)GetValue(ButtonBackgroundProperty); } set { SetValue(ButtonBackgroundProperty, value); } }
        /// <summary>Gets or sets the foreground of the buttons.</summary>
        public Brush ButtonForeground { get { return (Brush)GetValue(ButtonForegroundProperty); } set { SetValue(ButtonForegroundProperty, value); } }
        /// <summary>Gets or sets the pattern used when the format is Custom.</summary>
        public string CustomFormat { get { return (string)GetValue(CustomFormatProperty); } set { SetValue(CustomFormatProperty, value); } }
        /// <summary>Gets or sets the input mask of the text.</summary>
        public string Mask { get { return (string)GetValue(MaskProperty); } set { SetValue(MaskProperty, value); } }
        /// <summary>Gets or sets the character that stands for a missing input of the mask.</summary>
        public char Prompt { get { return (char)GetValue(PromptProperty); } set { SetValue(PromptProperty, value); } }

        static C1DatePicker()
        {
            IsDropDownOpenProperty.OverrideMetadata(typeof(C1DatePicker), new FrameworkPropertyMetadata(false, null, CoerceIsDropDownOpen));
            IsReadOnlyProperty.OverrideMetadata(typeof(C1DatePicker), new PropertyMetadata(false, OnIsReadOnlyChanged));
        }

        private static object CoerceIsDropDownOpen(DependencyObject d, object value)
        {
            return ((C1DatePicker)d).IsReadOnly ? false : value;
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DatePicker picker = (C1DatePicker)d;
            picker.CoerceValue(IsDropDownOpenProperty);
            picker.UpdateTextBox();
        }

        /// <summary>
        /// Makes the text box of the template follow <see cref="IsReadOnly"/>.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateTextBox();
        }

        private void UpdateTextBox()
        {
            TextBox text = GetTemplateChild("PART_TextBox") as TextBox;
            if (text != null)
                text.IsReadOnly = IsReadOnly;
        }

        /// <summary>
        /// Keeps the previous date when the date is cleared and null is not allowed.
        /// </summary>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            if (SelectedDate == null && !AllowNull && e.RemovedItems.Count > 0 && e.RemovedItems[0] is DateTime)
            {
                SelectedDate = (DateTime)e.RemovedItems[0];
                return;
            }
            base.OnSelectedDateChanged(e);
        }
    }
}
