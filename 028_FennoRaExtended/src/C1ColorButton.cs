/*
 * Shows one swatch that raises Click on a left mouse press and tracks whether it is selected or
 * hovered. Selection and hover are dependency properties whose callbacks raise typed changed
 * events, lift the z-index and move the control to a matching visual state. Hover follows
 * MouseEnter and MouseLeave but only for the normal pointer type. Visual state is also applied on
 * Loaded and in OnApplyTemplate without transitions, so the first state appears at once.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Globalization;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a ColorButton control which can appear in colorpicker
    /// </summary>
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Selected", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public class C1ColorButton : ContentControl
    {
        /// <summary>
        /// Called last in the constructor.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            IsEnabled = true;
            // Click fires on button press, not release, and with a new RoutedEventArgs rather than
            // the mouse event's arguments.
            MouseLeftButtonDown += (s, a) =>
            {
                if (Click != null)
                    Click(this, new RoutedEventArgs());
            };
        }

        public event RoutedEventHandler Click;
        /// <summary>
        /// Set true once OnApplyTemplate runs and false again if template errors are found.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Gets or sets whether this color button is selected
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged;

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="IsSelected"/> dependency property.</value>
        public static readonly DependencyProperty IsSelectedProperty =  DependencyProperty.Register("IsSelected", typeof(bool), typeof(C1ColorButton), 
      new PropertyMetadata(false, OnIsSelectedPropertyChanged));

        /// <summary>
        /// The event is raised only while this flag is true.
        /// </summary>
        private bool _throwIsSelectedChanged = true;

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ColorButton owner = d as C1ColorButton;
            bool oldValue = (bool)e.OldValue;
            // Updates the z-index before subscribers run, and the visual state is changed after
            // them.
            owner.OnIsSelectedChanged(oldValue);
            if ((owner.IsSelectedChanged != null) && owner._throwIsSelectedChanged)
                owner.IsSelectedChanged(owner, new PropertyChangedEventArgs<bool>(){OldValue=(bool)e.OldValue, NewValue=(bool)e.NewValue});

            owner.ChangeVisualStateCommon(true);
        }


        /// <summary>
        /// Default is false, as the metadata gives only a callback. It is set by the enter and
        /// leave handlers below and can also be set from outside.
        /// </summary>
        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            set { SetValue(IsMouseOverProperty, value); }
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// The event is raised only while this flag is true.
        /// </summary>
        private bool _throwIsMouseOverChanged = true;
        /// <summary>
        /// Identifies the <see cref="IsMouseOver"/> dependency property.
        /// </summary>
        /// <value>The identifier for the <see cref="IsMouseOver"/> dependency property.</value>
        public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1ColorButton), new PropertyMetadata(
      new PropertyChangedCallback(OnIsMouseOverPropertyChanged)));

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ColorButton owner = d as C1ColorButton;
            bool oldValue = (bool)e.OldValue;
            owner.OnIsMouseOverChanged(oldValue);
            if ((owner.IsMouseOverChanged != null) && owner._throwIsMouseOverChanged)
                owner.IsMouseOverChanged(owner, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });

            owner.ChangeVisualStateCommon(true);
        }

        private void OnIsSelectedChanged(bool oldValue)
        {
            UpdateZIndex();
        }

        private void OnIsMouseOverChanged(bool oldValue)
        {
            UpdateZIndex();
        }

        private void UpdateZIndex()
        {
            // A selected or hovered swatch gets index 1 so it draws above siblings at index 0 and
            // its highlight is not covered by neighbours.
            Canvas.SetZIndex(this, IsSelected || IsMouseOver ? 1 : 0);
        }

        /// <summary>
        /// Gets or sets the color of this color button
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Default is Transparent.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
                "Color",
                typeof(Color),
                typeof(C1ColorButton),
                new PropertyMetadata(Colors.Transparent));

        /// <summary>
        /// Location of ColorButton in the Canvas's coordinate system.
        /// </summary>
        internal Point Location { get; set; }

        void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Other pointer types leave IsMouseOver unchanged, so hover states follow only the
            // normal pointer.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Normal)
                IsMouseOver = false;
        }

        void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Normal)
                IsMouseOver = true;
        }

        #region ChangeVisualState

        /// <summary>
        /// The four conditions are mutually exclusive and cover every combination, so each call
        /// enters exactly one state. Disabled wins over everything, and Selected wins over
        /// MouseOver. For example, an enabled button that is both selected and hovered goes to
        /// Selected.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled)
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);

            if (IsEnabled && !IsMouseOver && !IsSelected)
                VisualStateHelper.GoToState( this, "Normal", useTransitions);

            if (IsEnabled && IsSelected)
                VisualStateHelper.GoToState(this, "Selected", useTransitions);

            if (IsEnabled && IsMouseOver && !IsSelected)
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
        }

        /// <summary>
        /// Creates and initializes new instance of <see cref="C1ColorButton"/>
        /// </summary>
        public C1ColorButton()
        {
            // Sets the state without transitions once loaded, so the initial look is not animated.
            this.Loaded += (object s, RoutedEventArgs e) => ChangeVisualStateCommon(false);
            MouseEnter += new MouseEventHandler(C1Control_MouseEnter);
            MouseLeave += new MouseEventHandler(C1Control_MouseLeave);
            // Makes the control look up its default style by its own type.
            this.DefaultStyleKey = typeof(C1ColorButton);
            // Attaches the Click source after the hover handlers; IsEnabled is forced to true
            // here.
            this.SetCustomDefaultValues();
        }

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            // errors is never filled here, so this method always takes the else branch and applies
            // the state.
            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (this.Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                                                                      "Template cannot be applied to C1ColorButton.\n" +
                    "Details: {0}", new object[1]
            {
              errors
            }));
                }
            }
            else
                this.ChangeVisualStateCommon(false);
        }

        #endregion
    }
}
