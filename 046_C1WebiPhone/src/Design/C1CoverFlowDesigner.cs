/*
 * Provides design-time support for C1CoverFlow. The design surface shows a fixed localized message
 * instead of a rendered preview, and the control cannot be resized. The smart tag offers FlowAngle
 * and an OpenBuilder command. OpenBuilder snapshots the Covers collection and opens
 * C1CoverFlowDesignerForm through ShowControlEditorForm. If that dialog does not end with OK, it
 * puts the snapshot back. ShowControlEditorForm wraps the dialog in a designer transaction with
 * change notifications when the control is sited, and otherwise shows it as a plain modal dialog.
 */
namespace C1.Web.iPhone.Design
{
	using System;
	using System.Collections.Generic;
	using System.Web.UI.Design;
	using System.ComponentModel.Design;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using C1.Web.iPhone.C1CoverFlow;

	/// <summary>The designer for C1CoverFlow control.</summary>
	public class C1CoverFlowDesigner : System.Web.UI.Design.ControlDesigner
	{
		// owner to designer
		private C1CoverFlow _owner;
        private DesignerActionListCollection _actions;

		// Allow changing resizing in designer.
		public override bool AllowResize { get { return false; } }

		public override void Initialize(IComponent component)
		{
			base.Initialize (component);

			this._owner = (C1CoverFlow)component;
		}

		// Text to display on design surface
		public override string GetDesignTimeHtml()
		{
			return LocalizationHelper.GetString2("C1CoverFlow.Message.DesignTimePreviewIsNotAvailable");
		}

		/// <summary>Gets designer <see cref="DesignerActionListCollection"/>.</summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (null == _actions)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1CoverFlowActionList(this));
                }

                return _actions;
            }
        }

		public void OpenBuilder()
		{
			// Only references to the existing covers are kept, so the restore brings back which
			// covers are in the list and in what order. Property changes made to those same cover
			// objects are not reverted by it.
			List<C1Cover> originalData = new List<C1Cover>();
			foreach (C1Cover item in this._owner.Covers) 
			{
				originalData.Add(item);
			}

			C1CoverFlowDesignerForm builder = new C1CoverFlowDesignerForm(this._owner, this);
			bool result = ShowControlEditorForm(_owner, builder);
			// Any result other than OK clears Covers and re-adds the saved covers in their
			// original order. This undoes adds, deletes and moves made in the editor form.
			if (!result)  
			{
				this._owner.Covers.Clear();
				foreach (C1Cover item in originalData) 
				{
					this._owner.Covers.Add(item);
				}
			}
		}


		/// <summary>
		/// Returns true only when the dialog ends with OK. If the control is sited but no
		/// IUIService is found, the result is None, the transaction is cancelled and false is
		/// returned. An unsited control falls back to editorForm.ShowDialog.
		/// </summary>
		public bool ShowControlEditorForm(Object control, Form editorForm)
		{
			DialogResult result;

			// Show dialog
			IServiceProvider provider = ((IComponent)control).Site;

			if (provider != null)
			{
				IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
				DesignerTransaction transaction = host.CreateTransaction("EditControl");

				try
				{
					IUIService uis = (IUIService)provider.GetService(typeof(IUIService));
					IComponentChangeService change = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));

					if (uis != null)
					{
						// OnComponentChanging is raised before the dialog opens, and
						// OnComponentChanged only after OK, just before Commit. Any other result
						// cancels the transaction instead, which asks the host to roll back the
						// changes recorded in it.
						change.OnComponentChanging(control, null);
						result = uis.ShowDialog(editorForm);
					}
					else
					{
						result = DialogResult.None;
					}

					if (result == DialogResult.OK)
					{
						change.OnComponentChanged(control, null, null, null);
						transaction.Commit();
					}
					else
					{
						transaction.Cancel();
					}
				}
				finally
				{
					// The transaction is disposed even if showing the dialog throws.
					if (transaction != null)
					{
						((IDisposable)transaction).Dispose();
					}
				}
			}
			else
			{
				result = editorForm.ShowDialog();
			}

			// The editor form is disposed on every path, so callers must not use the form after
			// this returns.
			editorForm.Dispose();
			editorForm = null;

			return result == DialogResult.OK;
		}
	}

	#region C1CoverFlowActionList class

	internal class C1CoverFlowActionList : BaseDesignerActionList
	{
		private C1CoverFlow _coverflow;
		private DesignerActionItemCollection _actions;

		/// <summary>Constructor of C1CoverFlowActionList.</summary>
		/// <param name="designer">Designer the action list is associated with.</param>
		public C1CoverFlowActionList(C1CoverFlowDesigner designer) : base(designer)
		{
			this._coverflow = Component as C1CoverFlow;
		}

		/// <summary>Returns a collection of DesignerActionItem objects to create in the Designer Action list.</summary>
		/// <returns>DesignerActionItemCollection.</returns>
		public override DesignerActionItemCollection GetSortedActionItems() 
		{
			if (null != this._actions) return this._actions;

			this._actions = new DesignerActionItemCollection();

			this._actions.Add(new DesignerActionPropertyItem("FlowAngle", 
				LocalizationHelper.GetString2("C1CoverFlow.SmartTag.FlowAngle"), "Properties", 
				LocalizationHelper.GetString2("C1CoverFlow.SmartTag.FlowAngleDesc")));

			// The method item binds by name to OpenBuilder on this action list, which forwards to
			// the designer. The final true also lists the command as a designer verb.
			this._actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", 
				LocalizationHelper.GetString2("C1CoverFlow.SmartTag.OpenBuilder"), "", 
				LocalizationHelper.GetString2("C1CoverFlow.SmartTag.OpenBuilderDesc"), true));

			this.AddBaseSortedActionItems(this._actions);

			return this._actions;
		}

		public void OpenBuilder()
		{
			// The constructor only accepts a C1CoverFlowDesigner, so this cast is expected to
			// succeed.
			C1CoverFlowDesigner designer = this.Designer as C1CoverFlowDesigner;
			designer.OpenBuilder();
		}

		// Properties

		/// <summary>FlowAngle</summary>
		public int FlowAngle
		{
			// This is read and written by property name through the base class, matching the
			// "FlowAngle" item above.
			get {return (int) this.GetValue("FlowAngle");}
			set {this.SetProperty("FlowAngle", value);}
		}
		
	}
	#endregion C1CoverFlowActionList

}
