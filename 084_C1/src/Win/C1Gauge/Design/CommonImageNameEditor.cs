/*
 * Fills the name drop-down with common image names when the instance is a gauge image; otherwise
 * the list stays empty.
 */
using System.Collections;

using C1.Win.C1Gauge.Design;


namespace C1.Win.C1Gauge.Design
{
    public class CommonImageNameEditor : ItemNameEditor
    {
        internal override void FillItemNames(object instance, IList list)
        {
            if (instance is C1GaugeImage)
            {
                ((C1GaugeImage)instance).FillCommonImageNames(list);
            }
        }
    }
}
