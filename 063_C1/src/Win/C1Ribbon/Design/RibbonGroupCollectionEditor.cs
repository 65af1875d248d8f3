/*
 * A collection editor for ribbon groups. Groups it creates get Init called, and a group removed
 * while attached to a ribbon is handed to the ribbon designer's CreateFloatieForm before the base
 * editor destroys it. When the edited list is committed, quick access toolbar references to groups
 * dropped from the list are removed first.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonGroupCollectionEditor : RibbonBaseCollectionEditor
	{
		public RibbonGroupCollectionEditor(Type type)  : base(type)
		{
		}

		protected override object CreateInstance(Type itemType)
		{
			RibbonGroup group = (RibbonGroup)base.CreateInstance(itemType);
			if (group != null)
			{
				group.Init();
			}
			return group;
		}

		protected override void DestroyInstance(object instance)
		{
			RibbonGroup group = instance as RibbonGroup;
			// Groups with no ribbon, or whose ribbon has no designer, go straight to base
			// destruction.
			if (group != null && group.Ribbon != null)
			{
				IDesignerContext ribbonDesigner = ((RibbonHost)group.Ribbon).GetDesigner();
				if (ribbonDesigner != null)
				{
					ribbonDesigner.CreateFloatieForm(group);
				}
			}
            base.DestroyInstance(instance);
		}

		protected override object SetItems(object editValue, object[] value)
		{
			RibbonGroupCollection groups = editValue as RibbonGroupCollection;
			// The Updating flag is set around the wrapped base call below, so any SetItems reached
			// while it is set skips the toolbar cleanup and goes straight to the base.
			if (groups != null && !groups.Updating && groups.Owner.Ribbon != null)
			{
				RibbonQat qat = groups.Owner.Ribbon.Qat;
				// Each referenced group missing from the new array, compared by reference, loses
				// its toolbar reference; editing A, B, C down to A, C removes B's.
				foreach (RibbonGroup group in groups.GetReferences())
				{
					bool found = false;
					for (int i = 0; i < value.Length; i++)
					{
						if (ReferenceEquals(value[i], group))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						RibbonQatHelper.RemoveReference(qat, group);
					}
				}
				groups.SetUpdating(true);
				object o = base.SetItems(editValue, value);
				groups.SetUpdating(false);
				return o;
			}
			return base.SetItems(editValue, value);
		}
	}
}
