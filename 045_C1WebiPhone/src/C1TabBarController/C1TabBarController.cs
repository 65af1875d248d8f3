using System;
using System.Collections.Generic;
using System.Web;
using System.Drawing.Design;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Drawing;
using System.ComponentModel.Design;

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Provides a tab bar that resembles the tab bar in iPhone applications.
    /// Note: In order to use all of the supported methods and features of the iPhone tab bar
    /// widget you should enable Ajax functionality on the page, using C1.Iphone.C1AjaxManager,
    /// otherwise AutoPostBack="true" mode should be used.
    /// </summary>
    [ParseChildren(true)]
    [ToolboxBitmap(typeof(C1TabBarController), "C1TabBarController.png")]
    [LicenseProvider(typeof(ProductLicenseProvider))]
    [PersistChildren(false)]
    [ToolboxData("<{0}:C1TabBarController runat=server></{0}:C1TabBarController>")]
    [Designer(typeof(Design.C1TabBarControllerDesigner))]
    public class C1TabBarController : C1TabBarControllerBase, IUrlResolutionService
    {
        #region ** fields

        private C1TabBarItemCollection _tabs;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarController"/> class.
        /// </summary>
        public C1TabBarController()
        {
            _tabs = new C1TabBarItemCollection(this);
        }

        #region ** object model

		/// <summary>
        /// A collection of <see cref="C1TabBarItem"/> objects that represents the items on the TabBarController.
        /// </summary>
        [C1Description("C1TabBarController.TabBarItems")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [NotifyParentProperty(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Editor(typeof(C1TabCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public C1TabBarItemCollection TabBarItems
        {
            get
            {
                if (_tabs == null)
                    _tabs = new C1TabBarItemCollection(this);
                return _tabs;
            }
        }
        #endregion

        #region ** overrides

        /// <summary>
        /// Raises the System.Web.UI.Control.PreRender event.
        /// </summary>
        /// <param name="e">An System.EventArgs object that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsDesignMode)
            {
                //register visual style
                ThemeHelper.RegisterRunTimeVisualStyle();
#if !SILVERLIGHT
                CurrentScriptManager.RegisterScriptControl<C1TabBarController>(this);
#endif

                if (Page != null)
                {
                    Page.RegisterRequiresRaiseEvent(this);
                    Page.RegisterRequiresPostBack(this);
                }
            }
        }

        /// <summary>
        /// Returns the CSS class names for the tab controller.
        /// </summary>
        protected override string DetermineControlCssClassName()
        {
            return "C1TabController C1TabController_" + VisualStyle;
        }

        /// <summary>
        /// Gets a collection of System.Web.UI.ScriptDescriptor objects that represent
        /// ECMAScript (JavaScript) client components.
        /// </summary>
        /// <returns>A System.Collections.Generic.IEnumerable collection of client component
        /// script descriptors.</returns>
        protected override List<ScriptDescriptor> GetScriptDescriptors()
        {
            List<ScriptDescriptor> descriptors = new List<ScriptDescriptor>();
            ScriptControlDescriptor descriptor;

            descriptor = new ScriptControlDescriptor("C1.Web.iPhone.C1TabBarController.C1TabBarController", ClientID);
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
            scripts.AddRange(GetControlScriptReferences());
            return scripts;
        }

        /// <summary>
        /// Return a collection of System.Web.UI.ScriptReference for the C1TabBarController control.
        /// </summary>
        public static List<ScriptReference> GetControlScriptReferences()
        {
            List<ScriptReference> scripts = new List<ScriptReference>();

            scripts.AddRange(FrameworkStringConstants.GetPSReferences());
            scripts.AddRange(C1.Web.iPhone.C1Button.C1Button.GetControlScriptReferences());

            scripts.AddRange(C1TabBarControllerBase.GetTabBarCtlFrameworkScripts());

            return scripts;
        }

        #region IUrlResolutionService Members

        string IUrlResolutionService.ResolveClientUrl(string relativeUrl)
        {
            return ResolveClientUrlInternal(relativeUrl);
        }

        #endregion

        internal string ResolveClientUrlInternal(string relativeUrl)
        {
            return Common.GetPlatformResourceUrl(this, this.Page, relativeUrl);
        }

        /// <summary>
        /// Overrides the C1TabBarControllerBase.Items property to
        /// return <see cref="C1TabBarController.TabBarItems"/>.
        /// </summary>
        public override C1TabBarItemCollectionBase Items
        {
            get
            {
                return TabBarItems;
            }
        }
        #endregion
    }
}
