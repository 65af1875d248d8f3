/*
 * Radial gauges open the template dialog with ElementSide.End as their template kind.
 */
using C1.Win.C1Gauge.Design;
using C1.Shared.Design.C1Gauge;

namespace C1.Win.C1Gauge.Design
{
    public class RadialGaugeDesigner : GaugeBaseDesigner
    {
        internal override ElementSide GetTemplateType()
        {
            return ElementSide.End;
        }
    }
}
