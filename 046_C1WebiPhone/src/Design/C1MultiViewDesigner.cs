using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using Control = System.Web.UI.Control;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// For internal use.
    /// C1MultiView Designer
    /// </summary>
    public class C1MultiViewDesigner : System.Web.UI.Design.ControlDesigner
    {
        #region ** fields

        private C1.Web.iPhone.C1MultiView.C1MultiView _multiPage;
        private DesignerActionListCollection _actions;
        private C1.Web.iPhone.C1MultiView.C1View _pageViewEditing;

        #endregion ** fields

        #region ** ctor

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // Asks the designer host to wait until the page has finished loading before it
            // requests design-time HTML.
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);

            _multiPage = (C1.Web.iPhone.C1MultiView.C1MultiView)component;
        }

        #endregion ** ctor

        #region ** object model

        // add smart tag
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Built once and cached, so smart-tag items are not recreated each time the panel
                // opens.
                if (_actions == null)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1MultiPageActionList(this));
                }
                return _actions;
            }
        }

        /// <summary>
        /// Displays the builder for C1MultiView.
        /// </summary>
        public void OpenBuilder()
        {
            // save views
            List<C1.Web.iPhone.C1MultiView.C1View> pages = new List<C1.Web.iPhone.C1MultiView.C1View>();
            // Keeps a copy of the current view list so it can be restored if the builder dialog is
            // cancelled.
            foreach (C1.Web.iPhone.C1MultiView.C1View item in _multiPage.Views)
            {
                pages.Add(item);
            }


            // actually edit views
            C1MultiViewDesignerForm frm = new C1MultiViewDesignerForm(_multiPage);
            bool changed = ShowControlEditorForm(_multiPage, frm);
            // restore views if user canceled
            if (!changed)
            {
                // Puts back the same view instances in their original order after a cancelled
                // edit.
                _multiPage.Views.Clear();
                foreach (C1.Web.iPhone.C1MultiView.C1View item in pages)
                {
                    _multiPage.Views.Add(item);
                }
            }
        }

        /// <summary>
        /// Displays the builder form for this designer.
        /// </summary>
        /// <param name="control">The associated designer control.</param>
        /// <param name="editorForm">The form to show.</param>
        public bool ShowControlEditorForm(object control, Form editorForm)
        {
            DialogResult dr;
            IComponent component = (IComponent)control;
            IServiceProvider isp = component.Site;

            if (isp != null)
            {
                // create designer transaction for all the property/data changes
                // that can be done in the designer form (within one tx so
                // they can be all undone at once)
                IDesignerHost idh = (IDesignerHost)isp.GetService(typeof(IDesignerHost));
                // Every change made in the form goes into one transaction, so a single undo
                // reverts all of them.
                DesignerTransaction dt = idh.CreateTransaction("EditControl");

                // show designer form
                using (dt as IDisposable)
                {
                    IUIService uis = (IUIService)isp.GetService(typeof(IUIService));
                    IComponentChangeService ccs = (IComponentChangeService)isp.GetService(typeof(IComponentChangeService));
                    if (uis != null)
                    {
                        // start to record possible property changes
                        ccs.OnComponentChanging(control, null);

                        // show the editor form
                        dr = uis.ShowDialog(editorForm);
                    }
                    else
                    {
                        dr = DialogResult.None;
                    }

                    // if OK was clicked, register changes
                    if (dr == DialogResult.OK)
                    {
                        // record possible property changes
                        ccs.OnComponentChanged(control, null, null, null);

                        // commit any data/property changes in the designer form
                        dt.Commit();
                    }
                    else // cancel all the changes, including latest property changes
                    {
                        // Cancelling the transaction also reverses changes already made by the
                        // form.
                        dt.Cancel();
                    }
                }
            }
            else
            {
                // cannot use UI service -> just launch as dialog with
                // no ability to undo changes to the control being edited
                dr = editorForm.ShowDialog();
            }

            // The form is always disposed here, so callers must not reuse it after this call.
            editorForm.Dispose();
            editorForm = null;

            return (dr == DialogResult.OK);
        }
                /// <summary>
        /// Gets the HTML markup that provides a visual representation of the control.
        /// </summary>
        /// <param name="regions">
        /// A <see cref="T:System.Web.UI.Design.DesignerRegionCollection"/>  containing the editable and locked regions of 
        /// the control.
        /// </param>
        /// <returns>The HTML markup that provides the visual representation for the control.</returns>
        public override String GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            if (this._multiPage.SelectedPageView != null)
            { 
                // Marks the selected view as region 0, the index of the editable region added
                // below.
                _multiPage.SelectedPageView.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, "0");
            }

            // Added even when no view is selected; content requests then return an empty string.
            regions.Add(new EditableDesignerRegion(this, "PageContent", false));

            String html = base.GetDesignTimeHtml(regions);

            return html;
        }

        /// <summary>
        /// Returns the persisted inner HTML content of the specified editable region.
        /// </summary>
        /// <param name="region">
        /// The <see cref="T:System.Web.UI.Design.EditableDesignerRegion"/> in the <see cref="T:System.Web.UI.Design.DesignerRegionCollection"/> whose content is to be retrieved. 
        /// </param>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the persisted HTML content of the editable region.
        /// </returns>
        public override String GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            // Cleared first, so a later save cannot write into a view picked during an earlier
            // request.
            _pageViewEditing = null;

            IDesignerHost host = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                return string.Empty;
            }

            if (this._multiPage == null)
            {
                return string.Empty;
            }

            // Remembers which view was handed out so that saved content goes back to that same
            // view even if the selection changes.
            _pageViewEditing = this._multiPage.SelectedPageView;
            if (_pageViewEditing == null)
            {
                return string.Empty;
            }

            System.IO.TextWriter sw = new System.IO.StringWriter();
            foreach (Control child in _pageViewEditing.Controls)
            {
                // Each child is written back as markup so the designer can show it for in-place
                // editing.
                ControlPersister.PersistControl(sw, child, host);
            }

            string content = sw.ToString();

            return content;
        }

        /// <summary>
        /// Sets the HTML content for the specified editable region.
        /// </summary>
        /// <param name="region">
        /// The editable region to set HTML content for. This is a member of the designer region collection returned from the 
        /// <see cref="M:System.Web.UI.Design.ControlDesigner.GetDesignTimeHtml(System.Web.UI.Design.DesignerRegionCollection)"/>  method.
        /// </param>
        /// <param name="content">The content to associate with the region.</param>
        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, String content)
        {
            // A null value means nothing to save, whereas an empty string clears the view.
            if (content == null)
            {
                return;
            }

            IDesignerHost host = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                return;
            }

            if (this._multiPage == null)
            {
                return;
            }

            if (_pageViewEditing == null)
            {
                return;
            }


            using (DesignerTransaction t = host.CreateTransaction("SetEditableDesignerRegionContent"))
            {
                // Replaces all children, so any control missing from the edited markup is removed
                // from the view.
                _pageViewEditing.Controls.Clear();

                if (!string.IsNullOrEmpty(content))
                {
                    Control[] controls = ControlParser.ParseControls(host, content);
                    foreach (Control control in controls)
                    {
                        _pageViewEditing.Controls.Add(control);
                    }
                }

                t.Commit();
            }
        }

        #endregion

        #region ** implementation

        internal void NotifyChanged()
        {
            if (_multiPage == null)
            {
                return;
            }

            IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (changeService != null)
            {
                // Raising both events with no member marks the whole control as changed, so the
                // host saves it and refreshes.
                changeService.OnComponentChanging(_multiPage, null);
                changeService.OnComponentChanged(_multiPage, null, null, null);
            }
        }

        #endregion
    }
}
