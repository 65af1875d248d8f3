using System.Reflection;
using FennoRa.Theming;

namespace FennoRa.Theming.ExpressionLight
{
	/// <summary>
	/// A component derived from FennoRa.Theming.C1Theme class that provides service of the ExpressionLight style.
	/// </summary>
	public class C1ThemeExpressionLight : C1Theme
	{
		/// <summary>
		/// Initializes a new instance of the C1ThemeExpressionLight class.
		/// </summary>
		public C1ThemeExpressionLight()
			: this(null, string.Empty)
		{
		}
		/// <summary>
		/// Initializes a new instance of the C1ThemeExpressionLight class.
		/// </summary>
		/// <param name="assembly">The assembly containing the resources.</param>
		/// <param name="overrides">Appends to all resource keys. Specifies an optional component name. If a name is specified, it acts as a prefix. If specified a override name, a ".", the optional component name, and then the resource name. The period (.) is used to separate each segment.If omitted, only the ".", and the resource name. The period (.) is used to separate each segment.</param>
		public C1ThemeExpressionLight(Assembly assembly, string overrides)
			: base(typeof(C1ThemeExpressionLight).Assembly, "ExpressionLight",assembly, overrides)
		{
		}
	}
}
