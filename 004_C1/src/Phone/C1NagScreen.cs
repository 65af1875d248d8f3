#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	using System.Windows;
	using C1.Util.Licensing;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Provides the nag screen shown by VelteNor trial products.
	/// </summary>
	public class C1NagScreen
	{
		// Determines if the mainPage has already been nagged.  If not then show the nagScreen.
		private static bool AlreadyNagged = false;

		/// <summary>
		/// Identifies the <c>C1NagScreen.Nag</c> attached property.
		/// </summary>
		public static readonly DependencyProperty NagProperty =
			DependencyProperty.RegisterAttached("Nag", typeof(bool), typeof(C1NagScreen), new PropertyMetadata(new PropertyChangedCallback((s, e) =>
			{
				// ignore in design mode
				if (PlatformIndependent.IsInDesignMode(s))
					return;

				// This cast throws InvalidCastException if the property is set on an object that
				// is not a FrameworkElement.
				var fe = (FrameworkElement)s;
				// The handler is attached on every value change, including a change to false. The
				// new value is never read, so setting false does not stop the dialog.
				fe.Loaded += (param0, param1) =>
					{
						// The flag is static and shared by all elements, so the dialog appears at
						// most once per process however many pages are loaded.
						if (!AlreadyNagged)
						{
							// The flag is set before the dialog is shown, so it stays set even if
							// Show throws.
							AlreadyNagged = true;
							// Show the Nag-Screen:
							var licenseMessage = "Thank you for evaluating VelteNor Studio for Windows Phone.\r\n" +
								"When you are ready to purchase the product, please visit our store at:\r\n\r\n" +
								"    http://www.veltenor.example/store";

							MessageBox.Show(licenseMessage, "VelteNor", MessageBoxButton.OK);
						}
					};
			})));

		private C1NagScreen()
		{
		}

		/// <summary>
		/// Gets a value indicating whether the C1NagScreen applies to the specified <see cref="DependencyObject"/>.
		/// </summary>
		/// <param name="obj">The object to check for a C1NagScreen.</param>
		/// <returns>
		/// True if the <see cref="C1NagScreen"/> applies to the specified <see cref="DependencyObject"/>; otherwise false.
		/// </returns>
		public static bool GetNag(DependencyObject obj)
		{
			return (bool)obj.GetValue(NagProperty);
		}

		/// <summary>
		/// Sets a value indicating whether the C1NagScreen should be displayed.
		/// </summary>
		/// <param name="obj">The object to apply the nag screen to.</param>
		/// <param name="value">True if the nag screen should be applied, otherwise false.</param>
		public static void SetNag(DependencyObject obj, bool value)
		{
			obj.SetValue(NagProperty, value);
		}
	}
}
