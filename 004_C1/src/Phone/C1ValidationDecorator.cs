using System.Windows;
using System.Windows.Controls;
using System.Globalization;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStatesStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStatesStates")]
    public class C1ValidationDecorator : Control
    {
        internal bool _isLoaded;
        /// <summary>
        /// Change to the correct visual state for the ValidationStates.
        /// </summary>
        /// <param name="useTransitions">
        /// true to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected void ChangeVisualStateValidationStates(bool useTransitions)
        {
            // Exactly one branch runs. The state names must match the TemplateVisualState
            // attributes and the visual states defined in the control template.
            if (ValidationState == ValidationState.InvalidUnfocused)
            {
                VisualStateHelper.GoToState(this, "InvalidUnfocused", useTransitions);
            }

            if (ValidationState == ValidationState.InvalidFocused)
            {
                VisualStateHelper.GoToState(this, "InvalidFocused", useTransitions);
            }

            if (ValidationState == ValidationState.Valid)
            {
                VisualStateHelper.GoToState(this, "Valid", useTransitions);
            }
        }

        /// <summary>
        /// Identifies the <see cref="ValidationState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationStateProperty =
            DependencyProperty.Register(
                "ValidationState",
                typeof(ValidationState),
                typeof(C1ValidationDecorator),
                new PropertyMetadata(ValidationState.Valid, OnValidationStatePropertyChanged));

        /// <summary>
        /// Gets or sets the <see cref="ValidationState"/> of the <see cref="C1ValidationDecorator"/>.
        /// </summary>
        public ValidationState ValidationState
        {
            get { return (ValidationState)GetValue(ValidationStateProperty); }
            set { SetValue(ValidationStateProperty, value); }
        }

        /// <summary>
        /// ValidationStateProperty property changed handler.
        /// </summary>
        /// <param name="d">C1ValidationDecorator that changed its ValidationState.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnValidationStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ValidationDecorator source = d as C1ValidationDecorator;
            // A ValidationState change at runtime moves to the new state with transitions.
            source.ChangeVisualStateValidationStates(true);
        }

        /// <summary>
        /// Identifies the <see cref="Target"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register(
                "Target",
                typeof(FrameworkElement),
                typeof(C1ValidationDecorator),
                null);

        /// <summary>
        /// Gets or sets the target element.
        /// </summary>
        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(C1ValidationDecorator),
                null);

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public C1ValidationDecorator()
        {
            // The default style is looked up by this type, so the template holding the three
            // states comes from the theme resources.
            this.DefaultStyleKey = typeof(C1ValidationDecorator);
            // On load, the state is applied without transitions, so the control's first appearance
            // does not animate.
            this.Loaded += (s, e) => ChangeVisualStateValidationStates(false);
            SetCustomDefaultValues();
        }

        public override void OnApplyTemplate()
        {
            string creationErrors = string.Empty;
            base.OnApplyTemplate();
            // This is set after the base call and cleared again only when template creation
            // reports errors.
            _isLoaded = true;
            if (!string.IsNullOrEmpty(creationErrors))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ValidationDecorator.\nDetails: {0}", new object[] { creationErrors }));
                }
            }
            else
            {
                // A freshly applied template has no visual state yet. It is snapped to the current
                // ValidationState without transitions.
                ChangeVisualStateValidationStates(false);
            }
        }

        private void SetCustomDefaultValues()
        {
        }
    }
}
