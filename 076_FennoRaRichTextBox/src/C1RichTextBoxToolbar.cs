/*
 * Provides a templated toolbar control that exposes a target rich text box, a spell checker, and
 * lists of font families and sizes. It makes itself the data context of its template's root, so
 * template bindings read those members. Mouse enter and leave from a real mouse, enable changes
 * and the ForceMouseOver flag all feed ChangeVisualStateCommon, which picks the Disabled,
 * MouseOver or Normal visual state. The constructor fills the font lists and hooks the events;
 * OnApplyTemplate then sets the initial state without transitions and wires the data context.
 */
namespace FennoRa.RichTextBox
{
    #region Using

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using FennoRa;

    #endregion


    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    public class C1RichTextBoxToolbar : Control
    {
        #region DPs

        /// <summary>
        /// Target editor exposed to the template through the data context; it is registered with
        /// null metadata, so changing it runs no callback here.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty =
            DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), typeof(C1RichTextBoxToolbar), null);

        public static readonly DependencyProperty SpellCheckerProperty =
            DependencyProperty.Register("SpellChecker", typeof(ISpellChecker), typeof(C1RichTextBoxToolbar), null);

        /// <summary>
        /// Setting IsMouseOver raises IsMouseOverChanged (while _throwIsMouseOverChanged is true)
        /// and re-evaluates the visual state through OnIsMouseOverPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1RichTextBoxToolbar), new PropertyMetadata(new PropertyChangedCallback(OnIsMouseOverPropertyChanged)));

        /// <summary>
        /// Internal switch that keeps the MouseOver state even when IsMouseOver is false; any
        /// change re-evaluates the visual state.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1RichTextBoxToolbar), new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

        #endregion

        /// <summary>
        /// Declared without override, so these hide Control.Background and Control.Foreground:
        /// assigning through this type stores a plain value and does not set the inherited
        /// dependency properties. They are also hidden from designers and IntelliSense.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush Background { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public Brush Foreground { get; set; }

        /// <summary>
        /// Called once from the constructor; fills the font family and size lists offered by the
        /// template and turns off IsTabStop so keyboard focus skips the toolbar itself.
        /// </summary>
        private void SetCustomDefaultValues()
        {

            FontFamilies = new ObservableCollection<FontFamily>()
                               {
                                   new FontFamily("Arial"),
                                   new FontFamily("Comic Sans MS"),
                                   new FontFamily("Courier New"),
                                   new FontFamily("Lucida Grande"),
                                   new FontFamily("Times New Roman"),
                                   new FontFamily("Trebuchet MS"),
                                   new FontFamily("Verdana")
                               };
            // Sixteen sizes in ascending order, from 8 to 72.
            FontSizes = new ObservableCollection<double>()
                            {
                                8.0, 9.0, 10, 11.0, 12.0, 14.0, 16.0, 18.0, 20.0, 22.0, 24.0, 26.0, 28.0, 36.0, 48.0, 72.0
                            };
            base.IsTabStop = false;
        }

        /// <summary>
        /// Runs only after a successful OnApplyTemplate; the applied template must produce at least
        /// one visual child, else this throws.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            // Setup data context for template
            if (VisualTreeHelper.GetChildrenCount(this) <= 0)
            {
                throw new InvalidOperationException("C1RichTextBoxToolbar.OnApplyTemplate called with an empty template.");
            }

            // Only the first child receives the toolbar as DataContext, so bindings inside the
            // template resolve against RichTextBox, SpellChecker, FontFamilies and FontSizes; a
            // child that is not a FrameworkElement is left unchanged.
            FrameworkElement child = VisualTreeHelper.GetChild(this, 0) as FrameworkElement;
            if (child != null)
            {
                child.DataContext = this;
            }
        }

        public Collection<FontFamily> FontFamilies { get; private set; }

        public Collection<double> FontSizes { get; private set; }

        /// <summary>
        /// The checks run in order and the last GoToState wins: disabled gives Disabled, while
        /// enabled first goes to MouseOver and then drops to Normal unless IsMouseOver or
        /// ForceMouseOver is set. Example: enabled, IsMouseOver false, ForceMouseOver true ends in
        /// MouseOver.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (IsEnabled)
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public ISpellChecker SpellChecker
        {
            get { return (ISpellChecker)GetValue(SpellCheckerProperty); }
            set { SetValue(SpellCheckerProperty, value); }
        }

        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        private bool _throwIsMouseOverChanged = true;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// Raises IsMouseOverChanged with the old and new values only when a handler is attached
        /// and _throwIsMouseOverChanged is true, then refreshes the visual state with transitions.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1RichTextBoxToolbar sender = d as C1RichTextBoxToolbar;
            if (sender.IsMouseOverChanged != null && sender._throwIsMouseOverChanged)
            {
                sender.IsMouseOverChanged(sender, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }
            sender.ChangeVisualStateCommon(true);
        }

        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1RichTextBoxToolbar sender = d as C1RichTextBoxToolbar;
            sender.ChangeVisualStateCommon(true);
        }
        /// <summary>
        /// Events from pointer types other than a mouse return early, so touch or pen input does
        /// not toggle the hover state.
        /// </summary>
        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Mouse)
            {
                return;
            }
            IsMouseOver = false;
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) != C1PointerDeviceType.Mouse)
            {
                return;
            }
            IsMouseOver = true;
        }

        public C1RichTextBoxToolbar()
        {
            this.DefaultStyleKey = typeof(C1RichTextBoxToolbar);
            this.Loaded += (s, e) => ChangeVisualStateCommon(false);
            // Disabling clears IsMouseOver first, so re-enabling starts from Normal; that change
            // also refreshes the state through the property callback before the explicit call
            // below.
            this.IsEnabledChanged += (s, a) =>
            {
                if (!IsEnabled)
                {
                    IsMouseOver = false;
                }
                ChangeVisualStateCommon(true);
            };
            this.MouseEnter += new MouseEventHandler(C1Control_MouseEnter);
            this.MouseLeave += new MouseEventHandler(C1Control_MouseLeave);
            SetCustomDefaultValues();

        }


        public override void OnApplyTemplate()
        {
            string validationErrors = string.Empty;

            base.OnApplyTemplate();

            if (!string.IsNullOrEmpty(validationErrors))
            {
                if (Template == null)
                {
                    // During parse time the Template may not have been populated yet.  Ignore this case.
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                      string.Format(CultureInfo.InvariantCulture,
                                    "Template cannot be applied to C1RichTextBoxToolbar.\nDetails: {0}",
                                    validationErrors));
                }
            }
            else
            {
                // The initial state is applied without animation, then OnAfterApplyTemplate sets
                // the DataContext, which throws if the template is empty.
                ChangeVisualStateCommon(false);
                OnAfterApplyTemplate();
            }
        }
    }
}
