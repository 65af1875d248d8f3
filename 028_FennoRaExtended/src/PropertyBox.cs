/*
 * A templated control that shows one row of a property grid: a label with the display name of a
 * PropertyGroup, an editor hosted inside a border, and an optional reset button. OnApplyTemplate
 * looks up the named template parts, and OnAfterApplyTemplate then binds the width limits and
 * calls Refresh. Refresh picks or creates an editor and attaches it to the PropertyAttribute, or
 * to the whole PropertyGroup for ITypeMutipleEditorControl editors, and fills unset values with
 * the group's default. Editor ValueChanged events are re-raised as this control's ValueChanged.
 * Mouse, focus and enabled changes drive three visual state groups, and MeasureOverride reports
 * the widest label to an ancestor C1PropertyGrid through an attached property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using FennoRa.Extended;
using FennoRa.Extended.PropertyGrid;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a function to be called when the PropertyChanged event is raised.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">Event arguments.</param>
    public delegate void PropertyBoxChangedEventHandler(object sender, PropertyBoxChangedEventArgs args);

    /// <summary>
    /// C1PropertyGridProperty
    /// </summary>
    [TemplatePart(Name = PropertyBox.LabelElementName, Type = typeof(TextBlock))]
    [TemplatePart(Name = PropertyBox.EditorBorderElementName, Type = typeof(Border))]
    [TemplatePart(Name = PropertyBox.RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = PropertyBox.ResetButtonElementName, Type = typeof(Button))]
    [TemplateVisualState(Name = "ResetButtonShown", GroupName = "ResetButtonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [StyleTypedProperty(Property = "LabelStyle", StyleTargetType = typeof(TextBlock))]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "ResetButtonHidden", GroupName = "ResetButtonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    public class PropertyBox : Control
    {
        /// <summary>
        /// Template part names, shared by the TemplatePart attributes on the class and the lookups
        /// in OnApplyTemplate; a template must use these exact names or the lookup fails.
        /// </summary>
        internal const string LabelElementName = "Label";
        internal const string EditorBorderElementName = "EditorBorder";
        internal const string RootElementName = "Root";
        internal const string ResetButtonElementName = "ResetButton";

        /// <summary>
        /// Attached property kept on the ancestor C1PropertyGrid, not on each box: every box's
        /// MeasureOverride raises it to the widest natural label width seen so far, not counting
        /// margins, so it only ever grows.
        /// </summary>
        internal static readonly DependencyProperty DesiredLabelWidthProperty = DependencyProperty.RegisterAttached(
            "DesiredLabelWidth", typeof(double), typeof(PropertyBox), null);

        /// <summary>
        /// Cached so that OnCreateAutomationPeer asks the factory only until it returns a peer;
        /// later calls reuse that instance.
        /// </summary>
        private AutomationPeer _peer;

        /// <summary>
        /// Set by DetachEditor and cleared by AttachEditor; while it is true, Refresh returns at
        /// once, so property changes neither rebuild the editor nor reapply defaults.
        /// </summary>
        private bool _isEditorDetached;

        /// <summary>
        /// True only after OnApplyTemplate has found every required part; DetachEditor and
        /// AttachEditor touch the editor only when this is set, because before then CurrentEditor
        /// is null.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to call the appropriate set of methods for accessibility.
        /// </summary>
        /// <returns>The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The factory may return null, in which case the next call tries again and this call
            // falls back to the base peer.
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(PropertyBox));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }

        /// <summary>
        /// Gets the DesiredLabelWidth attached property value.
        /// </summary>
        /// <param name="element">The element to access.</param>
        /// <returns>DesiredLabelWidth attached property value.</returns>
        internal static double GetDesiredLabelWidth(DependencyObject element)
        {
            // A null stored value is read as 0, so a grid that no box has measured yet reports a
            // label width of 0.
            var value = element.GetValue(DesiredLabelWidthProperty);
            return value == null ? 0 : (double)value;
        }

        /// <summary>
        /// Sets the DesiredLabelWidth attached property value.
        /// </summary>
        /// <param name="element">The element to access.</param>
        /// <param name="value">The DesiredLabelWidth attached property value.</param>
        internal static void SetDesiredLabelWidth(DependencyObject element, double value)
        {
            element.SetValue(DesiredLabelWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the property group.
        /// </summary>
        internal PropertyGroup PropertyGroup { get; set; }

        #region Const

        /// <summary>
        /// Identifies the <see cref="PropertyAttribute"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertyAttributeProperty =
            DependencyProperty.Register("PropertyAttribute", typeof(PropertyAttribute), typeof(PropertyBox),
            new PropertyMetadata(OnPropertyAttributePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LabelWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register("LabelWidth", typeof(double), typeof(PropertyBox),
            new PropertyMetadata(OnLabelWidthPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="EditorWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorWidthProperty =
            DependencyProperty.Register("EditorWidth", typeof(double), typeof(PropertyBox),
            new PropertyMetadata(OnEditorWidthPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(PropertyBox), null);

        /// <summary>
        /// Identifies the <see cref="ShowResetButton"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowResetButtonProperty =
            DependencyProperty.Register("ShowResetButton", typeof(bool), typeof(PropertyBox),
            new PropertyMetadata(false, OnShowResetButtonPropertyChanged));

        /// <summary>
        /// Width pushed in from outside the box; it is applied to the label only while LabelWidth
        /// is not positive, so an explicit LabelWidth always wins.
        /// </summary>
        internal static readonly DependencyProperty CurrentLabelWidthProperty =
            DependencyProperty.Register("CurrentLabelWidth", typeof(double), typeof(PropertyBox),
            new PropertyMetadata(OnCurrentLabelWidthPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MinLabelWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinLabelWidthProperty =
            DependencyProperty.Register("MinLabelWidth", typeof(double), typeof(PropertyBox), null);

        /// <summary>
        /// Identifies the <see cref="MinEditorWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinEditorWidthProperty =
            DependencyProperty.Register("MinEditorWidth", typeof(double), typeof(PropertyBox), null);

        /// <summary>
        /// Identifies the <see cref="MaxLabelWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxLabelWidthProperty =
            DependencyProperty.Register("MaxLabelWidth", typeof(double), typeof(PropertyBox),
            new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Identifies the <see cref="MaxEditorWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxEditorWidthProperty =
            DependencyProperty.Register("MaxEditorWidth", typeof(double), typeof(PropertyBox),
            new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Identifies the <see cref="FocusCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register("FocusCuesVisibility", typeof(Visibility), typeof(PropertyBox),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="DisabledCuesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register("DisabledCuesVisibility", typeof(Visibility), typeof(PropertyBox),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="IsMouseOver"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(PropertyBox),
            new PropertyMetadata(OnIsMouseOverPropertyChanged));

        /// <summary>
        /// Keeps the common visual state at MouseOver even when IsMouseOver is false; see
        /// ChangeVisualStateCommon.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(PropertyBox),
            new PropertyMetadata(OnForceMouseOverPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsFocused"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register("IsFocused", typeof(bool), typeof(PropertyBox),
            new PropertyMetadata(OnIsFocusedPropertyChanged));

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property value is resetting.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyResetting;

        /// <summary>
        /// Occurs when a property value has been reset.
        /// </summary>
        public event PropertyBoxChangedEventHandler PropertyReset;

        /// <summary>
        /// Gets or sets the available editors.
        /// </summary>
        /// <value>The available editors.</value>
        public List<ITypeEditorControl> AvailableEditors { get; internal set; }

        /// <summary>
        /// Occurs when a property value has been changed.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;

        #endregion

        #region Propery

        /// <summary>
        /// Gets or sets the current editor.
        /// </summary>
        public ITypeEditorControl CurrentEditor
        {
            // The editor is not kept in a field: it is whatever child the editor border holds.
            // Before the template is applied, or when the child is not an ITypeEditorControl, this
            // returns null.
            get
            {
                return _elementEditorBorder != null && _elementEditorBorder.Child != null ?
                    _elementEditorBorder.Child as ITypeEditorControl : null;
            }

            set
            {
                // An editor that is not a UIElement cannot be placed in the border, so the
                // assignment is silently ignored and the old editor stays attached.
                if (value != null && value as UIElement == null)
                {
                    return;
                }

                // The old editor is detached and unsubscribed before it is replaced, so it stops
                // working on the property and its later changes no longer reach ValueChanged.
                if (CurrentEditor != null)
                {
                    CurrentEditor.Detach(PropertyAttribute);
                    CurrentEditor.ValueChanged -= OnValueChanged;
                }

                // Needs the template part; Refresh only reaches this setter after it has checked
                // that the border exists.
                _elementEditorBorder.Child = value as UIElement;

                if (value != null)
                {
                    // Multi-target editors get the whole PropertyGroup, which covers every
                    // selected object; single editors get only this box's PropertyAttribute.
                    if (value is ITypeMutipleEditorControl)
                    {
                        (value as ITypeMutipleEditorControl).Attach(PropertyGroup);
                    }
                    else
                    {
                        value.Attach(PropertyAttribute);
                    }

                    // The handler is added only after Attach, so the attach itself is not
                    // forwarded as a change by this handler.
                    value.ValueChanged += OnValueChanged;
                }
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public TextBlock Label
        {
            get { return _elementLabel; }
        }

        /// <summary>
        /// Gets the root element.
        /// </summary>
        public Grid Panel
        {
            get { return _elementRoot; }
        }

        /// <summary>
        /// Gets the reset button.
        /// </summary>
        public Button ResetButton
        {
            get { return _elementResetButton; }
        }

        internal double DesiredLabelWidth { get; set; }

        #endregion

        #region Private

        /// <summary>
        /// Called once from the constructor. A left click anywhere on the row focuses the box.
        /// AvailableEditors starts empty, so until it is filled Refresh falls back to a
        /// StringEditor for properties with no explicit editor.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            MouseLeftButtonDown += (s, e) =>
                {
                    Focus();
                };

            AvailableEditors = new List<ITypeEditorControl>();
        }

        /// <summary>
        /// The old value passed in is ignored; the current properties are read instead. Example:
        /// with CurrentLabelWidth 120 and LabelWidth 0, the label becomes 120 wide; with LabelWidth
        /// 80, the 120 is ignored.
        /// </summary>
        private void OnCurrentLabelWidthChanged(double value)
        {
            if (CurrentLabelWidth > 0 && LabelWidth <= 0)
            {
                AdjustLabelWidth(CurrentLabelWidth);
            }
        }

        /// <summary>
        /// Does nothing before the template is applied, for a width of zero or less, or when the
        /// label already has that width.
        /// </summary>
        internal void AdjustLabelWidth(double width)
        {
            if (_elementLabel != null && width > 0 && _elementLabel.Width != width)
            {
                // The first column is switched to Auto so that the label's fixed Width sets the
                // column size instead of a star or fixed column definition.
                if (_elementRoot.ColumnDefinitions != null && _elementRoot.ColumnDefinitions.Count > 0)
                {
                    _elementRoot.ColumnDefinitions[0].Width = GridLength.Auto;
                }
                _elementLabel.Width = width;
            }
        }

        /// <summary>
        /// The old value is unused; the current LabelWidth is applied, and a value of zero or less
        /// leaves the label width as it was.
        /// </summary>
        private void OnLabelWidthChanged(double value)
        {
            AdjustLabelWidth(LabelWidth);
        }

        /// <summary>
        /// Same scheme as the label, for the second grid column: a positive EditorWidth makes that
        /// column Auto and fixes the border's width, while zero or less leaves both untouched.
        /// </summary>
        private void OnEditorWidthChanged(double value)
        {
            if (_elementEditorBorder != null && EditorWidth > 0)
            {
                if (_elementRoot.ColumnDefinitions != null && _elementRoot.ColumnDefinitions.Count > 1)
                {
                    _elementRoot.ColumnDefinitions[1].Width = GridLength.Auto;
                }
                _elementEditorBorder.Width = EditorWidth;
            }
        }

        /// <summary>
        /// Any new PropertyAttribute rebuilds the row, including a fresh editor instance.
        /// </summary>
        private void OnPropertyAttributeChanged(PropertyAttribute value)
        {
            Refresh(true);
        }

        /// <summary>
        /// Runs only after all required parts were found. A LabelStyle that targets any type other
        /// than TextBlock is rejected with an exception instead of being applied.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            if (LabelStyle != null)
            {
                if (LabelStyle.TargetType == typeof(TextBlock))
                {
                    Label.Style = LabelStyle;
                }
                else
                {
                    throw new InvalidOperationException("TargetType for LabeStyle must be of type TextBlock");
                }
            }

            if (_elementLabel != null)
            {
                // The label's minimum and maximum widths follow MinLabelWidth and MaxLabelWidth of
                // this box, so they clamp any width set by AdjustLabelWidth.
                _elementLabel.SetBinding(FrameworkElement.MinWidthProperty, this,
                    pb => pb.MinLabelWidth);
                _elementLabel.SetBinding(FrameworkElement.MaxWidthProperty, this,
                    pb => pb.MaxLabelWidth);
            }

            if (_elementEditorBorder != null)
            {
                // The same min and max clamping for the editor border, driven by MinEditorWidth
                // and MaxEditorWidth.
                _elementEditorBorder.SetBinding(FrameworkElement.MinWidthProperty, this,
                    pb => pb.MinEditorWidth);
                _elementEditorBorder.SetBinding(FrameworkElement.MaxWidthProperty, this,
                    pb => pb.MaxEditorWidth);
            }

            // Widths set before the template existed were skipped by the change handlers because
            // the parts were null, so they are applied now. The 0 arguments are unused.
            OnEditorWidthChanged(0);
            OnLabelWidthChanged(0);
            // Creates the first editor now that the border exists to host it.
            Refresh(true);
        }

        private void InitializeResetButtonPart()
        {
            // The order is fixed: PropertyResetting is raised, the default is forced into every
            // property of the group, and then PropertyReset is raised.
            ResetButton.Click += (s, e) =>
                {
                    OnPropertyResetting();
                    ResetPropertyValue(true);
                    OnPropertyReset();
                };
        }

        /// <summary>
        /// Writes PropertyGroup.DefaultValue into the properties of the group. With force set, each
        /// property is written; without it, only those whose current value is null, or whose getter
        /// cannot be read. A group with no default value is left unchanged.
        /// </summary>
        private void ResetPropertyValue(bool force)
        {
            if (PropertyGroup.DefaultValue == null)
            {
                return;
            }

            bool propertyReset = false;

            // Each property of the group is handled on its own, so a failure on one selected
            // object does not stop the others.
            for (int i = 0; i < PropertyGroup.Properties.Count; i++)
            {
                PropertyAttribute property = PropertyGroup.Properties[i];

                var hasValue = false;

                if (property.PropertyInfo.CanRead)
                {
                    hasValue = property.PropertyInfo.GetValue(property.SelectedObject, null) != null;
                }

                // Example: with force false, a property holding "abc" is kept and one holding null
                // receives the default.
                if (force || !hasValue)
                {
                    // Conversion and write errors are swallowed for this property only. The reset
                    // flag is set even when the property cannot be written, as long as the
                    // conversion succeeded.
                    try
                    {
                        var nonNullableType = Extensions.GetNonNullableType(property.PropertyInfo.PropertyType);

                        // The default is converted to the underlying non-nullable type returned by
                        // Extensions.GetNonNullableType, so a nullable property gets a value of
                        // its inner type.
                        var dv = ConvertDefaultValue(PropertyGroup.DefaultValue, nonNullableType);

                        if (property.PropertyInfo.CanWrite)
                        {
                            property.PropertyInfo.SetValue(property.SelectedObject, dv, null);
                        }
                        propertyReset = true;
                    }
                    catch
                    {
                    }
                }
            }

            // Selected objects that implement INotifyPropertyChanged are skipped here. For other
            // objects the editor is detached and attached again after a reset, the same sequence
            // AttachEditor uses, so the editor is bound anew after the value changed.
            if (propertyReset && !(PropertyAttribute.SelectedObject is INotifyPropertyChanged) && CurrentEditor != null)
            {
                CurrentEditor.Detach(PropertyAttribute);
                if (CurrentEditor is ITypeMutipleEditorControl)
                {
                    (CurrentEditor as ITypeMutipleEditorControl).Attach(PropertyGroup);
                }
                else
                {
                    CurrentEditor.Attach(PropertyAttribute);
                }
            }
        }

        /// <summary>
        /// Tries the cases in order: null stays null, an already assignable value is returned as
        /// is, and then come special cases for bool, Brush, Color, ColorPalette, enums,
        /// ImageSource, numeric types and Uri. Anything else goes to Convert.ChangeType, which
        /// throws for types it cannot convert; ResetPropertyValue catches that.
        /// </summary>
        private object ConvertDefaultValue(object value, Type targetType)
        {
            if (value == null)
            {
                return null;
            }

            if (targetType.IsAssignableFrom(value.GetType()))
            {
                return value;
            }

            if (targetType == typeof(bool))
            {
                // Example: the string "true" converts to true; a string that is not a boolean
                // literal throws.
                return Convert.ToBoolean(value);
            }
            else if (targetType == typeof(Brush))
            {
                // Brush and Color defaults are read from the value's string form via
                // WebColor.ToColor; a Brush gets a new SolidColorBrush of that color.
                return new SolidColorBrush(WebColor.ToColor(value.ToString()));
            }
            else if (targetType == typeof(Color))
            {
                return WebColor.ToColor(value.ToString());
            }
            else if (targetType == typeof(ColorPalette))
            {
                // Palettes are looked up by theme name; no match yields null, which is then
                // written to the property as null.
                return FindPalette(value.ToString());
            }
            else if (targetType.IsEnum)
            {
                // Parsing ignores case, so "center" matches a member named Center; an unknown name
                // throws.
                return Enum.Parse(targetType, value.ToString(), true);
            }
            else if (targetType == typeof(ImageSource))
            {
                // The string is made absolute with Extensions.GetAbsoluteUri before a BitmapImage
                // is created from it.
                return new BitmapImage(Extensions.GetAbsoluteUri(value.ToString()));
            }
            else if (targetType.IsNumeric())
            {
                // A null format provider means the current culture is used, so a default such as
                // "1.5" may parse differently depending on the culture setting.
                return Convert.ChangeType(value, targetType, null);
            }
            else if (targetType == typeof(Uri))
            {
                return Extensions.GetAbsoluteUri(value.ToString());
            }

            return Convert.ChangeType(value, targetType, null);
        }

        /// <summary>
        /// Walks each Office2007ColorTheme value, builds its palette and compares ThemeName with a
        /// case-sensitive, ordinal Equals; returns null when no theme matches.
        /// </summary>
        private ColorPalette FindPalette(string paletteName)
        {
            foreach (var theme in typeof(Office2007ColorTheme).GetEnumValues<Office2007ColorTheme>())
            {
                var item = ColorPalette.GetColorPalette(theme);
                if (item.ThemeName.Equals(paletteName))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Both reset events pass this box as the sender and inside PropertyBoxChangedEventArgs, so
        /// handlers can reach the PropertyAttribute that was reset.
        /// </summary>
        private void OnPropertyResetting()
        {
            if (PropertyResetting != null)
            {
                PropertyResetting(this, new PropertyBoxChangedEventArgs(this));
            }
        }

        private void OnPropertyReset()
        {
            if (PropertyReset != null)
            {
                PropertyReset(this, new PropertyBoxChangedEventArgs(this));
            }
        }

        /// <summary>
        /// Brings the row up to date with PropertyGroup and PropertyAttribute. It returns early
        /// before the template parts exist or while the editor is detached. With createEditor set
        /// it also replaces the editor.
        /// </summary>
        private void Refresh(bool createEditor)
        {
            if (_elementLabel == null || _elementEditorBorder == null)
            {
                return;
            }

            if (_isEditorDetached)
            {
                return;
            }

            // Non-browsable groups collapse the whole row instead of only hiding the editor.
            Visibility = PropertyGroup.Browsable ? Visibility.Visible : Visibility.Collapsed;

            _elementLabel.Text = PropertyGroup.DisplayName;

            if (createEditor)
            {
                // An editor set on the attribute is used as a template: Create makes a fresh
                // instance, and for a NumericEditor the Interval and Increment values are copied
                // onto that new instance.
                if (PropertyAttribute.Editor != null)
                {
                    var editor = PropertyAttribute.Editor.Create();

                    if (PropertyAttribute.Editor is NumericEditor && editor is NumericEditor)
                    {
                        (editor as NumericEditor).Interval = (PropertyAttribute.Editor as NumericEditor).Interval;
                        (editor as NumericEditor).Increment = (PropertyAttribute.Editor as NumericEditor).Increment;
                    }

                    CurrentEditor = editor;
                }
                else
                {
                    // Without an explicit editor, the current editor's kind is reused; otherwise
                    // the first entry of AvailableEditors whose Supports accepts the property is
                    // taken. Create is called in both cases, so a new instance always replaces the
                    // old one, and StringEditor is the last fallback.
                    var editor =
                        CurrentEditor ==
                        null ? AvailableEditors.FirstOrDefault(ed => ed.Supports(PropertyAttribute)) : CurrentEditor;

                    CurrentEditor = editor != null ? editor.Create() : new StringEditor();
                }
            }

            // Each refresh also fills null values with the group default; existing values are
            // kept.
            ResetPropertyValue(false);

            // Because && binds tighter than ||, the editor is enabled when the property is not
            // ReadOnly and either has CanWrite and a public setter, or holds an IList. Example: a
            // list property with no setter is still enabled.
            if (CurrentEditor is Control)
            {
                (CurrentEditor as Control).IsEnabled = !PropertyAttribute.ReadOnly &&
                                                       (PropertyAttribute.PropertyInfo.CanWrite &&
                                                       PropertyAttribute.PropertyInfo.GetSetMethod() != null ||
                                                       IsCollection(PropertyAttribute));
            }
        }

        /// <summary>
        /// Reads the current value of this box's PropertyAttribute on its selected object and
        /// reports whether it implements IList; a getter that throws counts as not a collection.
        /// </summary>
        private bool IsCollection(PropertyAttribute property)
        {
            try
            {
                object value = PropertyAttribute.PropertyInfo.GetValue(PropertyAttribute.SelectedObject, null);

                return (value as IList) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Editor changes are re-raised with this box as the sender, so listeners do not need to
        /// know which editor instance is in use.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, args);
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Sets the flag even before the template is applied, so the first Refresh after loading is
        /// also suppressed until AttachEditor runs.
        /// </summary>
        internal void DetachEditor()
        {
            _isEditorDetached = true;

            if (_isLoaded)
            {
                CurrentEditor.Detach(PropertyAttribute);
            }
        }

        /// <summary>
        /// Refresh(false) updates the label, visibility, defaults and enabled state while keeping
        /// the editor instance, and the editor is then attached again to the group or the
        /// attribute, matching the CurrentEditor setter.
        /// </summary>
        internal void AttachEditor()
        {
            _isEditorDetached = false;

            if (_isLoaded)
            {
                Refresh(false);

                if (CurrentEditor is ITypeMutipleEditorControl)
                {
                    (CurrentEditor as ITypeMutipleEditorControl).Attach(PropertyGroup);
                }
                else
                {
                    CurrentEditor.Attach(PropertyAttribute);
                }
            }
        }

        /// <summary>
        /// Resets the value.
        /// </summary>
        public void ResetValue()
        {
            // Unlike the reset button, this forces the default without raising PropertyResetting
            // or PropertyReset.
            ResetPropertyValue(true);
        }

        #region Measure
        /// <summary>
        /// Measures the control and records the desired label width on the parent property grid.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The nearest ancestor of type C1PropertyGrid collects the widest label width across
            // its rows; a box outside such a grid skips this and measures normally.
            C1PropertyGrid parent =
                (from e in this.GetAllParents()
                 where e is C1PropertyGrid
                 select e).FirstOrDefault() as C1PropertyGrid;
            if (parent != null)
            {
                // Measuring with infinite size gives the label's natural text width, not limited
                // by the space offered to the row.
                _elementLabel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var desiredLabelWidth = PropertyBox.GetDesiredLabelWidth(parent);
                var margin = _elementLabel.Margin.Left + _elementLabel.Margin.Right;
                // Example: a label wanting 130 with margins 5 and 5 against a stored 100 gives 130
                // > 110, so 120 is stored. The value only grows and is stored without margins.
                if (_elementLabel.DesiredSize.Width > desiredLabelWidth + margin)
                    PropertyBox.SetDesiredLabelWidth(parent, _elementLabel.DesiredSize.Width - margin);
            }
            return base.MeasureOverride(availableSize);
        }
        #endregion

        /// <summary>
        /// Change to the correct visual state for the ResetButton.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected void ChangeVisualStateResetButton(bool useTransitions)
        {
            // Determine which Visual State to display.
            if (!ShowResetButton)
            {
                // Exactly one of the two reset button states is entered, based on ShowResetButton.
                VisualStateHelper.GoToState(this, "ResetButtonHidden", useTransitions);
            }
            if (ShowResetButton)
            {
                VisualStateHelper.GoToState(this, "ResetButtonShown", useTransitions);
            }
        }

        /// <summary>
        /// Change to the correct visual state for the Common.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Determine which Visual State to display.
            if (!IsEnabled)
            {
                // A disabled box ends in Disabled; no other state in this group is entered
                // afterwards.
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
            if (IsEnabled)
            {
                // Every enabled box first goes to MouseOver, and the next check moves it on to
                // Normal when no hover applies.
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }
            // Example: enabled, IsMouseOver false and ForceMouseOver true leaves MouseOver as the
            // final state; with both false the box ends in Normal.
            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Change to the correct visual state for the Focus.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            // Determine which Visual State to display.
            if (!IsFocused)
            {
                // Exactly one focus state is entered, based on IsFocused, which the GotFocus and
                // LostFocus handlers set.
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }
            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
        }
        #endregion

        #region DependencyProperty

        /// <summary>
        /// Gets or sets the property described by this object.
        /// </summary>
        public PropertyAttribute PropertyAttribute
        {
            get { return (PropertyAttribute)GetValue(PropertyAttributeProperty); }
            set { SetValue(PropertyAttributeProperty, value); }
        }

        /// <summary>
        /// The old value is handed on, but OnPropertyAttributeChanged ignores it and refreshes from
        /// the current PropertyAttribute.
        /// </summary>
        private static void OnPropertyAttributePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;
            PropertyAttribute oldValue = (PropertyAttribute)e.OldValue;

            ctrl.OnPropertyAttributeChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the width of the label.
        /// </summary>
        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        /// <summary>
        /// Forwards to the instance method; the width change handlers below follow the same pattern
        /// and read the current value again.
        /// </summary>
        private static void OnLabelWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;
            double oldValue = (double)e.OldValue;

            ctrl.OnLabelWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the width of the editor.
        /// </summary>
        public double EditorWidth
        {
            get { return (double)GetValue(EditorWidthProperty); }
            set { SetValue(EditorWidthProperty, value); }
        }

        private static void OnEditorWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;
            double oldValue = (double)e.OldValue;

            ctrl.OnEditorWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the style of the label.
        /// </summary>
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show the reset button.
        /// </summary>
        public bool ShowResetButton
        {
            get { return (bool)GetValue(ShowResetButtonProperty); }
            set { SetValue(ShowResetButtonProperty, value); }
        }

        /// <summary>
        /// Changing ShowResetButton at run time switches the reset button state with transitions.
        /// </summary>
        private static void OnShowResetButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;
            ctrl.ChangeVisualStateResetButton(true);
        }

        internal double CurrentLabelWidth
        {
            get { return (double)GetValue(CurrentLabelWidthProperty); }
            set { SetValue(CurrentLabelWidthProperty, value); }
        }

        private static void OnCurrentLabelWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;
            double oldValue = (double)e.OldValue;

            ctrl.OnCurrentLabelWidthChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the minimum width of the label.
        /// </summary>
        public double MinLabelWidth
        {
            get { return (double)GetValue(MinLabelWidthProperty); }
            set { SetValue(MinLabelWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum width of the editor.
        /// </summary>
        public double MinEditorWidth
        {
            get { return (double)GetValue(MinEditorWidthProperty); }
            set { SetValue(MinEditorWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the label.
        /// </summary>
        public double MaxLabelWidth
        {
            get { return (double)GetValue(MaxLabelWidthProperty); }
            set { SetValue(MaxLabelWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width of the editor.
        /// </summary>
        public double MaxEditorWidth
        {
            get { return (double)GetValue(MaxEditorWidthProperty); }
            set { SetValue(MaxEditorWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the focus visibility.
        /// </summary>
        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)GetValue(FocusCuesVisibilityProperty); }
            set { SetValue(FocusCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the disabled visibility.
        /// </summary>
        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)GetValue(DisabledCuesVisibilityProperty); }
            set { SetValue(DisabledCuesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether mouse over.
        /// Read-only
        /// </summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        /// <summary>
        /// Occurs when ismouseover has been changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// IsMouseOverChanged is raised only while _throwIsMouseOverChanged is true, with the old
        /// and new values, and the common visual state is then updated with transitions.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;

            if (ctrl.IsMouseOverChanged != null && ctrl._throwIsMouseOverChanged)
            {
                ctrl.IsMouseOverChanged(ctrl, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            if (ctrl != null)
            {
                ctrl.ChangeVisualStateCommon(true);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether force mouse over.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        /// <summary>
        /// ForceMouseOver only affects the visual state; IsMouseOver is left as it was.
        /// </summary>
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;

            if (ctrl != null)
            {
                ctrl.ChangeVisualStateCommon(true);
            }
        }

        /// <summary>
        /// Gets a value indicating whether editor has focus.
        /// Read-only
        /// </summary>
        public bool IsFocused
        {
            get { return (bool)GetValue(IsFocusedProperty); }
            internal set { SetValue(IsFocusedProperty, value); }
        }

        /// <summary>
        /// Focus changes update only the focus state group, with transitions.
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyBox ctrl = d as PropertyBox;

            if (ctrl != null)
            {
                ctrl.ChangeVisualStateFocus(true);
            }
        }

        #endregion

        #region WebUI Event Handlers

        private void C1Control_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = false;
        }

        private void C1Control_GotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = true;
        }

        /// <summary>
        /// Only mouse pointers, as reported by C1InputEventArgs.GetPointerType, change IsMouseOver;
        /// enter and leave from other pointer types leave it unchanged.
        /// </summary>
        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                this.IsMouseOver = false;
            }
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                this.IsMouseOver = true;
            }
        }

        #endregion

        #region Parts (Control)

        /// <summary>
        /// Filled by OnApplyTemplate; label, editor border and root are required parts, while the
        /// reset button may be absent, leaving its field and the ResetButton property null.
        /// </summary>
        internal TextBlock _elementLabel;
        internal Border _elementEditorBorder;
        internal Grid _elementRoot;
        internal Button _elementResetButton;

        #endregion

        /// <summary>
        /// Gates the IsMouseOverChanged event; it starts as true.
        /// </summary>
        private bool _throwIsMouseOverChanged = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBox"/> class.
        /// </summary>
        public PropertyBox()
        {
            // Makes the control use the default style registered for PropertyBox, which supplies
            // the template and its named parts.
            DefaultStyleKey = typeof(PropertyBox);
            // On load all three state groups snap to their current values without transitions.
            Loaded += (s, e) =>
                {
                    ChangeVisualStateResetButton(false);
                    ChangeVisualStateCommon(false);
                    ChangeVisualStateFocus(false);
                };
            // Disabling clears IsMouseOver, so that a box enabled again starts in Normal instead
            // of keeping an old hover state.
            IsEnabledChanged += (s, a) =>
                {
                    if (!IsEnabled)
                    {
                        this.IsMouseOver = false;
                    }

                    ChangeVisualStateCommon(true);
                };
            GotFocus += new RoutedEventHandler(C1Control_GotFocus);
            LostFocus += new RoutedEventHandler(C1Control_LostFocus);
            MouseEnter += new MouseEventHandler(C1Control_MouseEnter);
            MouseLeave += new MouseEventHandler(C1Control_MouseLeave);

            // Runs after the event wiring, so the click-to-focus handler is added last and
            // AvailableEditors exists before any template is applied.
            SetCustomDefaultValues();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application
        /// code or internal processes(such as a rebuilding layout pass) call
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In
        /// simplest terms, this means the method is called just before a UI
        /// element displays in an application. For more information, see
        /// Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects the error messages from each part lookup, so that one exception can list
            // all missing parts together.
            string errors = string.Empty;

            base.OnApplyTemplate();

            // Set before the lookups and cleared again below if any required part is missing.
            _isLoaded = true;

            _elementLabel = GetTemplateChild<TextBlock>(LabelElementName, true, ref errors);
            _elementEditorBorder = GetTemplateChild<Border>(EditorBorderElementName, true, ref errors);
            _elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref errors);
            _elementResetButton = GetTemplateChild<Button>(ResetButtonElementName, false, ref errors);

            if (_elementResetButton != null)
            {
                // The click handler is added only when the optional reset button exists in the
                // template.
                InitializeResetButtonPart();
            }

            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;

                // With no template at all the method just returns and the box stays unloaded
                // instead of throwing.
                if (Template == null)
                {
                    return;
                }

                // Missing parts throw only at run time; in design mode the box stays unloaded and
                // no exception is thrown.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to PropertyBox.\nDetails: {0}", new object[] { errors }));
                }
            }
            else
            {
                // Initial states are set without transitions before the widths, bindings and first
                // editor are applied.
                ChangeVisualStateResetButton(false);
                ChangeVisualStateCommon(false);
                ChangeVisualStateFocus(false);

                OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Looks up a named part and passes it to ApplyTemplateHelper.VerifyTemplateChild with the
        /// required flag and the shared errors string. The result is returned as T, which is null
        /// when the part is missing or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject result = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, result, required, ref errors);
            return result as T;
        }

        /// <summary>
        /// Same check as GetTemplateChild&lt;T&gt;, but for an entry in the resource dictionary of
        /// the given root element.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object result = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, result, required, ref errors);
            return result as T;
        }

        /// <summary>
        /// A shortcut of the generic lookup for Storyboard resources.
        /// </summary>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
