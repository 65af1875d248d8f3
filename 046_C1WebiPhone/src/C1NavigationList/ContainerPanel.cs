namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	///     Class ContainerPanel.
	/// </summary>
	[ToolboxItem(false)]
	public class ContainerPanel : Panel
	{
		/// <summary>
		/// The path is appended raw to a class name, so it should contain no spaces, or it would
		/// split into several classes.
		/// </summary>
		private string _path;
		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="path">
		///     A parameter <see cref="string"/>.
		/// </param>
		public ContainerPanel(string path)
		{
			_path = path;
		}

		#region Render

		/// <summary>
		///     Outputs server control content to a provided <see cref="System.Web.UI.HtmlTextWriter"/> object and stores tracing information about the control if tracing is enabled.
		/// </summary>
		/// <remarks>
		///     <para>Attribute <b>class</b> is set to "C1Container C1Container-" followed by the path.</para>
		///     <para>Attribute <b>style.display</b> is set to "block" if there is no HTTP context or javascript is disabled.</para>
		/// </remarks>
		/// <param name="writer">
		///     The <see cref="System.Web.UI.HtmlTextWriter"/> object that receives the control content. 
		/// </param>
		protected override void Render(HtmlTextWriter writer)
		{
			//Render attributes.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container C1Container-" + _path);

			// With no HTTP context, as at design time, or with script disabled, the container is
			// forced visible, because no script would reveal it.
			if (HttpContext.Current == null || Common.IsJavascriptDisabled == true)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
			}
			// Render control.
			base.Render(writer);
		}

		#endregion
		
	}
}
