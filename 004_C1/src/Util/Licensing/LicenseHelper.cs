namespace C1.Util.Licensing
{
	using System.Windows;
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Provides a mechanism for activating a license.
	/// </summary>
	internal static class LicenseHelper
	{
		/// <summary>
		/// Activates a license.
		/// </summary>
		/// <param name="type">A Type that represents a particular C1 control.</param>
		/// <param name="instance">A FrameworkElement that represents a particular C1 control instance.</param>
		[Conditional("WPF")]
		internal static void License(Type type, FrameworkElement instance)
		{
		}
	} // class LicenseHelper
} // namespace C1.Util.Licensing
