/*
 * Provides a header control whose template popup shows the content, and two subclasses built on
 * it. IsDropDownOpen binds two-way by default and raises IsDropDownOpenChanged on each change.
 * When the popup closes, its Closed event writes false back into the property. UpdatePopup turns
 * AutoClose and DropDownDirection into the popup's StaysOpen and Placement; it runs from their
 * callbacks and again once OnApplyTemplate has found the popup. C1DropDownButton only changes the
 * default style, and C1SplitButton forwards clicks on its template's button as its own Click
 * event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa
{
    /// <summary>
    /// A header that opens a drop-down showing the content.
    /// </summary>
    [TemplatePart(Name = PopupElementName, Type = typeof(Popup))]
    [TemplatePart(Name = HeaderPresenterElementName, Type = typeof(FrameworkElement))]
    public class C1DropDown : HeaderedContentControl
    {
        /// <summary>
        /// These name the template parts looked up in OnApplyTemplate. They are internal, so other
        /// types in the assembly can use the same names.
        /// </summary>
        internal const string PopupElementName = "DropDownPopup";
        internal const string HeaderPresenterElementName = "HeaderPresenter";

        /// <summary>
        /// HeaderForeground has no change callback; this class only stores it.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty = DependencyProperty.Register("HeaderForeground", typeof(System.Windows.Media.Brush), typeof(C1DropDown), new PropertyMetadata(null));

        /// <summary>
        /// BindsTwoWayByDefault lets a binding on IsDropDownOpen write popup closes back to its
        /// source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(C1DropDown),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (s, e) => ((C1DropDown)s).OnIsDropDownOpenChanged((bool)e.OldValue)));
        public static readonly DependencyProperty ShowButtonProperty = DependencyProperty.Register("ShowButton", typeof(bool), typeof(C1DropDown), new PropertyMetadata(true));
        /// <summary>
        /// Both callbacks only reach UpdatePopup, which does nothing until the template has
        /// supplied a popup.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty = DependencyProperty.Register("AutoClose", typeof(bool), typeof(C1DropDown), new PropertyMetadata(true, (s, e) => ((C1DropDown)s).UpdatePopup()));
        public static readonly DependencyProperty DropDownDirectionProperty = DependencyProperty.Register("DropDownDirection", typeof(DropDownDirection), typeof(C1DropDown), new PropertyMetadata(DropDownDirection.BelowOrAbove, (s, e) => ((C1DropDown)s).UpdatePopup()));
        /// <summary>
        /// Widths and heights default to NaN, minimums to 0 and maximums to positive infinity. None
        /// of these has a change callback, and this class never reads them.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(C1DropDown), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(C1DropDown), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinDropDownWidthProperty = DependencyProperty.Register("MinDropDownWidth", typeof(double), typeof(C1DropDown), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinDropDownHeightProperty = DependencyProperty.Register("MinDropDownHeight", typeof(double), typeof(C1DropDown), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxDropDownWidthProperty = DependencyProperty.Register("MaxDropDownWidth", typeof(double), typeof(C1DropDown), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(C1DropDown), new PropertyMetadata(double.PositiveInfinity));

        private Popup _popup;
        /// <summary>
        /// This field is internal and is not read in this class. It is null when the template has
        /// no HeaderPresenter part.
        /// </summary>
        internal FrameworkElement _elementHeaderPresenter;

        public C1DropDown()
        {
            // Subclasses reassign this key in their own constructors, which run after this one.
            DefaultStyleKey = typeof(C1DropDown);
        }

        /// <summary>
        /// Occurs when the drop-down opens or closes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

        #region properties

        /// <summary>
        /// Gets or sets the brush of the header's text.
        /// </summary>
        public System.Windows.Media.Brush HeaderForeground
        {
            get { return (System.Windows.Media.Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the arrow that opens the drop-down shows.
        /// </summary>
        public bool ShowButton
        {
            get { return (bool)GetValue(ShowButtonProperty); }
            set { SetValue(ShowButtonProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether a click outside the drop-down closes it.
        /// </summary>
        public bool AutoClose
        {
            get { return (bool)GetValue(AutoCloseProperty); }
            set { SetValue(AutoCloseProperty, value); }
        }

        public DropDownDirection DropDownDirection
        {
            get { return (DropDownDirection)GetValue(DropDownDirectionProperty); }
            set { SetValue(DropDownDirectionProperty, value); }
        }

        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }

        public double DropDownHeight
        {
            get { return (double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }

        public double MinDropDownWidth
        {
            get { return (double)GetValue(MinDropDownWidthProperty); }
            set { SetValue(MinDropDownWidthProperty, value); }
        }

        public double MinDropDownHeight
        {
            get { return (double)GetValue(MinDropDownHeightProperty); }
            set { SetValue(MinDropDownHeightProperty, value); }
        }

        public double MaxDropDownWidth
        {
            get { return (double)GetValue(MaxDropDownWidthProperty); }
            set { SetValue(MaxDropDownWidthProperty, value); }
        }

        public double MaxDropDownHeight
        {
            get { return (double)GetValue(MaxDropDownHeightProperty); }
            set { SetValue(MaxDropDownHeightProperty, value); }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _popup = GetTemplateChild(PopupElementName) as Popup;
            _elementHeaderPresenter = GetTemplateChild(HeaderPresenterElementName) as FrameworkElement;
            if (_popup != null)
            {
                // Any close of the popup, including a click outside it when AutoClose is on,
                // resets the property so both stay in step. If the property is already false, no
                // change callback fires.
                _popup.Closed += (s, e) => IsDropDownOpen = false;
            }
            UpdatePopup();
        }

        private void OnIsDropDownOpenChanged(bool oldValue)
        {
            if (IsDropDownOpenChanged != null)
            {
                // Raised for each actual change, whether it comes from the setter, a binding or
                // the Closed handler above.
                IsDropDownOpenChanged(this, new PropertyChangedEventArgs<bool> { OldValue = oldValue, NewValue = IsDropDownOpen });
            }
        }

        private void UpdatePopup()
        {
            if (_popup != null)
            {
                // AutoClose true means StaysOpen false, so the popup closes itself on a click
                // outside it.
                _popup.StaysOpen = !AutoClose;
                var direction = DropDownDirection;
                // Same mapping as the combo box: AboveOrBelow and ForceAbove give Top, any other
                // direction gives Bottom.
                _popup.Placement = direction == DropDownDirection.AboveOrBelow || direction == DropDownDirection.ForceAbove ? PlacementMode.Top : PlacementMode.Bottom;
            }
        }
    }

    /// <summary>
    /// A button that opens a drop-down showing the content.
    /// </summary>
    public class C1DropDownButton : C1DropDown
    {
        public C1DropDownButton()
        {
            // Base constructors run first, so this assignment overrides C1DropDown's key;
            // C1SplitButton's constructor in turn overrides this one.
            DefaultStyleKey = typeof(C1DropDownButton);
        }
    }

    /// <summary>
    /// A button with an arrow beside it: the button raises <see cref="Click"/>, the arrow opens
    /// the drop-down.
    /// </summary>
    [TemplatePart(Name = ButtonElementName, Type = typeof(ButtonBase))]
    public class C1SplitButton : C1DropDownButton
    {
        internal const string ButtonElementName = "Button";

        public C1SplitButton()
        {
            DefaultStyleKey = typeof(C1SplitButton);
        }

        /// <summary>
        /// Occurs when the button part is clicked.
        /// </summary>
        public event RoutedEventHandler Click;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the part is missing or is not a ButtonBase, Click is never raised.
            var button = GetTemplateChild(ButtonElementName) as ButtonBase;
            if (button != null)
            {
                button.Click += (s, e) =>
                {
                    if (Click != null)
                    {
                        // Click is a plain CLR event, not a routed one. The sender is the split
                        // button, and e is the inner button's RoutedEventArgs, whose Source is
                        // still the inner button.
                        Click(this, e);
                    }
                };
            }
        }
    }
}
