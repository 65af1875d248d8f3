/*
 * Provides a templated control for editing a Thickness through four numeric boxes, one per side,
 * found as the template parts Left, Right, Top and Bottom. OnApplyTemplate resolves the parts and,
 * when all are valid, OnAfterApplyTemplate gives each box a minimum of 0, allows null and hooks
 * its ValueChanged to rebuild Thickness with that one side replaced. Every Thickness change, from
 * a box or from outside, flows through OnThicknessPropertyChanged, which writes all four sides
 * back into the boxes and then raises ThicknessChanged. Hover and enabled state drive the
 * Disabled, MouseOver and Normal visual states the same way as in the toolbar.
 */
namespace FennoRa.RichTextBox
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using FennoRa;

    [TemplatePart(Name = LeftElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = RightElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = TopElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = BottomElementName, Type = typeof(C1NumericBox))]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public class C1ThicknessPicker : Control
    {
        /// <summary>
        /// Changing Thickness runs OnThicknessPropertyChanged, which syncs the boxes and then
        /// raises ThicknessChanged.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
          DependencyProperty.Register("Thickness", typeof(Thickness), typeof(C1ThicknessPicker), new PropertyMetadata(new PropertyChangedCallback(OnThicknessPropertyChanged)));


        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1ThicknessPicker), new PropertyMetadata(new PropertyChangedCallback(OnIsMouseOverPropertyChanged)));

        /// <summary>
        /// Internal switch that keeps the MouseOver state even when IsMouseOver is false.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty = 
            DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1ThicknessPicker), new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));


        /// <summary>
        /// Names of the four required template parts; OnApplyTemplate expects each to be a
        /// C1NumericBox.
        /// </summary>
        internal const string LeftElementName = "Left";
        internal const string RightElementName = "Right";
        internal const string TopElementName = "Top";
        internal const string BottomElementName = "Bottom";

        /// <summary>
        /// Assigned by OnApplyTemplate and null until a template has been applied.
        /// </summary>
        internal C1NumericBox _elementLeft;
        internal C1NumericBox _elementRight;
        internal C1NumericBox _elementTop;
        internal C1NumericBox _elementBottom;

        /// <summary>
        /// Shared setup for the four boxes: it receives a box and a setter that replaces one side
        /// of a Thickness. Since Thickness is a struct, t is a copy, so the setter returns a new
        /// value that is then assigned to the Thickness property. Example: Thickness left 1, top 2,
        /// right 3, bottom 4, with the Left box changed to 5, becomes left 5, top 2, right 3,
        /// bottom 4.
        /// </summary>
        void OnAfterApplyTemplate()
        {
            var setup = new Action<C1NumericBox, Func<Thickness, double, Thickness>>(
                (numeric, set) =>
                    {
                        numeric.Minimum = 0;
                        numeric.AllowNull = true;
                        numeric.ValueChanged += (s, e) =>
                        {
                            this.Thickness = set(Thickness, numeric.Value);
                        };
                        // Key presses in a box are handed to this control through OnKeyDown below.
                        numeric.KeyDown += this.OnKeyDown;
                    });

            setup(_elementBottom, (t, v) => { t.Bottom = v;  return t; });
            setup(_elementTop, (t, v) => { t.Top = v; return t; });
            setup(_elementLeft, (t, v) => { t.Left = v; return t; });
            setup(_elementRight, (t, v) => { t.Right = v; return t; });

            // Pushes the current Thickness into the freshly wired boxes; the argument is not read
            // by OnThicknessChanged.
            OnThicknessChanged(new Thickness());
        }

        /// <summary>
        /// Passes a key event from a numeric box to the base OnKeyDown implementation of this
        /// control.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Copies all four sides of Thickness into the boxes; skipped while _elementBottom is null,
        /// as before the template parts are resolved. The old value is not used.
        /// </summary>
        private void OnThicknessChanged(Thickness old)
        {
            if (_elementBottom != null)
            {
                this._elementBottom.Value = this.Thickness.Bottom;
                this._elementTop.Value = this.Thickness.Top;
                this._elementLeft.Value = this.Thickness.Left;
                this._elementRight.Value = this.Thickness.Right;
            }
        }

        /// <summary>
        /// The checks run in order and the last GoToState wins: disabled gives Disabled, while
        /// enabled goes to MouseOver and then to Normal unless IsMouseOver or ForceMouseOver is
        /// set.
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

        public Thickness Thickness
        {
            get { return (Thickness)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// ThicknessChanged is raised only when a handler is attached and this flag is true.
        /// </summary>
        private bool _throwThicknessChanged = true;
        public event EventHandler<PropertyChangedEventArgs<Thickness>> ThicknessChanged;

        /// <summary>
        /// The boxes are refreshed before ThicknessChanged fires, so handlers see boxes that
        /// already show the new value.
        /// </summary>
        private static void OnThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ThicknessPicker sender = d as C1ThicknessPicker;
            Thickness oldValue = (Thickness)e.OldValue;
      sender.OnThicknessChanged(oldValue);
            if (sender.ThicknessChanged != null && sender._throwThicknessChanged)
            {              
                sender.ThicknessChanged(sender, new PropertyChangedEventArgs<Thickness>()
                {
                    OldValue = (Thickness)e.OldValue,
                    NewValue = (Thickness)e.NewValue
                });

            }
        }

        public bool IsMouseOver
        {
            get { return (bool)GetValue(IsMouseOverProperty); }
            internal set { SetValue(IsMouseOverProperty, value); }
        }

        /// <summary>
        /// IsMouseOverChanged is raised only when a handler is attached and this flag is true.
        /// </summary>
        private bool _throwIsMouseOverChanged = true;
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        /// <summary>
        /// Raises IsMouseOverChanged with old and new values when allowed, then refreshes the
        /// visual state with transitions.
        /// </summary>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ThicknessPicker sender = d as C1ThicknessPicker;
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
            C1ThicknessPicker sender = d as C1ThicknessPicker;
            sender.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Events from pointer types other than a mouse return early, so touch or pen input does
        /// not change IsMouseOver.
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

        public C1ThicknessPicker()
        {
            this.DefaultStyleKey = typeof(C1ThicknessPicker);
            this.Loaded += (s, e) => ChangeVisualStateCommon(false);
            // Disabling clears IsMouseOver first, so re-enabling starts from Normal; the property
            // callback also refreshes the state before the explicit call.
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
        }

        /// <summary>
        /// Each of the four part lookups passes validationErrors to VerifyTemplateChild. With
        /// errors and no Template yet, it returns quietly. With errors in design mode, it returns
        /// without wiring the boxes. Otherwise, errors throw. With no errors, the state is set
        /// without transitions and the boxes are wired.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string validationErrors = string.Empty;
            base.OnApplyTemplate();

            _elementLeft = this.GetTemplateChild<C1NumericBox>(LeftElementName, true, ref validationErrors);
            _elementRight = this.GetTemplateChild<C1NumericBox>(RightElementName, true, ref validationErrors);
            _elementTop = this.GetTemplateChild<C1NumericBox>(TopElementName, true, ref validationErrors);
            _elementBottom = this.GetTemplateChild<C1NumericBox>(BottomElementName, true, ref validationErrors);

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
                                    "Template cannot be applied to C1ThicknessPicker.\nDetails: {0}",
                                    validationErrors));
                }
            }
            else
            {
                ChangeVisualStateCommon(false);
                OnAfterApplyTemplate();
            }          
        }

        /// <summary>
        /// Looks up a named template part, passes it with the required flag and the error string to
        /// ApplyTemplateHelper.VerifyTemplateChild, and returns it cast to T, or null when it is
        /// absent or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);

            return child as T;
        }

        /// <summary>
        ///   Helper to safely get template resources
        /// </summary>
        /// <param name = "root">The root element that contains core features.</param>
        /// <param name = "resourceName">Name of the template resource.</param>
        /// <param name = "required">Whether this name is required to be in the template.</param>
        /// <param name = "errors">When an error happens this string is updated with error description.</param>
        /// <typeparam name = "T">The shared type of the retrieved part.</typeparam>
        /// <returns>
        ///   The template resource as the specified type, or null when it is missing or of another type.
        /// </returns>
        private static T GetTemplateChildResource<T>(
          FrameworkElement root,
          string resourceName,
          bool required,
          ref string errors) where T : class
        {
            // The resource is looked up by key in the given root element's Resources, not through
            // GetTemplateChild.
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        ///   Helper to safely get template resources
        /// </summary>
        /// <param name = "root">The root element that contains core features.</param>
        /// <param name = "resourceName">Name of the template resource.</param>
        /// <param name = "required">Whether this name is required to be in the template.</param>
        /// <param name = "errors">When an error happens this string is updated with error description.</param>
        /// <returns>
        ///   The storyboard resource, or null when it is missing or of another type.
        /// </returns>
        private static Storyboard GetTemplateChildResource(
          FrameworkElement root,
          string resourceName,
          bool required,
          ref string errors)
        {
            // Storyboard shortcut for the generic resource lookup above.
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
