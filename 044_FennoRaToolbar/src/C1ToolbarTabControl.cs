namespace FennoRa.Toolbar
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;

    /// <summary>
    /// This class represents a <see cref="C1ToolbarTabControl"/> control.
    /// </summary>
    [TemplatePart(Name = HelpButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = CollapseButtonElementName, Type = typeof(ToggleButton))]
    public class C1ToolbarTabControl : C1TabControl
    {
        // Names of the template parts.
        internal const string HelpButtonElementName = "HelpButton";
        /// <summary>
        /// Both parts are required; a template missing either one throws at run time but not in
        /// design mode.
        /// </summary>
        internal const string CollapseButtonElementName = "CollapseButton";

        // Set to true once the template have been applied (a call has been made to OnApplyTemplate).
        internal bool _isLoaded;

        // Internal TemplateParts.
        internal Button _elementHelpButton;
        internal ToggleButton _elementCollapseButton;

        /// <summary>
        /// When this is null, the help and collapse buttons keep their template visibility, and
        /// help clicks fall back to the logical parent.
        /// </summary>
        internal C1Toolbar Toolbar { get; set; }
        
        /// <summary>
        /// Call this method to set custom default values after InitializeComponent() has been called in ctor.
        /// </summary>
        private void SetCustomDefaultValues()
        {
            // The notify flag mutes this handler while Collapse and Expand change the selection
            // themselves, which would otherwise re-enter it.
            this.SelectionChanged += (s, e) =>
            {
                if (this.notify)
                {
                    // A selection made with the mouse over a collapsed bar expands it.
                    if (this.IsEnabled && this.IsMouseOver)
                    {
                        this.Expand();
                    }                    

                    // When the bar stays collapsed, the selection is cleared again so that no tab
                    // content appears.
                    if (_elementCollapseButton != null && _elementCollapseButton.IsChecked == true)
                    {
                        this.SelectedItem = null;
                    }
                }
            };
        }
        
        /// <summary>
        /// Initializes the <see cref="HelpButtonElementName" /> templated part.
        /// </summary>
        private void InitializeHelpButtonPart()
        {
            if (this.Toolbar != null)
            {
                _elementHelpButton.Visibility = this.Toolbar.ShowHelpButton ? Visibility.Visible : Visibility.Collapsed;
            }

            // The handler is added on every template application, so a reapplied template attaches
            // another handler to the new button.
            _elementHelpButton.Click += (s, e) =>
            {
                if (this.Toolbar != null)
                {
                    this.Toolbar.OnHelpClick();
                }
                else
                { 
                    C1Toolbar tb = this.Parent as C1Toolbar;
                    if (tb != null)
                    {
                        tb.OnHelpClick();
                    }
                }
            };
        }

        /// <summary>
        /// Initializes the <see cref="CollapseButtonElementName" /> templated part.
        /// </summary>
        private void InitializeCollapseButtonPart()
        {
            if (this.Toolbar != null)
            {
                _elementCollapseButton.Visibility = this.Toolbar.ShowCollapseButton ? Visibility.Visible : Visibility.Collapsed;
            }

            _elementCollapseButton.Click += (s, e) =>
            {
                if (_elementCollapseButton.IsChecked == true)
                {
                    this.Collapse();
                }
                else
                {
                    this.Expand();
                }
            };
        }

        /// <summary>
        /// Collapses the toolbar.
        /// </summary>
        private void Collapse()
        {
            // The order matters: notify is cleared before SelectedItem changes so that the
            // selection handler does not call Expand.
            this.notify = false;
            this.SelectedItem = null;

            Border border = GetTemplateChild("SelectedItemContentBorder") as Border;
            if (border != null)
            {
                border.Visibility = Visibility.Collapsed;
            }

            if (_elementCollapseButton != null)
            {
                _elementCollapseButton.IsChecked = true;
            }

            this.notify = true;
        }

        /// <summary>
        /// Expands the toolbar.
        /// </summary>
        private void Expand()
        {
            this.notify = false;

            // With nothing selected, expanding shows the first tab. This assumes at least one tab
            // exists.
            if (this.SelectedItem == null)
            {
                this.SelectedIndex = 0;
            }

            Border border = GetTemplateChild("SelectedItemContentBorder") as Border;
            if (border != null)
            {
                border.Visibility = Visibility.Visible;
            }

            if (_elementCollapseButton != null)
            {
                _elementCollapseButton.IsChecked = false;
            }

            this.notify = true;
        }

        /// <summary>
        /// This flag starts as true so that the selection handler runs until Collapse or Expand
        /// turns it off.
        /// </summary>
        private bool notify = true;

        #region ** object model

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarTabControl"/> class.
        /// </summary>
        public C1ToolbarTabControl()
        {
            this.DefaultStyleKey = typeof(C1ToolbarTabControl);
            this.SetCustomDefaultValues();
        }

        /// <summary>
        /// Called when the <see cref="C1ToolbarTabControl"/> control is attached to the visual tree.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;
            base.OnApplyTemplate();
            // The flag is set before the parts are looked up and reset only when a required part
            // is missing.
            this._isLoaded = true;
            this._elementHelpButton = GetTemplateChild<Button>(HelpButtonElementName, true, ref errors);
            if (this._elementHelpButton != null)
            {
                this.InitializeHelpButtonPart();
            }

            this._elementCollapseButton = GetTemplateChild<ToggleButton>(CollapseButtonElementName, true, ref errors);
            if (this._elementCollapseButton != null)
            {
                this.InitializeCollapseButtonPart();
            }

            if (!string.IsNullOrEmpty(errors))
            {
                // Throw only at runtime.
                this._isLoaded = false;
                // With no template, no exception is thrown, because a template is expected to be
                // applied later.
                if (this.Template == null)
                {
                    // This means presenter cannot create TemplateBinding or Binding (parsing a template will throw)
                    // In this case we expect a template to be applied at some point so we do not want to throw here.
                    // In design mode we must not throw ever since it interferes with visual inheritance.
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1ToolbarTabControl.\nDetails: {0}", errors));
                }
            }
        }

        /// <summary>
        /// Retrieves a generic typed template child element from the template resource declared in XAML.
        /// </summary>
        /// <typeparam name="T">Typed object that represents the template child element.</typeparam>
        /// <param name="childName">Name of the template child to retrieve.</param>
        /// <param name="required">Value indicating whether element is required in template or optional.</param>
        /// <param name="errors">Variable used to store all the error messages in from element retrieval process.</param>
        /// <returns>Template child element if found, or null if not.</returns>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            DependencyObject child = this.GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
            return child as T;
        }

        /// <summary>
        /// Retrieves a generic typed element from the template resource declared in XAML.
        /// </summary>
        /// <typeparam name="T">Typed object that represents the resource element.</typeparam>
        /// <param name="root">Root object from where the resource is retrieved.</param>
        /// <param name="resourceName">Name of the resource to retrieve.</param>
        /// <param name="required">Value indicating whether resource is required in template or optional.</param>
        /// <param name="errors">Variable used to store all the error messages in from element retrieval process.</param>
        /// <returns>Template element from resources if found, or null if not.</returns>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            object element = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, element, required, ref errors);
            return element as T;
        }

        /// <summary>
        /// Retrieves a <see cref="Storyboard"/> element from the template resource declared in XAML.
        /// </summary>
        /// <param name="root">Root object from where the resource is retrieved.</param>
        /// <param name="resourceName">Name of the resource to retrieve.</param>
        /// <param name="required">Value indicating whether resource is required in template or optional.</param>
        /// <param name="errors">Variable used to store all the error messages in from element retrieval process.</param>
        /// <returns>Template <see cref="Storyboard"/> element from resources if found, or null if not.</returns>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        }
        #endregion
    }
}
