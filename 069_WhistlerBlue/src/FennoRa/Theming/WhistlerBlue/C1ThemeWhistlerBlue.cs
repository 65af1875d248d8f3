/*
 * Theme class that hands its own assembly and the name WhistlerBlue, plus an optional caller
 * assembly and overrides, to C1Theme.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FennoRa.Theming;

namespace FennoRa.Theming.WhistlerBlue
{
	public class C1ThemeWhistlerBlue : C1Theme
	{
		/// <summary>
		/// Default: no extra assembly and empty overrides.
		/// </summary>
		public C1ThemeWhistlerBlue()
            : this(null, string.Empty)
		{
		}

        public C1ThemeWhistlerBlue(Assembly assembly, string overrides)
            : base(typeof(C1ThemeWhistlerBlue).Assembly, "WhistlerBlue", assembly, overrides)
        {

        }
	}
}
