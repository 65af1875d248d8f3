/*
 * Silver variant: passes this assembly and its Office2007Silver XAML resource path as overrides to
 * the Office 2007 base.
 */
using System.Reflection;
namespace FennoRa.Theming.Office2007
{
    public class C1ThemeOffice2007Silver : C1ThemeOffice2007Base
    {
        public C1ThemeOffice2007Silver():
            base(typeof(C1ThemeOffice2007Silver).Assembly, "FennoRa.Theming.Office2007.Office2007Silver.xaml") { }
    }
}
