using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;


namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a C1ExpanderButton control.
    /// </summary>

    [TemplateVisualState(Name = "Left", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Right", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Up", GroupName = "DirectionStates")]
    [TemplateVisualState(Name = "Down", GroupName = "DirectionStates")]
    public class C1ExpanderButton : System.Windows.Controls.Primitives.ToggleButton
    {



#region Control Overrides

        /// <summary>
        /// The peer is cached per instance and built for C1ExpanderButton; a null from the factory
        /// falls back to the ToggleButton peer and retries on the next request.
        /// </summary>
        private System.Windows.Automation.Peers.AutomationPeer _peer;

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1ExpanderButton));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }


        /// <summary>
        /// Maps each of the four directions to the visual state of the same name; any other value
        /// leaves the previous direction state in place.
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

        /// <summary>
        /// Set true once the template has been applied without errors and reset on failure; it does
        /// not follow the Loaded event.
        /// </summary>
        internal bool _isLoaded;
#region properties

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
        /// The cast assumes only C1ExpanderButton owns this property, so d is never another type.
        /// </summary>
        private static void OnExpandDirectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1ExpanderButton s = d as C1ExpanderButton;
            s.ChangeVisualStateDirection(true);
        }


    /// <summary>
    /// Gets or sets the radius for the corners of the C1ExpanderButton
    /// </summary>
    /// <value>The radius for the corners of the C1ExpanderButton.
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
    /// Gets or sets the brush to paint the control's pressed state with
    /// when the control is pressed.
    /// </summary>
    /// <value>The brush that paints the control's pressed state when the control
    /// is pressed.</value>

        public Brush PressedBrush
    {
        get
        {
                return (Brush)GetValue(PressedBrushProperty);
        }
        set
        {
            SetValue(PressedBrushProperty, value);
        }
    }
    
    /// <summary>
    /// Gets or sets the brush to paint the control with when the control is focused.
    /// </summary>
    /// <value>the brush to paint the control with when the control is focused.</value>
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
        /// Represents the registered ExpandDirection dependency property.
        /// </summary>
        
    public static readonly DependencyProperty ExpandDirectionProperty =
            DependencyProperty.Register("ExpandDirection", typeof(C1ExpandDirection), typeof(C1ExpanderButton),
            new PropertyMetadata(C1ExpandDirection.Down, OnExpandDirectionPropertyChanged));
        
        /// <summary>
        /// Represents the registered CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(C1ExpanderButton), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Represents the registered MouseOverBrush dependency property.
        /// </summary>
        
    public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ExpanderButton), null);

        /// <summary>
        /// Represents the registered PressedBrush dependency property.
        /// </summary>
        
    public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ExpanderButton), null);
        
        /// <summary>
        /// Represents the registered FocusBrush dependency property.
        /// </summary>
        
    public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1ExpanderButton), null);


        /// <summary>
        /// Represents the registered DisabledBrush dependency property.
        /// </summary>

        public static readonly DependencyProperty DisabledBrushProperty =
                DependencyProperty.Register("DisabledBrush", typeof(Brush), typeof(C1ExpanderButton), null);
        #endregion

        /// <summary>
        /// Initialize a new instance of C1ExpanderButton.
        /// </summary>
        public C1ExpanderButton()
        {
            DefaultStyleKey = typeof(C1ExpanderButton);
            // Direction is reapplied on Loaded, without transitions, because states set before the
            // button is in the tree may not show.
            this.Loaded += (s, e) =>
            {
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

            // No lookups in this method add to errors, so it stays empty and the failure branch
            // below does not run.
            String errors = String.Empty;

            base.OnApplyTemplate();

            // Marked loaded before the check so that a failed check can clear it again.
            _isLoaded = true;

            if (!String.IsNullOrEmpty(errors))
            {
                _isLoaded = false;
                if (this.Template == null)
                {
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ExpanderButton.\nDetails: {0}", errors));
                }
            }
            // Runs even when errors occurred in design mode, so the designer still shows the
            // chosen direction; no transitions are used for the initial state.
            this.ChangeVisualStateDirection(false);
        }







    }
}
