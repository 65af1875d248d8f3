/*
 * Designer that gives a component an About command in two places: as a designer verb added in
 * Initialize and as a smart-tag action. Both reach DoAbout, which shows the about box for the
 * designed component.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using C1.Util.Licensing;

namespace C1.C1Flash.Design
{
	/// <summary>
	/// Designer of C1FlashMovie and C1FlashCanvas: gives the components their About verb and smart tag.
	/// </summary>
	public class C1FlashDesigner : ComponentDesigner
	{
		private DesignerActionListCollection _actionLists;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			Verbs.Add(new DesignerVerb("About " + component.GetType().Name + "...", DoAbout));
		}

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// The action list collection is built once, on first request, and reused after
				// that.
				if (_actionLists == null)
				{
					_actionLists = new DesignerActionListCollection();
					_actionLists.Add(new AboutActionList(this));
				}
				return _actionLists;
			}
		}

		private void DoAbout(object sender, EventArgs e)
		{
			ProviderInfo.ShowAboutBox(Component);
		}

		private class AboutActionList : DesignerActionList
		{
			private C1FlashDesigner _designer;

			public AboutActionList(C1FlashDesigner designer) : base(designer.Component)
			{
				_designer = designer;
			}

			public void About()
			{
				_designer.DoAbout(this, EventArgs.Empty);
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				// The item calls this list's About method by its name, and true also offers it as
				// a designer verb.
				items.Add(new DesignerActionMethodItem(this, "About", "About " + Component.GetType().Name + "...", true));
				return items;
			}
		}
	}
}
