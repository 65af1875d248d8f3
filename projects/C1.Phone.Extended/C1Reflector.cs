using System.Windows;
using System.Windows.Controls;

namespace C1.Phone.Extended
{
    /// <summary>
    /// Shows its content with the content's reflection below it.
    /// </summary>
    public class C1Reflector : ContentControl
    {
    }

    /// <summary>
    /// An image of an element, for a reflection.
    /// </summary>
    public class C1VisualImageSource : FrameworkElement
    {
        /// <summary>
        /// Identifies the <see cref="Element"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register("Element", typeof(FrameworkElement), typeof(C1VisualImageSource), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the element whose image is taken.
        /// </summary>
        public FrameworkElement Element
        {
            get { return (FrameworkElement)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }
    }
}
