using System;
using System.Collections.Generic;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;

using C1.Web.iPhone.C1LaunchPad;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Provides custom design-time support for the C1LaunchPad.
	/// </summary>
	[SupportsPreviewControl(true)]
	public class C1LaunchPadDesigner : ControlDesigner
	{
		#region Initializations

        /// <summary>
        /// Keeps a typed reference to the launch pad; the cast throws if the designer is attached
        /// to another component type.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
		{
            base.Initialize(component);
            _tabBarControllerBase = (C1.Web.iPhone.C1LaunchPad.C1LaunchPad)component;
		}

		private C1.Web.iPhone.C1LaunchPad.C1LaunchPad _tabBarControllerBase;
		private DesignerActionListCollection _actions;

        /// <summary>
		/// Gets the design-time action list collection for this instance of <see cref="C1LaunchPadDesigner"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="DesignerActionListCollection"/> for this instance of the <see cref="C1LaunchPadDesigner"/>.
		/// </returns>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// The collection is built once and reused for the life of this designer.
				if (_actions == null)
				{
					_actions = new DesignerActionListCollection();
					_actions.AddRange(base.ActionLists);
					_actions.Add(new C1LaunchPadActionList(this));
				}
				return _actions;
			}
		}

		/// <summary>
		/// Opens the page editor. If the dialog is not accepted, the pages that existed beforehand
		/// are put back in their original order.
		/// </summary>
		public void OpenBuilder()
		{
			// Remember the current pages so they can be restored on cancel.
			List<C1LaunchPage> oldPages = new List<C1LaunchPage>();
			// Copies the references because the editor may change the Pages collection itself.
			foreach (C1LaunchPage page in _tabBarControllerBase.Pages)
			{
				oldPages.Add(page);
			}

			C1LaunchPadDesignerForm editorForm = new C1LaunchPadDesignerForm(_tabBarControllerBase);
			{
				bool fOk = ShowControlEditorForm(_tabBarControllerBase, editorForm);
				if (!fOk)
				{
					// reset old pages
					_tabBarControllerBase.Pages.Clear();
					foreach (C1LaunchPage page in oldPages)
					{
						_tabBarControllerBase.Pages.Add(page);
					}
				}
			}
		}

		#endregion

		#region ** functionality
		/// <summary>
		/// Displays the form that edits the component
		/// </summary>
		/// <param name="control">The control that we want to edit</param>
		/// <param name="editorForm">The form to display</param>
		/// <returns>True if the form was OK else false</returns>
		public bool ShowControlEditorForm(object control, Form editorForm)
		{
			DialogResult result;
			System.IServiceProvider provider = ((System.ComponentModel.IComponent)control).Site;
			if (provider != null)
			{
				IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
				// Assumes the site supplies a designer host; no null check is made here.
				DesignerTransaction transaction = host.CreateTransaction("EditControl");
				using (transaction)
				{
					System.Windows.Forms.Design.IUIService uiService = (System.Windows.Forms.Design.IUIService)provider.GetService(typeof(System.Windows.Forms.Design.IUIService));
					IComponentChangeService componentChangedService = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));
					if (uiService != null)
					{
						componentChangedService.OnComponentChanging(control, null);
						result = uiService.ShowDialog(editorForm);
					}
					else
					{
						// Without a UI service there is no dialog, and None leads to a cancel.
						result = DialogResult.None;
					}
					if (result == DialogResult.OK)
					{
						componentChangedService.OnComponentChanged(control, null, null, null);
						transaction.Commit();
					}
					else
					{
						transaction.Cancel();
					}
				}
			}
			else
			{
				// An unsited control has no designer services, so the form is shown directly and
				// nothing records the change.
				result = editorForm.ShowDialog();
			}
			editorForm.Dispose();
			editorForm = null;
			return result == DialogResult.OK;
		}

		#endregion ** functionality

		public override string GetDesignTimeHtml(DesignerRegionCollection regions)
		{
			string html = base.GetDesignTimeHtml(regions);

			return html;
		}

		/// <summary>
		/// Raises a changing and changed pair with no member, so the whole launch pad counts as
		/// modified.
		/// </summary>
		internal void NotifyChanged()
		{
			if (_tabBarControllerBase == null)
				return;
			IComponentChangeService cc = (IComponentChangeService)this.GetService(typeof(IComponentChangeService));
 			if (cc != null)
			{
				cc.OnComponentChanging(this._tabBarControllerBase, null);
				cc.OnComponentChanged(this._tabBarControllerBase, null, null, null);
			}
		}
	}
}
