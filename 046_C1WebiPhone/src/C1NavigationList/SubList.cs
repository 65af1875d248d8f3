namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Windows.Forms.Design;
	using System.Windows.Forms;

	/// <summary>
	///     Class SubList.
	/// </summary>
	[ToolboxItem(false)]
	public class SubList : System.Web.UI.WebControls.WebControl, INamingContainer
	{
		/// <summary>
		/// The owner is either the C1NavigationList or one C1NavigationListItem, as the
		/// constructor's casts assume.
		/// </summary>
		private IC1NavigationListItemCollectionOwner _owner;
		private C1NavigationList _navigationList;
		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="itemsOwner">
		///     A parameter <see cref="IC1NavigationListItemCollectionOwner"/>.
		/// </param>
		/// <param name="navList">
		///     A parameter <see cref="C1NavigationList"/>.
		/// </param>
		public SubList(IC1NavigationListItemCollectionOwner itemsOwner, C1NavigationList navList)
			: base(HtmlTextWriterTag.Ul)
		{
			// Check type of itemsOwner object and put to the 
			// appropriate property("Stub" or "LevelContainer"). 
			if (itemsOwner is C1NavigationList)
			{
				((C1NavigationList)itemsOwner)._subList = this;
			}
			else
			{
				((C1NavigationListItem)itemsOwner).subList = this;
			}
			// The constructor registers this list on the owner first. Any owner that is not a
			// C1NavigationList is cast to C1NavigationListItem and throws if it is something else.
			_owner = itemsOwner;
			_navigationList = navList;
			// The ID comes from the owner path, so two sublists with the same path under one
			// naming container would collide.
			this.ID = "LevelContainer_" + _owner.Path;
		}

		#region Render
		
		/// <summary>
		///     Outputs server control content to a provided <see cref="System.Web.UI.HtmlTextWriter"/> object and stores tracing information about the control if tracing is enabled.
		/// </summary>
		/// <remarks>
		///     <para>The control renders a list (UL) tag.</para>
		///     <para>Attribute <b>class</b> is set to "C1List".</para>
		///     <para>Attribute <b>style.display</b> is set to "block" if there is no HTTP context or javascript is disabled.</para>
		/// </remarks>
		/// <param name="writer">
		///     The <see cref="System.Web.UI.HtmlTextWriter"/> object that receives the control content. 
		/// </param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Style and class attributes must be added before base.Render, which applies them to
			// the UL start tag.
			if (HttpContext.Current == null || Common.IsJavascriptDisabled == true)
			{
				writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");
			}
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1List");
			
			// The hidden input is written after the UL closes, so it sits beside the list, not
			// inside it.
			base.Render(writer);

			// Render hidden input with state info about items.

			string stateHolderId = _navigationList.ClientID + "_" 
									+ _owner.Path + "_children_state";

			// Id and name match, so the field posts back under the same key the client looks up by
			// id: the list ClientID, then "_", the path, and "_children_state".
			writer.AddAttribute(HtmlTextWriterAttribute.Id, stateHolderId);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, stateHolderId);
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			ItemsStateJsonSerializableObject childrenState = new ItemsStateJsonSerializableObject(_owner, _navigationList);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, JsonHelper.ObjectToString(childrenState, _navigationList));
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		/// <summary>
		///     Render the contents of control.
		/// </summary>
		/// <param name="writer">
		///     The <see cref="System.Web.UI.HtmlTextWriter"/> object that receives the control content. 
		/// </param>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			// A validator cannot sit directly inside a UL, so each one is wrapped in its own LI
			// item. Other controls render as they are.
			for (int i = 0; i < this.Controls.Count; ++i)
			{
				if (this.Controls[i] is BaseValidator)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ListItem C1ValidatorContainer");
					writer.RenderBeginTag(HtmlTextWriterTag.Li);
					this.Controls[i].RenderControl(writer);
					writer.RenderEndTag();
				}
				else
				{
					this.Controls[i].RenderControl(writer);
				}
			}
		}

		#endregion
	}
}
