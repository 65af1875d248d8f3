using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#elif WPF
namespace System.Windows
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Selects <see cref="Style"/>s based on item and UI element type.
	/// </summary>
#if !WPF || FENNORA
	public class C1StyleSelector
#else
	public class StyleSelector
#endif
	{
		/// <summary>
		/// Selects a style.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="container">The <see cref="DependencyObject"/> containing the selected template.</param>
		/// <returns></returns>
		public virtual Style SelectStyle(object item, DependencyObject container)
		{
			return null;
		}

		/// <summary>
		/// Gets or sets the resources.
		/// </summary>
#if !WPF || FENNORA
		public virtual ResourceDictionary Resources { get; set; }
#else
		public ResourceDictionary Resources { get; set; }
#endif
	}
}
