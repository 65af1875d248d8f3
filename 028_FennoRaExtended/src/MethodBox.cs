/*
 * Shows a button whose caption is the display name of a MethodAttribute and, when clicked, uses
 * reflection to invoke that attribute's method on its selected object with its parameter values.
 * The caption is updated in two cases: once the template supplies the button, and whenever the
 * MethodAttribute property changes later. Mouse, enable and focus changes update dependency
 * properties. Their change callbacks then move the control between the CommonStates and
 * FocusStates visual groups.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa.Extended.PropertyGrid;
using System.Globalization;
using System.Windows.Media.Animation;
using FennoRa;
using System.Windows.Automation.Peers;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a Button control that invokes a method.
    /// </summary>
    [TemplatePart(Name = ActionButtonElementName, Type = typeof(Button))] 
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    public class MethodBox : Control
    {
        #region Variables and constants
        internal const string ActionButtonElementName = "ActionButton";

        /// <summary>
        /// Created on first request and reused afterwards; it stays null while the factory returns
        /// nothing.
        /// </summary>
        private AutomationPeer _peer;
        /// <summary>
        /// Assigned in OnApplyTemplate and null until then, so Refresh and the click wiring depend
        /// on the template having been applied.
        /// </summary>
        internal Button _elementActionButton;
        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(MethodBox));
            }

            // When the factory yields no peer, the base peer is returned and the factory is asked
            // again on the next call.
            return _peer == null ? base.OnCreateAutomationPeer() : _peer;
        }

        // Summary:
        //     Initialize values that cannot be set as default with DP metadata.
        private void SetCustomDefaultValues()
        {
            // Whenever the method attribute changes, the values/parameters/etc are updated...

            this.MethodAttributeChanged += (s, e) =>
            {
                // Setting MethodAttribute before the template is applied is harmless here, because
                // Refresh returns early and OnAfterApplyTemplate repeats it once the button
                // exists.
                this.Refresh();
            };
        }

        private void OnAfterApplyTemplate()
        {
            // The handler is attached to whichever button the current template supplied, so clicks
            // reach the reflection call only after a successful OnApplyTemplate.
            this._elementActionButton.Click += this._elementActionButton_Click;

            // Covers a MethodAttribute that was set before the button existed, whose change event
            // found nothing to update.
            this.Refresh();
        }

        private void Refresh()
        {
            // Either piece may be missing: the button before templating, the attribute before it
            // is assigned. In both cases the caption is left as it is.
            if (this._elementActionButton == null || this.MethodAttribute == null)
            {
                return;
            }

            this._elementActionButton.Content = this.MethodAttribute.DisplayName;
        }

        private void _elementActionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedObject is the target instance and ParameterValues supplies the arguments
                // in declaration order. Any exception from the invoked method, from a missing
                // attribute or from mismatched arguments is caught and dropped, so a click raises
                // nothing to the caller.
                this.MethodAttribute.MethodInfo.Invoke(
                    this.MethodAttribute.SelectedObject,
                    this.MethodAttribute.ParameterValues);
            }
            catch { }
        }


        #region Dependency Properties


        /// <summary>
        /// Gets or sets a <see cref="MethodAttribute"/> instance.
        /// </summary>
        public MethodAttribute MethodAttribute
        {
            get { return (MethodAttribute)this.GetValue(MethodAttributeProperty); }
            set { this.SetValue(MethodAttributeProperty, value); }
        }

        /// <summary>
        /// Occurs after <see cref="MethodAttribute" /> property has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<MethodAttribute>> MethodAttributeChanged;

        private static void OnMethodAttributePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MethodBox owner = d as MethodBox;

            // The dependency property value changes regardless. Only the CLR event is gated, by
            // the presence of subscribers and by the _throwMethodAttributeChanged flag.
            if (owner.MethodAttributeChanged != null && owner._throwMethodAttributeChanged)
            {
                owner.MethodAttributeChanged(owner, new PropertyChangedEventArgs<MethodAttribute>() { OldValue = (MethodAttribute)e.OldValue, NewValue = (MethodAttribute)e.NewValue });
            }
        }

        /// <summary>Identifies the MethodAttribute dependency property.</summary>
        public static readonly DependencyProperty MethodAttributeProperty =
            DependencyProperty.Register(
                "MethodAttribute",
                typeof(MethodAttribute),
                typeof(MethodBox), 
                new PropertyMetadata(new PropertyChangedCallback(OnMethodAttributePropertyChanged)));
            
        /// <summary>
        /// When false, the MethodAttributeChanged event is not raised, while the property itself
        /// still updates.
        /// </summary>
        private bool _throwMethodAttributeChanged = true;

    
        /// <summary>Identifies the FocusCuesVisibility dependency property.</summary>
        public static readonly DependencyProperty FocusCuesVisibilityProperty =
            DependencyProperty.Register(
                "FocusCuesVisibility",
                typeof(Visibility),
                typeof(MethodBox), 
                new PropertyMetadata(Visibility.Visible));
            
        /// <summary>Identifies the DisabledCuesVisibility dependency property.</summary>
        public static readonly DependencyProperty DisabledCuesVisibilityProperty =
            DependencyProperty.Register(
                "DisabledCuesVisibility",
                typeof(Visibility),
                typeof(MethodBox), 
                new PropertyMetadata(Visibility.Visible));
            

        public Visibility FocusCuesVisibility
        {
            get { return (Visibility)this.GetValue(FocusCuesVisibilityProperty); }
            set { this.SetValue(FocusCuesVisibilityProperty, value); }
        }

        public Visibility DisabledCuesVisibility
        {
            get { return (Visibility)this.GetValue(DisabledCuesVisibilityProperty); }
            set { this.SetValue(DisabledCuesVisibilityProperty, value); }
        }
            
        /// <summary>Identifies the IsMouseOver dependency property.</summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register(
                "IsMouseOver",
                typeof(bool),
                typeof(MethodBox), 
                new PropertyMetadata(new PropertyChangedCallback(OnIsMouseOverPropertyChanged)));
            
        /// <summary>
        /// Gates IsMouseOverChanged in the same way _throwMethodAttributeChanged gates
        /// MethodAttributeChanged.
        /// </summary>
        private bool _throwIsMouseOverChanged = true;

        public bool IsMouseOver
        {
            get { return (bool)this.GetValue(IsMouseOverProperty); }
            // Only the mouse handlers, the enable handler and the assembly can set this, so
            // consumers observe hover rather than drive it.
            internal set { this.SetValue(IsMouseOverProperty, value); }
        }
      
        /// <summary>
		/// Occurs after <see cref="IsMouseOver" /> property has changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<Boolean>> IsMouseOverChanged;
      
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MethodBox c = d as MethodBox;
            
			if(c.IsMouseOverChanged != null && c._throwIsMouseOverChanged)
			{
				// The event is raised before the visual state is recomputed, so handlers see the
				// new value while the template still shows the old state.
				c.IsMouseOverChanged(c, new PropertyChangedEventArgs<Boolean>() { OldValue = (Boolean)e.OldValue, NewValue = (Boolean)e.NewValue });
			}
            c.ChangeVisualStateCommon(true);
        }
            
        /// <summary>Identifies the ForceMouseOver dependency property.</summary>
        internal static readonly DependencyProperty ForceMouseOverProperty =
            DependencyProperty.Register(
                "ForceMouseOver",
                typeof(bool),
                typeof(MethodBox), 
                new PropertyMetadata(new PropertyChangedCallback(OnForceMouseOverPropertyChanged)));

        /// <summary>
        /// Lets code in the assembly hold the control in its hover look. ChangeVisualStateCommon
        /// skips the Normal state while this is true, even when the pointer is elsewhere.
        /// </summary>
        internal bool ForceMouseOver
        {
            get { return (bool)this.GetValue(ForceMouseOverProperty); }
            set { this.SetValue(ForceMouseOverProperty, value); }
        }
      
        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MethodBox c = d as MethodBox;
            
            c.ChangeVisualStateCommon(true);
        }
            
        /// <summary>Identifies the IsFocused dependency property.</summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.Register(
                "IsFocused",
                typeof(bool),
                typeof(MethodBox), 
                new PropertyMetadata(new PropertyChangedCallback(OnIsFocusedPropertyChanged)));
            
        public bool IsFocused
        {
            get { return (bool)this.GetValue(IsFocusedProperty); }
            internal set { this.SetValue(IsFocusedProperty, value); }
        }
      
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MethodBox c = d as MethodBox;
            
            // Focus has its own visual state group, so a focus change never disturbs the
            // CommonStates state.
            c.ChangeVisualStateFocus(true);
        }
            
        #endregion Public Properties

        /// <summary>
        /// Changes the current visual state of MethodBox in relation to mouse position.
        /// </summary>
        /// <param name="useTransitions">
        /// A value indicating whether to use transitions when updating the 
        /// visual state.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // The checks run in sequence and the last GoToState reached wins. Disabled only goes
            // to Disabled. Enabled and hovered ends in MouseOver. Enabled with IsMouseOver false
            // and ForceMouseOver false goes to MouseOver and then Normal, so it settles on Normal.
            if (!IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (IsEnabled)
            {
                VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            }

            // ForceMouseOver true keeps MouseOver as the final state even when IsMouseOver is
            // false.
            if (IsEnabled && !IsMouseOver && !ForceMouseOver)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Changes the current visual state of MethodBox in relation to focus.
        /// </summary>
        /// <param name="useTransitions">
        /// A value indicating whether to use transitions when updating the 
        /// visual state.
        /// </param>
        protected void ChangeVisualStateFocus(bool useTransitions)
        {
            // Exactly one branch runs, because the two conditions are complements.
            if (!IsFocused)
            {
                VisualStateHelper.GoToState(this, "Unfocused", useTransitions);
            }

            if (IsFocused)
            {
                VisualStateHelper.GoToState(this, "Focused", useTransitions);
            }
        }

        public MethodBox()
        {                  
            // Makes the platform look up the default style keyed by this type, which supplies the
            // template with the ActionButton part.
            this.DefaultStyleKey = typeof(Extended.MethodBox);

            // The visual states are set here to avoid the control 
            // start with incorrect visual state, after ApplyTemplate.
            Loaded += delegate
            {
                // Transitions are off here, so the first state is applied instantly rather than
                // animated from a default look.
                this.ChangeVisualStateCommon(false);
                this.ChangeVisualStateFocus(false);
            };
            IsEnabledChanged += delegate(object s, DependencyPropertyChangedEventArgs a)
            {
                if (!this.IsEnabled)
                {
                    // A disabled control cannot receive MouseLeave in a useful way, so hover is
                    // cleared here. On re-enabling, the control then starts from Normal until the
                    // pointer enters again. This setter also triggers its own state update.
                    this.IsMouseOver = false;
                }
                this.ChangeVisualStateCommon(true);
            };


            // Attach to events on pointer enter/leave to update visual state
            this.GotFocus += new RoutedEventHandler(C1Control_GotFocus);
            // Focus events only flip IsFocused; its change callback does the visual state work.
            this.LostFocus += new RoutedEventHandler(C1Control_LostFocus);
            this.MouseEnter += C1Control_MouseEnter;
            this.MouseLeave += C1Control_MouseLeave;

            // Must run in the constructor so the Refresh subscription exists before any
            // MethodAttribute value can be assigned.
            this.SetCustomDefaultValues();
        }

        public override void OnApplyTemplate()
        {
            // Accumulates a description of each missing or mistyped required part. An empty string
            // after lookup means the template was acceptable.
            string errors = string.Empty;

			base.OnApplyTemplate();

			// Passing true marks the button as required, so its absence adds to errors.
			this._elementActionButton = GetTemplateChild<Button>(ActionButtonElementName, true, ref errors);

            // On failure the method leaves before setting visual states or wiring the click. In
            // design mode or without a template this is silent; otherwise it throws.
            if (!string.IsNullOrEmpty(errors))
            {
                // In design mode or in the Silverlght plugin
                // we cannot throw exceptions on templating failures
                if (this.Template == null || PlatformIndependent.IsInDesignMode(this)) 
                    return;
               
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to MethodBox.\nDetails: {0}", errors));
		    }

            // States are applied without transitions, because the new template's elements have no
            // previous state to animate from.
            this.ChangeVisualStateCommon(false);
            this.ChangeVisualStateFocus(false);

            // Runs last, after the part lookup has succeeded, because it dereferences
            // _elementActionButton.
            this.OnAfterApplyTemplate();
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var child = base.GetTemplateChild(childName);
            // Validates the found child against T and the required flag, appending to errors
            // rather than throwing. The `as` cast then yields null for a missing or wrongly typed
            // part.
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string name, bool required, ref string errors) where T : class
        {
			// Looks in the root element's resource dictionary rather than the template's named
			// parts, and reports problems through the same error accumulator.
			object resource = root.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, required, ref errors);
			return resource as T;
		}
			
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string name, bool required, ref string errors)
        {
		    // Shorthand for the common case of fetching a storyboard resource.
		    return GetTemplateChildResource<Storyboard>(root, name, required, ref errors);
        }
            
        void C1Control_LostFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = false;
        }

        void C1Control_GotFocus(object sender, RoutedEventArgs e)
        {
            this.IsFocused = true;
        }

        void C1Control_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only genuine mouse pointers change hover state, so touch or pen enter/leave events
            // leave IsMouseOver untouched.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                this.IsMouseOver = false;
            }
        }

        void C1Control_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                // Setting true raises IsMouseOverChanged, if enabled by the flag, and moves the
                // control to MouseOver through the property callback.
                this.IsMouseOver = true;
            }
        }
    }
}
