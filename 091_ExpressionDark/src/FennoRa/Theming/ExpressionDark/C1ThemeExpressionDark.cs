/*
 * Supplies a theme that hands its own assembly and the name "ExpressionDark", plus an optional
 * caller assembly and overrides string, to C1Theme.
 */
using System;
using System.Windows;
using System.Reflection;

namespace FennoRa.Theming.ExpressionDark
{
    public class C1ThemeExpressionDark : C1Theme
    {
        /// <summary>
        /// Chains to the two-argument constructor with a null assembly and empty overrides.
        /// </summary>
        public C1ThemeExpressionDark() : this(null, String.Empty) 
        {
        
        }

        public C1ThemeExpressionDark(Assembly assembly, string overrides) 
            : base(typeof(C1ThemeExpressionDark).Assembly, "ExpressionDark", assembly, overrides)
        {
        }
    }
}
