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
	/// Represents the left button on the <see cref="C1ViewPort"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class C1NavigationBarLeftButton : C1.Web.iPhone.C1Button.C1Button, C1ITypedOwner
	{
		/// <summary>
		/// Owner that supplies visibility and style settings; may be null, which the visibility
		/// checks allow for.
		/// </summary>
		private C1ViewPort _viewPort;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPort.C1NavigationBarLeftButton"/> class.
		/// </summary>
		/// <param name="viewPort">A <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> which is owner for the <see cref="C1NavigationBarLeftButton"/>.</param>
		public C1NavigationBarLeftButton(C1ViewPort viewPort)
		{
			// Type is set before ID so the Back default matches the DefaultValue attribute on
			// ButtonType.
			this.ButtonType = C1.Web.iPhone.C1Button.C1ButtonType.Back;
			this._viewPort = viewPort;
			this.ID = "LeftButton";
		}

		internal override void VerifyLicense()
        {
            // Treated as licensed because it lives inside the view port.
            this.LicenseVerified = true;
        }

		/// <summary>
		/// Gets or sets the control ID.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue("LeftButton")]
		[Browsable(false)]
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
		/// Gets or sets the type of the <see cref="C1NavigationBarLeftButton"/>.
		/// </summary>
		[DefaultValue(C1.Web.iPhone.C1Button.C1ButtonType.Back)]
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
		/// Gets or set the width of the <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarLeftButton"/>.
		/// </summary>
		public override Unit Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				// Only pixel widths are accepted; percent or em values throw ArgumentException,
				// e.g. Unit.Pixel(60) passes, Unit.Percentage(20) does not.
				if (value.Type != UnitType.Pixel)
				{
					throw new ArgumentException("Left Button Width can be set only in pixels");
				}
				base.Width = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicating whether this <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarLeftButton"/> visible or not.
		/// </summary>
		/// <remarks>This property has been deprecated, please, use C1ViewPort's LeftButtonVisibility property in order to hide button.</remarks>
		[Obsolete("This property has been deprecated, please, use C1ViewPort's LeftButtonVisibility property in order to hide button.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DisplayVisible
		{
			get
			{
				// The view port's Hidden setting overrides the button's own flag; Auto and Visible
				// fall through to the base value.
				if ((this._viewPort != null) && (this._viewPort.LeftButtonVisibility == C1LeftButtonVisibility.Hidden))
					return false;
				return base.DisplayVisible;
			}
			set
			{
				base.DisplayVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the visual style applied to this button.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string VisualStyle
		{
			get
			{
				// Style settings are always read from the view port and setters ignore
				// assignments, so the button cannot diverge from its owner; this getter needs a
				// non-null view port.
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
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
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
		/// Renders the contents of the <see cref="C1NavigationBarLeftButton"/> to the specified writer.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that receives the rendered output.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// CssClass is changed only while rendering and restored after, so "C1LeftButton" is
			// not saved into state.
			string originalCssClass = this.CssClass;
			string cssClass = "C1LeftButton";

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
			if (this._viewPort != null)
			{
				// Auto counts as hidden here as well as Hidden, while the DisplayVisible getter
				// treats only Hidden as hidden.
				if (this._viewPort.LeftButtonVisibility == C1LeftButtonVisibility.Hidden || this._viewPort.LeftButtonVisibility == C1LeftButtonVisibility.Auto)
				{
					return true;
				}
			}
			return base.DetermineIsHidden();
		}

		IComponent C1ITypedOwner.GetOwner()
		{
			return this._viewPort;
		}
	}
}
