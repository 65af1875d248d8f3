/*
 * Implements one tile of the tile view control, which can be tiled, maximized or minimized. The
 * TiledState dependency property drives the item. When it changes, the item updates the owning
 * C1TileView's MaximizedItem, chooses the content and template for its inner presenter, asks the
 * tile view's panel to measure again and moves to the matching visual state. OnApplyTemplate finds
 * the presenter, state button and header parts and hooks them up. A click on the state button or a
 * double tap on the header switches between Maximized and Tiled. The TileView field is set outside
 * this class and links the item to its owner; state changes leave the owner untouched while that
 * field is null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.TileView
{
    /// <summary>
    /// Represents a tile displayed in the <b>C1TileView</b> control.
    /// </summary>
    [TemplatePart(Name = PresenterElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = StateButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = HeaderElementName, Type = typeof(FrameworkElement))]
    [TemplateVisualState(Name = "Tiled", GroupName = "TiledStates")]
    [TemplateVisualState(Name = "Maximized", GroupName = "TiledStates")]
    [TemplateVisualState(Name = "Minimized", GroupName = "TiledStates")]
    public class C1TileViewItem : C1HeaderedContentControl
    {
        #region ** fields

        /// <summary>
        /// Presenter element name in the <see cref="VisualTreeHelper"/> component.
        /// </summary>
        internal const string PresenterElementName = "Presenter";
        /// <summary>
        /// Button element name in the <see cref="VisualTreeHelper"/> component.
        /// </summary>
        internal const string StateButtonElementName = "StateButton";
        /// <summary>
        /// Header element name in the <see cref="VisualTreeHelper"/> component
        /// </summary>
        internal const string HeaderElementName = "Header";

        // automation peer
        private AutomationPeer _peer;

        /// <summary>
        /// Starts null; TryReCaptureMouse copies the tile view's GrabbedLastRect into it when this
        /// item is the one being grabbed.
        /// </summary>
        internal Rect? LastFinalRect;
        internal double Offset;

        internal bool isPrepared;
        /// <summary>
        /// Created only when the template supplies a header part. TryReCaptureMouse treats a null
        /// value as "no header hooked up" and does nothing.
        /// </summary>
        internal C1TapHelper headerTapHelper;

        /// <summary>
        /// Owning tile view. Every method here that uses it checks for null first, so a detached
        /// item can still change state visually.
        /// </summary>
        internal C1TileView TileView;
        /// <summary>
        /// Set to true as soon as a template is applied, and back to false if any template part
        /// check reported an error.
        /// </summary>
        internal bool _isLoaded;

        /// <summary>
        /// Template parts, null until OnApplyTemplate runs. The presenter is required, while the
        /// state button and header are optional and are hooked up only when found.
        /// </summary>
        internal ContentPresenter _elementPresenter;
        internal ButtonBase _elementStateButton;
        internal FrameworkElement _elementHeader;
        #endregion

        #region ** AutomationPeer

        /// <summary>
        /// Returns class-specific System.Windows.Automation.Peers.AutomationPeer subclass 
        /// to use for the <see cref="C1TileViewItem"/>
        /// </summary>
        /// <returns>The class-specific subclass of System.Windows.Automation.Peers.AutomationPeer.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The peer is cached, so later calls return the same instance. If the factory returns
            // null, it is asked again on the next call.
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1TileViewItem));
            }

            // Falls back to the base control's peer when the factory produced none.
            return _peer ?? base.OnCreateAutomationPeer();
        }
        #endregion

        #region ** hook-up
        private void SetCustomDefaultValues()
        {
            // Binds HeaderFontFamily to this item's own FontFamily, so the header follows the
            // item's font unless the binding is replaced.
            Binding binding = new Binding("FontFamily");
            binding.Source = this;
            this.SetBinding(HeaderFontFamilyProperty, binding);
        }

        private void InitializeStateButtonPart()
        {
            // Switches between two states: Maximized goes to Tiled, and both Tiled and Minimized
            // go to Maximized. A minimized tile clicked once therefore becomes maximized, not
            // tiled.
            _elementStateButton.Click += (s, e) =>
            {
                if (this.TiledState == TiledState.Maximized)
                    this.TiledState = TiledState.Tiled;
                else
                    this.TiledState = TiledState.Maximized;
            };
        }

        private void InitializeHeaderPart()
        {
            headerTapHelper = new C1TapHelper(_elementHeader, false);
            // The same toggle as the state button, started by a double tap on the header part.
            headerTapHelper.DoubleTapped += (s, e) =>
            {
                if (this.TiledState == TiledState.Maximized)
                    this.TiledState = TiledState.Tiled;
                else
                    this.TiledState = TiledState.Maximized;
            };
        }
        #endregion //hook-up

        /// <summary>
        /// Acts only when the header was hooked up and the item belongs to a tile view.
        /// </summary>
        internal void TryReCaptureMouse()
        {
            if (headerTapHelper == null)
                return;

            if (this.TileView == null)
                return;

            // When this item's index matches the tile view's grabbed index, the tile view's mouse
            // capture is released and the grabbed rectangle is kept in LastFinalRect.
            if (this.TileView.GrabbedIndex == this.TileView.IndexFromTileViewItem(this))
            {
                this.TileView.ReleaseMouseCapture();
                LastFinalRect = this.TileView.GrabbedLastRect;
            }
        }

        private IList GetListForUpdate()
        {
            IList lst = null;
            if (!this.TileView.UpdateSourceCollection)
            {
                lst = null;
            }
            else if (this.TileView.ItemsSource == null)
            {
                lst = this.TileView.Items;
            }
            else
            {
                lst = this.TileView.ItemsSource as IList;
                if (lst != null)
                {
                    if (!(lst is INotifyCollectionChanged))
                        lst = null;
                    else if (lst.IsFixedSize)
                        lst = null;
                    else if (lst.IsReadOnly)
                        lst = null;
                }
            }
            return lst;
        }

        #region ** events
        /// <summary>
        /// Runs only after a template applied without errors, so the presenter part is present by
        /// then.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            UpdatePresenter();
        }

        /// <summary>
        /// Picks what the presenter shows for the current state. Tiled always uses Content and
        /// ContentTemplate. Maximized and Minimized use their own content and template and fall
        /// back separately to Content and ContentTemplate when the state-specific one is null. For
        /// example, a maximized item with ContentMaximized null and ContentTemplateMaximized set
        /// shows Content rendered with the maximized template.
        /// </summary>
        internal void UpdatePresenter()
        {
            // Does nothing before the template is applied. OnAfterApplyTemplate calls it again
            // once the presenter exists.
            if (_elementPresenter == null)
                return;

            object content = null;
            DataTemplate contentTemplate = null;

            switch (this.TiledState)
            {
                case TiledState.Tiled:
                    content = this.Content;
                    contentTemplate = ContentTemplate;
                    break;
                case TiledState.Maximized:
                    content = ContentMaximized ?? this.Content;
                    contentTemplate = ContentTemplateMaximized ?? ContentTemplate;
                    break;
                case TiledState.Minimized:
                    content = ContentMinimized ?? this.Content;
                    contentTemplate = ContentTemplateMinimized ?? ContentTemplate;
                    break;
            }

            // Each presenter property is written only when the reference differs, so an unchanged
            // choice leaves the presenter as it is.
            if (_elementPresenter.Content != content)
                _elementPresenter.Content = content;
            if (_elementPresenter.ContentTemplate != contentTemplate)
                _elementPresenter.ContentTemplate = contentTemplate;
        }

        private void OnHeaderChanged(object oldValue)
        {
        }

        /// <summary>
        /// Keeps the owner's MaximizedItem in step with this item's state, then refreshes the
        /// presenter and layout.
        /// </summary>
        private void OnTiledStateChanged(object oldValue)
        {
            if (this.TileView == null)
                return;

            // Maps this container back to its data item. The method stops unless that item is in
            // the tile view's Items, and in that case the presenter is not refreshed either.
            object item = this.TileView.ItemContainerGenerator.ItemFromContainer(this);
            if (!this.TileView.Items.Contains(item))
                return;

            switch (this.TiledState)
            {
                case TiledState.Tiled:
                    // Any item returning to Tiled clears MaximizedItem, even if another item was
                    // the maximized one.
                    this.TileView.MaximizedItem = null;
                    break;
                case TiledState.Maximized:
                    // Makes this item the maximized one by replacing whatever item was there
                    // before.
                    this.TileView.MaximizedItem = item;
                    break;
                case TiledState.Minimized:
                    // Minimizing clears MaximizedItem only when this item was the maximized one or
                    // none was set. A different maximized item stays.
                    if (this.TileView.MaximizedItem == item || this.TileView.MaximizedItem == null)
                        this.TileView.MaximizedItem = null;
                    break;
            }

            // The presenter is updated before the panel measures again, so the new layout is
            // measured with the content for the new state.
            UpdatePresenter();
            if (this.TileView.Panel != null)
                this.TileView.Panel.InvalidateMeasure();
        }
        
        /// <summary>
        /// Each content or template change below only calls UpdatePresenter. A change that does not
        /// affect the current state leaves the presenter with the same choice.
        /// </summary>
        private void OnContentMaximizedChanged(object oldValue)
        {
            UpdatePresenter();
        }

        private void OnContentMinimizedChanged(object oldValue)
        {
            UpdatePresenter();
        }

        private void OnContentTemplateMaximizedChanged(DataTemplate oldValue)
        {
            UpdatePresenter();
        }

        private void OnContentTemplateMinimizedChanged(DataTemplate oldValue)
        {
            UpdatePresenter();
        }
        #endregion

        #region ** properties
        /// <summary>
        /// Get or set the <see cref="C1DataTemplateSelector"/> to use for header templates.
        /// </summary>
        public C1DataTemplateSelector HeaderTemplateSelector
        {
            get
            {
                return ((C1DataTemplateSelector)(base.GetValue(HeaderTemplateSelectorProperty)));
            }
            set
            {
                base.SetValue(HeaderTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Get or set the <see cref="C1DataTemplateSelector"/> to use for content templates.
        /// </summary>
        public C1DataTemplateSelector ContentTemplateSelector
        {
            get
            {
                return ((C1DataTemplateSelector)(base.GetValue(ContentTemplateSelectorProperty)));
            }
            set
            {
                base.SetValue(ContentTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Get or set the <see cref="C1DataTemplateSelector"/> to use for content templates.
        /// </summary>
        public C1DataTemplateSelector ContentTemplateMaximizedSelector
        {
            get
            {
                return ((C1DataTemplateSelector)(base.GetValue(ContentTemplateMaximizedSelectorProperty)));
            }
            set
            {
                base.SetValue(ContentTemplateMaximizedSelectorProperty, value);
            }
        }

        /// <summary>
        /// Get or set the <see cref="C1DataTemplateSelector"/> to use for content templates.
        /// </summary>
        public C1DataTemplateSelector ContentTemplateMinimizedSelector
        {
            get
            {
                return ((C1DataTemplateSelector)(base.GetValue(ContentTemplateMinimizedSelectorProperty)));
            }
            set
            {
                base.SetValue(ContentTemplateMinimizedSelectorProperty, value);
            }
        }

        /// <summary>
        /// Change to the corresponding visual state in the tiled state.
        /// </summary>
        /// <param name="useTransitions">
        /// Indicates if transitions must be used.
        /// </param>
        protected void ChangeVisualStateTiled(bool useTransitions)
        {
            // The three checks cover the three TiledState values, and at most one matches, so at
            // most one GoToState call happens.
            if (TiledState == TiledState.Minimized)
                VisualStateHelper.GoToState(this, "Minimized", useTransitions);

            if (TiledState == TiledState.Maximized)
                VisualStateHelper.GoToState(this, "Maximized", useTransitions);

            if (TiledState == TiledState.Tiled)
                VisualStateHelper.GoToState(this, "Tiled", useTransitions);
        }

        /// <summary>
        /// Gets or sets whether the <see cref="C1TileViewItem"/> is tiled, maximized or minimized.
        /// </summary>
        public TiledState TiledState
        {
            get
            {
                return ((TiledState)(base.GetValue(TiledStateProperty)));
            }
            set
            {
                base.SetValue(TiledStateProperty, value);
            }
        }

        private static void OnTiledStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Owner and presenter updates run first, then the visual state change, which is
            // animated because the change comes at run time. The visual state still changes when
            // OnTiledStateChanged returns early.
            C1TileViewItem @this = d as C1TileViewItem;
            @this.OnTiledStateChanged((TiledState)e.OldValue);
            @this.ChangeVisualStateTiled(true);
        }

        /// <summary>
        /// Gets or sets the content of the maximized <see cref="C1TileViewItem"/> .
        /// </summary>
        [TypeConverter(typeof(StringToObjectConverter))]
        public object ContentMaximized
        {
            get
            {
                return base.GetValue(ContentMaximizedProperty);
            }
            set
            {
                base.SetValue(ContentMaximizedProperty, value);
            }
        }

        private static void OnContentMaximizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileViewItem @this = d as C1TileViewItem;
            @this.OnContentMaximizedChanged(e.OldValue);
        }

        /// <summary>
        /// Gets or sets the content of the minimized <see cref="C1TileViewItem"/> .
        /// </summary>
        [TypeConverter(typeof(StringToObjectConverter))]
        public object ContentMinimized
        {
            get
            {
                return base.GetValue(ContentMinimizedProperty);
            }
            set
            {
                base.SetValue(ContentMinimizedProperty, value);
            }
        }
        
        private static void OnContentMinimizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileViewItem @this = d as C1TileViewItem;
            @this.OnContentMinimizedChanged(e.OldValue);
        }

        /// <summary>
        /// Gets or sets the DataTemplate for the content of the maximized <see cref="C1TileViewItem"/> .
        /// </summary>
        public DataTemplate ContentTemplateMaximized
        {
            get
            {
                return ((DataTemplate)(base.GetValue(ContentTemplateMaximizedProperty)));
            }
            set
            {
                base.SetValue(ContentTemplateMaximizedProperty, value);
            }
        }

        private static void OnContentTemplateMaximizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileViewItem @this = d as C1TileViewItem;
            @this.OnContentTemplateMaximizedChanged((DataTemplate)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the DataTemplate for the content of the minimized <see cref="C1TileViewItem"/> .
        /// </summary>
        public DataTemplate ContentTemplateMinimized
        {
            get
            {
                return ((DataTemplate)(base.GetValue(ContentTemplateMinimizedProperty)));
            }
            set
            {
                base.SetValue(ContentTemplateMinimizedProperty, value);
            }
        }

        private static void OnContentTemplateMinimizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1TileViewItem @this = d as C1TileViewItem;
            @this.OnContentTemplateMinimizedChanged((DataTemplate)e.OldValue);
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/> for paint the visible element when the mouse is over the element.
        /// </summary>
        public Brush MouseOverBrush
        {
            get
            {
                return ((Brush)(base.GetValue(MouseOverBrushProperty)));
            }
            set
            {
                base.SetValue(MouseOverBrushProperty, value);
            }
        }

        /// <summary>
        /// Get or set the <see cref="Brush"/> for paint the visible element when the mouse is pressed down on the element.
        /// </summary>
        public Brush PressedBrush
        {
            get
            {
                return ((Brush)(base.GetValue(PressedBrushProperty)));
            }
            set
            {
                base.SetValue(PressedBrushProperty, value);
            }
        }

        /// <summary>
        /// Get or set the <see cref="Brush"/> for paint the visible element when the element has the focus.
        /// </summary>
        public Brush FocusBrush
        {
            get
            {
                return ((Brush)(base.GetValue(FocusBrushProperty)));
            }
            set
            {
                base.SetValue(FocusBrushProperty, value);
            }
        }
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1TileViewItem"/> class.
        /// </summary>
        public C1TileViewItem()
        {
            // Makes the control look up its default style under this type.
            base.DefaultStyleKey = typeof(C1TileViewItem);
            // On Loaded the current state is applied without transitions, so an item created as
            // Maximized or Minimized shows that state at once instead of animating into it.
            this.Loaded += (s, e) =>
            {
                ChangeVisualStateTiled(false);
            };
            // Runs from the constructor, so the header font binding exists before any template or
            // style is applied.
            SetCustomDefaultValues();
        }
        #endregion

        /// <summary>
        /// See <see cref="FrameworkElement.OnApplyTemplate"/>.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects messages from each part lookup. Any non-empty text afterwards means the
            // template failed.
            string templateErrors = string.Empty;

            // Retrieve parts
            base.OnApplyTemplate();

            // Set before the part checks. The error branch below resets it.
            _isLoaded = true;

            // The presenter is the only required part. Passing true makes a missing or wrongly
            // typed presenter add to templateErrors.
            _elementPresenter = GetTemplateChild<ContentPresenter>(PresenterElementName, true, ref templateErrors);

            // The optional parts are hooked up only when found. Without them the item can still
            // change state through TiledState.
            _elementStateButton = GetTemplateChild<ButtonBase>(StateButtonElementName, false, ref templateErrors);
            if (_elementStateButton != null)
                InitializeStateButtonPart();

            _elementHeader = GetTemplateChild<FrameworkElement>(HeaderElementName, false, ref templateErrors);
            if (_elementHeader != null)
                InitializeHeaderPart();

            // Verify template
            if (!string.IsNullOrEmpty(templateErrors))
            {
                // When the template has errors, the method returns quietly if no template is set,
                // and throws only outside design mode. In a designer the item stays unloaded with
                // no exception.
                _isLoaded = false;
                if (this.Template == null) return;
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Template cannot be applied to C1TileViewItem.\nDetails: {0}", templateErrors));
                }
            }
            else
            {
                // A successful template first takes the current visual state without transitions,
                // then loads the presenter with the content for that state.
                ChangeVisualStateTiled(false);
                this.OnAfterApplyTemplate();
            }
        }

        #region ** utils

        /// <summary>
        /// Looks up a named template child and passes it to the verification helper along with the
        /// shared error text. It returns null when the child is missing or is not of type T.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = base.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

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

        #endregion

        /// <summary>
        /// Identifies the <see cref="C1TileViewItem.HeaderTemplateSelector" />
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateSelectorProperty =
            DependencyProperty.Register("HeaderTemplateSelector", typeof(C1DataTemplateSelector), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="C1TileViewItem.ContentTemplateSelector" />
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register("ContentTemplateSelector", typeof(C1DataTemplateSelector), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="C1TileViewItem.ContentTemplateMaximizedSelector" />
        /// </summary>
        public static readonly DependencyProperty ContentTemplateMaximizedSelectorProperty =
            DependencyProperty.Register("ContentTemplateMaximizedSelector", typeof(C1DataTemplateSelector), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="C1TileViewItem.ContentTemplateMinimizedSelector" />
        /// </summary>
        public static readonly DependencyProperty ContentTemplateMinimizedSelectorProperty =
            DependencyProperty.Register("ContentTemplateMinimizedSelector", typeof(C1DataTemplateSelector), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="TiledState" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty TiledStateProperty =
            DependencyProperty.Register("TiledState", typeof(TiledState), typeof(C1TileViewItem), new PropertyMetadata(TiledState.Tiled, OnTiledStatePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ContentMaximized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMaximizedProperty =
            DependencyProperty.Register("ContentMaximized", typeof(object), typeof(C1TileViewItem), new PropertyMetadata(OnContentMaximizedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ContentMinimized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentMinimizedProperty =
            DependencyProperty.Register("ContentMinimized", typeof(object), typeof(C1TileViewItem), new PropertyMetadata(string.Empty, OnContentMinimizedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ContentTemplateMaximized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateMaximizedProperty =
            DependencyProperty.Register("ContentTemplateMaximized", typeof(DataTemplate), typeof(C1TileViewItem), new PropertyMetadata(OnContentTemplateMaximizedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ContentTemplateMinimized" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateMinimizedProperty =
            DependencyProperty.Register("ContentTemplateMinimized", typeof(DataTemplate), typeof(C1TileViewItem), new PropertyMetadata(OnContentTemplateMinimizedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MouseOverBrush" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="PressedBrush" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1TileViewItem), null);

        /// <summary>
        /// Identifies the <see cref="FocusBrush" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1TileViewItem), null);
    }
}
