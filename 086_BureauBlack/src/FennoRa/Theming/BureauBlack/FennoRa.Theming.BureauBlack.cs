using System.Reflection;

namespace FennoRa.Theming.BureauBlack
{
	/// <summary>
	/// Represents the BureauBlack theme.
	/// </summary>
	public class C1ThemeBureauBlack : C1Theme
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeBureauBlack"/> class.
		/// </summary>
		public C1ThemeBureauBlack() : this(null, string.Empty)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ThemeBureauBlack"/> class with the specified theme resource override values and external assembly.
		/// </summary>
		/// <param name="assembly">The assembly containing <see cref="ResourceDictionary"/> for external controls.</param>
		/// <param name="overrides">The theme resource override values.</param>
		public C1ThemeBureauBlack(Assembly assembly, string overrides)
			: base(typeof(C1ThemeBureauBlack).Assembly, "BureauBlack", assembly, overrides)
		{ }
	}

}
