/*
 * Overrides the base hook to sort the OLAP types into two groups: the chart, grid, page and panel
 * go to Main, while the option, editor, template and drag types go to NoBrowsable.
 */
using System.Windows;
using FennoRa.Design;

namespace FennoRa.Olap.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        protected override void AttributeTableHook()
        {
			// Every call passes null and names its type only through the generic argument.
			NoBrowsable<C1OlapHeaderOptions>(null);
			NoBrowsable<PrintPageTemplate>(null);
            Main<C1OlapChart>(null);
			NoBrowsable<C1OlapContentOptions>(null);
            NoBrowsable<C1ConditionalFieldStyleEditor>(null);
            NoBrowsable<C1FieldStyleEditor>(null);
            NoBrowsable<C1FormatEditor>(null);
            NoBrowsable<C1OlapFieldEditor>(null);
            NoBrowsable<C1OlapFilterEditor>(null);
            Main<C1OlapGrid>(null);
            NoBrowsable<C1OlapMarginOptions>(null);
            Main<C1OlapPage>(null);
            Main<C1OlapPanel>(null);
            NoBrowsable<C1OlapReportOptions>(null);
            NoBrowsable<CustomFilterEditor>(null);
			NoBrowsable<DraggableItem>(null);
		}
    }
}
