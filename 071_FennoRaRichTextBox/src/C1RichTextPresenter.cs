/*
 * Control that hosts a C1RichTextPresenterSource: it hands the source the size to measure in, asks
 * it to paint into the templated Canvas named "Content", and keeps the source's Instance pointing
 * at itself. On each LayoutUpdated it works out the presenter's visible region by intersecting the
 * clips of all its ancestors, widens that region to the owning rich text box's viewport, and
 * schedules a repaint only when the region changes. Painting happens only after OnApplyTemplate
 * has found the Content canvas.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// The template must supply a Canvas named Content; when the check reports a problem,
    /// OnApplyTemplate throws unless there is no template or the control is in design mode.
    /// </summary>
    [TemplatePart(Name = "Content", Type = typeof(Canvas))]
    public class C1RichTextPresenter : Control
    {
        #region ** fields

        internal const string ContentElementName = "Content";

        /// <summary>
        /// Visible area of the presenter in its own coordinates, last computed by OnLayoutUpdated
        /// and passed to Source.Paint.
        /// </summary>
        private Rect _clip;
        /// <summary>
        /// True once OnApplyTemplate has found every required part, false if any were reported
        /// missing.
        /// </summary>
        internal bool _isLoaded;
        internal Canvas _elementContent;

        #endregion

        #region ** initialization

        /// <summary>
        /// Set Default value except DependencyPropertyIntializer.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // The presenter never takes keyboard focus; layout updates drive the clip tracking and
            // repaint scheduling.
            IsTabStop = false;
            LayoutUpdated += new EventHandler(OnLayoutUpdated);
        }

        #endregion

        #region ** interface

        internal Rect Clip
        {
            get { return _clip; }
        }

        #endregion

        #region ** event handlers

        private void OnSourceChanged(C1RichTextPresenterSource old)
        {
            // The old source is detached only if it still points at this presenter, so a source
            // already claimed by another presenter keeps its link.
            if (old != null && old.Instance == this)
            {
                old.Instance = null;
            }
            if (Source != null)
            {
                Source.Instance = this;
            }
            InvalidateMeasure();
        }

        #endregion

        #region ** measurment and arrange

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Source != null)
            {
                // With unlimited width and wrapping on, the width of the nearest ScrollPresenter
                // ancestor is used instead, so the text wraps to the visible width; without
                // wrapping the infinite width is kept.
                if (availableSize.Width == double.PositiveInfinity)
                {
                    ScrollPresenter presenter = this.GetAllParents().OfType<ScrollPresenter>().FirstOrDefault();
                    if (presenter != null && presenter.TextWrapping == TextWrapping.Wrap)
                    {
                        availableSize.Width = presenter.AvailableWidth;
                    }
                }
                return Source.Measure(availableSize);
            }
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Source != null && _elementContent != null)
            {
                // When the presenter is outside the visual tree or in a closed popup, the stored
                // clip is not used and everything is painted with an infinite clip.
                Rect clip = IsInVisualTree() ? _clip : new Rect(0, 0, double.PositiveInfinity, double.PositiveInfinity);
                Source.Paint(clip, _elementContent);
            }
            return base.ArrangeOverride(finalSize);
        }

        private void OnLayoutUpdated(object sender, EventArgs args)
        {
            if (Source != null)
            {
                if (IsInVisualTree())
                {
                    Rect clip = new Rect(0, 0, double.PositiveInfinity, double.PositiveInfinity);
                    clip = GetAccumulatedClip(this);
                    // A visible clip is widened to the rich text box's viewport, so the text still shows when the box is in a Canvas and placed under another element
                    if(clip.Height > 0 && clip.Width>0)
                    {
                        C1RichTextBox rtb = this.GetAllParents().OfType<C1RichTextBox>().FirstOrDefault();
                        if (rtb != null)
                        {
                            clip = new Rect(Math.Min(clip.X, rtb.HorizontalOffset),
                                                            Math.Min(clip.Y, rtb.VerticalOffset),
                                                            Math.Max(clip.Width, rtb.ViewportWidth),
                                                            Math.Max(clip.Height, rtb.ViewportHeight));
                        }
                    }
                    // Only a changed clip triggers a repaint, so repeated layout passes with the
                    // same visible area cost just the clip computation.
                    if (clip != _clip)
                    {
                        _clip = clip;
                        Source.SchedulePaint();
                    }
                }
                // The source is told about every layout pass, including those where the presenter
                // is outside the visual tree.
                Source.LayoutUpdated();
            }
        }

        private bool IsInVisualTree()
        {
            // Connected when the topmost ancestor is the root visual, or is the child of a Popup
            // that is currently open.
            FrameworkElement topLevelElement = this.GetAllParents().LastOrDefault();
            return topLevelElement == PlatformIndependent.C1GetRootVisual(this) ||
                (topLevelElement != null && topLevelElement.Parent is Popup && (topLevelElement.Parent as Popup).IsOpen);
        }

        private static Rect GetAccumulatedClip(FrameworkElement element)
        {
            // Starts from the root visual's full size; the loop then walks from the root down to
            // element, carrying the rectangle into each element's coordinate space before
            // narrowing it.
            var accumClip = new Rect(0, 0,
                ((FrameworkElement)PlatformIndependent.C1GetRootVisual(element)).ActualWidth,
                ((FrameworkElement)PlatformIndependent.C1GetRootVisual(element)).ActualHeight);

            // Intersects accumClip with clip in place and clamps to zero size when they do not
            // overlap; e.g. (0,0,100,100) with (50,20,100,30) gives (50,20,50,30).
            Action<Rect> accumulateClip = clip =>
            {
                var r = Math.Min(accumClip.Right, clip.Right);
                var b = Math.Min(accumClip.Bottom, clip.Bottom);
                accumClip.X = Math.Max(accumClip.X, clip.X);
                accumClip.Y = Math.Max(accumClip.Y, clip.Y);
                accumClip.Width = Math.Max(r - accumClip.X, 0);
                accumClip.Height = Math.Max(b - accumClip.Y, 0);
            };

            FrameworkElement origin = null;
            foreach (var i in element.GetAllParents().Reverse().Concat(new FrameworkElement[] { element }))
            {
                if (origin != null)
                {
                    // Each step maps the rectangle from the previous ancestor's space into this
                    // one, so every clip is compared in the coordinates it belongs to.
                    accumClip = origin.TransformToVisual(i).TransformBounds(accumClip);
                }
                // A clip with empty bounds is ignored rather than shrinking the region to nothing.
                if (i.Clip != null && i.Clip.Bounds.Height > 0 && i.Clip.Bounds.Width > 0)
                {
                    accumulateClip(i.Clip.Bounds);
                }
                var geometry = LayoutInformation.GetLayoutClip(i);
                if (geometry != null)
                {
                    accumulateClip(geometry.Bounds);
                }
                origin = i;
            }
            
            // Both edges are clamped to [0, ActualWidth] or [0, ActualHeight] and the size is
            // their difference, so a region wholly outside gives zero size; e.g. X -20 and width
            // 70 on a 40-wide element give X 0 and width 40.
            return new Rect(
                Math.Max(0, Math.Min(element.ActualWidth, accumClip.X)),
                Math.Max(0, Math.Min(element.ActualHeight, accumClip.Y)),
                Math.Max(0, Math.Min(element.ActualWidth, accumClip.Width + accumClip.X)) - Math.Max(0, Math.Min(element.ActualWidth, accumClip.X)),
                Math.Max(0, Math.Min(element.ActualHeight, accumClip.Height + accumClip.Y)) - Math.Max(0, Math.Min(element.ActualHeight, accumClip.Y)));
        }

        #endregion

        #region ** dependency properties

        #region ** Source property

        public C1RichTextPresenterSource Source
        {
            get
            {
                return (C1RichTextPresenterSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
            "Source", typeof(C1RichTextPresenterSource), typeof(C1RichTextPresenter),
            new PropertyMetadata(OnSourcePropertyChanged));

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs on each Source change and forwards the old value so the previous source can be
            // detached.
            C1RichTextPresenter owner = d as C1RichTextPresenter;
            C1RichTextPresenterSource oldValue = (C1RichTextPresenterSource)e.OldValue;
            owner.OnSourceChanged(oldValue);
        }
        #endregion

        #endregion

        public C1RichTextPresenter()
        {
            this.DefaultStyleKey = typeof(C1RichTextPresenter);
            SetCustomDefaultValues();
        }

        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            _isLoaded = true;
            // The canvas is looked up as required; any problem is reported through errors rather
            // than by a null check here.
            _elementContent = GetTemplateChild<Canvas>(ContentElementName, true, ref errors);
            if (!string.IsNullOrEmpty(errors))
            {
                // The template is not treated as loaded; no exception is raised when there is no
                // template at all or when running in design mode.
                _isLoaded = false;

                if (base.Template == null)
                {
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1RichTextPresenter.\nDetails: {0}", errors));
                }
            }
        }

        #region ** static methods

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // The named part is checked against T and required by ApplyTemplateHelper, which
            // records problems in errors; the as-cast returns null when the part has another type.
            DependencyObject visual = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, visual, required, ref errors);
            return visual as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Applies the same check to an entry in root's resource dictionary instead of a
            // template part.
            object resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root, resourceName, required, ref errors);
        }

        #endregion
    }
}
