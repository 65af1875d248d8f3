using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Represents a selectable item in a <see cref="C1ListViewer"/>.
    /// </summary>
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Preview", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "Full", GroupName = "PreviewStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]    
    public class C1ListViewerItem : ContentControl
    {
        internal bool _isLoaded = false;

        internal bool IsPrepared { get; set; }

        /// <summary>
        /// Changes the current State visual presentation based on the State property.
        /// </summary>
        /// <param name="useTransitions">
        /// true to use State transitions; otherwise, false.
        /// </param>
        protected void ChangeVisualStatePreview(bool useTransitions)
        {
            // State is compared against Full and Preview only. Any other value leaves the
            // PreviewStates group where it was.
            if (State == C1ListBoxItemState.Full)
            {
                VisualStateHelper.GoToState(this, "Full", useTransitions);
            }
            if (State == C1ListBoxItemState.Preview)
            {
                VisualStateHelper.GoToState(this, "Preview", useTransitions);
            }
        }

        /// <summary>
        /// Changes the current common visual presentation based on the IsEnabled property.        
        /// </summary>
        /// <param name="useTransitions">
        /// true to use State transitions; otherwise, false.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (IsEnabled == false)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }

            if (IsEnabled == true)
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Gets or sets whether the item shows its preview or its full content.
        /// </summary>
        public C1ListBoxItemState State
        {
            get { return (C1ListBoxItemState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// Identifies the State dependency property.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            "State",
            typeof(C1ListBoxItemState),
            typeof(C1ListViewerItem),
            new PropertyMetadata(C1ListBoxItemState.Full, OnStatePropertyChanged));

        /// <summary>
        /// StateProperty PropertyChangedEventHandler.
        /// </summary>
        /// <param name="d">
        /// DependencyObject.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        private static void OnStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewerItem = d as C1ListViewerItem;
            // Transitions are used here because a change of State after loading is a user-visible
            // switch between preview and full content.
            viewerItem.ChangeVisualStatePreview(true);
        }

        /// <summary>
        /// Gets or sets the content to display for item preview.
        /// </summary>
        public object PreviewContent
        {
            get { return GetValue(PreviewContentProperty); }
            set { SetValue(PreviewContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate used to display the preview content of the item.
        /// </summary>
        public DataTemplate PreviewContentTemplate
        {
            get { return (DataTemplate)GetValue(PreviewContentTemplateProperty); }
            set { SetValue(PreviewContentTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the PreviewContent dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewContentProperty =
            DependencyProperty.Register(
                "PreviewContent",
                typeof(object),
                typeof(C1ListViewerItem),
                null);

        /// <summary>
        /// Identifies the PreviewContentTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewContentTemplateProperty =
            DependencyProperty.Register(
                "PreviewContentTemplate",
                typeof(DataTemplate),
                typeof(C1ListViewerItem),
                null);

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ListViewerItem"/> class.
        /// </summary>
        public C1ListViewerItem()
        {
            // Points the control at its default style, which supplies the template that defines
            // the CommonStates and PreviewStates visual states.
            DefaultStyleKey = typeof(C1ListViewerItem);

            // Runs when the item enters the tree. Both groups are applied without transitions, so
            // the first look appears at once instead of animating from the template's defaults.
            Loaded += (s, e) =>
                {
                    ChangeVisualStatePreview(false);
                    ChangeVisualStateCommon(false);
                };

            // Only the CommonStates group depends on IsEnabled, so the preview group is left alone
            // when the enabled flag changes.
            IsEnabledChanged += (s, a) =>
                {
                    ChangeVisualStateCommon(true);
                };
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="C1ListViewerItem"/> when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Set here, when the template is applied, not in the Loaded handler, so it marks that
            // template parts exist rather than that the item is in the visual tree.
            _isLoaded = true;

            // State and IsEnabled may have changed before the template existed, and those changes
            // found no visual states to move to. Both groups are reapplied here without
            // transitions.
            ChangeVisualStatePreview(false);
            ChangeVisualStateCommon(false);
        }
    }
}
