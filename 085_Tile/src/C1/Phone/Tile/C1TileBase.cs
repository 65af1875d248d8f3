using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
#if FENNORA
using GestureEventArgs = FennoRa.C1TappedEventArgs;
#else
using GestureEventArgs = C1.Phone.C1TappedEventArgs;
#endif

#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
    /// <summary>
    /// Represents the base class of the tile controls.
    /// </summary>
    [TemplatePart(Name = C1TileBase.HeaderPresenterElementName, Type = typeof(ContentPresenter))]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    public class C1TileBase : ContentControl
    {
        /// <summary>
        /// Must match the x:Name of the header ContentPresenter in the control template, or the
        /// header is never shown.
        /// </summary>
        internal const string HeaderPresenterElementName = "HeaderPresenter";

        /// <summary>
        /// Counter read by code outside this file; nothing here changes it.
        /// </summary>
        internal int _suspendCount;

        /// <summary>
        /// Remembers the enabled state the user wanted, so IsEnabled can be restored after a
        /// command that could not execute allows it again.
        /// </summary>
        private bool _isEnabled;

        /// <summary>
        /// True while IsEnabled is held false because the command cannot execute.
        /// </summary>
        private bool _isCommandDisabled;

        #region Ctor
        /// <summary>
        /// Constructor of <see cref="C1TileBase"/>.
        /// </summary>
        public C1TileBase()
        {
            // Starts true so a command that can execute before any template is applied enables the
            // tile.
            this._isEnabled = true;

            this.DefaultStyleKey = typeof(C1TileBase);

            // Registration with C1TileService follows the visual tree, so only loaded tiles are
            // animated.
            this.Loaded += (s, e) => this.OnLoaded();
            this.Unloaded += (s, e) => this.OnUnloaded();

            // listen for content template changes
            var binding = new Binding("ContentTemplate") { Source = this };
            // Silverlight 4 has no change callback for the inherited ContentTemplate, so a binding
            // to a private property stands in for one.
            this.SetBinding(ListenContentTemplateProperty, binding);

            // make 100% sure that tile is not focusable
            this.IsTabStop = false;
            // Setting IsEnabled here gives UpdateCanExecuteState a known starting value.
            this.IsEnabled = true;
#if FENNORA
            new C1TapHelper(this).Tapped += (s, e) => this.OnTap(e);
#else
            this.Gestures().Tapped += (s, e) => this.OnTap(e);
#endif
        }
        #endregion Ctor

        #region Command
        /// <summary>
        /// Gets or sets the command to be invoked when user taps tile.
        /// </summary>
        /// <remarks>
        /// <para><see cref="ICommand" />s automatically disable or enable the associated control depending upon whether
        /// the command can execute. If the Command is not set, the associated control is always enabled.
        /// If the command can not execute, the control is disabled.
        /// If the command can execute, the control becomes enabled. </para>
        /// <para>
        /// The command may implement <see cref="C1Command" /> to receive the tile as the command source.
        /// </para>
        /// </remarks>
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="Command"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(C1TileBase), new PropertyMetadata(null, new PropertyChangedCallback(OnCommandPropertyChanged)));

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1TileBase)d).OnCommandChanged(e);
        }

        /// <summary>
        /// Moves the CanExecuteChanged handler from the old command to the new one, then refreshes
        /// the enabled state at once rather than waiting for the first event.
        /// </summary>
        private void OnCommandChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                ((ICommand)e.OldValue).CanExecuteChanged -= C1Tile_CanExecuteChanged;
            }

            if (e.NewValue != null)
            {
                ((ICommand)e.NewValue).CanExecuteChanged += C1Tile_CanExecuteChanged;
            }

            // A null command leaves IsEnabled as it is and only refreshes the visual state.
            C1Tile_CanExecuteChanged(this, null);
        }

        private void C1Tile_CanExecuteChanged(object sender, EventArgs e)
        {
            this.UpdateCanExecuteState();
        }
        #endregion Command

        #region CommandParameter

        /// <summary>
        /// Gets or sets the command parameter of an associated command.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(C1TileBase), new PropertyMetadata(null, new PropertyChangedCallback(OnCommandParameterPropertyChanged)));

        /// <summary>
        /// CanExecute depends on the parameter, so a new parameter re-queries the command.
        /// </summary>
        private static void OnCommandParameterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1TileBase)d).C1Tile_CanExecuteChanged(d, null);
        }
        #endregion CommandParameter

        #region IsFrozen

        /// <summary>
        /// Gets or sets a value indicating whether the animation of tiles should be turned off.
        /// </summary>
        public bool IsFrozen
        {
            get { return (bool)GetValue(IsFrozenProperty); }
            set { SetValue(IsFrozenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsFrozen"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFrozenProperty =
            DependencyProperty.Register("IsFrozen", typeof(bool), typeof(C1TileBase), new PropertyMetadata(false, OnIsFrozenChanged));

        /// <summary>
        /// The service decides what freezing does; this only forwards each change.
        /// </summary>
        private static void OnIsFrozenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = (C1TileBase)d;
            if ((bool)e.NewValue)
            {
                C1TileService.FreezeTile(tile);
            }
            else
            {
                C1TileService.UnfreezeTile(tile);
            }
        }

        #endregion

        #region Event Declarations

        /// <summary>
        /// Occurs when the user tapped the tile.
        /// </summary>
        public event EventHandler Click;

        #endregion Event Declarations

        #region Header
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(C1TileBase), new PropertyMetadata(new PropertyChangedCallback(OnHeaderPropertyChanged)));
        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tile = d as C1TileBase;
            tile.OnHeaderChanged(e.OldValue);
        }

        /// <summary>
        /// Before the template is applied there is no presenter; OnApplyTemplate pushes the header
        /// then.
        /// </summary>
        private void OnHeaderChanged(Object oldValue)
        {
            if (this._elementHeaderPresenter != null)
            {
                this._elementHeaderPresenter.Content = this.Header;
            }
        }
        #endregion Header

        #region HeaderTemplate
        /// <summary>
        /// Gets or sets the DataTemplate used to display the Header.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(C1TileBase), null);
        #endregion HeaderTemplate

        #region HeaderFontFamily
        /// <summary>
        /// Gets or sets the font family to apply to header text.
        /// </summary>
        public FontFamily HeaderFontFamily
        {
            get { return (FontFamily)GetValue(HeaderFontFamilyProperty); }
            set { SetValue(HeaderFontFamilyProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderFontFamily"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontFamilyProperty =
            DependencyProperty.Register("HeaderFontFamily", typeof(FontFamily), typeof(C1TileBase), new PropertyMetadata(new FontFamily("Portable User Interface")));
        #endregion HeaderFontFamily

        #region HeaderFontSize
        /// <summary>
        /// Gets or sets the font size to apply to header text.
        /// </summary>
        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderFontSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(C1TileBase), new PropertyMetadata(11.0));
        #endregion HeaderFontSize

        #region HeaderFontStretch
        /// <summary>
        /// Gets or sets the font stretch to apply to header text.
        /// </summary>
        public FontStretch HeaderFontStretch
        {
            get { return (FontStretch)GetValue(HeaderFontStretchProperty); }
            set { SetValue(HeaderFontStretchProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderFontStretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStretchProperty =
            DependencyProperty.Register("HeaderFontStretch", typeof(FontStretch), typeof(C1TileBase), null);
        #endregion HeaderFontStretch

        #region HeaderFontStyle
        /// <summary>
        /// Gets or sets the font style to apply to header text.
        /// </summary>
        public FontStyle HeaderFontStyle
        {
            get { return (FontStyle)GetValue(HeaderFontStyleProperty); }
            set { SetValue(HeaderFontStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderFontStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontStyleProperty =
            DependencyProperty.Register("HeaderFontStyle", typeof(FontStyle), typeof(C1TileBase), null);
        #endregion HeaderFontStyle

        #region HeaderFontWeight
        /// <summary>
        /// Gets or sets the font weight to apply to the header text.
        /// </summary>
        public FontWeight HeaderFontWeight
        {
            get { return (FontWeight)GetValue(HeaderFontWeightProperty); }
            set { SetValue(HeaderFontWeightProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderFontWeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderFontWeightProperty =
            DependencyProperty.Register("HeaderFontWeight", typeof(FontWeight), typeof(C1TileBase), null);
        #endregion HeaderFontWeight

        #region HeaderPadding
        /// <summary>
        /// Gets or sets the header's padding.
        /// </summary>
        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set { SetValue(HeaderPaddingProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderPadding"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty =
            DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(C1TileBase), null);
        #endregion HeaderPadding

        #region HorizontalHeaderAlignment
        /// <summary>
        /// Gets or sets the horizontal alignment of the header area relative to the parent control.
        /// </summary>
        public HorizontalAlignment HorizontalHeaderAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalHeaderAlignmentProperty); }
            set { SetValue(HorizontalHeaderAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HorizontalHeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalHeaderAlignmentProperty =
            DependencyProperty.Register("HorizontalHeaderAlignment", typeof(HorizontalAlignment), typeof(C1TileBase), new PropertyMetadata(HorizontalAlignment.Stretch));
        #endregion HorizontalHeaderAlignment

        #region VerticalHeaderAlignment
        /// <summary>
        /// Gets or sets the vertical alignment of the header area relative to the parent control.
        /// </summary>
        public VerticalAlignment VerticalHeaderAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty); }
            set { SetValue(VerticalHeaderAlignmentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="VerticalHeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty =
            DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(C1TileBase), new PropertyMetadata(VerticalAlignment.Stretch));
        #endregion VerticalHeaderAlignment

        #region HeaderBackground
        /// <summary>
        /// Gets or sets the header brush.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(C1TileBase), null);
        #endregion HeaderBackground

        #region HeaderForeground
        /// <summary>
        /// Gets or sets the foreground brush of the header.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HeaderForeground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(C1TileBase), null);
        #endregion HeaderForeground

        #region ContentTemplateSelector	
        /// <summary>
        /// Gets or sets the template selector.
        /// </summary>
        public C1DataTemplateSelector ContentTemplateSelector
        {
            get { return (C1DataTemplateSelector)GetValue(ContentTemplateSelectorProperty); }
            set { SetValue(ContentTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ContentTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateSelectorProperty =
            DependencyProperty.Register("ContentTemplateSelector", typeof(C1DataTemplateSelector), typeof(C1TileBase), new PropertyMetadata(null, new PropertyChangedCallback(OnContentTemplateSelectorChanged)));

        /// <summary>
        /// Private target of the ContentTemplate binding set up in the constructor.
        /// </summary>
        private static readonly DependencyProperty ListenContentTemplateProperty =
            DependencyProperty.Register("ListenContentTemplate", typeof(DataTemplate), typeof(C1TileBase), new PropertyMetadata(new PropertyChangedCallback(OnContentTemplateChanged)));

        private static void OnContentTemplateSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layout = d as C1TileBase;
            layout.OnContentTemplateSelectorChanged((C1DataTemplateSelector)e.OldValue, (C1DataTemplateSelector)e.NewValue);
        }

        /// <summary>
        /// This method is called when ContentTemplateSelector has changed.
        /// </summary>
        /// <param name="oldContentTemplateSelector">Old ContentTemplateSelector value</param>
        /// <param name="newContentTemplateSelector">New ContentTemplateSelector value</param>
        protected virtual void OnContentTemplateSelectorChanged(C1DataTemplateSelector oldContentTemplateSelector, C1DataTemplateSelector newContentTemplateSelector)
        {
        }

        /// <summary>
        /// Runs whenever the bound ContentTemplate changes, and forwards old and new templates to
        /// the virtual hook.
        /// </summary>
        private static void OnContentTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layout = d as C1TileBase;
            layout.OnContentTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        /// <summary>
        /// This method is called when Content Template has changed.
        /// </summary>
        /// <param name="oldContentTemplate">OldContentTemplate</param>
        /// <param name="newContentTemplate">NewContentTemplate</param>
        protected virtual void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
        }
        #endregion ContentTemplateSelector	

        #region Overides
        /// <summary>
        /// This method is called when tile is loaded.
        /// </summary>
        protected virtual void OnLoaded()
        {
            // Registers on every load; a tile that is unloaded and loaded again is registered
            // again.
            C1TileService.Register(this);
        }

        /// <summary>
        /// This method is called when tile is unloaded.
        /// </summary>
        protected virtual void OnUnloaded()
        {
            C1TileService.Unregister(this);
        }

        internal ContentPresenter _elementHeaderPresenter;

        /// <summary>
        /// Builds the visual tree for the selector when a new template is applied.        
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Apply a template
            if (this._elementHeaderPresenter != null)
                this._elementHeaderPresenter.Content = null;

            base.OnApplyTemplate();

            this._elementHeaderPresenter = this.GetTemplateChild(HeaderPresenterElementName) as ContentPresenter;
            if (this._elementHeaderPresenter != null)
                this._elementHeaderPresenter.Content = this.Header;

            // Treats the enabled state at template time as the state the user wanted, unless the
            // command holds it off.
            if (!this._isCommandDisabled)
                this._isEnabled = this.IsEnabled;
        }

        /// <summary>
        /// Modifies the state of the control. 
        /// </summary>
        /// <param name="useTransitions"> <c>true</c> to use transitions when updating the visual state, <c>false</c> to 
        /// snap directly to the new visual state.</param>
        /// <remarks>
        /// Calls GoToState.
        /// </remarks>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!this.IsEnabled)
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
            else
            {
                VisualStateHelper.GoToState(this, "Normal", useTransitions);
            }
        }

        /// <summary>
        /// Update the tile.
        /// </summary>
        public virtual void UpdateTile()
        {
        }

        /// <summary>
        /// Displays the object as a string.
        /// </summary>
        /// <returns>A System.String containing the result of the conversion.</returns>
        public override string ToString()
        {
            // Only a string header gives a text form; any other header, and null, gives an empty
            // string.
            if (this.Header is string)
            {
                return (string)this.Header;
            }
            return "";
        }
        #endregion Overides

        #region Command
        /// <summary>
        /// Updates the effective enabled state and visual state depending on
        /// whether the associated command can execute.
        /// </summary>
        /// <remarks>
        /// The command may implement <see cref="C1Command"/> to receive the tile as the command source.
        /// </remarks>
        protected void UpdateCanExecuteState()
        {
            // Commands are queried through the C1Command overload when it is there, so the tile is
            // passed as the source.
            if (this.Command != null)
            {
                // consider command support C1Command
                var command = this.Command as C1Command; 

                bool canExecute = (command != null) ? command.CanExecute(this.CommandParameter, this) : this.Command.CanExecute(this.CommandParameter);
                // The wanted state is saved before disabling, and restored when the command can
                // execute again. Without the save, a tile disabled by its command would stay
                // disabled.
                if (canExecute)
                {
                    // make the item enabled in case the command is executable.
                    this._isCommandDisabled = false;
                    this.IsEnabled = this._isEnabled;
                }
                else
                {
                    // make the item disabled in case the command is not executable.
                    if (!this._isCommandDisabled)
                        this._isEnabled = this.IsEnabled;
                    this._isCommandDisabled = true;
                    this.IsEnabled = false;
                }
            }

            // Runs with or without a command, so the visual state always follows IsEnabled.
            this.ChangeVisualStateCommon(false);
        }

        /// <summary>
        /// execute the command, if any.
        /// </summary>
        private void ExecuteCommand()
        {
            // CanExecute is checked again at tap time; a command that has turned false since the
            // last query is not run.
            if (this.Command != null)
            {
                var command = this.Command as C1Command; // consider command support C1Command

                if (command != null)
                {
                    if (command.CanExecute(this.CommandParameter, this))
                    {
                        command.Execute(this.CommandParameter, this);
                    }
                }
                else if (this.Command.CanExecute(this.CommandParameter))
                {
                    this.Command.Execute(this.CommandParameter);
                }
            }
        }
        #endregion Command

        #region Event OnXXXClicked

        /// <summary>
        /// Occurs when the <see cref="C1TileBase"/> control has clicked(Tap)
        /// </summary>
        protected virtual void OnTap(GestureEventArgs e)
        {
            // Click is raised before the command runs. It fires even when the command cannot
            // execute.

            if (this.Click != null)
                this.Click(this, new EventArgs());

            this.ExecuteCommand();
        }
        #endregion Event OnXXXClicked
    }
}
