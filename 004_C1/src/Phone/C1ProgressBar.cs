using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// The C1ProgressBar displays a bar that indicates how much of a task has been completed in an elegant way.
    /// </summary>
    [TemplateVisualState(Name = "Indeterminate", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Determinate", GroupName = "CommonStates")]
    public partial class C1ProgressBar : RangeBase
    {
        /// <summary>
        /// Any change switches the visual state. With no default given, the value starts false,
        /// which gives Determinate.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(C1ProgressBar), new PropertyMetadata((s, e) => ((C1ProgressBar)s).ChangeVisualStateCommon(true)));

        /// <summary>
        /// Gets or sets a value indicating the state of the animation.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return (bool)GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ProgressBar), null);

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty IndeterminateForegroundProperty =
            DependencyProperty.Register("IndeterminateForeground", typeof(Brush), typeof(C1ProgressBar), null);

        /// <summary>
        /// Gets or sets a indeterminate of foreground.
        /// </summary>
        public Brush IndeterminateForeground
        {
            get { return (Brush)GetValue(IndeterminateForegroundProperty); }
            set { SetValue(IndeterminateForegroundProperty, value); }
        }

        /// <summary>
        /// On load the state is set without transitions so the first look does not animate. Enable
        /// changes do animate.
        /// </summary>
        public C1ProgressBar()
        {
            this.DefaultStyleKey = typeof(C1ProgressBar);
            this.Loaded += (s, e) =>
            {
                this.ChangeVisualStateCommon(false);
            };

            this.IsEnabledChanged += (s, a) =>
            {
                this.ChangeVisualStateCommon(true);
            };

            // TemplateSettings must exist before template bindings read it.
            SetCustomDefaultValues();
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // errors stays empty here, so the else branch runs and sets the state without
            // transitions.
            string errors = string.Empty;
            base.OnApplyTemplate();

            this._isLoaded = true;
            if (!string.IsNullOrEmpty(errors))
            {
                this._isLoaded = false;
                // Nothing to do if there is no template
                if (this.Template == null)
                {
                    return;
                }

                // In design mode a template failure is tolerated rather than thrown.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ProgressBar.\nDetails: {0}", errors));
                }
            }
            else
            {
                ChangeVisualStateCommon(false);
            }
        }
    }
}
