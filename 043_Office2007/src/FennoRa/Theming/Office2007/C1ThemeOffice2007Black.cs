using System.Reflection;
namespace FennoRa.Theming.Office2007
{
    /// <summary>
    /// Provides default application-level 'Office2007Black' theme for the user Silverlight-based application.
    /// </summary>
	/// <example>
	/// Here is an example of how to use this theme:
	/// <code>
	/// this.theme = new C1ThemeOffice2007Black();
	/// c1SplitterPanel1.Theme = this.theme;
	/// </code>
	/// </example>
    public class C1ThemeOffice2007Black : C1ThemeOffice2007Base
    {
		/// <summary>
		/// Initializes a new instance of the C1ThemeOffice2007Black class.
		/// </summary>
        public C1ThemeOffice2007Black():
            base(typeof(C1ThemeOffice2007Black).Assembly, "FennoRa.Theming.Office2007.Office2007Black.xaml") { }
    }
}
