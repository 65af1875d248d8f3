namespace FennoRa.Toolbar
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.ComponentModel;

    /// <summary>
    /// This class represents a <see cref="C1ToolbarStripItem"/> control.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class C1ToolbarStripItem : ContentControl
    {
        #region ** fields

        // Changes the brush color of target when the mouse is over the control
        public static readonly DependencyProperty MouseOverBrushProperty = DependencyProperty.Register(
                                                                               "MouseOverBrush", 
                                                                               typeof(Brush), 
                                                                               typeof(C1ToolbarStripItem), 
                                                                               null);

        // Changes the brush color of target when the control has been pressed
        public static readonly DependencyProperty PressedBrushProperty = DependencyProperty.Register(
                                                                             "PressedBrush", 
                                                                             typeof(Brush), 
                                                                             typeof(C1ToolbarStripItem), 
                                                                             null);

        // Changes the border brush color of target when it has focus
        public static readonly DependencyProperty FocusBrushProperty = DependencyProperty.Register(
                                                                           "FocusBrush", 
                                                                           typeof(Brush), 
                                                                           typeof(C1ToolbarStripItem), 
                                                                           null);
        
        /// <summary>
        /// The template borders; only one of them holds the content presenter at a time, depending
        /// on the orientation.
        /// </summary>
        private Border hbdr;
        private Border vbdr;
        private ContentPresenter cp;
        /// <summary>
        /// The visual state that is applied on every measure pass while it is non-empty.
        /// </summary>
        private string state;
        /// <summary>
        /// Set only through SetOrientation and read on the next measure and arrange passes.
        /// </summary>
        private bool isVertical;
        private Grid verticalRoot;
        private Grid horizontalRoot;

        #endregion ** fields

        /// <summary>
        /// Called when the <see cref="C1ToolbarStripItem"/> control is attached to the visual tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call has to run first so that the template children exist when they are
            // looked up below.
            base.OnApplyTemplate();

            // Every part may be null when the template lacks it; the layout overrides check all
            // four before they use any of them.
            this.hbdr = this.GetTemplateChild("hbdr") as Border;
            this.vbdr = this.GetTemplateChild("vbdr") as Border;
            this.cp = this.GetTemplateChild("cp") as ContentPresenter;

            this.horizontalRoot = this.GetTemplateChild("HorizontalRoot") as Grid;
            this.verticalRoot = this.GetTemplateChild("VerticalRoot") as Grid;
        }

        /// <summary>
        /// Called to remeasure a <see cref="C1ToolbarStripItem"/> control.
        /// </summary>
        /// <param name="finalSize">
        /// The final area that was given to the object parent as value to occupy.
        /// </param>
        /// <returns>
        /// System.Windows.Size that represents the size of the component.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Size s = finalSize;
            // The clip follows the corner radius of whichever border currently holds the content,
            // so it must match the parent that MeasureOverride chose.
            Border bdr = this.isVertical ? this.vbdr : this.hbdr;

            // A size of 1 or less is skipped, because the clip path subtracts radii and border
            // thickness and would produce a degenerate figure.
            if (this.horizontalRoot != null && this.verticalRoot != null && this.hbdr != null &&
                this.vbdr != null && s.Width > 1 && s.Height > 1)
            {
                // Only toolbar controls with rounded corners are clipped. Other content, or square
                // corners, clears any clip left over from an earlier pass.
                if (this.cp.Content is IC1ToolbarControl && !Utils.IsEmpty(bdr.CornerRadius))
                {
                    this.cp.Clip = Utils.ClipBorder(s, bdr);
                }
                else
                {
                    this.cp.Clip = null;
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Called to measure a <see cref="C1ToolbarStripItem"/> control.
        /// </summary>
        /// <param name="availableSize">
        /// The available space that a parent element has allocated for the child 
        /// element.
        /// </param>
        /// <returns>
        /// System.Windows.Size that represents the size of the component.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Moving the presenter between the two borders happens during measure, so the
            // presenter is measured inside the border it will be arranged in.
            if (this.horizontalRoot != null && this.verticalRoot != null && this.hbdr != null && this.vbdr != null)
            {
                if (this.isVertical)
                {
                    this.horizontalRoot.Visibility = Visibility.Collapsed;
                    // The presenter is detached from the old border before it is attached to the
                    // new one, because an element cannot have two parents.
                    this.hbdr.Child = null;
                    this.vbdr.Child = this.cp;
                    this.verticalRoot.Visibility = Visibility.Visible;
                }
                else
                {
                    this.verticalRoot.Visibility = Visibility.Collapsed;
                    this.vbdr.Child = null;
                    this.hbdr.Child = this.cp;
                    this.horizontalRoot.Visibility = Visibility.Visible;
                }
            }

            // The state is reapplied on every measure pass because the template can be rebuilt
            // after the state was first set.
            if (!string.IsNullOrEmpty(this.InitialState))
            {
                VisualStateManager.GoToState(this, this.InitialState, false);
            }

            return base.MeasureOverride(availableSize);
        }

        internal string InitialState
        {
            get
            {
                return this.state;
            }

            set
            {
                this.state = value;
            }
        }

        /// <summary>
        /// Only the flag changes here; the layout moves on the next measure pass, which this method
        /// does not request.
        /// </summary>
        internal void SetOrientation(Orientation orientation)
        {
            this.isVertical = orientation == Orientation.Vertical;
        }

        #region ** properties

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> value to use as 
        /// the background color when the mouse pointer is over a <see cref="C1ToolbarStripItem"/>.
        /// </summary>
        public Brush MouseOverBrush
        {
            get
            {
                return (Brush)this.GetValue(MouseOverBrushProperty);
            }

            set
            {
                this.SetValue(MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> value to use as 
        /// the background color when the <see cref="C1ToolbarStripItem"/> is pressed.
        /// </summary>
        public Brush PressedBrush
        {
            get
            {
                return (Brush)this.GetValue(PressedBrushProperty);
            }

            set
            {
                this.SetValue(PressedBrushProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="Brush"/> value to use as when the control has focus.
        /// </summary>
        public Brush FocusBrush
        {
            get
            {
                return (Brush)this.GetValue(FocusBrushProperty);
            }

            set
            {
                this.SetValue(FocusBrushProperty, value);
            }
        }
        #endregion ** properties

        #region ** object model

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarStripItem"/> class.
        /// </summary>
        public C1ToolbarStripItem()
        {
            this.DefaultStyleKey = typeof(C1ToolbarStripItem);
        }

        #endregion ** object model
    }

}
