using System.Reflection;

namespace FennoRa.Theming.Cosmopolitan
{
    /// <summary>
    /// Theming and style information pertaining to the Cosmopolitan theme.
    /// </summary>
    public class C1ThemeCosmopolitan : C1Theme
    {
        /// <summary>
        /// Instantiate theme class.
        /// </summary>
        public C1ThemeCosmopolitan()
            : this(null, string.Empty)
        { }

        /// <summary>
        /// Instantiate theme class.
        /// </summary>
        /// <param name="assembly">Calling application's assembly.</param>
        /// <param name="overrides">dictionaries that contain overrides.</param>
        public C1ThemeCosmopolitan(Assembly assembly, string overrides)
            : base(typeof(C1ThemeCosmopolitan).Assembly, "Cosmopolitan", assembly, overrides)
        { }
    }
}
