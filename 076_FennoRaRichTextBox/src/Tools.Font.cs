/*
 * Font and alignment tools. The case tool builds a drop-down menu whose items each apply a text
 * transform to the selection. C1ComboTool<T> is the shared base for value pickers: Update shows
 * the selection's current value, and finishing an edit writes the chosen value back to every edit
 * range as one undo step. The font family picker uses a nested converter to show families as names
 * and map those names back to the same family objects. The shrink tool lowers run sizes and also
 * resizes list items that the selection covers to their end.
 */
using System;
using System.Windows;
using FennoRa.RichTextBox.Documents;
using System.Windows.Media;
using System.Linq;
using FennoRa.Toolbar;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.ComponentModel;
using static FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.RichTextBox
{
    public class C1ChangeCaseTool : C1ToolbarDropDown
    {
        /// <summary>
        /// Registered and initialized through the same C1RichTextTool helpers the combo tools use.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ChangeCaseTool));

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public C1ChangeCaseTool()
        {
            DefaultStyleKey = typeof(C1ChangeCaseTool);
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            ToolTipService.SetToolTip(this, Font_ChangeCase);
            var list = new C1MenuList();
            list.Items.Add(MenuItem(Font_ChangeCase_LowerCase, r => r.ToLowercase()));
            list.Items.Add(MenuItem(Font_ChangeCase_UpperCase, r => r.ToUppercase()));
            list.Items.Add(MenuItem(Font_ChangeCase_CapitalizeEachWord, r => r.CapitalizeWords()));
            list.Items.Add(MenuItem(Font_ChangeCase_ToggleCase, r => r.ToggleCase()));
            Content = list;
        }

        /// <summary>
        /// Each item applies its action to every edit range inside one history group, so a whole
        /// case change is undone in a single step. It then rebuilds the selection from text offsets
        /// read before the change; for example, start 10 and end 15 give a new range at offset 10
        /// with length 5. Finally it returns focus to the box.
        /// </summary>
        private C1MenuItem MenuItem(string header, Action<C1TextRange> action)
        {
            var result = new C1MenuItem{Header = header};
            result.Click += (s, e) =>
                {
                    if (RichTextBox != null)
                    {
                        using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                        {
                            var start = RichTextBox.Selection.Start.TextOffset;
                            var end = RichTextBox.Selection.End.TextOffset;
                            var selection = RichTextBox.Selection;
                            foreach (var r in selection.EditRanges)
                                action(r);
                            RichTextBox.Selection = new C1TextRange(RichTextBox.Document, start, end - start);
                            RichTextBox.Focus();
                        }
                    }
                };
            return result;
        }
    }

    public class C1CenterAlignTool : C1ToggleButtonTool<C1TextAlignment?>
    {
        public C1CenterAlignTool()
        {
            DefaultStyleKey = typeof(C1CenterAlignTool);
            ToolTipService.SetToolTip(this, Paragraph_AlignTextCenter);
        }

        protected override void SetValue(C1TextRange range, C1TextAlignment? value)
        {
            range.TextAlignment = value;
        }

        protected override C1TextAlignment? GetValue(C1TextRange range)
        {
            return range.TextAlignment;
        }

        protected override C1TextAlignment? CheckedValue
        {
            get { return C1TextAlignment.Center; }
        }

        protected override C1TextAlignment? UnCheckedValue
        {
            get { return C1TextAlignment.Left; }
        }
    }
    public abstract class C1ComboTool<T> : C1ComboBox, IUpdateableTool
    {
        /// <summary>
        /// Set while Update is choosing an item, so that showing the selection's value isn't
        /// treated as a user edit and written back into the document.
        /// </summary>
        bool _ignoreEdit;

        public static readonly DependencyProperty RichTextBoxProperty =
                    C1RichTextTool.RegisterProperty(typeof(C1ComboTool<T>));

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public C1ComboTool()
        {
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
        }

        /// <summary>
        /// Does nothing when no item is chosen, no box is attached, or the change came from Update.
        /// Otherwise the selection is trimmed, assigned back to the box, and each of its edit
        /// ranges receives the value inside one history group.
        /// </summary>
        protected override void OnEditCompleted()
        {
            base.OnEditCompleted();
            var font = (T)SelectedItem;
            if (!_ignoreEdit && font != null && RichTextBox != null)
                using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                {
                    var sel = RichTextBox.Selection;
                    sel.TrimRuns();
                    RichTextBox.Selection = sel;
                    foreach (var er in sel.EditRanges)
                        SetValue(er, font);
                    RichTextBox.Focus();
                }
        }

        protected abstract void SetValue(C1TextRange range, T value);
        protected abstract T GetValue(C1TextRange range);
        protected abstract void SelectValue(T value);

        /// <summary>
        /// The flag wraps SelectValue so that the combo reflects the selection without firing a
        /// document change through OnEditCompleted.
        /// </summary>
        public void Update()
        {
            _ignoreEdit = true;
            SelectValue(GetValue(RichTextBox.Selection));
            _ignoreEdit = false;
        }
    }
    public class C1DecreaseFontSizeTool : C1ButtonTool
    {
        public C1DecreaseFontSizeTool()
        {
            DefaultStyleKey = typeof(C1DecreaseFontSizeTool);
            ToolTipService.SetToolTip(this, Font_ShrinkFont);
        }

        /// <summary>
        /// Each run's size drops by 2, for example from 12 to 10; a range with no runs after
        /// trimming is left as it is.
        /// </summary>
        protected override void Do(C1TextRange range)
        {
            range.TrimRuns();
            if (!range.Runs.Any())
                return;

            var items = new List<C1ListItem>();
            foreach (var r in range.Runs)
            {
                r.FontSize -= 2;
                // A list item shrinks too when the range covers its content end, or when no runs
                // lie between the range end and that end. In either case all remaining text of the
                // item has been shrunk, so the item's own size follows. Duplicate items are
                // skipped.
                var li = r.GetParents().Where(e => e is C1ListItem).FirstOrDefault() as C1ListItem;
                if (li == null || items.Contains(li))
                    continue;
                if (range.Contains(li.ContentEnd) || !new C1TextRange(range.End, li.ContentEnd).Runs.Any())
                    items.Add(li);
            }

            if (items.Count == 0)
                return;

            foreach (var item in items)
            {
                // Each child's size is written back to itself before the item changes, so a child
                // whose size came from the item keeps the value the run loop gave it instead of
                // dropping another 2.
                if (item.Children.Count > 0)
                    foreach (var child in item.Children)
                        child.FontSize = child.FontSize;
                item.FontSize -= 2;
            }
            // Called once after every list item has been resized.
            range.RefreshList();
        }
    }

    public class C1FontColorTool : C1ColorTool
    {
        public C1FontColorTool()
        {
            DefaultStyleKey = typeof(C1FontColorTool);
            ToolTipService.SetToolTip(this, Font_FontColor);
        }

        /// <summary>
        /// The brush is applied as the foreground of the whole range.
        /// </summary>
        protected override void SetValue(C1TextRange range, Brush brush)
        {
            range.Foreground = brush;
        }
    }

    public class C1FontFamilyTool : C1ComboTool<FontFamily>
    {
        public FontFamily DefaultFont { get; set; }

        /// <summary>
        /// Converts font families to display names and back. ConvertTo caches each name against its
        /// family, so ConvertFrom returns the same family object for a name the combo has already
        /// shown. A name that has not been converted yet, or a null value, gives null.
        /// </summary>
        private class FontFamilyStringConverter : TypeConverter
        {
            Dictionary<object, object> _cache = new Dictionary<object, object>();
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (value != null)
                {
                    // This resolves to the FontFamilyConverter class below and returns null unless
                    // the destination type is string.
                    object converted = new FontFamilyConverter().Convert(value, destinationType, null, null);
                    if (converted != null)
                    {
                        _cache[converted] = value;
                        return converted;
                    }
                }
                return null;
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                object result;
                _cache.TryGetValue(value, out result);
                return result;
            }
        }

        public C1FontFamilyTool()
        {
            DefaultStyleKey = typeof(C1FontFamilyTool);
            DefaultFont = new FontFamily("Lucida Grande");
            ToolTipService.SetToolTip(this, Font_Font);
            // The items come from a FontFamilies property of the data context, not from a list
            // built here.
            SetBinding(ItemsSourceProperty, new Binding("FontFamilies"));
            ItemConverter = new FontFamilyStringConverter();
        }

        protected override FontFamily GetValue(C1TextRange range)
        {
            return range.FontFamily;
        }

        protected override void SetValue(C1TextRange range, FontFamily value)
        {
            range.FontFamily = value;
        }

        protected override void SelectValue(FontFamily value)
        {
            SelectedItem = value;
        }
    }

    public class FontFamilyConverter : IValueConverter
    {
        /// <summary>
        /// Returns the part after the last '#', for example "./fonts/#My Font" becomes "My Font",
        /// and a name without '#' is returned unchanged. Any target type other than string, or a
        /// value that is not a FontFamily, gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var font = value as FontFamily;
            if (targetType == typeof(string) && font != null)
                return font.ToString().Split('#').LastOrDefault();
            else
                return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always gives null, so this converter works in one direction only.
            return null;
        }
    }
}
