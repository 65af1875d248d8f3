using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Xml.Serialization;

namespace C1.Web.iPhone.C1ViewPort
{
	/// <summary>
	/// Represents the right button on the <see cref="C1ViewPort"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class C1NavigationBarRightButton : C1.Web.iPhone.C1Button.C1Button, C1ITypedOwner
	{
		/// <summary>
		/// Owner that supplies style settings; the style getters need it to be non-null.
		/// </summary>
		private C1ViewPort _viewPort;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPort.C1NavigationBarRightButton"/> class.
		/// </summary>
		/// <param name="viewPort">A <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> which is owner for the <see cref="C1NavigationBarRightButton"/>.</param>
		public C1NavigationBarRightButton(C1ViewPort viewPort)
		{
			// Type is set before ID so the Forward default matches the DefaultValue attribute on
			// ButtonType.
			this.ButtonType = C1.Web.iPhone.C1Button.C1ButtonType.Forward;
			this._viewPort = viewPort;
			this.ID = "RightButton";
		}

		internal override void VerifyLicense()
        {
            this.LicenseVerified = true;
        }

		/// <summary>
		/// Gets or sets the control ID.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("RightButton")]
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
		/// Gets or sets the type of the <see cref="C1NavigationBarRightButton"/>.
		/// </summary>
		[DefaultValue(C1.Web.iPhone.C1Button.C1ButtonType.Forward)]
		public override C1.Web.iPhone.C1Button.C1ButtonType ButtonType
		{
			get
			{
				return base.ButtonType;
			}
			set
			{
				base.ButtonType = value;
			}
		}

		/// <summary>
		/// Gets or set the width of the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarRightButton"/>.
		/// </summary>
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				// Only pixel widths are accepted; e.g. Unit.Pixel(60) passes, Unit.Percentage(20)
				// throws ArgumentException.
				if (value.Type != UnitType.Pixel)
				{
					throw new ArgumentException("Right Button Width can be set only in pixels");
				}
				base.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the visual style applied to this button.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string VisualStyle
		{
			get
			{
				// Read from the view port; the empty setter discards assignments so the button
				// always matches its owner.
				return this._viewPort.VisualStyle;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether C1 embedded styles should be automatically applied to the button. 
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
		/// Gets a path to a folder containing all renamed stylesheets and associated images or a path to a folder containing additional external stylesheets.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override string VisualStylePath
		{
			get
			{
				return this._viewPort.VisualStylePath;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets a value indicating whether a client scripts is included on the page.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		/// Renders the contents of the <see cref="C1NavigationBarRightButton"/> to the specified writer.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that receives the rendered output. </param>
		protected override void Render(HtmlTextWriter writer)
		{
			// "C1RightButton" comes first, followed by any user class, and CssClass is restored
			// after rendering.
			string originalCssClass = this.CssClass;
			string cssClass = "C1RightButton";

			/* Add special C1 standard class */
			if (!string.IsNullOrEmpty(originalCssClass))
			{
				cssClass += " ";
				cssClass += originalCssClass;
			}

			this.CssClass = cssClass;

			base.Render(writer);

			this.CssClass = originalCssClass;
		}

		/// <summary>
		/// Returns whether this button is hidden or not.
		/// </summary>
		/// <returns>True if this button is hidden; otherwise, false.</returns>
		protected override bool DetermineIsHidden()
		{
			// No view port setting affects this button's visibility, unlike the left button.
			return base.DetermineIsHidden();
		}

		IComponent C1ITypedOwner.GetOwner()
		{
			return this._viewPort;
		}
	}
}
