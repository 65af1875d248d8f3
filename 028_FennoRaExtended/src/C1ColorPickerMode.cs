using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
	/// <summary>
	/// Contains common definitions that relate to the <see cref="C1ColorPicker"/> and <see cref="C1ColorPickerEditor"/>.
	/// </summary>
	public enum C1ColorPickerMode
	{
		/// <summary>
		/// Basic colors.
		/// </summary>
		Basic,

		/// <summary>
		/// Advanced colors.
		/// </summary>
		Advanced,

		/// <summary>
		/// Both advanced and basic colors.
		/// </summary>
		Both
	}
}
