namespace C1.Web.iPhone.C1NavigationList
{
    using System.ComponentModel;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Class, that represents level container panel
    /// </summary>
    [ToolboxItem(false)]
    public class UpdatableContainerPanel : UpdatePanel
    {
        #region ** fields

        private string _path;

        #endregion

        #region ** constructors

        /// <summary>
        /// Constructor for UpdatableContainerPanel
        /// </summary>
        /// <param name="path">level container path</param>
        public UpdatableContainerPanel(string path)
        {
            _path = path;
            // Block render mode makes the panel render as a div, matching the block wrapper that
            // ContainerPanel renders.
            RenderMode = UpdatePanelRenderMode.Block;
            // With Conditional mode the panel refreshes only when it is explicitly updated or
            // triggered, not on every asynchronous postback.
            UpdateMode = UpdatePanelUpdateMode.Conditional;
        }

        #endregion

        #region ** overriden

        /// <summary>
        /// Renders panel's html
        /// </summary>
        /// <param name="writer">HtmlTextWriter instance</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Same class scheme as ContainerPanel, so client code treats both panel types alike;
            // unlike ContainerPanel, this panel adds no display:block fallback.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Container " + "C1Container-" + _path);
            base.Render(writer);
        }

        #endregion

        #region ** properties

        /// <summary>
        /// Gets or sets the level container path
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                // Changing the path after construction changes the class rendered on the next
                // Render.
                _path = value;
            }
        }

        #endregion
    }
}
