namespace C1.Web.iPhone.C1NavigationList
{
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Class, that represents level container (Panel).
    /// </summary>
    [ToolboxItem(false)]
    public class ContainerPanel : Panel
    {
        #region ** fields

        private string _path;

        #endregion

        #region ** constructors

        /// <summary>
        /// Constructor for ContainerPanel
        /// </summary>
        /// <param name="path">level container path</param>
        public ContainerPanel(string path)
        {
            _path = path;
        }

        #endregion

        #region ** overriden

        /// <summary>
        /// Renders panel's html
        /// </summary>
        /// <param name="writer">HtmlTextWriter instance</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Adds both a shared class and a path-specific class, e.g. path "0_2" gives
            // "C1Container C1Container-0_2", so client styles and scripts can target one level.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container " + "C1Container-" + _path);
            // in case of disabled javascript set "display:block"
            if (HttpContext.Current == null || Common.IsJavascriptDisabled)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
            // Attributes added to the writer before base.Render are applied to the panel's own
            // opening tag.
            base.Render(writer);
        }

        #endregion
    }
}
