using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace FennoRa.Toolbar
{
    /// <summary>
    /// Represents the <see cref="C1ToolbarDropDown"/> control.
    /// </summary>
    [TemplatePart(Name = VerticalTemplateElementName, Type = typeof(Grid))]
    [TemplatePart(Name = HorizontalTemplateElementName, Type = typeof(Grid))]
    public class C1ToolbarDropDown : C1DropDown, IC1ToolbarControl
    {
        internal const string VerticalTemplateElementName = "VerticalTemplate";
        internal const string HorizontalTemplateElementName = "HorizontalTemplate";

        internal System.Windows.Controls.Primitives.Popup popup;

        #region ** fields

        // The state last requested through ChangeState.
        string _state;
        internal Grid _elementVerticalTemplate;
        internal Grid _elementHorizontalTemplate;

        #endregion

        #region ** properties

        /// <summary>
        /// Gets or sets a <see cref="C1ContextMenu"/> to display on drop-down button click event.
        /// </summary>
        /// <value>
        /// A <see cref="C1ContextMenu"/>.
        /// </value>
        public C1ContextMenu Menu
        {
            get
            {
                return (C1ContextMenu)GetValue(MenuProperty);
            }
            set
            {
                SetValue(MenuProperty, value);
            }
        }

        /// <summary>
        /// Identifies the Menu dependency property.
        /// </summary>
        /// <value>
        /// The <see cref="Menu"/> dependency property.
        /// </value>
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(C1ContextMenu), typeof(C1ToolbarDropDown), new PropertyMetadata(OnMenuPropertyChanged));

        private static void OnMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This handler is registered only for MenuProperty on this type, so d is always a
            // C1ToolbarDropDown.
            C1ToolbarDropDown s = d as C1ToolbarDropDown;
            C1ContextMenu oldValue = (C1ContextMenu)e.OldValue;
            s.OnMenuChanged(oldValue);
        }

        /// <summary>
        /// Gets or sets the <see cref="C1ToolbarDropDown"/> label title text.
        /// </summary>
        public string LabelTitle
        {
            get { return (string)GetValue(LabelTitleProperty); }
            set { SetValue(LabelTitleProperty, value); }
        }

        /// <summary>
        /// Identifies the LabelTitle dependency property.
        /// </summary>
        /// <value>
        /// The <see cref="LabelTitle"/> dependency property.
        /// </value>
        public static readonly DependencyProperty LabelTitleProperty =
            DependencyProperty.Register("LabelTitle", typeof(string), typeof(C1ToolbarDropDown), new PropertyMetadata("", OnDropDownChanged));

        /// <summary>
        /// Gets or sets the Small ImageSource.
        /// </summary>
        public ImageSource SmallImageSource
        {
            get { return (ImageSource)GetValue(SmallImageSourceProperty); }
            set { SetValue(SmallImageSourceProperty, value); }
        }
        /// <summary>
        /// Identifies the SmallImageSource dependency property.
        /// </summary>
        /// <value>
        /// The <see cref="SmallImageSource"/> dependency property.
        /// </value>
        public static readonly DependencyProperty SmallImageSourceProperty =
            DependencyProperty.Register("SmallImageSource", typeof(ImageSource), typeof(C1ToolbarDropDown), new PropertyMetadata(null, OnDropDownChanged));

        /// <summary>
        /// Gets or sets the Large ImageSource.
        /// </summary>
        public ImageSource LargeImageSource
        {
            get { return (ImageSource)GetValue(LargeImageSourceProperty); }
            set { SetValue(LargeImageSourceProperty, value); }
        }

        /// <summary>
        /// Identifies the LargeImageSource dependency property.
        /// </summary>
        /// <value>
        /// The <see cref="LargeImageSource"/> dependency property.
        /// </value>
        public static readonly DependencyProperty LargeImageSourceProperty =
            DependencyProperty.Register("LargeImageSource", typeof(ImageSource), typeof(C1ToolbarDropDown), new PropertyMetadata(null, OnDropDownChanged));

        // ReSharper disable UnusedMember.Local
        private static void OnDropDownChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
                var owner = (C1ToolbarDropDown)obj;
                // ReSharper disable once PossibleNullReferenceException
                owner.InvalidateMeasure();
        }
        // ReSharper restore UnusedMember.Local
        #endregion

        #region ** constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarDropDown"/> class.
        /// </summary>
        public C1ToolbarDropDown()
        {
            DefaultStyleKey = typeof(C1ToolbarDropDown);
            SetCustomDefaultValues();
        }

        #endregion

        #region ** overrides

        /// <summary>
        /// Updates the header presenter position.
        /// </summary>
        protected virtual void UpdateHeaderPresenter()
        {
            // A Silverlight element can have only one parent, so the presenter is detached from
            // whichever grid holds it before it is added to the other one. Otherwise the Add would
            // throw.
            if (_elementHeaderPresenter != null)
            {
                // remove from the current parent grid
                if (_elementHeaderPresenter.Parent is Grid)
                {
                    ((Grid) _elementHeaderPresenter.Parent).Children.Remove(_elementHeaderPresenter);
                }

                // When the vertical grid is visible, the presenter is hosted in the vertical
                // grid. In every other case, including a missing vertical grid, it goes into the
                // horizontal grid.
                if (_elementVerticalTemplate == null || Visibility.Visible != _elementVerticalTemplate.Visibility)
                {
                    // remove from vertical template
                    if (_elementVerticalTemplate != null &&
                        _elementVerticalTemplate.Children.Contains(_elementHeaderPresenter))
                    {
                        _elementVerticalTemplate.Children.Remove(_elementHeaderPresenter);
                    }

                    // add to horizontal template
                    if (_elementHorizontalTemplate != null &&
                        !_elementHorizontalTemplate.Children.Contains(_elementHeaderPresenter))
                    {
                        _elementHorizontalTemplate.Children.Add(_elementHeaderPresenter);
                    }
                }
                else
                {
                    // remove from horizontal template
                    if (_elementHorizontalTemplate != null &&
                        _elementHorizontalTemplate.Children.Contains(_elementHeaderPresenter))
                    {
                        _elementHorizontalTemplate.Children.Remove(_elementHeaderPresenter);
                    }

                    // add to vertical template
                    if (_elementVerticalTemplate != null &&
                        !_elementVerticalTemplate.Children.Contains(_elementHeaderPresenter))
                    {
                        _elementVerticalTemplate.Children.Add(_elementHeaderPresenter);
                    }
                }
            }
        }

        #endregion

        #region ** methods

        /// <summary>
        /// Initialized all components.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // License check.
            C1Toolbar.LicenseHelper(typeof(C1ToolbarDropDown), this);

            // Force foreground color according to the header.
            SetBinding(HeaderForegroundProperty, new Binding("Foreground") { Source = this });
        }

        private void OnAfterApplyTemplate()
        {
            // The popup is looked up by name. A template without "DropDownPopup" simply gets no
            // menu hookup.
            popup = GetTemplateChild("DropDownPopup") as System.Windows.Controls.Primitives.Popup;
            if (popup != null)
                popup.Opened += popup_Opened;

            // This applies the current Menu to the newly created popup, because a Menu set before
            // the template existed found no popup to adjust.
            UpdatePopupVisibility();
        }

        private void InitializeVerticalTemplatePart()
        {
               
        }

        private void InitializeHorizontalTemplatePart()
        {
               
        }

        private void popup_Opened(object sender, EventArgs e)
        {
            // The context menu replaces the popup only when the control has no Content of its own.
            // Otherwise the normal popup content is shown.
            if (Content == null && Menu != null)
            {
                var root = (Application.Current.RootVisual() as FrameworkElement);
                if (root != null)
                {
                    Size sizeApp = new Size(root.ActualWidth, root.ActualHeight);
                    Point locationPoint = TransformToVisual(root).Transform(new Point(0, 0));
                    // Boundary detection stays on while the menu is open and is turned off again
                    // in Menu_Closed.
                    Menu.DetectBoundaries = true;
                    // The menu is placed at the control's top-left corner in root coordinates,
                    // moved down by ActualHeight so it opens just below the button. For example, a
                    // button at (100, 20) that is 24 high opens the menu at (100, 44).
                    Menu.Show(null, new Point(locationPoint.X, locationPoint.Y + ActualHeight));
                }
            }
        }

        #endregion

        #region IC1ToolbarControl
        void IC1ToolbarControl.FireClick()
        {
            
        }

        void IC1ToolbarControl.ChangeState(string state)
        {
            // The toolbar's requested state is adjusted by ButtonHelper against the images and
            // label this control actually has. It is only stored here and is applied in
            // MeasureOverride.
            _state = state;

            // Force state changing
            InvalidateMeasure(); 
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // A state pushed through ChangeState is resolved again on every measure pass for the
            // current images and label; without one, the state derived from them is used.
            string state = ButtonHelper.GetState(_state, this.LargeImageSource, this.SmallImageSource, this.LabelTitle);
            if(!string.IsNullOrEmpty(state))
            {
                VisualStateManager.GoToState(this, state, false);
            }
            else
            {
                // With no pending state, the visual state is recomputed on every measure, so
                // changes to the images or label show up after InvalidateMeasure.
                VisualStateManager.GoToState(this, GetDefaultState(LargeImageSource, SmallImageSource, LabelTitle), false);
            }

            // Update header position even if the size is the same to allow change the orientation from vertical to horizontal
            UpdateHeaderPresenter();

            return base.MeasureOverride(availableSize);
        }

        internal C1ToolbarControlSize GetDefaultControlSize()
        {
            string defaultState = GetDefaultState(LargeImageSource, SmallImageSource, LabelTitle);
            // This maps the state name to a size. Any name other than "Large" or "Small" counts as
            // Medium.
            switch (defaultState)
            {
                case "Large":
                    return C1ToolbarControlSize.Large;
                case "Small":
                    return C1ToolbarControlSize.Small;
                default:
                    return C1ToolbarControlSize.Medium;
            }
        }

        // ReSharper disable UnusedParameter.Local
        private static string GetDefaultState(ImageSource largeImageSource, ImageSource smallImageSource, string labelTitle)
        // ReSharper restore UnusedParameter.Local
        {
            // Precedence: a large image always wins and gives "Large". A small image alone gives
            // "Small" only when LabelTitle is null, and LabelTitle defaults to "", so the label
            // must be set to null explicitly. Anything else gives "Medium". For example, (null,
            // img, "") gives "Medium", (null, img, null) gives "Small", and (img, any, any) gives
            // "Large".
            if (largeImageSource == null)
            {
                if (smallImageSource != null)
                    return (labelTitle == null) ? "Small" : "Medium";

                return "Medium";
            }

            return "Large";
        }

        #endregion

        #region Menu

        void OnMenuChanged(object oldValue)
        {
            // Handlers are removed from the previous menu first. Without this, closing a menu that
            // was swapped out would still close this drop-down.
            C1ContextMenu menu = oldValue as C1ContextMenu;
            if (menu != null)
            {
                menu.Closed -= new EventHandler(Menu_Closed);
                menu.AutoClosed -= new EventHandler<EventArgs>(Menu_Closed);
            }

            menu = this.Menu;
            if (menu != null)
            {
                menu.Closed += new EventHandler(Menu_Closed);
                menu.AutoClosed += new EventHandler<EventArgs>(Menu_Closed); 
            }

            // The popup look must follow the Menu value whether a menu was added or removed.
            UpdatePopupVisibility();
        }

        void UpdatePopupVisibility()
        {
            // While a menu is assigned, the popup still opens so that popup_Opened fires, but it
            // is made invisible and zero-wide. This means only the context menu is seen.
            if (Menu != null)
            {
                // Avoiding the Popup white border:
                if (popup != null && popup.Child != null)
                {
                    popup.Child.Opacity = 0;
                    popup.Width = 0;
                }
            }
            else
            {
                // Avoiding the Popup white border:
                if (popup != null && popup.Child != null)
                {
                    popup.Child.Opacity = 1;
                    // Clearing the value, rather than setting a number, gives the width back to
                    // the template or style.
                    popup.ClearValue(WidthProperty);
                }
            }
        }

        void Menu_Closed(object sender, EventArgs e)
        {
            // Closing the menu also closes the drop-down, so IsDropDownOpen stays in step with
            // what is shown. Otherwise the next click would not reopen it.
            IsDropDownOpen = false;
            Menu.DetectBoundaries = false;
        }
        #endregion

        #region Customs Properties

        /// <summary>
        /// Identifies the <see cref="C1ToolbarDropDown.ContentBackground"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentBackgroundProperty =
            DependencyProperty.Register("ContentBackground", typeof(Brush), typeof(C1ToolbarDropDown), null);
        /// <summary>
        /// Gets or sets the control's background.
        /// </summary>
        public Brush ContentBackground
        {
            get { return (Brush)GetValue(ContentBackgroundProperty); }
            set { SetValue(ContentBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1ToolbarDropDown.MouseOverBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1ToolbarDropDown), null);
               
        /// <summary>
        /// Gets or sets the background color during a MouseOver event.
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="C1ToolbarDropDown.PressedBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1ToolbarDropDown), null);

        /// <summary>
        /// Gets or sets the background color during a Pressed event.
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
        #endregion

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call 
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element 
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();

            // vertical template
            _elementVerticalTemplate = GetTemplateChild<Grid>(VerticalTemplateElementName, false, ref errors);
            if (_elementVerticalTemplate != null)
                InitializeVerticalTemplatePart();

            // horizontal template
            _elementHorizontalTemplate = GetTemplateChild<Grid>(HorizontalTemplateElementName, false, ref errors);
            if (_elementHorizontalTemplate != null)
                InitializeHorizontalTemplatePart();

            // Both grid parts are requested as not required, so errors here come from
            // ApplyTemplateHelper's checks. Outside design mode they are raised as an exception.
            if(!string.IsNullOrEmpty(errors))
            {
                // With no Template, the errors are ignored and the method returns quietly.
                if(Template == null)
                    return; //XAML error
                
                if(!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1ToolbarDropDown.\nDetails: {0}", errors));
                }
                
            }
            else
            {
                // The popup wiring runs only when the template had no errors.
                OnAfterApplyTemplate();
            }
        }

        #region ** GetTemplateChild helper methods

        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            // A missing or wrongly typed part becomes null. ApplyTemplateHelper adds any message
            // to errors instead of throwing here.
            DependencyObject part = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, part, required, ref errors);
            return part as T;
        }

        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            // Resources are looked up on the given root element only.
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
