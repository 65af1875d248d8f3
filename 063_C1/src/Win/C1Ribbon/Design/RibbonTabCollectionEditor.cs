/*
 * A collection editor for the tabs of a C1Ribbon, following the same pattern as the group editor.
 * New tabs get Init, and a removed tab is given a floatie form by the designer of the ribbon being
 * edited. On commit, quick access toolbar references to tabs missing from the new list are removed
 * first, with the collection marked as updating around the base commit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonTabCollectionEditor : RibbonBaseCollectionEditor
	{
		public RibbonTabCollectionEditor(Type type)  : base(type)
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			RibbonTab tab = (RibbonTab) base.CreateInstance(itemType);
			if (tab != null)
			{
				tab.Init();
			}
			return tab;
		}

		protected override void DestroyInstance(object instance)
		{
			RibbonTab tab = instance as RibbonTab;
			// The ribbon is taken from the editor context's instance, not from the tab; if that
			// instance is not a C1Ribbon, no floatie form is made.
			if (tab != null && Context != null)
			{
				C1Ribbon ribbon = Context.Instance as C1Ribbon;
				if (ribbon != null)
				{
					IDesignerContext ribbonDesigner = ((RibbonHost)ribbon).GetDesigner();
					if (ribbonDesigner != null)
					{
						ribbonDesigner.CreateFloatieForm(tab);
					}
				}
			}
            base.DestroyInstance(instance);
		}

		protected override object SetItems(object editValue, object[] value)
		{
			RibbonTabCollection tabs = editValue as RibbonTabCollection;
			// The Updating flag is set around the base call below, so a SetItems reached while it
			// is set takes this direct path with no cleanup.
			if (tabs == null || tabs.Updating)
			{
				return base.SetItems(editValue, value);
			}
			else
			{
				RibbonQat qat = tabs.Owner.Qat;
				// Tabs left out of the new array, matched by reference, lose their toolbar
				// references; keeping tabs X and Z out of X, Y, Z removes Y's.
				foreach (RibbonTab tab in tabs.GetReferences())
				{
					bool found = false;
					for (int i = 0; i < value.Length; i++)
					{
						if (ReferenceEquals(value[i], tab))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						RibbonQatHelper.RemoveReference(qat, tab);
					}
				}
				tabs.SetUpdating(true);
                object o = base.SetItems(editValue, value);
				tabs.SetUpdating(false);
				return o;
			}
		}
		
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return base.EditValue(context, provider, value);
		}
	}
}
