using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Shell;

namespace C1.Phone
{
    /// <summary>
    /// The C1Popup control displays a Popup window in way consistent with the Silverlight
    /// Toolkit and Silverlight web applications.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Content")]
    public partial class C1Popup : Control
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen",
            typeof(bool), typeof(C1Popup), new PropertyMetadata(false, OnIsOpenPropertyChanged));
        /// <summary>
        /// Gets or sets a value indicating whether the Popup window is visible.
        /// </summary>
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Occurs when a IsOpen property changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsOpenChanged;

        /// <summary>
        /// Runs on every change of IsOpen, whether from the setter, a binding or the back key. The
        /// open or close work starts first, and IsOpenChanged is raised afterwards only while
        /// _throwIsOpenChanged is set.
        /// </summary>
        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1Popup;
            var oldValue = (bool)e.OldValue;
            owner.OnIsOpenChanged(oldValue);
            var throwIsOpenChanged = owner._throwIsOpenChanged;
            // With animation on, subscribers hear of the change while the popup is still flipping,
            // before it is shown or removed.
            if (owner.IsOpenChanged != null && throwIsOpenChanged)
            {
                owner.IsOpenChanged(owner, new PropertyChangedEventArgs<bool> { OldValue = (bool)e.OldValue, NewValue = (bool)e.NewValue });
            }
        }

        /// <summary>
        /// Both hide flags default to true, so the tray and application bar are hidden unless a
        /// caller opts out. Close reads the flag again, so changing it while open decides whether
        /// the saved state is restored.
        /// </summary>
        public static readonly DependencyProperty HideTrayBarWhenOpenProperty = DependencyProperty.Register("HideTrayBarWhenOpen",
            typeof(bool), typeof(C1Popup), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether tray bar is visible when popup appear.
        /// </summary>
        public bool HideTrayBarWhenOpen
        {
            get { return (bool)GetValue(HideTrayBarWhenOpenProperty); }
            set { SetValue(HideTrayBarWhenOpenProperty, value); }
        }

        public static readonly DependencyProperty HideApplicationBarWhenOpenProperty = DependencyProperty.Register("HideApplicationBarWhenOpen",
            typeof(bool), typeof(C1Popup), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether application bar is visible when popup appear.
        /// </summary>
        public bool HideApplicationBarWhenOpen
        {
            get { return (bool)GetValue(HideApplicationBarWhenOpenProperty); }
            set { SetValue(HideApplicationBarWhenOpenProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content",
            typeof(object), typeof(C1Popup), null);

        /// <summary>
        /// Gets or sets the content of the Popup.
        /// </summary>
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate",
            typeof(DataTemplate), typeof(C1Popup), null);

        /// <summary>
        /// Gets or sets the DataTemplate used to display ContentProperty value.
        /// </summary>
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        /// <summary>
        /// This flag is read at each open and close, so it can change between them. Changing it
        /// replaces the projection, which resets any partial rotation.
        /// </summary>
        public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.Register("IsAnimationEnabled",
            typeof(bool), typeof(C1Popup), new PropertyMetadata(true, OnIsAnimationEnabledPropertyChanged));

        /// <summary>
        /// Gets or sets the value of IsAnimationEnabled.
        /// </summary>
        public bool IsAnimationEnabled
        {
            get { return (bool)GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }

        private static void OnIsAnimationEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = d as C1Popup;
            var oldValue = (bool)e.OldValue;
            owner.OnIsAnimationEnabledChanged(oldValue);
        }

        /// <summary>
        /// Initializes a new instance of the C1Popup class.
        /// </summary>
        public C1Popup()
        {
            // SetCustomDefaultValues must run here because property callbacks and the Unloaded
            // handler use the popup and storyboards it builds.
            this.DefaultStyleKey = typeof(C1Popup);
            SetCustomDefaultValues();
        }
    }
}
