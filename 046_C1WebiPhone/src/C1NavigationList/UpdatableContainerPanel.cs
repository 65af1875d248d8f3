/*
 * An update panel that wraps its content in a block element with the classes "C1Container
 * C1Container-" plus a path, and refreshes only when an update targets it.
 */
namespace C1.Web.iPhone.C1NavigationList
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Windows.Forms.Design;
	using System.Windows.Forms;

	/// <summary>
	///     Class UpdatableContainerPanel.
	/// </summary>
	[ToolboxItem(false)]
	public class UpdatableContainerPanel : UpdatePanel
	{
		private string _path;
		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="path">
		///     A parameter <see cref="string"/>.
		/// </param>
		public UpdatableContainerPanel(string path)
		{
			_path = path;
			this.RenderMode = UpdatePanelRenderMode.Block;
			// Conditional mode keeps this panel from refreshing on every asynchronous postback of
			// the page.
			this.UpdateMode = UpdatePanelUpdateMode.Conditional;
		}

		#region Render

		protected override void Render(HtmlTextWriter writer)
		{
			// Queued before base.Render so it lands on the panel's outer element; path "0_2" gives
			// "C1Container C1Container-0_2".
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container C1Container-" + _path);
			base.Render(writer);
		}

		#endregion

		#region Properties

		public string Path
		{
			get { return _path; }
			// A new path takes effect at the next render.
			set { _path = value; }
		} 

		#endregion
	}

}
