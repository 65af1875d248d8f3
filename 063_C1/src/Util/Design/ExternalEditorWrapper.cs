/*
 * Hosts a UITypeEditor inside the base control, which starts with no editor; one is supplied later
 * through Editor. The combo style is forced to DropDownList in the constructor and then held there
 * by the hidden DropDownStyle property.
 */
namespace C1.Util.Design
{
	/// <summary>
	/// A wrapper for external UITypeEditors.
	/// </summary>
	[SmartAssembly.Attributes.g]
	internal class ExternalEditorWrapper : UITypeEditorControl
	{
		#region Fields/constructors

		public ExternalEditorWrapper()
			: base(null, true)
		{
			// This has to go through base, because the new DropDownStyle setter below throws away
			// every write.
			base.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Passes straight through to the base Editor and is hidden from the property grid.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue(null)]
		public new System.Drawing.Design.UITypeEditor Editor
		{
			get
			{
				return base.Editor;
			}
			set
			{
				base.Editor = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue(System.Windows.Forms.ComboBoxStyle.DropDownList)]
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
