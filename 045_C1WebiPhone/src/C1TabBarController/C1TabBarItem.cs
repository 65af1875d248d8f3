using System.Collections.Generic;
using C1.Web.iPhone;
using System.ComponentModel;
using System.Collections;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Web.UI;
using C1.Web.iPhone.Json;

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Provides one tab on the C1TabBarController.
    /// </summary>
    [ToolboxData("<{0}:C1TabBarItem runat=\"server\"></{0}:C1TabBarItem>")]
    [ToolboxItem(false)]
    public class C1TabBarItem : C1TabBarItemBase
    {
        /// <summary>
        /// Stays null until InitOwner is called; URLs then resolve through the base implementation.
        /// </summary>
        private C1TabBarController _ownerController;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarItem"/> class.
        /// </summary>
        public C1TabBarItem() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarItem"/> class setting <see cref="C1TabBarItemBase.Text"/> property.
        /// </summary>
        public C1TabBarItem(string text)
            : base(text) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarItem"/> class setting both <see cref="C1TabBarItemBase.Text"/> and <see cref="C1TabBarItemBase.ImageUrl"/>.
        /// </summary>
        public C1TabBarItem(string text, string imageUrl)
            : base(text, imageUrl) { }

        #region Image Position

        /// <summary>
        /// The position of the image for the tab. Currently not supported for C1TabBarItem.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override C1.Web.iPhone.C1Button.ImagePosition ImagePosition
        {
            get
            {
                return base.ImagePosition;
            }
            set
            {
                base.ImagePosition = value;
            }
        }
        #endregion

        /// <summary>
        /// Determines whether the item is hidden.
        /// </summary>
        /// <returns>True if the item is not displayed at run time; otherwise, false.</returns>
        protected override bool DetermineIsHidden()
        {
            // At design time hidden items still report as shown, so they can be edited on the
            // design surface.
            if (!DisplayVisible && !IsDesignMode)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Determine what class name is applied to this widget.
        /// </summary>
        /// <returns>The class name applied to the C1TabBarItem.</returns>
        protected override string DetermineCssClass()
        {
            string css = "C1TabBarItem";

            // The flags can combine; a single tab is both first and last, so it gets "C1TabBarItem
            // C1First C1Last".
            if (this.IsFirst)
            {
                css += " C1First";
            }

            if (this.IsLast)
            {
                css += " C1Last";
            }

            if (this.Selected)
            {
                css += " C1Selected";
            }

            return css;
        }

        /// <summary>
        /// Resolves a server URL from the specified URL.
        /// </summary>
        /// <param name="relativeUrl">A relative URL.</param>
        /// <returns>An absolute URL.</returns>
        protected override string ResolveClientUrlInternal(string relativeUrl)
        {
            if (_ownerController != null)
                return _ownerController.ResolveClientUrlInternal(relativeUrl);
            else
                return base.ResolveClientUrlInternal(relativeUrl);
        }

        /// <summary>
        /// Gets a collection of System.Web.UI.ScriptDescriptor objects that represent
        /// ECMAScript (JavaScript) client components.
        /// </summary>
        /// <returns>A System.Collections.Generic.IEnumerable collection of client component
        /// script descriptors.</returns>
        protected override List<System.Web.UI.ScriptDescriptor> GetScriptDescriptors()
        {
            List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            ScriptControlDescriptor descriptor;

            descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1TabBarController.C1TabBarItem", this.ClientID);

            descriptors.Add(descriptor);

            return descriptors;
        }

        /// <summary>
        /// Returns a list of client script file paths that are required so that the ECMAScript (JavaScript)
        /// for the client component can run.
        /// </summary>
        /// <returns>A list of System.Web.UI.ScriptReference objects that represent ECMAScript
        /// libraries to register.</returns>
        protected override List<ScriptReference> GetScriptReferences()
        {
            List<ScriptReference> scripts = base.GetScriptReferences();

            string jsPath = "C1.Web.iPhone.C1TabBarController.Resources.C1TabControllerClient.js";
            // The script reference is built from an embedded resource name together with an
            // assembly name.
            var reference = new ScriptReference(jsPath, "C1.Web.iPhone.3");
            // Asks the client script loader to be told once this script has finished loading.
            reference.NotifyScriptLoaded = true;
            scripts.Add(reference);

            return scripts;
        }

        /// <summary>
        /// Internally used by Controller to initialize / reset UrlResolver
        /// </summary>
        /// <param name="owner">C1TabBarControllerBase instance which is owner of item</param>
        internal void InitOwner(C1TabBarController owner)
        {
            // Gives the item its controller so relative URLs resolve against the controller.
            _ownerController = owner;
        }
    }
}
