/*
 * Supplies design-time support for the view scroller control: a control designer that uses preview
 * rendering and waits for load completion before building design-time HTML, plus a smart-tag
 * action list that adds an open-builder command ahead of the base commands. OpenBuilder snapshots
 * the control's Items and shows the editor form through ShowControlEditorForm. When the control is
 * sited, the dialog runs inside a designer transaction with component change notifications. The
 * snapshot is restored whenever the dialog does not end with OK. NotifyChanged lets other designer
 * code raise changing and changed events for the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Windows.Forms.Design;

using C1.Web.iPhone;

namespace C1.Web.iPhone.Design
{
    [SupportsPreviewControl(true)]    
    public class C1ViewScrollerDesigner : System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// Assigned in Initialize with an as-cast, so it stays null for any other component type;
        /// NotifyChanged checks for that case.
        /// </summary>
        private C1.Web.iPhone.C1ViewScroller.C1ViewScroller _viewScroller;
        private DesignerActionListCollection _actions;

        #region ** overrides
        protected override bool UsePreviewControl
        {
            get { return true; }
        }
        
        public override void Initialize(IComponent component)
        {            
            _viewScroller = component as C1.Web.iPhone.C1ViewScroller.C1ViewScroller;
            base.Initialize(component);
            // Design-time HTML is not generated until the control has completed its load phase.
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
        }
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Built once and cached, with the base actions first and the view scroller list
                // after them.
                if (_actions == null)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1ViewScrollerActionList(this));
                }
                return _actions;
            }
        }

        public void OpenBuilder()
        {
            // Records the current entries of Items in order so a cancelled edit can put them back.
            List<C1.Web.iPhone.C1ViewScroller.C1ScrollerItem> itemList = new List<C1.Web.iPhone.C1ViewScroller.C1ScrollerItem>();
            
            foreach (C1.Web.iPhone.C1ViewScroller.C1ScrollerItem item in _viewScroller.Items)
            {
                itemList.Add(item);
            }

            // create the editor form to use
            C1ViewScrollerDesignerForm editorForm = new C1ViewScrollerDesignerForm(_viewScroller);

            // show the editor form, modifying the property value if the
            // user clicks OK in the editor.
            bool changed = ShowControlEditorForm(_viewScroller, editorForm);

            // Any result other than OK, including the None produced when no UI service exists,
            // rebuilds Items from the snapshot and discards additions, deletions and reordering
            // made in the form.
            if (!changed)
            {
                _viewScroller.Items.Clear();
                foreach (C1.Web.iPhone.C1ViewScroller.C1ScrollerItem item in itemList)
                {
                    _viewScroller.Items.Add(item);
                }
            }
        }

        public bool ShowControlEditorForm(object control, Form editorForm)
        {
            DialogResult result;
            // The control must be an IComponent; a sited one is edited inside a designer
            // transaction, while an unsited one is shown as a plain modal dialog.
            IServiceProvider site = ((IComponent)control).Site;
                        
            if (site != null)
            {
                IDesignerHost service = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                // The transaction groups the edit into one unit that is committed on OK, cancelled
                // otherwise, and disposed in finally.
                DesignerTransaction designerTransaction = service.CreateTransaction("EditControl");

                try
                {
                    IUIService uIService = (IUIService)site.GetService(typeof(IUIService));
                    IComponentChangeService changeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
                    
                    // Without a UI service the dialog is never shown and the result is None, so
                    // the transaction is cancelled.
                    if (uIService != null)
                    {
                        // Changing is raised before the dialog so the host sees the prior state;
                        // the matching Changed is raised only on OK.
                        changeService.OnComponentChanging(control, null);
                        result = uIService.ShowDialog(editorForm);
                    }
                    else result = DialogResult.None;

                    if (result == DialogResult.OK)
                    {
                        changeService.OnComponentChanged(control, null, null, null);
                        designerTransaction.Commit();
                    }
                    else designerTransaction.Cancel();
                }
                finally
                {
                    if (designerTransaction != null)
                        ((IDisposable)designerTransaction).Dispose();                
                }
            }
            else result = editorForm.ShowDialog();

            // The form is disposed once either dialog path returns, so callers must not reuse it
            // afterwards.
            editorForm.Dispose();
            editorForm = null;            

            return result == DialogResult.OK;            
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            return base.GetDesignTimeHtml(regions);
        }
        #endregion
        internal void NotifyChanged()
        {
            if (_viewScroller == null)
            {
                // designer not activated.
                return;
            }

            // Raising Changing and then Changed with no member tells the designer that the whole
            // control changed.
            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (changeService != null)
            {
                // notify that the control has been changed.
                changeService.OnComponentChanging(_viewScroller, null);
                changeService.OnComponentChanged(_viewScroller, null, null, null);
            }
        }
    }

    #region ** C1ViewScrollerActionList
    /// <summary>
    /// Provides the list of available commands to implement in smart tag menu.
    /// </summary>
	internal class C1ViewScrollerActionList : BaseDesignerActionList
    {
        /// <summary>
        /// Holds the component cast to a view scroller, or null when the component is another type.
        /// </summary>
        private C1.Web.iPhone.C1ViewScroller.C1ViewScroller _tabBarControllerBase;
        private DesignerActionItemCollection _actions = null;

        /// <summary>
        /// Initializes a member of the <see cref="C1ViewScrollerActionList" /> class.
        /// </summary>
        /// <param name="designer">The C1ViewScrollerDesigner instance.</param>
        public C1ViewScrollerActionList(C1ViewScrollerDesigner designer) : base(designer)
        {
            _tabBarControllerBase = Component as C1.Web.iPhone.C1ViewScroller.C1ViewScroller;
        }
        public void OpenBuilder()
        {
            // Opening the editor is delegated to the designer, which owns the snapshot,
            // transaction and restore logic.
            C1ViewScrollerDesigner designer = Designer as C1ViewScrollerDesigner;

            designer.OpenBuilder();
        }

        /// <summary>
        /// Retrieves the collection of <see cref="DesignerActionItem"/> objects contained in the list.
        /// </summary> 
        /// <returns>
        /// A <see cref="DesignerActionItemCollection"/> object that contains the <see cref="DesignerActionItem"/> objects in the list.
        /// </returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            // Cached after the first call, with the open-builder command ahead of the base items;
            // its name and description come from localized strings, and the trailing true also
            // exposes it as a designer verb.
            if (_actions == null)
            {
                _actions = new DesignerActionItemCollection();
                _actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1ViewScroller.SmartTag.OpenBuilder"), "", C1Localizer.GetString("C1ViewScroller.SmartTag.OpenBuilderDescription"), true));
                AddBaseSortedActionItems(_actions);
            }

            return _actions;
        }
    }
    #endregion
}
