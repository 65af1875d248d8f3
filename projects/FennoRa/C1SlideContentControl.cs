/*
 * Slides the new content in from one side of the control whenever Content is replaced while the
 * control is loaded. A fresh TranslateTransform is animated from a full width or height away back
 * to zero over SlideDuration. The old content is swapped out at once and gets no animation of its
 * own. Clipping hides the part of the new content that is still outside the control's bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa
{
    /// <summary>
    /// A content control whose new content slides in from the side when the content changes.
    /// </summary>
    public class C1SlideContentControl : ContentControl
    {
        /// <summary>
        /// The default, Left, makes the new content start one full width to the right and move left
        /// into place.
        /// </summary>
        public static readonly DependencyProperty SlideDirectionProperty = DependencyProperty.Register("SlideDirection", typeof(C1ExpandDirection), typeof(C1SlideContentControl), new PropertyMetadata(C1ExpandDirection.Left));
        public static readonly DependencyProperty SlideDurationProperty = DependencyProperty.Register("SlideDuration", typeof(Duration), typeof(C1SlideContentControl), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(250))));

        public C1SlideContentControl()
        {
            // Clipping keeps the content from drawing outside the control while it is still
            // offset.
            ClipToBounds = true;
        }

        /// <summary>
        /// Gets or sets the direction in which the new content moves.
        /// </summary>
        public C1ExpandDirection SlideDirection
        {
            get { return (C1ExpandDirection)GetValue(SlideDirectionProperty); }
            set { SetValue(SlideDirectionProperty, value); }
        }

        public Duration SlideDuration
        {
            get { return (Duration)GetValue(SlideDurationProperty); }
            set { SetValue(SlideDurationProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // No slide happens for the first content (when the old content is null) or before the
            // control is loaded, when its size may not be known yet.
            if (oldContent == null || !IsLoaded)
            {
                return;
            }
            var translate = new TranslateTransform();
            // A new transform replaces any RenderTransform already set on the control each time
            // the content changes.
            RenderTransform = translate;
            switch (SlideDirection)
            {
                case C1ExpandDirection.Left:
                    translate.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(ActualWidth, 0, SlideDuration));
                    break;
                case C1ExpandDirection.Right:
                    translate.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation(-ActualWidth, 0, SlideDuration));
                    break;
                case C1ExpandDirection.Up:
                    translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(ActualHeight, 0, SlideDuration));
                    break;
                // Down and any value other than Left, Right or Up slide in from above. For
                // example, with a height of 300, Y runs from -300 to 0.
                default:
                    translate.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(-ActualHeight, 0, SlideDuration));
                    break;
            }
        }
    }
}
