using System.Windows;
using System.Windows.Media;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents page layout parameters for C1RichTextBox.
	/// </summary>
	public class C1PageLayout : DependencyObject
	{
		/// <summary>
		/// Identifies the <see cref="Padding"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(C1PageLayout), null);

		/// <summary>
		/// Identifies the <see cref="Margin"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(C1PageLayout), null);

		/// <summary>
		/// Identifies the <see cref="Background"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(C1PageLayout), null);

		/// <summary>
		/// Identifies the <see cref="Width"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(C1PageLayout), null);

		/// <summary>
		/// Identifies the <see cref="Height"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(C1PageLayout), null);

		/// <summary>
		/// Identifies the <see cref="Zoom"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(C1PageLayout), new PropertyMetadata(1.0d));

		/// <summary>
		/// Gets or sets the padding within the page.
		/// </summary>
		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the margin outside the page.
		/// </summary>
		public Thickness Margin
		{
			get { return (Thickness)GetValue(MarginProperty); }
			set { SetValue(MarginProperty, value); }
		}

		/// <summary>
		/// Gets or sets the background of the page inside the padding.
		/// </summary>
		public Brush Background
		{
			get { return (Brush)GetValue(BackgroundProperty); }
			set { SetValue(BackgroundProperty, value); }
		}

		/// <summary>
		/// Gets or sets the width of the page including the padding.
		/// </summary>
		public double Width
		{
			get { return (double)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}

		/// <summary>
		/// Gets or sets the height of the page including the padding.
		/// </summary>
		public double Height
		{
			get { return (double)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}

		/// <summary>
		/// Gets or sets the zoom level of the text.
		/// </summary>
		public double Zoom
		{
			get { return (double)GetValue(ZoomProperty); }
			set { SetValue(ZoomProperty, value); }
		}
	}
}
