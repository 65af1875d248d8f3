using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.CompactFramework.Design;
using C1.Win.C1FlexGrid.Util.BaseControls;
using C1.Util.Licensing;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Masked textbox.
	/// </summary>
	[DesignTimeVisible(true)]
	[Microsoft.CompactFramework.Design.ToolboxBitmap("typeof(C1.Win.C1FlexGrid.C1MaskedTextBox)")]
	[DesktopCompatible(true)]
	[DesignerAttribute("C1.Util.Design.ControlDesigner,C1.CF.ControlDesigner")]
	public class C1MaskedTextBox : MaskedTextBox
	{
		/// <summary>
		/// Initialize a new masked texbox.
		/// </summary>
		public C1MaskedTextBox() : base()
		{
		}

		/// <summary>
		/// Gets the licensing information for this component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public C1.Util.Licensing.ProviderInfo LicensingInformation
		{
			// Content-serialized yet always null, so the designer has no licensing object to
			// serialize.
			get { return null; }
		}

		/// <summary>
		/// Gets the content (contents with separators stripped out, and length based on masks) of
		/// the textbox.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Content
		{
			// Hides the base Content property; it is not browsable, is never serialized, and
			// returns null.
			get {return null;}
		}
	}
}
