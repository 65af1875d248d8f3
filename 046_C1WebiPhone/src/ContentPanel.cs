using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// A panel that holds a control's content (a view, a dialog's content, a cover's faces)
	/// and that the client can hide without removing it.
	/// </summary>
	[ToolboxItem(false)]
	public class ContentPanel : Panel
	{
		/// <summary>
		/// Gets or sets whether the panel is displayed; a hidden panel is still rendered, with
		/// display:none.
		/// </summary>
		[DefaultValue(true), Json(true), Layout(LayoutType.Appearance)]
		[C1Category("Category.Appearance"), C1Description("ContentPanel.DisplayVisible")]
		public virtual bool DisplayVisible
		{
			get { return (bool?)ViewState["DisplayVisible"] ?? true; }
			set { ViewState["DisplayVisible"] = value; }
		}

		/// <summary>
		/// Applies the state that the client stored for the panel.
		/// </summary>
		internal void InitializeStateFromDataStorage(Hashtable state)
		{
			if (state != null && state["DisplayVisible"] != null)
			{
				DisplayVisible = C1ThemeableControl.ToBoolean(state["DisplayVisible"]);
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (!DisplayVisible)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
			}
			base.AddAttributesToRender(writer);
		}
	}
}
