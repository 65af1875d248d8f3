/*
 * Fills the name drop-down with the decorator's color map names; any other instance leaves the
 * list empty.
 */
using System.Collections;

using C1.Win.C1Gauge.Design;


namespace C1.Win.C1Gauge.Design
{
    public class ColorMapNameEditor : ItemNameEditor
    {
        internal override void FillItemNames(object instance, IList list)
        {
            if (instance is C1GaugeDecorator)
            {
                ((C1GaugeDecorator)instance).FillColorMapNames(list);
            }
        }
    }
}
