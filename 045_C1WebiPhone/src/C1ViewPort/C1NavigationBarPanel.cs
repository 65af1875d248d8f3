using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace C1.Web.iPhone.C1ViewPort
{
	/// <summary>
	/// Represents the panel used for displaying the contents of <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarType.TitleBar"/> navigation bar.
	/// </summary>
	[ToolboxItem(false)]
	public class C1NavigationBarPanel : Panel, INamingContainer
	{
		/// <summary>
		/// The owning view port supplies the title text, both buttons, the segmented buttons and
		/// every style setting this panel applies.
		/// </summary>
		private C1ViewPort _viewPort;
		private C1.Web.iPhone.C1Button.C1Button _leftButton;
		private System.Web.UI.HtmlControls.HtmlGenericControl _text;
		private C1.Web.iPhone.C1Button.C1Button _rightButton;
		private System.Web.UI.HtmlControls.HtmlGenericControl _titleBar;
		private ContentPanel _templateContainer;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1ViewPort.C1NavigationBarPanel"/> class.
		/// </summary>
		/// <param name="viewPort">A <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> which is owner for the <see cref="C1NavigationBarPanel"/>.</param>
		public C1NavigationBarPanel(C1ViewPort viewPort)
		{
			_viewPort = viewPort;
			// Created in the constructor rather than in CreateChildControls so TemplateContainer
			// is available to callers before child controls exist; CreateChildControls only
			// re-adds this same instance.
			_templateContainer = new ContentPanel();
			_templateContainer.CssClass = "C1NavigationBarTemplate";
			_templateContainer.ID = "NavBarTemplate";
		}

		/// <summary>
		/// Gets or sets value indicating whether UI element that associated with <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarPanel"/> visible or not.
		/// It is important to set this property to <b>true</b> when C1NavigationBarPanel updated with ViewPort's 
		/// ControlSettings during AJAX rendering.
		/// </summary>
		[C1Description("C1NavigationBarPanel.DisplayVisible")]
		[DefaultValue(true)]
		[Json(true, true, true)]
		public bool DisplayVisible
		{
			get
			{
				// A missing ViewState entry means visible, matching DefaultValue(true).
				if (this.ViewState["DisplayVisible"] == null)
					return true;
				return (bool)this.ViewState["DisplayVisible"];
			}
			set
			{
				this.ViewState["DisplayVisible"] = value;
			}
		}

		/// <summary>
		/// Gets <see cref="C1.Web.iPhone.C1ViewPort.C1NavigationBarPanel"/> template container, which stores the associated template.
		/// </summary>
		public ContentPanel TemplateContainer
		{
			get
			{
				return _templateContainer;
			}
		}

		/// <summary>
		/// Recreates the collection of child controls in this panel, using the TemplateContainer.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Clearing first makes repeated calls rebuild the tree rather than append a second
			// title bar.
			this.Controls.Clear();

			_leftButton = _viewPort.LeftButton;
			_text = new System.Web.UI.HtmlControls.HtmlGenericControl("h1");
			_rightButton = _viewPort.RightButton;
			_titleBar = new System.Web.UI.HtmlControls.HtmlGenericControl("DIV");
			_titleBar.Attributes.Add("class", "C1TitleBar");
			// Order fixes markup order: left button, h1 title, right button inside the title bar
			// div.
			_titleBar.Controls.Add(_leftButton);
			_titleBar.Controls.Add(_text);
			_titleBar.Controls.Add(_rightButton);

			Controls.Add(_titleBar);
			// The segmented buttons are always added; InitControl decides which of title bar or
			// segmented row is shown.
			Controls.Add(_viewPort.SegmentedButtons);
			Controls.Add(_templateContainer);
		}

		/// <summary>
		/// Raises the <see cref="PreRender"/> event.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected override void OnPreRender(EventArgs e)
		{
			// Child controls must exist before PreRender so InitControl sets text and styles
			// before nested controls prerender.
			EnsureChildControls();
			base.OnPreRender(e);
		}

		/// <summary>
		/// Renders the contents of the <see cref="C1NavigationBarPanel"/> into the specified writer.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> that receives the rendered output. </param>
		protected override void Render(HtmlTextWriter writer)
		{
			this.EnsureChildControls();

			// The "C1NavigationBar" class is added only for the duration of rendering and CssClass
			// is restored afterwards, so the user value in ViewState never accumulates the class
			// on repeated renders.
			string originalCssClass = this.CssClass;
			string cssClass = "C1NavigationBar";

			if (!string.IsNullOrEmpty(originalCssClass))
			{
				cssClass = originalCssClass + " " + cssClass;
			}
			this.CssClass = cssClass;

			/* For ToolBar NavBar setting non processing templates we will hide container */
			if ((_viewPort.NavigationBarTemplate == null) && (_templateContainer.Controls.Count < 1))
			{
				// Hides the empty container only when no template is set and nothing was added to
				// it; a container with controls stays visible.
				_templateContainer.Style.Add(HtmlTextWriterStyle.Display, "none");
			}

			/* Adding 'display' style in case if control not visible,
			 * this is required to support proper AJAX saving behavior.
			 * */
			if (this.DisplayVisible == false)
			{
				// The style goes on the writer, so it applies only to the panel's own outer tag in
				// this render and is not stored on the control.
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}

			base.Render(writer);
			this.CssClass = originalCssClass;
		}

		/// <summary>
		///  Determines whether child controls have been created and, if not, calls the <see cref="M:System.Web.UI.Control.CreateChildControls"/> method to create them.
		/// </summary>
		protected override void EnsureChildControls()
		{
			base.EnsureChildControls();
			
			// InitControl runs on every call, not just the first, so text and styles track the
			// view port's current values at each render.
			InitControl();
		}

		private void InitControl()
		{
			// Null until CreateChildControls has run.
			if (this._text != null)
			{
				this._text.Attributes["class"] = "C1Text C1TitleNode";
				this._text.InnerHtml = _viewPort.Text;
			}

			/* Correctly assign root styles for nested buttons */
			_viewPort.SegmentedButtons.IncludeScripts = _viewPort.IncludeScripts;

			foreach (var button in _viewPort.SegmentedButtons.Buttons)
			{
				button.VisualStyle = _viewPort.VisualStyle;
				button.UseEmbeddedVisualStyles = _viewPort.UseEmbeddedVisualStyles;
				button.VisualStylePath = _viewPort.VisualStylePath;
				button.IncludeScripts = _viewPort.IncludeScripts;
			}

			switch (_viewPort.NavigationBarType)
			{
				case C1NavigationBarType.TitleBar:
					{
						_viewPort.SegmentedButtons.DisplayVisible = false;
						// Removes a display:none left by an earlier SegmentedButtons setting so
						// switching back shows the title bar.
						if (this._titleBar.Style[HtmlTextWriterStyle.Display] != null)
							this._titleBar.Style.Remove(HtmlTextWriterStyle.Display);
					}
					break;
				case C1NavigationBarType.SegmentedButtons:
					{
						_viewPort.SegmentedButtons.DisplayVisible = true;
						this._titleBar.Style.Add(HtmlTextWriterStyle.Display, "none");
					}
					break;
			}
		}

	}
}
