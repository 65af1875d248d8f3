using System.Windows;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.RichTextBox
#else
namespace C1.Phone.RichTextBox
#endif
{
    /// <summary>
    /// Provides attached properties that are used to serialize media data.
    /// </summary>
    public static class ImageAttach
    {
        /// <summary>
        /// The default data template for a image.
        /// </summary>
        public static readonly DataTemplate ImageTemplate =
            PlatformIndependent.C1LoadXaml<DataTemplate>(@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
                            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
                <Image Source=""{Binding}"" Stretch=""Fill"" />
            </DataTemplate>");

        /// <summary>
        /// Identifies the Stream attached property.
        /// </summary>
        public static readonly DependencyProperty StreamProperty = DependencyProperty.RegisterAttached(
            "Stream", typeof(byte[]), typeof(ImageAttach), new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Gets the value of the Stream attached property for a specified DependencyObject.
        /// </summary>
        public static byte[] GetStream(DependencyObject obj)
        {
            return (byte[])obj.GetValue(StreamProperty);
        }

        /// <summary>
        /// Sets the value of the Stream attached property to a specified DependencyObject.
        /// </summary>
        public static void SetStream(DependencyObject obj, byte[] value)
        {
            obj.SetValue(StreamProperty, value);
        }

        /// <summary>
        /// Identifies the Format attached property.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.RegisterAttached(
            "Format", typeof(string), typeof(ImageAttach), new PropertyMetadata("image"));

        /// <summary>
        /// Gets the value of the Format attached property for a specified DependencyObject.
        /// </summary>
        public static string GetFormat(DependencyObject obj)
        {
            return (string)obj.GetValue(FormatProperty);
        }

        /// <summary>
        /// Sets the value of the Format attached property to a specified DependencyObject.
        /// </summary>
        public static void SetFormat(DependencyObject obj, string value)
        {
            obj.SetValue(FormatProperty, value);
        }

        /// <summary>
        /// Identifies the Height attached property.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.RegisterAttached(
            "Height", typeof(double), typeof(ImageAttach), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the Width attached property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = DependencyProperty.RegisterAttached(
            "Width", typeof(double), typeof(ImageAttach), new PropertyMetadata(double.NaN));
    }
}
