using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a C1Expander control.
    /// </summary>
    [TemplatePart(Name = ExpandButtonElementName, Type = typeof(System.Windows.Controls.Primitives.ToggleButton))]
    [TemplateVisualState(Name = "Left", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Right", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Up", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Down", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpansionStates")]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpansionStates")]
    public class C1Expander : C1HeaderedContentControl
    {



#region Control Naming

        /// <summary>
        /// The template must supply a ToggleButton under this name; OnApplyTemplate looks it up by
        /// the same literal and throws outside design mode when it is missing or of the wrong type.
        /// </summary>
        internal const string ExpandButtonElementName = "ExpandButton";

#endregion
        
 #region Control Overrides

        private System.Windows.Automation.Peers.AutomationPeer _peer;

        /// <summary>
        /// The peer is created once and cached, so later requests return the same instance; if the
        /// factory gives null, the base peer is returned and the factory is asked again next time.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Expander));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }		



    #region Action Zones
     
     //Places for user to add inside template reactions
     //Do not remove this regions!

         // Action performed before applying template on control
         private void OnBeforeApplyTemplate()
        {
           
        }


        // Action performed after applying template on control
        private void OnAfterApplyTemplate()
        {
             // Three-state is turned off so IsChecked is never null from user clicks, which the
             // click handler relies on to read a plain bool.
             _elementExpandButton.IsThreeState = false;
            // Seeds the button from the current value because IsExpanded may have been set before
            // the template existed, when OnIsExpandedChanged had no button to update.
            _elementExpandButton.IsChecked = IsExpanded;
            // Subscribed after IsChecked is seeded, so the initial sync does not run the click
            // logic. A template reapplied with the same button instance would add the handler a
            // second time.
            _elementExpandButton.Click += OnExpandButtonClick;
        }
    #endregion
#endregion

#region events
        /// <summary>
        /// Occurs before the  <see cref="IsExpanded" /> property value changed.
        /// </summary>
        public event EventHandler<PropertyChangingEventArgs<bool>> IsExpandedChanging;

        // OnIsExpandedChanged
        private void OnIsExpandedChanged(bool oldValue)
        {
            // IsExpanded can change before the template is applied; the button is then synced
            // later in OnAfterApplyTemplate.
            if (this._elementExpandButton != null)
            {
                if (this.IsExpanded == true)
                {
                    this._elementExpandButton.IsChecked = true;
                }

                if (this.IsExpanded == false)
                {
                    this._elementExpandButton.IsChecked = false;
                }

            }
        }

        /// <summary>
        /// Exactly one of the two branches runs, so the control always ends in either "Expanded" or
        /// "Collapsed".
        /// </summary>
        protected void ChangeVisualStateExpansion(bool useTransitions)
        {
            if (!IsExpanded)
            {
                VisualStateHelper.GoToState(this, "Collapsed", useTransitions);
            }

            if (IsExpanded)
            {
                VisualStateHelper.GoToState(this, "Expanded", useTransitions);

            }
        }

        /// <summary>
        /// Each enum value maps to the visual state of the same name; a value outside the four
        /// leaves the current direction state unchanged.
        /// </summary>
        protected void ChangeVisualStateDirection(bool useTransitions)
        {
            if (this.ExpandDirection == C1ExpandDirection.Left)
            {
                VisualStateHelper.GoToState(this, "Left", useTransitions);
            }

            if (this.ExpandDirection == C1ExpandDirection.Right)
            {
                VisualStateHelper.GoToState(this, "Right", useTransitions);

            }

            if (this.ExpandDirection == C1ExpandDirection.Up)
            {
                VisualStateHelper.GoToState(this, "Up", useTransitions);

            }

            if (this.ExpandDirection == C1ExpandDirection.Down)
            {
                VisualStateHelper.GoToState(this, "Down", useTransitions);
 
            }

        }
#endregion

#region properties

        /// <summary>
        /// Gets or sets a value indicating whether the expander has been expanded.
        /// </summary>
        /// <value>true if the C1Expander has been expanded; otherwise, false.
        /// The default value is false.
        /// </value>
    
        public bool IsExpanded
    {
        get
        {
            return (bool)GetValue(IsExpandedProperty);
        }
        set
        {
            SetValue(IsExpandedProperty, value);
        }
    }


        /// <summary>
        /// While this is false, IsExpanded still changes and the visuals still update, but
        /// IsExpandedChanged is not raised. Nothing in this class sets it to false.
        /// </summary>
        private bool _throwIsExpandedChanged = true;

        /// <summary>
        /// Occurs after the <see cref="IsExpanded" /> property value changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsExpandedChanged;


        /// <summary>
        /// Order matters: the button is synced first, then listeners are told, then the visual
        /// state runs with transitions, so handlers already see the button matching the new value.
        /// </summary>
        private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast assumes the property is only registered on C1Expander and its subclasses;
            // any other owner would give a null and fail on the next line.
            C1Expander s = d as C1Expander;

            bool oldValue = (bool)e.OldValue;
            s.OnIsExpandedChanged(oldValue);
            // The event is raised for every change of the property, including changes from code or
            // bindings, not only for clicks.
            if (s.IsExpandedChanged != null && s._throwIsExpandedChanged)
            {
                s.IsExpandedChanged.Invoke(s, new PropertyChangedEventArgs<bool>() { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
            s.ChangeVisualStateExpansion(true);
        }


    /// <summary>
    /// Gets or sets a value indicating whether the expander is in a state
    /// in which expansion is allowed.
    /// </summary>
    /// <value>true if the expander is in a state in which expansion is allowed;
    /// otherwise, false.  The default value is true.</value>
    
        public bool IsExpandable
    {
        get
        {
                return (bool)GetValue(IsExpandableProperty);
        }
        set
        {
            SetValue(IsExpandableProperty, value);
        }
    }



    /// <summary>
    /// Gets or sets the ExpandDirection value
    /// </summary>
    /// <value>The ExpandDirection value.</value>
    /// 
        public C1ExpandDirection ExpandDirection
    {
        get
        {
            return (C1ExpandDirection)GetValue(ExpandDirectionProperty);
        }
        set
        {
                 SetValue(ExpandDirectionProperty, value);
        }
    }


        /// <summary>
        /// Direction changes animate, while the Loaded handler and OnApplyTemplate set the
        /// direction state without transitions.
        /// </summary>
        private static void OnExpandDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1Expander s = d as C1Expander;
            s.ChangeVisualStateDirection(true);
        }


    /// <summary>
    /// Gets or sets the radius for the corners of the C1Expander
    /// </summary>
    /// <value>The radius for the corners of the C1Expander.
    /// The default value is a radius of 0.0.</value>
    
        public CornerRadius CornerRadius
    {
        get
        {
                return (CornerRadius)GetValue(CornerRadiusProperty);
        }
        set
        {
            SetValue(CornerRadiusProperty, value);
        }
    }

       

    /// <summary>
    /// Gets or sets the brush to paint the border background with when the mouse is over the control.
    /// </summary>
    /// <value>The background when the mouse is over the control.</value>
    /// 
    
        public Brush MouseOverBrush
    {
        get
        {
                return (Brush)GetValue(MouseOverBrushProperty);
        }
        set
        {
            SetValue(MouseOverBrushProperty, value);
        }
    }

    
    /// <summary>
    /// Gets or sets the brush to paint the border background with when the C1Expander is in the expanded state. 
    /// </summary>
    /// <value>the brush to paint the border background with when the C1Expander is in the expanded state. </value>
    /// 
    
        public Brush ExpandedBackground
    {
        get
        {
                return (Brush)GetValue(ExpandedBackgroundProperty);
        }
        set
        {
            SetValue(ExpandedBackgroundProperty, value);
        }
    }
    
    /// <summary>
    /// Gets or sets the brush to paint the ExpandButton with when the control is focused.
    /// </summary>
    /// <value>the brush to paint the ExpandButton with when the control is focused.</value>
    /// 
    
        public Brush FocusBrush
    {
        get
        {
                return (Brush)GetValue(FocusBrushProperty);
        }
        set
        {
            SetValue(FocusBrushProperty, value);
        }
    }


        /// <summary>
        /// Gets or sets the brush to paint the control's down state with
        /// when the control is disabled.
        /// </summary>
        /// <value>The brush that paints the control's down state when the control
        /// is disabled.</value>

        public Brush DisabledBrush
        {
            get
            {
                return (Brush)GetValue(DisabledBrushProperty);
            }
            set
            {
                SetValue(DisabledBrushProperty, value);
            }
        }

#endregion

#region dependency properties
          
        /// <summary>
        /// Represents the registered IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
                DependencyProperty.Register("IsExpanded", typeof(bool), typeof(C1Expander),
                new PropertyMetadata(new PropertyChangedCallback(OnIsExpandedPropertyChanged)));
     

        /// <summary>
        /// Represents the registered IsExpandable dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandableProperty =
                DependencyProperty.Register("IsExpandable", typeof(bool), typeof(C1Expander),
                new PropertyMetadata(true));
     

        /// <summary>
        /// Represents the registered ExpandDirection dependency property.
        /// </summary>
        
    public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(C1ExpandDirection), typeof(C1Expander),
            new PropertyMetadata(C1ExpandDirection.Down, OnExpandDirectionPropertyChanged));
        
        /// <summary>
        /// Represents the registered CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1Expander), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Represents the registered MouseOverBrush dependency property.
        /// </summary>
        
    public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1Expander), null);
        
        /// <summary>
        /// Represents the registered ExpandedBackground dependency property.
        /// </summary>
        
    public static readonly DependencyProperty ExpandedBackgroundProperty =
            DependencyProperty.Register("ExpandedBackground", typeof(Brush), typeof(C1Expander), null);
        
        /// <summary>
        /// Represents the registered FocusBrush dependency property.
        /// </summary>
        
    public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1Expander), null);



        /// <summary>
        /// Represents the registered DisabledBrush dependency property.
        /// </summary>

        public static readonly DependencyProperty DisabledBrushProperty =
                DependencyProperty.Register("DisabledBrush", typeof(Brush), typeof(C1Expander), null);


        #endregion

        /// <summary>
        /// Initialize a new instance of C1Expander.
        /// </summary>
        public C1Expander()
        {
            // Visual states are applied again on Loaded because states set before the control is
            // in the tree may not take effect; no transitions are used, so the first paint shows
            // the final state.
            DefaultStyleKey = typeof(C1Expander);
            this.Loaded += (s, e) =>
            {
                ChangeVisualStateExpansion(false);
                ChangeVisualStateDirection(false);
            };
        }


       

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes 
        /// (such as a rebuilding layout pass) call <see cref="System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, 
        /// this means the method is called just before a UI element displays in an application. 
        /// </summary>
        public override void OnApplyTemplate()
        {

            this.OnBeforeApplyTemplate();

            // Collects the messages from each template lookup; an empty string after the lookups
            // means every required part was found.
            String errors = String.Empty;

            base.OnApplyTemplate();

            //Getting button to change its state when expanded or collapsed
            this._elementExpandButton = this.GetTemplateChild<System.Windows.Controls.Primitives.ToggleButton>("ExpandButton", true, ref errors);
            if (!String.IsNullOrEmpty(errors))
            {
                // With no template at all there is nothing to verify, so the error is dropped
                // quietly instead of thrown.
                if (this.Template == null)
                {
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    // In design mode a bad template is tolerated so the designer can still render;
                    // at run time it is a hard failure.
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1Expander.\nDetails: {0}", errors));
                }
            }
            else
            {
                // Initial states are applied without transitions so the control does not animate
                // into its starting look.
                this.ChangeVisualStateExpansion(false);
                this.ChangeVisualStateDirection(false);

                 //Action after applying template
                this.OnAfterApplyTemplate();
            }
        }




        /// <summary>
        /// Wraps the base lookup with a type and presence check; a child of the wrong type yields
        /// null here and a message in errors.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class 
        {
            DependencyObject child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Looks the resource up only in the given root's own Resources dictionary.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }








#region otherActionZones
        //Do not remove this regions!

        internal System.Windows.Controls.Primitives.ToggleButton _elementExpandButton;

        /// <summary>
        ///Event occurs after ExpandButton Click
        /// </summary>
        private void OnExpandButtonClick(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // When IsExpandable is false the click does nothing here, so the button's checked
            // state may no longer match IsExpanded.
            if (this.IsExpandable == true)
            {
                // Always true with IsThreeState off, but guards against a template or caller that
                // sets the button to null.
                if (this._elementExpandButton.IsChecked != null)
                 
                {
                    bool newValue = this._elementExpandButton.IsChecked.Value;
                    // OldValue is the current property, NewValue is what the button now shows;
                    // e.g. collapsed and clicked gives OldValue false, NewValue true.
                    PropertyChangingEventArgs<bool> eventArgs = new PropertyChangingEventArgs<bool>() { OldValue = this.IsExpanded, NewValue = newValue };
                    if (this.IsExpandedChanging != null)
                    {
                        this.IsExpandedChanging(this, eventArgs);
                    }
                    // Any handler can veto by setting Cancel; with several handlers the last value
                    // written wins.
                    if (false == eventArgs.Cancel)
                    {
                        this.IsExpanded = newValue;
                        return;
                    }

                    // On cancel the button has already toggled itself, so it is put back to match
                    // IsExpanded; e.g. a vetoed expand resets IsChecked from true to false.
                    this._elementExpandButton.IsChecked = this.IsExpanded;
                }
            }
        }

#endregion

    }
}
