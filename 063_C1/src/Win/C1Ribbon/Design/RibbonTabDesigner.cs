/*
 * Designer for ribbon tabs that reports the tab's sited groups as associated components; it
 * returns the base result when the component is not a RibbonTab or has no sited groups.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonTabDesigner : ComponentDesigner
	{
		public override ICollection AssociatedComponents
		{
			get
			{
				ArrayList list = null;

				RibbonTab rt = Component as RibbonTab;

				if (rt != null)
				{
					foreach (RibbonGroup group in rt.Groups)
					{
						if (group.Site != null)
						{
							if (list == null)
							{
								list = new ArrayList();
							}
							list.Add(group);
						}
					}
				}
				if (list == null) return base.AssociatedComponents;
				return list;
			}
		}

	}
}
