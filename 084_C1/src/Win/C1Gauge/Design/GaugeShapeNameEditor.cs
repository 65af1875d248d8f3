/*
 * Fills the name drop-down with shape names when the instance is a clipping; otherwise the list
 * stays empty.
 */
using System.Collections;

using C1.Win.C1Gauge.Design;


namespace C1.Win.C1Gauge.Design
{
    public class GaugeShapeNameEditor : ItemNameEditor
    {
        internal override void FillItemNames(object instance, IList list)
        {
            if (instance is C1GaugeClipping)
            {
                ((C1GaugeClipping)instance).FillShapeNames(list);
            }
        }
    }
}
