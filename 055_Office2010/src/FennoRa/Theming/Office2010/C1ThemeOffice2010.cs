using System;
using System.ComponentModel;
using System.Reflection;

namespace FennoRa.Theming.Office2010
{
    /// <summary>
    /// This class is the base class for classes representing different variations
    /// of the "Office2010" theme.
    /// </summary>
    /// <remarks>
    /// Use the theme classes (derived from this class) to apply Office2010 theme.
    /// </remarks>
    public abstract class C1ThemeOffice2010Base : C1Theme
    {
        /// <summary>
        /// Creates the Office2010Base theme.
        /// </summary>
        public C1ThemeOffice2010Base()
            : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Creates the Office2010Base theme from an assembly with an optional resouce path overrides.
        /// Pass in the path to the XamlOverrrides.xaml file from your current solution path.
        /// </summary>
        /// <param name="assembly">
        /// Assembly containing custom theme resources.
        /// </param>
        /// <param name="overrides">
        /// The path of the XamlOverrides.xaml file containing the resource overrides.
        /// </param>
        public C1ThemeOffice2010Base(Assembly assembly, string overrides) :
            base(typeof(C1ThemeOffice2010Base).Assembly, "Office2010Base", "Office2010", assembly, overrides) { }
    }

    /// <summary>
    /// 'Black' variation of the Office2010 theme.
    /// </summary>
    public class C1ThemeOffice2010Black : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Creates the 'Office2010Black' theme.
        /// </summary>
        public C1ThemeOffice2010Black()
            : base(typeof(C1ThemeOffice2010Black).Assembly, "FennoRa.Theming.Office2010.Office2010Black.xaml")
        {
        }
    }

    /// <summary>
    /// 'Blue' variation of the Office2010 theme.
    /// </summary>
    public class C1ThemeOffice2010Blue : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Creates the 'Office2010Blue' theme.
        /// </summary>
        public C1ThemeOffice2010Blue()
            : base(typeof(C1ThemeOffice2010Blue).Assembly, "FennoRa.Theming.Office2010.Office2010Blue.xaml")
        {
        }
    }

    /// <summary>
    /// 'Blue' variation of the Office2010 theme.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("This class is obsolete and will be removed in one of the future builds. Use the C1ThemeOffice2010Blue class instead.")]
    public class C1ThemeOffice2010 : C1ThemeOffice2010Blue
    {
    }

    /// <summary>
    /// 'Silver' variation of the Office2010 theme.
    /// </summary>
    public class C1ThemeOffice2010Silver : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Creates the 'Office2010Silver' theme.
        /// </summary>
        public C1ThemeOffice2010Silver()
            : base(typeof(C1ThemeOffice2010Silver).Assembly, "FennoRa.Theming.Office2010.Office2010Silver.xaml")
        {
        }
    }
}
