/*
 * Translates between button types and the CSS class names that style them: one method maps a type
 * to a single class name, which C1Button.DetermineCssClass appends to the button's classes, and
 * the other scans a class string for those names to recover the type.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.Web.UI;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using C1.Web.iPhone.C1Button;

namespace C1.Web.iPhone.C1Button
{
	/// <summary>
	/// Converts between button types and their css class names.
	/// </summary>
	public class C1ButtonTypeConverter
	{
		#region Convert methods
		/// <summary>
		/// Gets the css class by button type specified.
		/// </summary>
		/// <param name="buttonType"></param>
		/// <returns></returns>
		public static string GetCssClassByButtonType(C1ButtonType buttonType)
		{
			switch (buttonType)
			{

				case C1ButtonType.Back: return "C1BackButton";
				case C1ButtonType.Destructive: return "C1DestructiveButton";
				case C1ButtonType.Forward: return "C1ForwardButton";
				case C1ButtonType.Immediate: return "C1ImmediateButton";
				case C1ButtonType.Primary: return "C1PrimaryButton";
				case C1ButtonType.TextOnly: return "C1TextOnlyButton";
			}
			// Standard and any value not listed above both fall through to the standard class.
			return "C1StandardButton";
		}

		/// <summary>
		/// Matching is by substring, tried in the order below, so the first name found wins;
		/// "C1Control C1Button C1ForwardButton C1Disabled" yields Forward. cssClass must not be
		/// null, or IndexOf throws.
		/// </summary>
		internal static C1ButtonType GetButtonByCssClass(string cssClass)
		{
			if (cssClass.IndexOf("C1BackButton") != -1)
			{
				return C1ButtonType.Back;
			}
			else if (cssClass.IndexOf("C1DestructiveButton") != -1)
			{
				return C1ButtonType.Destructive;
			}
			else if (cssClass.IndexOf("C1ForwardButton") != -1)
			{
				return C1ButtonType.Forward;
			}
			else if (cssClass.IndexOf("C1ImmediateButton") != -1)
			{
				return C1ButtonType.Immediate;
			}
			else if (cssClass.IndexOf("C1PrimaryButton") != -1)
			{
				return C1ButtonType.Primary;
			}
			else if (cssClass.IndexOf("C1TextOnlyButton") != -1)
			{
				return C1ButtonType.TextOnly;
			}
			else if (cssClass.IndexOf("C1StandardButton") != -1)
			{
				return C1ButtonType.Standard;
			}
			// A string holding none of the names also yields Standard.
			return C1ButtonType.Standard;
		}

		#endregion Convert methods
	}
}
