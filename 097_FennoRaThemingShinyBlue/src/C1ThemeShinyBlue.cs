/// <summary>
/// Holds a version constant and a theme that passes its own assembly and the name "ShinyBlue" to
/// the C1Theme base.
/// </summary>
internal class VersionInfo
{
    internal const string Version = "20141.391";
}

namespace FennoRa.Theming.ShinyBlue
{
    public class C1ThemeShinyBlue : C1Theme
    {
        /// <summary>
        /// Chains to the two-argument constructor with a null assembly and empty overrides.
        /// </summary>
        public C1ThemeShinyBlue() : this(null, string.Empty)
        {
        }

        public C1ThemeShinyBlue(System.Reflection.Assembly assembly, string overrides)
            : base(typeof(C1ThemeShinyBlue).Assembly, "ShinyBlue", assembly, overrides)
        {
        }
    }
}
