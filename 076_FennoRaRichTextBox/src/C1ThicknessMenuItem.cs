using FennoRa;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Defines a menu item that is used to represent a Thickness value. 
    /// </summary>
    public class C1ThicknessMenuItem : C1MenuItem
    {
        /// <summary>
        /// Set once the template has been applied; reset to false only when a template check
        /// reports a problem.
        /// </summary>
        internal bool _isLoaded = false;

        /// <summary>
        /// Identifies the DependencyProperty..
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness",
            typeof(double),
            typeof(C1ThicknessMenuItem),
            null);

        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Identifies the DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register(
            "IconTemplate",
            typeof(DataTemplate),
            typeof(C1ThicknessMenuItem),
            null);

        /// <summary>
        /// Gets or sets the data template for the thickness display.
        /// </summary>
        public DataTemplate IconTemplate
        {
            get { return (DataTemplate)GetValue(IconTemplateProperty); }
            set { SetValue(IconTemplateProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThicknessMenuItem"/> class.
        /// </summary>
        public C1ThicknessMenuItem()
        {
            // Ties the control to its own default style, so its template is looked up under this
            // type.
            DefaultStyleKey = typeof(C1ThicknessMenuItem);
        }

        /// <summary>
        /// Invoked when the underlying <see cref="T:System.Windows.Controls.Control" /> template has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            string templateCheckResult = string.Empty;

            base.OnApplyTemplate();

            _isLoaded = true;

            if (!string.IsNullOrEmpty(templateCheckResult))
            {
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }

                if (!FennoRa.PlatformIndependent.IsInDesignMode(this))
                {
                    throw new
                        System.InvalidOperationException("Template cannot be applied to C1ThicknessMenuItem.\n" +
                                                         "Details: " + templateCheckResult);
                }
            }
            else
            {
                OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Builds the item's icon from IconTemplate, with the current Thickness as its content.
        /// </summary>
        private void OnAfterApplyTemplate()
        {
            ContentPresenter presenter = new ContentPresenter()
            {
                ContentTemplate = IconTemplate
            };

            // The binding keeps the icon in step when Thickness changes later, including through a
            // two-way binding from the owning tool.
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding().From(this, x => x.Thickness));

            Icon = presenter;
        }

        /// <summary>
        /// Prepares the specified element to display the specified item.
        /// </summary>
        /// <param name="element">Element used to display the specified item.</param>
        /// <param name="item">Specified item.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            C1MenuItem tmp;

            base.PrepareContainerForItemOverride(element, item);

            tmp = element as C1MenuItem;
            if (tmp != null)
            {
                // Every generated child closes the submenu when clicked. Only a double item is
                // copied into Thickness; any other item just closes the submenu.
                tmp.Click += (s, e) =>
                {
                    IsSubmenuOpen = false;
                    if (item is double)
                    {
                        Thickness = (double)item;
                    }
                };
            }
        }
    }
}
