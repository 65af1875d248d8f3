/*
 * Supplies design-time support for C1NavigationList: a placeholder preview when the control has
 * neither items nor a DataSourceID, three data-bindable item templates, and smart-tag commands.
 * The items editor path first snapshots the item tree into TreeData nodes. It then shows the
 * editor as a modal dialog inside a designer transaction, and on any result other than OK it
 * rebuilds the tree from the snapshot. Both editors go through ShowControlEditorForm, which
 * reports a component change only when the dialog returns OK. The _control field is set in
 * Initialize and read by the preview, template and editor members, so they rely on Initialize
 * having run first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace C1.Web.iPhone.Design
{
	using C1.Web.iPhone.C1NavigationList;
	using System.Windows.Forms.Design;

	using System.Web.UI.Design.WebControls;
	using C1.Web.iPhone.Design.UITypeEditors;

	[System.Web.UI.Design.SupportsPreviewControl(true)]
	public class C1NavigationListDesigner : HierarchicalDataBoundControlDesigner
	{
		/// <summary>
		/// Set in Initialize by an as-cast, so it is null when the designed component is not a
		/// C1NavigationList; GetDesignTimeHtml checks for that case.
		/// </summary>
		private C1NavigationList _control;
		/// <summary>
		/// Built on the first read of TemplateGroups and reused on every later read.
		/// </summary>
		private TemplateGroupCollection _templateGroups;

		/// <summary>
		/// Each name is used both as the template definition's display name and as the property
		/// name looked up on the control, so it must match a template property of C1NavigationList.
		/// </summary>
		static readonly string[] _templateNames = new string[]
		{ 
			"ItemsTemplate",
			"TopItemsTemplate",
			"ChildItemsTemplate"
		};

		/// <summary>
		/// One node of an item-tree snapshot: the item object itself (the stored reference, not a
		/// copy) and the snapshots of its child items in their original order.
		/// </summary>
		private class TreeData
		{
			private readonly object _dataObj;
			private List<TreeData> _items;
			public TreeData(object dataObj)
			{
				_dataObj = dataObj;
				_items = new List<TreeData>();
			}
			public List<TreeData> ItemsData
			{
				get { return _items; }
			}
			public object DataObj
			{
				get { return _dataObj; }
			}
		}

		#region C1NavigationListDesigner Members
		/// <summary>
		/// Indicates whether the C1NavigationList control will allow the user for resizing the control through the designer.
		/// </summary>
		public override bool AllowResize
		{
			get
			{
				return false;
			}
		}

		#region Saving/Restoring Data

		/// <summary>
		/// Appends a node for item to parent and recurses depth-first into its children; for a top
		/// item A with children B and C the result is A{B, C}. An object that is not a
		/// C1NavigationListItem becomes a leaf node.
		/// </summary>
		private void SaveDataItem(List<TreeData> parent, object item)
		{
			TreeData data = new TreeData(item);
			parent.Add(data);

			if (item is C1NavigationListItem)
			{
				foreach (C1NavigationListItem itm in ((C1NavigationListItem)item).Items)
					SaveDataItem(data.ItemsData, itm);
			}
		}

		/// <summary>
		/// Returns an empty list when control is not a C1NavigationList, and RestoreOriginalData
		/// does nothing for such a control either.
		/// </summary>
		private List<TreeData> SaveOriginalControlData(object control)
		{
			List<TreeData> originalData = new List<TreeData>();

			if (control is C1NavigationList)
			{
				C1NavigationList navigationListsControl = control as C1NavigationList;
				
				foreach (C1NavigationListItem item in ((C1NavigationList)control).Items)
				{
					SaveDataItem(originalData, item);
				}
			}

			return originalData;
		}

		/// <summary>
		/// Rebuilds parent's children from the snapshot; each child's own Items is cleared before
		/// it is re-added, so children added to it in the editor are dropped and only the
		/// snapshotted ones come back through the recursion.
		/// </summary>
		private void RestoreDataItem(object parent, TreeData data)
		{
			if (parent is C1NavigationListItem)
			{
				foreach (TreeData childData in data.ItemsData)
				{
					C1NavigationListItem child = (C1NavigationListItem)childData.DataObj;
					child.Items.Clear();
					((C1NavigationListItem)parent).Items.Add(child);
					this.RestoreDataItem(child, childData);
				}
			}
		}

		/// <summary>
		/// Clears the top-level list, then re-adds each saved top item and rebuilds its subtree,
		/// which restores structure and order; the item objects are the saved references, so this
		/// code reverts the tree shape only.
		/// </summary>
		private void RestoreOriginalData(object control, List<TreeData> originalData)
		{
			if (control is C1NavigationList)
			{
				((C1NavigationList)control).Items.Clear();
				
				foreach (TreeData data in originalData)
				{
					C1NavigationListItem item = (C1NavigationListItem)data.DataObj;
					item.Items.Clear();
					((C1NavigationList)control).Items.Add(item);
					this.RestoreDataItem(item, data);
				}
			}
		}

		/// <summary>
		/// Delete saved NavigationList.
		/// </summary>
		private void ClearOriginalData(List<TreeData> originalData)
		{
			originalData.Clear();
		}
		#endregion

		/// <summary>
		/// With no items and no DataSourceID there is nothing to render, so a gray box with a
		/// localized message replaces the base rendering.
		/// </summary>
		public override string GetDesignTimeHtml()
		{
			if (_control != null)
			{
				C1NavigationList ctrl = _control;
				if (ctrl.Items.Count == 0 && string.IsNullOrEmpty(ctrl.DataSourceID))
				{
					return "<span style=\"color:white;background-color:gray;\">"
						+ LocalizationHelper.GetString2("C1NavigationList.Designer.NavigationListisEmpty")
						+ "</span>";
				}
			}

			return base.GetDesignTimeHtml();
		}



		public override TemplateGroupCollection TemplateGroups
		{
			get
			{
				// The cached group is added to whatever base.TemplateGroups returns, on each read.
				TemplateGroupCollection templateGroups = base.TemplateGroups;
				if (_templateGroups == null)
				{
					_templateGroups = new TemplateGroupCollection();
					// The group's style comes from the control shown in the designer view, cast to
					// WebControl.
					TemplateGroup group = new TemplateGroup( LocalizationHelper.GetString2("C1NavigationList.Designer.CommonItemTemplates"), ((WebControl)ViewControl).ControlStyle);
					
					TemplateDefinition def = new TemplateDefinition(this, _templateNames[0], _control, _templateNames[0], false);
					def.SupportsDataBinding = true;
					group.AddTemplateDefinition(def);

					def = new TemplateDefinition(this, _templateNames[1], _control, _templateNames[1], false);
					def.SupportsDataBinding = true;
					group.AddTemplateDefinition(def);

					def = new TemplateDefinition(this, _templateNames[2], _control, _templateNames[2], false);
					def.SupportsDataBinding = true;
					group.AddTemplateDefinition(def);
				
					_templateGroups.Add(group);

				}
				templateGroups.AddRange(_templateGroups);
				return templateGroups;
			}
		}

		/// <summary>
		/// Overrides UsePreviewControl.
		/// </summary>
		protected override bool UsePreviewControl
		{
			get { return true; }
		}
		#endregion

		/// <summary>
		/// Show DataBindings editor form
		/// </summary>
		public bool EditBindings()
		{
			// The form is given the control before it is shown; ShowControlEditorForm disposes it
			// afterwards.
			C1NavigationListBindingsEditorForm form = new C1NavigationListBindingsEditorForm();
			form.SetComponent(_control);
			return ShowControlEditorForm(_control, form);
		}
		
		/// <summary>
		/// Show control Items editor form
		/// </summary>
		public bool EditItems()
		{
			bool fSuccess = false;

			// Snapshot is taken before the form opens, because the form receives the control
			// itself and its item changes land on that control.
			List<TreeData> originalData = this.SaveOriginalControlData(_control);
			
			C1NavigationListDesignerForm form = new C1NavigationListDesignerForm(_control, this);

			
			// Show control items editor
			fSuccess = this.ShowControlEditorForm(_control, form);

			if (!fSuccess)
			{
				// Restore original control items
				this.RestoreOriginalData(_control, originalData);
			}

			// Unload original items
			ClearOriginalData(originalData);

			return fSuccess;
		}

		/// <summary>
		/// Shows the given editor form as a modal dialog for the control.
		/// </summary>
		/// <returns>true - if result ok</returns>
		public bool ShowControlEditorForm(object control, Form _editorForm)
		{
			DialogResult _result = DialogResult.None;
			
			// A sited control gets a designer transaction named EditControl plus change
			// notifications; an unsited control just shows the form modally with no transaction.
			IServiceProvider _sp = ((IComponent)control).Site;
			
			if (_sp != null)
			{
				IDesignerHost _dh = (IDesignerHost)_sp.GetService(typeof(IDesignerHost));
				DesignerTransaction _trans = _dh.CreateTransaction("EditControl");
				
				try
				{
					IUIService _uiService = (IUIService)_sp.GetService(typeof(IUIService));
					IComponentChangeService _cc = (IComponentChangeService)_sp.GetService(typeof(IComponentChangeService));
					
					// Without an IUIService the dialog is not shown; the result stays None and the
					// transaction is cancelled.
					if (_uiService != null)
					{
						_cc.OnComponentChanging(control, null);
						_result = _uiService.ShowDialog(_editorForm);
					}
					else
					{
						_result = DialogResult.None;
					}
					// Only an OK result reports the change and commits; any other result cancels
					// the transaction, which rolls back work done inside it.
					if (_result == DialogResult.OK)
					{
						_cc.OnComponentChanged(control, null, null, null);
						_trans.Commit();
					}
					else
					{
						_trans.Cancel();
					}
				}
				finally
				{
					if (_trans != null)
						((IDisposable)_trans).Dispose();
				}
			}
			else
			{
				_result = _editorForm.ShowDialog();
			}

			// The form is disposed on every path, so callers must not reuse it after this call.
			_editorForm.Dispose();
			_editorForm = null;

			return _result == DialogResult.OK;
		}

		public override void Initialize(IComponent control)
		{
			_control = control as C1NavigationList;
			base.Initialize(control);
			// Design-time HTML waits for load to complete, and template editing is switched on so
			// the groups from TemplateGroups are offered.
			SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
			SetViewFlags(ViewFlags.TemplateEditing, true);
		}

		/// <summary>
		/// Built anew on each read: the base lists followed by this control's own smart-tag list.
		/// </summary>
		public override DesignerActionListCollection ActionLists
		{
			get
			{
				DesignerActionListCollection coll = new DesignerActionListCollection();
				coll.AddRange(base.ActionLists);
				coll.Add(new C1NavigationListActionList(this, Component));
				return coll;
			}
		}
	}

	/// <summary>
	/// Smart-tag list for the navigation list designer; its two commands forward to the designer's
	/// editor methods and discard the boolean result.
	/// </summary>
	internal class C1NavigationListActionList : BaseDesignerActionList
	{
		private C1NavigationListDesigner _designer;
		private DesignerActionItemCollection _actions;
		public C1NavigationListActionList(C1NavigationListDesigner designer, IComponent component)
			: base(designer)
		{
			_designer = designer;
		}

		public void EditItems()
		{
			_designer.EditItems();
		}

		public void EditBindings()
		{
			_designer.EditBindings();
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			if (_actions == null)
			{
				_actions = new DesignerActionItemCollection();

				
				// DesignerActionMethodItem binds by method name, so these strings must stay equal
				// to the EditItems and EditBindings methods of this class; the final true also
				// offers each as a designer verb.
				_actions.Add(new DesignerActionMethodItem(this, "EditItems", LocalizationHelper.GetString2("C1NavigationList.SmartTag.EditNavigationList"), "",
						LocalizationHelper.GetString2("C1NavigationList.SmartTag.OpenBuilderDescription"), true));

				_actions.Add(new DesignerActionMethodItem(this, "EditBindings", LocalizationHelper.GetString2("C1NavigationList.SmartTag.EditDataBindings"), "",
						LocalizationHelper.GetString2("C1NavigationList.SmartTag.EditDataBindings"), true));

				this.AddBaseSortedActionItems(_actions);
			}
			return _actions;
		}

		[Editor(typeof(C1VisualStyleUITypeEditor), typeof(UITypeEditor))]
		public virtual string VisualStyle
		{
			get
			{
				// Read-only; the cast throws if the component does not implement IC1ThemeSupport.
				return ((IC1ThemeSupport)Component).VisualStyle;
			}
		}
	}
}
