/*
 * Serves as the container C1LoopingList creates for each item, tracking an IsVisible flag and
 * moving its template between the Visible and Collapsed visual states. Property changes switch
 * states with transitions, while Loaded and OnApplyTemplate apply the current state without them.
 */
using System.Windows;
using System.Windows.Controls;

namespace C1.Phone
{
    [global::System.Windows.TemplateVisualStateAttribute(Name = "Collapsed", GroupName = "VisibilityStates")]
    [global::System.Windows.TemplateVisualStateAttribute(Name = "Visible", GroupName = "VisibilityStates")]
    public class C1LoopingListItem : ListBoxItem
    {
        /// <summary>
        /// Set when C1LoopingList prepares this container and cleared when it clears it.
        /// </summary>
        internal bool IsPrepared { get;set;}

        /// <summary>
        /// Field copy of IsVisible, updated by the change callback before the visual state is
        /// switched.
        /// </summary>
        internal bool _isVisible;
        public bool IsVisible
        {
            get
            {
                return (bool)base.GetValue(IsVisibleProperty);
            }
            set
            {
                base.SetValue(IsVisibleProperty, value);
            }
        }
        public static readonly DependencyProperty IsVisibleProperty =
          DependencyProperty.Register("IsVisible", typeof(bool), typeof(C1LoopingListItem), new PropertyMetadata(false, new PropertyChangedCallback(OnIsVisiblePropertyChanged)));
        /// <summary>
        /// The field is updated first, then the state is switched with transitions, since the
        /// template already exists when the value changes.
        /// </summary>
        private static void OnIsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1LoopingListItem c1LoopingListItem = d as C1LoopingListItem;
            bool oldValue = (bool)e.OldValue;
            c1LoopingListItem.OnIsVisibleChanged(oldValue);
            c1LoopingListItem.ChangeVisualStateVisibility(true);
        }

        private void OnIsVisibleChanged(bool oldValue)
        {
            this._isVisible = this.IsVisible;
        }

        protected void ChangeVisualStateVisibility(bool useTransitions)
        {
            // false maps to Collapsed and true to Visible, so exactly one of the two branches
            // runs.
            if (!this.IsVisible)
            {
                VisualStateHelper.GoToState(this, "Collapsed", useTransitions);
            }
            if (this.IsVisible)
            {
                VisualStateHelper.GoToState(this, "Visible", useTransitions);
            }
        }

        public C1LoopingListItem()
        {
            this.DefaultStyleKey = typeof(C1LoopingListItem);
            // Both Loaded and template application reapply the state without transitions, so the
            // initial look matches IsVisible whichever of the two happens last.
            this.Loaded += delegate(object sender, RoutedEventArgs e)
            {
                this.ChangeVisualStateVisibility(false);
            };
        }

        internal bool _isLoaded;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._isLoaded = true;
            this.ChangeVisualStateVisibility(false);
        }
    }
}
