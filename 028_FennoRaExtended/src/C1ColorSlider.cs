/*
 * Slider on which a press on either of two template track elements moves the value straight to the
 * pointer's height. OnApplyTemplate looks up the optional TopTrack and BottomTrack parts and hooks
 * each one's left-button press to MoveThumb, which maps the vertical pointer position to Value
 * using the template's VerticalThumb. If the lookups write anything into errors, _isLoaded is
 * cleared and, when a template is set and the control is not in design mode, an exception is
 * thrown.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FennoRa.Extended
{
    [TemplatePart(Name = TopTrackElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = BottomTrackElementName, Type = typeof(FrameworkElement))]
    public class C1ColorSlider : Slider
    {
        internal const String TopTrackElementName = "TopTrack";
        internal const String BottomTrackElementName = "BottomTrack";

        internal bool _isLoaded;

        internal FrameworkElement _elementTopTrack;
        internal FrameworkElement _elementBottomTrack;

        private void SetCustomDefaultValues()
        {
        }

        private void InitializeTopTrackPart()
        {
            _elementTopTrack.MouseLeftButtonDown += MoveThumb;
        }

        private void InitializeBottomTrackPart()
        {
            _elementBottomTrack.MouseLeftButtonDown += MoveThumb;
        }

        /// <summary>
        /// Y grows downward, so the height is flipped: the top of the usable span gives Maximum and
        /// the bottom gives Minimum. Half a thumb is trimmed at each end so the value follows the
        /// thumb's center. Example with ActualHeight 200, thumb 20 and range 0–1: a press at Y 110
        /// gives (200-110-10)/180 ≈ 0.444, Y 10 gives 1 and Y 190 gives 0, while presses in the
        /// outer 10 pixels give ratios just beyond 0 or 1. The cast needs the template to hold a
        /// Thumb named VerticalThumb.
        /// </summary>
        private void MoveThumb(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(this);

            var thumb = (Thumb)GetTemplateChild("VerticalThumb");
            Value = Minimum + (Maximum - Minimum) * ((ActualHeight - position.Y - thumb.ActualHeight / 2) / (ActualHeight - thumb.ActualHeight));
        }

        public C1ColorSlider()
        {
            this.DefaultStyleKey = typeof(C1ColorSlider);
            this.SetCustomDefaultValues();
        }

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            // Both tracks are passed as not required, so a template without them simply leaves
            // press-to-jump out.
            _elementTopTrack = this.GetTemplateChild<FrameworkElement>(TopTrackElementName, false, ref errors);
            if (_elementTopTrack != null)
            {
                InitializeTopTrackPart();
            }
            _elementBottomTrack = this.GetTemplateChild<FrameworkElement>(BottomTrackElementName, false, ref errors);
            if (_elementBottomTrack != null)
            {
                InitializeBottomTrackPart();
            }

            if (!string.IsNullOrEmpty(errors))
            {
                _isLoaded = false;

                if (this.Template == null)
                {
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.InvariantCulture,
                        "Template cannot be applied to {0}.\nDetails: {1}",
                        "C1ColorSlider", errors));
                }
            }
        }

        // Methods
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject templateChild = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
            return (templateChild as T);
        }

        // Methods
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return (resource as T);
        }

        // Methods
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
    }
}
