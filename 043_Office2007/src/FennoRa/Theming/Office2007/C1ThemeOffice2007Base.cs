using System.Reflection;

namespace FennoRa.Theming.Office2007
{
	/// <summary>
	/// Base class for all the Office 2007 themes.
	/// </summary>
    public abstract class C1ThemeOffice2007Base : C1Theme
    {
		/// <summary>
		/// Initializes a new instance of the C1ThemeOffice2007Base class.
		/// </summary>
        public C1ThemeOffice2007Base()
            : this(null, string.Empty) { }

		/// <summary>
		/// Initializes a new instance the C1ThemeOffice2007Base class with the given assembly and 
		/// with the given resource dictionary containing overridden default theme resources.
		/// </summary>
		/// <param name="assembly">The assembly used to retrieve the resource dictionary through the overrides path</param>
        /// <param name="overrides">The path of the resource dictionary whose resources override the base theme resources.</param>
		public C1ThemeOffice2007Base(Assembly assembly, string overrides)
            : base(typeof(C1ThemeOffice2007Base).Assembly, "Office2007Base", "Office2007", assembly, overrides) { }
    }
}
