using System;
using System.Reflection;
using System.ComponentModel;

namespace FennoRa.Theming.Office2007
{
    /// <summary>
    /// Provides default application-level 'Office2007Blue' theme for the user Silverlight-based application.
    /// </summary>
	/// <example>
	/// Here is an example of how to use this theme:
	/// <code>
	/// this.theme = new C1ThemeOffice2007Blue();
	/// c1SplitterPanel1.Theme = this.theme;
	/// </code>
	/// </example>
    public class C1ThemeOffice2007Blue : C1ThemeOffice2007Base
    {
		/// <summary>
		/// Initializes a new instance of the C1ThemeOffice2007Blue class.
		/// </summary>
        public C1ThemeOffice2007Blue()
            : base(typeof(C1ThemeOffice2007Blue).Assembly, "FennoRa.Theming.Office2007.Office2007Blue.xaml") { }
    }

    /// <summary>
    /// Please use <see cref="C1ThemeOffice2007Blue"/> instead.
    /// </summary>
    [Obsolete("This class is obsolete and will be removed in one of the future builds. Use the C1ThemeOffice2007Blue class instead.")]
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public class C1ThemeOffice2007 : C1ThemeOffice2007Blue
    {
    }
}
