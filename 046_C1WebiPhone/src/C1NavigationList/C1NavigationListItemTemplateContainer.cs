namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using System.Web.UI.WebControls;
    /// <summary>
	/// Defines the control that represents the individual items in a data-bound component.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class C1NavigationListItemTemplateContainer : Control, IDataItemContainer
	{
        private object _dataItem;
		private int _itemIndex;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1NavigationListItemTemplateContainer">C1NavigationListItemTemplateContainer</see> class. 
		/// </summary>
		/// <param name="itemIndex">the index of the item</param>
		/// <param name="dataItem">the dataItem binded to the Item</param>
		public C1NavigationListItemTemplateContainer(int itemIndex, object dataItem)
		{
			_itemIndex = itemIndex;
			_dataItem = dataItem;
			// Every container gets the same fixed ID, so naming-container uniqueness depends on
			// each container sitting under its own parent.
			this.ID = "TemplateContainer";
		}

        object IDataItemContainer.DataItem {
			get { return _dataItem; }
        }
        int IDataItemContainer.DataItemIndex {
			// Data item index and display index both return ItemIndex, since the container has no
			// separate display ordering.
			get { return ItemIndex; }
		}

        int IDataItemContainer.DisplayIndex {
			get { return ItemIndex; }
		}

		/// <summary>
		/// the DataItem binded to this container.
		/// </summary>
		public object DataItem
		{
			get
			{
				return _dataItem;
			}
			set
			{
				_dataItem = value;
			}
		}

		/// <summary>
		/// Index of the item.
		/// </summary>
		public int ItemIndex
		{
			get
			{
				return _itemIndex;
			}
		}

		/// <summary>
		/// Writes the server control content to a provided <see cref="HtmlTextWriter">HtmlTextWriter</see>.
		/// </summary>
		/// <param name="writer">An <see cref="HtmlTextWriter">HtmlTextWriter</see> that represents the output stream to render HTML content on the client.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Content is wrapped in three nested divs whose class names the stylesheet relies on.
			// The three end tags below must match these begin tags.
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Outer");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Iner");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1Content");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			base.Render(writer);
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		/// <summary>
		/// Determines whether the event for the item is passed up the page's UI server control hierarchy.
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="e">An EventArgs that contains event data.</param>
		/// <returns>Returns true if the event for the item is passed up the page's UI server control
		/// hierarchy; otherwise, false.</returns>
		protected override bool OnBubbleEvent(object source, EventArgs e)
		{
			CommandEventArgs ce = e as CommandEventArgs;
			if (ce == null)
			{
				return false;
			}
			// Args that are already list events bubble unchanged, so they are not wrapped twice as
			// they pass up nested containers.
			if (ce is C1NavigationListBaseEventArgs)
			{
				this.RaiseBubbleEvent(this, ce);
			}
			else
			{
				// Other commands are wrapped with the item and the original source. This assumes
				// the data item is a C1NavigationListItem, and the cast throws otherwise.
				C1NavigationListBaseEventArgs ceArg = new C1NavigationListBaseEventArgs((C1NavigationListItem)this._dataItem,
					source,
					ce);

				this.RaiseBubbleEvent(this, ceArg);
			}

			// Returning true stops the original event here; only the re-raised event goes on up.
			return true;
		}
	}
}
