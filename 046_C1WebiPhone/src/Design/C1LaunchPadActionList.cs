/*
 * Gives the launch pad's smart-tag panel one command that opens the designer's builder dialog,
 * followed by the base list's items.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Web.UI.Design;
using System.Web.UI;

using C1.Web.iPhone.C1LaunchPad;

namespace C1.Web.iPhone.Design
{
	internal class C1LaunchPadActionList : BaseDesignerActionList
	{
		private C1.Web.iPhone.C1LaunchPad.C1LaunchPad _tabBarControllerBase;
		private DesignerActionItemCollection _actions;

		public C1LaunchPadActionList(C1LaunchPadDesigner designer)
			: base(designer)
		{
			_tabBarControllerBase = this.Component as C1.Web.iPhone.C1LaunchPad.C1LaunchPad;
		}

	
		/// <summary>
		/// Invoked by name through the method item. The designer keeps a copy of the pages and
		/// restores them if the dialog is not confirmed.
		/// </summary>
		public void OpenBuilder()
		{
			C1LaunchPadDesigner tabBarControllerDesigner = Designer as C1LaunchPadDesigner;
			tabBarControllerDesigner.OpenBuilder();
		}

		public override DesignerActionItemCollection GetSortedActionItems()
		{
			// Built once and cached. The final true also offers the command as a designer verb.
			if (_actions == null)
			{
				_actions = new DesignerActionItemCollection();
 				_actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1LaunchPad.SmartTag.C1LaunchPadDesigner"), "", C1Localizer.GetString("C1LaunchPad.SmartTag.OpenBuilderDescription"), true));
				AddBaseSortedActionItems(_actions);
			}

			return _actions;
		}


	}
}
