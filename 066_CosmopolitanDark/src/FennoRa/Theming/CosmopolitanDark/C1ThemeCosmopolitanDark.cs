using System.Reflection;
using System.Windows;

namespace FennoRa.Theming.CosmopolitanDark
{
	/// <summary>
	/// Represents theme CosmopolitanDark.
	/// </summary>
	public class C1ThemeCosmopolitanDark : C1Theme
	{
		/// <summary>
		/// Initializes a new instance of the C1ThemeCosmopolitanDark class.
		/// </summary>
		public C1ThemeCosmopolitanDark()
			: this(null, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the C1ThemeCosmopolitanDark class with overrides.
		/// </summary>
		public C1ThemeCosmopolitanDark(Assembly assembly, string overrides)
			: base(typeof(C1ThemeCosmopolitanDark).Assembly, "CosmopolitanDark", assembly, overrides)
		{
		}
	}
}
