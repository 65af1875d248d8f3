using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    [StyleTypedProperty(Property = "ItemStyle", StyleTargetType = typeof(ContentControl))]
    public class C1ItemsControl : ItemsControl
    {
        #region Fields (3)

        /// <summary> 
        /// DependencyProperty for <see cref="ItemStyle" />.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register("ItemStyle", typeof(Style), typeof(C1ItemsControl), null);

        /// <summary> 
        /// DependencyProperty for <see cref="ItemTemplate" />.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(C1ItemsControl), null);

        /// <summary> 
        /// DependencyProperty for <see cref="ItemTemplateSelector" />.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(C1DataTemplateSelector), typeof(C1ItemsControl), null);

        #endregion Fields

        #region Constructors (1)

        public C1ItemsControl()
            : base()
        {
            // The default template is looked up by this type, so subclasses keep this control's
            // template unless they set their own key.
            DefaultStyleKey = typeof(C1ItemsControl);
            SetCustomDefaultValues();
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Gets or sets the ItemStyle property.  This dependency property 
        /// indicates the style that is attached to each item.
        /// </summary>
        public Style ItemStyle
        {
            get
            {
                return (Style)GetValue(ItemStyleProperty);
            }
            set
            {
                SetValue(ItemStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemTemplate property.  This dependency property 
        /// indicates the template that is attached to each item.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(ItemTemplateProperty);
            }
            set
            {
                SetValue(ItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemTemplateSelector property.  This dependency property 
        /// indicates the template selector that is attached to each item.
        /// </summary>
        public C1DataTemplateSelector ItemTemplateSelector
        {
            get
            {
                return (C1DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            }
            set
            {
                SetValue(ItemTemplateSelectorProperty, value);
            }
        }

        #endregion Properties

        #region Methods (4)

        // Protected Methods (3) 

        protected override DependencyObject GetContainerForItemOverride()
        {
            var e = new ContentControl();
            // The style is bound rather than copied, so changing ItemStyle later restyles every
            // existing container.
            e.SetBinding(ContentControl.StyleProperty, new Binding().From(this, x => x.ItemStyle));
            return e;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // When an item is its own container, such as a UIElement placed directly in Items, its
            // content and template are left untouched.
            if (element!= item)
            {
                // Containers come from GetContainerForItemOverride and are always ContentControls,
                // so this cast is expected to succeed.
                var itemContentContainer = element as ContentControl;

                // A non-null selector takes priority over ItemTemplate, even when it returns null
                // for a given item.
                var selectedTemplate = ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(item, element) : ItemTemplate;
                // The template is set before Content, so the content is rendered with the chosen
                // template.
                itemContentContainer.ContentTemplate = selectedTemplate;
                itemContentContainer.Content = item;
            }
        }

        /// <summary>
        /// This mirrors PrepareContainerForItemOverride, letting a recycled container drop its
        /// reference to the old item and template.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element != item)
            {
                var itemContentContainer = element as ContentControl;
                itemContentContainer.ContentTemplate = null;
                itemContentContainer.Content = null;
            }

        }

        private void SetCustomDefaultValues()
        {

        }

        #endregion Methods
    }
}
