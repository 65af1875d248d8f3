using System;
using System.Collections.Generic;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Web.UI.Design.WebControls;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web;
using System.ComponentModel;
using System.Text;
using System.Data;
using System.ComponentModel.Design;

using C1.Web.iPhone.C1TabBarController;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// C1TabBarControllerDesigner contains designer for the control at design time.
    /// </summary>
    [SupportsPreviewControl(true)]
    public class C1TabBarControllerDesigner : System.Web.UI.Design.ControlDesigner
    {
        private C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase _tabBarControllerBase;
        private DesignerActionListCollection _actions;
        
        /// <summary>
        /// Initializes the designer and loads the specified component.
        /// </summary>
        /// <param name="component"></param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            _tabBarControllerBase = (C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase)component;
        }

        /// <summary>
        /// Gets the ActionLists collection.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The list is built once and cached, so the smart-tag actions are created only on
                // first access.
                if (_actions == null)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1TabBarControllerActionList(this));
                }
                return _actions;
            }
        }

        /// <summary>
        /// Open the C1TabBarController designer form.
        /// </summary>
        public void OpenBuilder()
        {
            // save all items of the control.
            List<C1TabBarItemBase> items = new List<C1TabBarItemBase>();
            // Only references to the existing item objects are copied, so a Cancel restores the
            // original items and their order, but any property edits the dialog made directly on
            // those item objects stay in place.
            foreach (C1TabBarItemBase item in _tabBarControllerBase.Items)
            {
                items.Add(item);
            }

            C1TabBarControllerDesignerForm form = new C1TabBarControllerDesignerForm(_tabBarControllerBase);
            if (!ShowControlEditorForm(_tabBarControllerBase, form))
            {
                // the user clicked Cancel in the dialog, so revert our changes.
                _tabBarControllerBase.Items.Clear();
                foreach (C1TabBarItemBase item in items)
                {
                    _tabBarControllerBase.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// This method brings up a form associated with the control and check whether the control wants to 
        /// persist its design-time changes (in the form) or discard them.
        /// </summary>
        /// <param name="control">The control whose editor form is shown.</param>
        /// <param name="editorForm">The form which will be shown in IDE.</param>
        /// <returns></returns>
        public bool ShowControlEditorForm(object control, Form editorForm)
        {
            DialogResult result;

            IServiceProvider provider = ((IComponent)control).Site;

            if (provider != null)
            {                
                IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));

                // Changes made while the dialog is open go into one designer transaction, so
                // confirming commits them as a single undo step and any other result cancels it.
                using (DesignerTransaction transaction = host.CreateTransaction("EditControl"))
                {
                    IUIService uiService = (IUIService)provider.GetService(typeof(IUIService));
                    IComponentChangeService compChangeSvc = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
                    if (uiService != null)
                    {
                        // Raising the changing notification before the dialog opens lets the
                        // designer record the control's state before any edit. If uiService is
                        // null, no dialog is shown and the result stays None, which the caller
                        // treats as Cancel.
                        compChangeSvc.OnComponentChanging(control, null);
                        result = uiService.ShowDialog(editorForm);
                    }
                    else
                        result = DialogResult.None;

                    if (result == DialogResult.OK)
                    {
                        // The changed notification is raised only on OK, so the designer persists
                        // the new items only when the user confirms.
                        compChangeSvc.OnComponentChanged(control, null, null, null);
                        transaction.Commit();
                    }
                    else
                        transaction.Cancel();
                }
            }
            else
                result = editorForm.ShowDialog();

            // The form is disposed here on every path, so a caller must not reuse a form after
            // passing it in.
            editorForm.Dispose();
            editorForm = null;
            return (result == DialogResult.OK);
        }

        /// <summary>
        /// Returns the HTML markup required to create a visual representation of this rendering surface.
        /// </summary>
        /// <param name="regions"></param>
        /// <returns></returns>
        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {            
            return base.GetDesignTimeHtml(regions);
        }

        internal void NotifyChanged()
        {
            if (_tabBarControllerBase == null)
                return;

            // Raising changing and then changed marks the control as modified so the designer
            // persists its current state; with no change service this does nothing.
            IComponentChangeService ccClass = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
            if (ccClass != null)
            {
                ccClass.OnComponentChanging(_tabBarControllerBase, null);
                ccClass.OnComponentChanged(_tabBarControllerBase, null, null, null);
            }
        }
    }

    /// <summary>
    /// The C1TabBarController action list.
    /// </summary>
    class C1TabBarControllerActionList : BaseDesignerActionList
    {
        private C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase _tabBarControllerBase;
        private DesignerActionItemCollection _actions;
        
        public C1TabBarControllerActionList(C1TabBarControllerDesigner designer)
            : base(designer)
        {
            _tabBarControllerBase = Component as C1.Web.iPhone.C1TabBarController.C1TabBarControllerBase;
        }

        public void OpenBuilder()
        {
            C1TabBarControllerDesigner designer = Designer as C1TabBarControllerDesigner;
            designer.OpenBuilder();
        }

        /// <summary>
        /// Gets a collection of DesignerActionItem objects.
        /// </summary>
        /// <returns>Returns the collection of DesignerActionItem objects.</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // The item list is built once. Which smart-tag label appears depends on the concrete
            // type of the control: tab bar and segmented buttons each get their own localized text
            // for the same OpenBuilder method.
            if (_actions == null)
            {
                _actions = new DesignerActionItemCollection();
                if (_tabBarControllerBase as C1TabBarController.C1TabBarController != null)
                {
                    // The name "OpenBuilder" must match the public method on this class, because
                    // the designer finds that method by name.
                    _actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1TabBarController.SmartTag.OpenBuilder"), "", C1Localizer.GetString("C1TabBarController.SmartTag.OpenBuilderDescription"), true));
                }
                else if (_tabBarControllerBase as C1SegmentedButtons.C1SegmentedButtons != null)
                {
                    _actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1SegmentedButtons.SmartTag.OpenBuilder"), "", C1Localizer.GetString("C1SegmentedButtons.SmartTag.OpenBuilderDescription"), true));
                }

                // Base items are added after the builder entry, so the builder action appears
                // first.
                AddBaseSortedActionItems(_actions);
            }

            return _actions;
        }
    }
}
