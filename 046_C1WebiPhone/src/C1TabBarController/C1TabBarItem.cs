using System.Collections.Generic;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel;
using C1.Web.iPhone.C1Button;

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Represents a tab item in the <see cref="C1TabBarController"/>.
    /// </summary>
    [ToolboxItem(false)]
    [ToolboxData("<{0}:C1TabBarItem runat=\"server\"></{0}:C1TabBarItem>")]
    public class C1TabBarItem : C1TabBarItemBase
    {
        /// <summary>
        /// Stays null until SetOwnerPanel is called; while null, URL resolution falls back to the
        /// base implementation.
        /// </summary>
        private C1TabBarController _ownerPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabBarItem"/> class.
        /// </summary>
        public C1TabBarItem()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabBarItem"/> class.
        /// </summary>
        /// <param name="text">Text value of the item, which serves as a title of the item.</param>
        public C1TabBarItem(string text) : base(text)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TabBarItem"/> class.
        /// </summary>
        /// <param name="text">Text value of the item, which serves as a title of the item.</param>
        /// <param name="imageUrl">URL reference to an image that will be shown with the text.</param>
        public C1TabBarItem(string text, string imageUrl) : base(text, imageUrl)
        { }
        
        /// <summary>
        /// Gets or sets the position of the image inside the item if image and text are both set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ImagePosition ImagePosition
        {
            // Passes straight to the base; it is overridden only so the attributes above can hide
            // it from the designer and property grid.
            get { return base.ImagePosition; }
            set { base.ImagePosition = value; }
        }

        /// <summary>
        /// Indicates whether the item is hidden.
        /// </summary>
        /// <returns>True if hidden, otherwise false.</returns>
        protected override bool DetermineIsHidden()
        {
            // Only hides outside design mode, so a tab that is not shown stays visible on the
            // designer surface.
            if (!DisplayVisible && !IsDesignMode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines css class to be associated with the particular tab.
        /// It depends on whether this tab is selected or not and whether this is the first or the last one.
        /// </summary>
        /// <returns>Css class to be associated with the particular tab.</returns>
        protected override string DetermineCssClass()
        {
            var result = "C1TabBarItem";

            // First, last and selected are independent, so one item can carry all three classes; a
            // single tab gets "C1TabBarItem C1First C1Last".
            if (IsFirst)
            {
                result += " C1First";
            }

            if (IsLast)
            {
                result += " C1Last";
            }

            if (Selected)
            {
                result += " C1Selected";
            }

            return result;
        }

        /// <summary>
        /// Resolves a client URL through the owner controller when the tab item has one,
        /// otherwise through the base implementation.
        /// </summary>
        protected override string ResolveClientUrlInternal(string relativeUrl)
        {
            // An owned item resolves URLs through its controller, so relative URLs resolve the
            // same way for every tab.
            if (_ownerPanel != null)
            {
                return _ownerPanel.ResolveClientUrlInternal(relativeUrl);
            }
            else
            {
                return base.ResolveClientUrlInternal(relativeUrl);
            }
        }

        /// <summary>
        /// Returns a collection of script descriptors.
        /// </summary>
        /// <returns>Collection of ScriptDescriptor objects, which are used for initialization.</returns>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            var descriptors = new List<ScriptDescriptor>();
            // The client type name must match the type registered by the client script, since the
            // descriptor creates that client component on the element with this ClientID.
            var descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1TabBarController.C1TabBarItem", this.ClientID);

            descriptors.Add(descriptor);
            return descriptors;
        }

        /// <summary>
        /// Gets the client script that should be included in page.
        /// </summary>
        protected override List<ScriptReference> GetScriptReferences()
        {
            // Builds on the base list so that its scripts are registered ahead of this item's
            // script.
            var scriptReferences = base.GetScriptReferences();

            string resourceName = "C1.Web.iPhone.C1TabBarController.Resources.C1TabControllerClient.js";

            // The script is loaded as an embedded resource from the assembly named here; the
            // resource name above must match the embedded file or the client script will not load.
            var scRef = new ScriptReference(resourceName, "C1.Web.iPhone.4");

            scriptReferences.Add(scRef);

            return scriptReferences;
        }

        internal void SetOwnerPanel(C1TabBarController panel)
        {
            _ownerPanel = panel;
        }
    }
}
