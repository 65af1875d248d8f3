using System.Windows;
using System.Reflection;

namespace FennoRa.Theming.RainierOrange
{
    /// <summary>
    /// A C1 theme.
    /// </summary>
    public class C1ThemeRainierOrange : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of C1ThemeRainierOrange class.
        /// </summary>
        public C1ThemeRainierOrange() : this(null, string.Empty) { }

        /// <summary>
        /// Initializes a new instance of C1ThemeRainierOrange class.
        /// </summary>
        ///  <param name="assembly">Assembly where the theme is defined.</param>
        /// <param name="overrides">Overrides xaml.</param>
        public C1ThemeRainierOrange(Assembly assembly, string overrides) 
            : base(typeof(C1ThemeRainierOrange).Assembly, "RainierOrange", assembly, overrides)
        {
        }
    }
}
