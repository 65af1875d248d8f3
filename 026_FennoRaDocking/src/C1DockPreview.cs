/*
 * Shows where a dragged dock item would land by mapping a nullable drop position onto the
 * "PreviewStates" visual states of the control's template. Setting PreviewDropPosition fires the
 * static change callback, which switches state with transitions, and a null position selects
 * PreviewNone. Loaded and OnApplyTemplate re-apply the current state without transitions, so a
 * newly built template starts out matching the property. _isLoaded records whether the template
 * was applied without validation errors.
 */
namespace FennoRa.Docking
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Extends <see cref="Control"/> to show DockManager Preview.
    /// </summary>
    [TemplateVisualState(Name = "PreviewLeft", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "PreviewBottom", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "PreviewOver", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "PreviewNone", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "PreviewTop", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "PreviewRight", GroupName = "PreviewStates")]
    public class C1DockPreview : Control
    {
        
        /// <summary>
        /// Identifies the <see cref="PreviewDropPosition"/> dependency property.
        /// </summary>
        ///
        /// <value>
        /// null:dock is not dragging
        /// left
        /// Right
        /// Top
        /// Bottom
        /// Over
        /// </value>
        public static readonly DependencyProperty PreviewDropPositionProperty =
            DependencyProperty.Register("PreviewDropPosition", typeof(DropPosition?), typeof(C1DockPreview), new PropertyMetadata(new PropertyChangedCallback(OnPreviewDropPositionPropertyChanged)));

        /// <summary>
        /// Set to true in OnApplyTemplate and reset to false only when template validation reports
        /// errors.
        /// </summary>
        internal bool _isLoaded;
            
        /// <summary>
        /// Goes to the visual state matching the current preview drop position.
        /// </summary>
        /// <param name="useTransitions"></param>
        protected void ChangeVisualStatePreview(bool useTransitions)
        {
            // Each test compares against a different value, so at most one state is entered per
            // call; for example, Over matches only the second test. A value not tested here leaves
            // the current state unchanged.
            if (PreviewDropPosition == DropPosition.Bottom && PreviewDropPosition != null)
                VisualStateHelper.GoToState(this, "PreviewBottom", useTransitions);
            if (PreviewDropPosition == DropPosition.Over && PreviewDropPosition != null)
                VisualStateHelper.GoToState(this, "PreviewOver", useTransitions);
            // Null means no drag is in progress, and the template shows no target.
            if (PreviewDropPosition == null)
                VisualStateHelper.GoToState(this, "PreviewNone", useTransitions);
            if (PreviewDropPosition == DropPosition.Left && PreviewDropPosition != null)
                VisualStateHelper.GoToState(this, "PreviewLeft", useTransitions);
            if (PreviewDropPosition == DropPosition.Top && PreviewDropPosition != null)
                VisualStateHelper.GoToState(this, "PreviewTop", useTransitions);
            if (PreviewDropPosition == DropPosition.Right && PreviewDropPosition != null)
                VisualStateHelper.GoToState(this, "PreviewRight", useTransitions);
        }

        /// <summary>
        /// Gets or sets the preview drop position.
        /// </summary>
        ///
        /// <value>
        /// null:dock is not dragging
        /// left
        /// Right
        /// Top
        /// Bottom
        /// Over
        /// </value>
        public DropPosition? PreviewDropPosition
        {
            get
            {
                 // The property is registered with no explicit default, so an unset property reads
                 // as null and maps to PreviewNone.
                 return (DropPosition?)GetValue(PreviewDropPositionProperty);
            }
            set
            {
                 // WPF runs the change callback only when the effective value actually changes, so
                 // assigning the same position again does not switch states.
                 SetValue(PreviewDropPositionProperty, value);
            }
        }

        /// <devdoc>
        /// Call OnPreviewDropPositionPropertyChanged when the PreviewDropPosition property
        /// changes.
        /// </devdoc>
        private static void OnPreviewDropPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DockPreview c1DockPreview = d as C1DockPreview;
            // Transitions are used here so that live changes during a drag can animate.
            c1DockPreview.ChangeVisualStatePreview(true);
        }

        /// <summary>
        /// Creates a new instance of the C1DockPreview class.
        /// </summary>
        public C1DockPreview()
        {
            // Makes the theme style lookup use this type, which supplies the template that defines
            // the preview states.
            DefaultStyleKey = typeof(C1DockPreview);
            // Loaded can be raised again when the control rejoins the tree, and the state is then
            // restored without animation.
            Loaded += (s, e) => ChangeVisualStatePreview(false);
        }

        /// <devdoc>
        /// Called when ApplyTemplate is called.
        /// </devdoc>
        public override void OnApplyTemplate()
        {
            // As initialized, the string stays empty through the check below, so the else branch
            // runs.
            string templateValidationErrors = string.Empty;
            base.OnApplyTemplate();            
            _isLoaded = true;
            // With errors present, the control throws outside design mode; in the designer it only
            // leaves _isLoaded false.
            if (!string.IsNullOrEmpty(templateValidationErrors))
            {
                 _isLoaded = false;
                if (Template == null)
                    return;
                 if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1DockPreview.\nDetails: {0}", new object[] { templateValidationErrors }));
            }
            else
            {
                // Syncs the new template's states with the current position, without animating.
                ChangeVisualStatePreview(false);
            }
        }
    }
}
