/*
 * Gives a C1Dialog design-time support in which its Content template can be edited in place on the
 * design surface. GetDesignTimeHtml registers one editable region named "Content", and
 * CreateChildControls tags the dialog's content panel as that region. When the host asks for the
 * region's markup, the current template is written out with ControlPersister. When the host hands
 * back edited markup, ControlParser turns it into a template, which is assigned to the "Content"
 * property. Initialize must run first, because every other member except NotifyChanged reads
 * _owner without a null check.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using C1.Web.iPhone.C1Dialog;
using System.Web.UI;

namespace C1.Web.iPhone.Design
{
    using System.Web.UI.Design.WebControls;
    using C1Dialog = global::C1.Web.iPhone.C1Dialog.C1Dialog;

    public class C1DialogDesigner : CompositeControlDesigner
    {
        #region ** fields
    
        /// <summary>
        /// The dialog being designed, cast from the component in Initialize.
        /// </summary>
        private C1Dialog _owner;
        private DesignerActionListCollection _actions;
        #endregion

        #region ** properties

        /// <summary>
        /// Returning false keeps the design surface from offering resize handles for the dialog.
        /// </summary>
        public override bool AllowResize
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region ** overrides
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The attribute value "0" is the index of the region in the collection built by
            // GetDesignTimeHtml, where the Content region is the first and only entry added.
            if (_owner.ContentPanel != null)
            {
                _owner.ContentPanel.Attributes.Add(DesignerRegion.DesignerRegionAttributeName, "0");
                _owner.ContentPanel.Style.Add(HtmlTextWriterStyle.BackgroundColor, "#7f7f7f");
            }
        }

        public override string GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            // With no region collection from the host, no editable region is registered and the
            // plain design-time HTML is returned.
            if (regions == null)
                return base.GetDesignTimeHtml(regions);
            TemplateDefinition templateDefinition = new TemplateDefinition(this, "Content", this.Component, "Content");
            EditableDesignerRegion editableDesignerRegion = new TemplatedEditableDesignerRegion(templateDefinition);
            editableDesignerRegion.Description = "Content";
            // Adding this region first gives it index 0, matching the attribute set on the content
            // panel in CreateChildControls.
            regions.Add(editableDesignerRegion);
            return base.GetDesignTimeHtml(regions);
        }
        protected override void OnClick(DesignerRegionMouseEventArgs e)
        {
            base.OnClick(e);
            // Only clicks inside the Content region trigger a redraw of the design-time HTML.
            if (e.Region != null && e.Region.Name == "Content")
            {
                UpdateDesignTimeHtml();
            }
        }

        public override string GetEditableDesignerRegionContent(EditableDesignerRegion region)
        {
            // Assumes the component is sited, since Site is used without a null check; with no
            // designer host the region shows empty markup.
            IDesignerHost designerHost = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
            if (designerHost == null)
                return string.Empty;
            TemplatedEditableDesignerRegion editableDesignerRegion = region as TemplatedEditableDesignerRegion;
            if (editableDesignerRegion != null)
            {
                ITemplate template = null;
                if (region.Name == "Content")
                {
                    template = _owner.Content;
                }

                // A null Content template, or a region that is not templated, falls through to the
                // base implementation.
                if (template != null)
                {
                    return ControlPersister.PersistTemplate(template, designerHost);
                }
            }
            return base.GetEditableDesignerRegionContent(region);
        }

        public override void SetEditableDesignerRegionContent(EditableDesignerRegion region, string content)
        {
            // Null content is ignored, so the existing template stays as it was.
            if (content == null)
                return;
            IDesignerHost designerHost = (IDesignerHost)this.Component.Site.GetService(typeof(IDesignerHost));
            if (designerHost == null)
                return;
            if (region != null)
            {
                ITemplate template = ControlParser.ParseTemplate(designerHost, content);
                PropertyDescriptor propertyDescriptor = null;
                if (region.Name == "Content")
                {
                    propertyDescriptor = TypeDescriptor.GetProperties(this.Component)["Content"];
                }
                if (template != null)
                {
                    propertyDescriptor.SetValue(this.Component, template);
                }
            }
        }
        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // Any rendering exception is replaced by a localized placeholder, so the exception
            // text itself never reaches the design surface.
            return this.CreatePlaceHolderDesignTimeHtml(C1Localizer.GetString("Base.Exception.ErrorDesignTimeHtml"));
        }
        #endregion        
        #region ** public implementation
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            this._owner = (C1Dialog)component;
        }
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is built once and cached: the base lists come first, then the
                // dialog's own list.
                if (_actions == null)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1DialogActionList(this));
                }

                return _actions;
            }
        }

        /// <summary>
        /// Raises a changing/changed pair with no member descriptor, so the host treats the whole
        /// dialog as modified.
        /// </summary>
        internal void NotifyChanged()
        {
            if (_owner == null)
                return;

            IComponentChangeService svc = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
            if (svc != null)
            {
                svc.OnComponentChanging(_owner, null);
                svc.OnComponentChanged(_owner, null, null, null);
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds only the base smart-tag items to the dialog's smart tag, building them once on first
    /// request.
    /// </summary>
    class C1DialogActionList : BaseDesignerActionList
    {
        C1Dialog _tabBarControllerBase;
        DesignerActionItemCollection _actions;

        public C1DialogActionList(C1DialogDesigner designer)
            : base(designer)
        {
            this._tabBarControllerBase = Component as C1Dialog;
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            if (_actions == null)
            {
                _actions = new DesignerActionItemCollection();
                this.AddBaseSortedActionItems(_actions);
            }
            return _actions;
        }
    }
}
