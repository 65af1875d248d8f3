using System.ComponentModel;
using System.Drawing.Design;
using C1.Web.iPhone;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Web;

namespace C1.Web.iPhone.C1ViewPort
{
	/// <summary>
	/// Represents a set of buttons which associated with a <see cref="C1NavigationBarType.SegmentedButtons"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class C1NavigationBarSegmentedButtons : C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons, C1ITypedOwner
	{
		/// <summary>
		/// Owner whose style and script settings this control reports.
		/// </summary>
		private C1ViewPort _viewPort;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationBarSegmentedButtons"/> class.
		/// </summary>
		/// <param name="viewPort">A <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> instance which is owner for this <see cref="C1NavigationBarSegmentedButtons"/>.</param>
		public C1NavigationBarSegmentedButtons(C1ViewPort viewPort)
		{
			// No ID is assigned here, unlike the left and right buttons.
			_viewPort = viewPort;
		}

		internal override void VerifyLicense()
        {
            this.licensed = true;
        }

		/// <summary>
		/// Gets or sets the name of the visual style applied to this <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarSegmentedButtons"/>.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override string VisualStyle
		{
			get
			{
				// Setters for style and script settings are no-ops; values always come from the
				// view port.
				return this._viewPort.VisualStyle;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether C1 embedded styles should be automatically applied to the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarSegmentedButtons"/>. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		
		/// <summary>
		/// Gets or sets whether C1 client-side scripts are included in the rendered output for the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarSegmentedButtons"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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
		/// Gets or sets the control ID.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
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

		/// <summary>
		/// Gets or sets value indicating whether <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarSegmentedButtons"/> control is visible.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool DisplayVisible
		{
			get
			{
				return base.DisplayVisible;
			}
		
			set
			{
				// The navigation bar panel sets this during InitControl according to the
				// navigation bar type, overwriting any earlier value.
				base.DisplayVisible = value;
			}
		}

		IComponent C1ITypedOwner.GetOwner()
		{
			return this._viewPort;
		}
	}
}
