using System.Windows;
using System.Windows.Media;

namespace C1.Phone.RichTextBox
{
	/// <summary>
	/// Represents page layout properties.
	/// </summary>
    public class C1PageLayout : DependencyObject
    {

		#region Dependency Properties Definitions

		/// <summary>
		/// Gets or sets padding property of the page.
		/// </summary>
		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Padding" /> property.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = 
			DependencyProperty.Register("Padding", typeof(Thickness), typeof(C1PageLayout), null); 


		/// <summary>
		/// Gets or sets margin of the page.
		/// </summary>
		public Thickness Margin
		{
			get { return (Thickness)GetValue(MarginProperty); }
			set { SetValue(MarginProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Margin" /> property.
		/// </summary>
		public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(C1PageLayout), null);

		/// <summary>
		/// Gets or sets the background brush.
		/// </summary>
		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Background" /> property.
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(C1PageLayout), null);


		/// <summary>
		/// Gets or sets page width.
		/// </summary>
		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Width" /> property.
		/// </summary>
		public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(C1PageLayout), null);

		/// <summary>
		/// Gets or sets page height.
		/// </summary>
		public double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		/// <summary>
		/// Dependency property for <see cref="Height" /> property.
		/// </summary>
		public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(C1PageLayout), null);

        /// <summary>
        /// Gets or sets zoom factor data.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Dependency property for <see cref="Zoom" /> property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(double), typeof(C1PageLayout), new PropertyMetadata(1.0d));

		#endregion
    }
}
