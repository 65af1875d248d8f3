/*
 * Attaches a new FlagsEnumEditor to the base editor control and fixes its combo style to
 * DropDownList.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;

namespace C1.Util.Design
{
	/// <summary>
	/// A picker displaying a FlagsEnumEditor.
	/// </summary>
	[SmartAssembly.Attributes.g]
	internal class FlagsEnumPicker : UITypeEditorControl
	{

		#region Fields/constructors

		public FlagsEnumPicker()
			: base(new FlagsEnumEditor(), true)
		{
			base.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The getter always returns DropDownList and the setter ignores its value, so callers of
		/// this type can't change the style.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public new System.Windows.Forms.ComboBoxStyle DropDownStyle
		{
			get
			{
				return System.Windows.Forms.ComboBoxStyle.DropDownList;
			}
			set
			{
			}
		}

		#endregion
	}
}
