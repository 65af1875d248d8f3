/*
 * Fills the name drop-down with common font names from a decorator or from a caption; for any
 * other instance the list stays empty.
 */
using System.Collections;

using C1.Win.C1Gauge.Design;


namespace C1.Win.C1Gauge.Design
{
    public class CommonFontNameEditor : ItemNameEditor
    {
        internal override void FillItemNames(object instance, IList list)
        {
            if (instance is C1GaugeDecorator)
            {
                ((C1GaugeDecorator)instance).FillCommonFontNames(list);
            }
            else if (instance is C1GaugeCaption)
            {
                ((C1GaugeCaption)instance).FillCommonFontNames(list);
            }
        }
    }
}
