/*
 * Represents one screen of launch-pad tiles, rendered as a div with the classes "C1LaunchPage
 * C1Panel" plus any user class. The div holds the controls in Items, in list order.
 * CreateChildControls rebuilds the child control tree from Items, and the Controls getter calls
 * EnsureChildControls so that tree exists before any access. RenderContents renders each item
 * through RenderControl, which outputs nothing for an invisible control. VisibleItems offers a
 * filtered copy for JSON. Items is a plain Collection, so items added to it are not given an owner
 * pad through SetLaunchPad.
 */
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using System.Collections.ObjectModel;
using C1.Util.Localization;

namespace C1.Web.iPhone.C1LaunchPad
{
	/// <summary>
	/// Represents a single page in the <see cref="C1LaunchPad"/> control.
	/// </summary>
	[ToolboxItem(false)]
    public class C1LaunchPage : IPhoneElement, INamingContainer
    {
        /// <summary>
        /// Created on first read. Adding to it does not call SetLaunchPad, unlike
        /// C1LaunchPadItemCollection.Insert.
        /// </summary>
        private Collection<C1LaunchPadItem> _items;

        public C1LaunchPage()
									: base(HtmlTextWriterTag.Div)
        {
        }

        #region **mobile** generic properties
        [Json(true, true, true)]
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }
        #endregion

        #region Control overrides properties & methods
        /// <summary>
        /// Gets the collection of child controls in a <see cref="T:System.Web.UI.Control"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Web.UI.ControlCollection"/> containing the child controls for this server control.
        /// </returns>
        public override System.Web.UI.ControlCollection Controls
        {
            get
            {
                // Forces CreateChildControls before returning, so the items in Items are children
                // by the first access.
                this.EnsureChildControls();
                return base.Controls;
            }
        }

        #endregion

        #region ** data-bound collections & Json-enabled read-only properties

        /// <summary>
        /// Gets the collection of <see cref="C1LaunchPadItem"/> items of the page.
        /// </summary>
        /// <value>The collection of C1LaunchPadItem items.</value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [NotifyParentProperty(true)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [RefreshProperties(RefreshProperties.All)]
        [MergableProperty(false)]
        [Json(true)]
        [C1Description("C1LaunchPage.Items")]
        [C1Category("Category.Appearance")]
        [Layout(LayoutType.Appearance)]
        public virtual Collection<C1LaunchPadItem> Items
        {
            get
            {
                if (this._items == null)
                    this._items = new Collection<C1LaunchPadItem>();

                return this._items;
            }
        }

		/// <summary>
		/// Gets the list of items that are visible (<see cref="WebControl.Visible"/> property is true).
		/// </summary>
		/// <value>A value indicating the array of visible C1LaunchPadItems inside the page.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Json(true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public virtual Collection<C1LaunchPadItem> VisibleItems
		{
			get
			{
				// A new list is built on every read, so changes to it do not affect Items; its
				// order follows Items.
				Collection<C1LaunchPadItem> res = new Collection<C1LaunchPadItem>();
				for(int i = 0 ; i < Items.Count ; i ++)
				{
					if(Items[i].Visible)
						res.Add(Items[i]);
				}
				return res;
			}
        }
        #endregion

        #region **mobile** generic properties
        [Layout(LayoutType.Misc)]
        [C1Category("Category.Appearance")]
        public override string ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
            }
        }
        #endregion

        #region C1MobilePage non-supported properties
        /// <summary>
        /// Width and Height are hidden from the designer and from serialization, but values still
        /// pass through to the base.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Web.UI.WebControls.Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Web.UI.WebControls.Unit Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
            }
        }
        #endregion

        #region ** runtime events

        /// <summary>
        /// Creates the child controls for the items of the page.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Clearing first ensures each item is added only once, even when CreateChildControls
            // runs again.
            this.Controls.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                Controls.Add(Items[i]);
            }
        }

        #endregion

        #region ** document-related themeable overrides

        #region ** rendering routines & overrides
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Ensures the items exist as children before the div is rendered.
            this.EnsureChildControls();
            string oldCss = this.CssClass;
            // The page classes come first and a user class is appended after a space, so "Wide"
            // yields "C1LaunchPage C1Panel Wide". The original value is restored after
            // base.Render.
            string newCss = "C1LaunchPage C1Panel";
            if (!string.IsNullOrEmpty(oldCss))
            {
                newCss += " ";
                newCss += oldCss;
            }
            this.CssClass = newCss;

            base.Render(writer);
            // restore the state
            this.CssClass = oldCss;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // An empty page writes a non-breaking space, so the div is never rendered empty.
            if (Items.Count == 0)
            {
                writer.Write("&nbsp;");
                return;
            }

            // Items are rendered directly in list order; an item whose Visible is false produces
            // no output, because RenderControl skips it.
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].RenderControl(writer);
            }
        }
        #endregion

        #endregion
    }
}
