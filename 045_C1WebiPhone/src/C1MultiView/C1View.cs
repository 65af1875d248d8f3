using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
//
using C1.Web.iPhone;

namespace C1.Web.iPhone.C1MultiView
{
    /// <summary>
    /// Represents a page within a control (C1MultiView) that contains multiple pages (C1Views).
    /// </summary>
    [PersistChildren(true)]
    [ParseChildren(false)]
    [ToolboxItem(false)]
    public class C1View : ContentPanel
    {
        /// <summary>
        /// Set when the view enters a C1ViewCollection; Index and Selected dereference it, so a
        /// view that was never added to a multi view throws there.
        /// </summary>
        private C1MultiView _owner;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1View"/> class.
        /// </summary>
        public C1View()
        {
            // standard init
            ScrollBars = ScrollBars.None;
        }

        #region Public Properties

        /// <summary>
        /// Gets the multi view control that the view belongs to.
        /// </summary>
        protected internal C1MultiView Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        #endregion

        #region Internal Properties
        internal int Index
        {
            // Position in the owner's collection, or -1 once the view has been removed from it.
            get { return _owner.Views.IndexOf(this); }
        }
        
        /// <summary>
        /// A hidden view never counts as selected, even when its index equals the owner's
        /// SelectedIndex.
        /// </summary>
        internal bool Selected
        {
            get
            {
                if (!DisplayVisible)
                {
                    return false;
                }
                return (Index == _owner.SelectedIndex);
            }
        }
        #endregion        

        #region hide properties
        /// <summary>
        /// Gets or sets the width of the control. (Regardless of the value of
        /// this property, the actual width of the View is 100% of the multiview"s width.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        /// <summary>
        /// Gets or sets the height of the control. (Regardless of the value of this
        /// property, the actual height of the View is 100% of the multiview"s height.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        /// <summary>
        /// Gets or sets the System.Web.UI.WebControls.Style.ToolTip text for the control. (To set tooltips use the properties available on the C1.iPhone.TabItem object.)
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ToolTip 
        {
            get { return base.ToolTip; }
            set { base.ToolTip = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a server control is visible on the System.Web.UI.Page.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Visible 
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether themes apply to this control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override bool EnableTheming
        {
            get { return base.EnableTheming; }
            set { base.EnableTheming = value; }
        }

        /// <summary>
        /// Gets or sets the caption for a grouping container, such as a GroupBox or Panel, that is bound to a control or set of server controls.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string GroupingText
        {
            get { return base.GroupingText; }
            set { base.GroupingText = value; }
        }
        #endregion

        #region Serializable properties
        /// <summary>
        /// Gets or sets the text for the view.
        /// </summary>
        [C1Description("C1View.Text")]
        [DefaultValue("")]
        [Localizable(true)]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [Json(true, true, "")]
        public string Text
        {
            get
            {
                object s = this.ViewState["Text"];
                return ((s == null) ? string.Empty : ((string)s));
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// A user defined string value that can be used for each tab. The value of this property is available through the client-side API.
        /// </summary>
        [C1Description("C1View.Value")]
        [DefaultValue("")]
        [Localizable(true)]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        [Json(true, true, "")]
        public string Value
        {
            get
            {
                object s = this.ViewState["Value"];
                return ((s == null) ? string.Empty : ((string)s));
            }
            set
            {
                this.ViewState["Value"] = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called with the property table but adds nothing, so a view contributes no extra entries.
        /// </summary>
        internal void ExportPropertyValues(Hashtable propertyValues)
        {
        }
        #endregion

        #region Rendering

         /// <summary>
         /// Sends content to a provided System.Web.HttpContext.Response object.
         /// </summary>
         /// <param name="htmlTextWriter">A System.Web.UI.HtmlTextWriter object that receives the control content.</param>
        protected override void Render(HtmlTextWriter htmlTextWriter)
        {
            // Keep the class as it was before rendering so it can be put back at the end.
            string cssClass0 = this.CssClass;
            HtmlTextWriterWrapper wr = new HtmlTextWriterWrapper(htmlTextWriter);
            // A hidden view is still written out, only with display:none, so its markup stays in
            // the page.
            if (!this.DisplayVisible)
                wr.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            // Always emits the C1View and C1Page classes, followed by the user's CssClass when one
            // is set.
            wr.AddAttribute(HtmlTextWriterAttribute.Class, "C1View C1Page" + ((string.IsNullOrEmpty(this.CssClass)) ? "" : (" " + this.CssClass)));
            // In BlackBerry mode the tag is opened through the wrapper and an explicit height is
            // written inline; otherwise the normal begin tag is used, which writes the control's
            // own attributes as well.
            if (Common.IsBlackBerryMode)
            {
                if (this.Height.IsEmpty == false)
                    wr.AddStyleAttribute("height", this.Height.ToString());
                wr.RenderBeginTag(this.TagKey);
            }
            else
            {
                RenderBeginTag(wr.writer);
            }
            RenderContents(wr.writer);
            // The closing tag must come from the same path that opened it, so this check mirrors
            // the one above.
            if (Common.IsBlackBerryMode)
                wr.RenderEndTag();
            else
                RenderEndTag(wr.writer);
            // restore css value - when each time page is loaded class for template is added
            if (HttpContext.Current == null && this.CssClass != cssClass0)
                this.CssClass = cssClass0;
        }
        #endregion
    }
}
