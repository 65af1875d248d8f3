/*
 * Adapts the standard collection editor so items can be viewed and edited but not added, removed
 * or reordered. The form's buttons for those actions are looked up by control name and hidden,
 * removal is refused, and creating an item throws. Subclasses may supply a caption and handle
 * Cancel through the hooked virtual method, using the shared snapshot field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.Win.C1Chart.Designer
{
	/// <exclude/>
	public class C1PreorderedReadOnlyCollectionEditor : CollectionEditor
	{
		protected internal PropertyGrid m_propGrid = null;
		/// <summary>
		/// Snapshot string that subclasses fill before editing and read on Cancel; empty means
		/// there is nothing to restore.
		/// </summary>
		protected String m_savedChart = String.Empty;

		public C1PreorderedReadOnlyCollectionEditor(Type type) : base(type)
		{
		}

		/// <summary>
		/// Returning null keeps the base form's own caption.
		/// </summary>
		virtual protected string getFormCaption ()
		{
			return null;
		}

		protected override CollectionEditor.CollectionForm CreateCollectionForm()
		{
			//Creates a CollectionForm and adjusts some of its properties to cater for PreorderedReadOnlyObject objects.
			//Also handles creation of commonly used controls.
			CollectionEditor.CollectionForm form = base.CreateCollectionForm();
			PropertyGrid grid = null;
			String newCaption = getFormCaption ();
			if (newCaption != null)
				form.Text = newCaption;
			// Controls are found by name anywhere in the form's control tree, since the search
			// includes children.
			Control[] ctls = form.Controls.Find("addButton", true);
			if (ctls != null) ctls[0].Visible = false;
			ctls = form.Controls.Find("removeButton", true);
			if (ctls != null) ctls[0].Visible = false;
			ctls = form.Controls.Find("upButton", true);
			if (ctls != null) ctls[0].Visible = false;
			ctls = form.Controls.Find("downButton", true);
			if (ctls != null) ctls[0].Visible = false;
			ctls = form.Controls.Find("propertyBrowser", true);
			if (ctls != null)
			{
				grid = (PropertyGrid)ctls[0];
				grid.HelpVisible = true;
			}
			ctls = form.Controls.Find("cancelButton", true);
			if (ctls != null)
			{
				// Only Cancel is hooked, so OK keeps the edits made through the property grid.
				ctls[0].Click += new System.EventHandler (OnCancelButtonClick);
			}
			return form;
		}

		protected virtual void OnCancelButtonClick(object sender, EventArgs e)
		{
		}

		override protected bool CanRemoveInstance(Object obj)
		{
			return false;
		}

		override protected object CreateInstance(Type itemType)
		{
			throw new NotSupportedException();
		}
	}
}
