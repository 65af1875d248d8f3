/*
 * A segmented-button control bound to the C1ViewPort passed to its constructor. It reads its
 * visual style, embedded-style and script settings from that view port and drops values assigned
 * to them. It sets its license flag directly, hides several inherited properties from the designer
 * and the property grid, and reports the view port as its owner through C1ITypedOwner.
 */
using C1.Web.iPhone.C1SegmentedButtons;
using System.ComponentModel;
using System.ComponentModel.Design;
namespace C1.Web.iPhone.C1ViewPort
{
	[ToolboxItem(false)]
	public class C1NavigationBarSegmentedButtons : C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons, C1ITypedOwner
	{
		/// <summary>
		/// The getters below and GetOwner read this field, so it must be non-null before they are
		/// used.
		/// </summary>
		private C1ViewPort _viewPort;
		public C1NavigationBarSegmentedButtons(C1ViewPort viewPort)
		{
			this._viewPort = viewPort;
		}
		internal override void VerifyLicense()
		{
			base.LicenseVerified = true;
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string VisualStyle
		{
			get
			{
				// Read from the view port on each access, so later changes to the view port show
				// up here.
				return this._viewPort.VisualStyle;
			}
			// The empty setter drops every assigned value, and the same holds for the two
			// properties below.
			set
			{
			}
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool UseEmbeddedVisualStyles
		{
			get
			{
				return this._viewPort.UseEmbeddedVisualStyles;
			}
			set
			{
			}
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool IncludeScripts
		{
			get
			{
				return this._viewPort.IncludeScripts;
			}
			set
			{
			}
		}
		/// <summary>
		/// Only hidden from the designer; the value is stored by the base class as usual.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string ID
		{
			get
			{
				return base.ID;
			}
			set
			{
				base.ID = value;
			}
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool DisplayVisible
		{
			get
			{
				return base.DisplayVisible;
			}
			set
			{
				base.DisplayVisible = value;
			}
		}
		IComponent C1ITypedOwner.GetOwner()
		{
			return this._viewPort;
		}
	}
}
