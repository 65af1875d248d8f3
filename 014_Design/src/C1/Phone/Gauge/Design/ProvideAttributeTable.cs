/*
 * Registers design-time metadata for the gauge controls through a hook of
 * ProvideAttributeTableBase: the item types allowed in C1Gauge.Decorators, one Main call per gauge
 * type followed by Part calls for its pointer or shape types, and five C1SpeedometerGauge pointer
 * cap properties hidden from the property browser.
 */
using System;
using Microsoft.Windows.Design.PropertyEditing;
using System.Windows;
using Microsoft.Windows.Design.Interaction;
using C1.Phone.Gauge;
using C1.Phone.Gauge.Primitives;

namespace C1.Phone.Gauge.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        protected override void AttributeTableHook()
        {
            // The designer offers these three types when a new item is added to the Decorators
            // collection.
            AddCustomAttributes<C1Gauge>(x => x.Decorators, new NewItemTypesAttribute(
                new Type[]
            {
                typeof(C1GaugeLabel),
                typeof(C1GaugeMark),
                typeof(C1GaugeRange),
            }));

            Main<C1LinearGauge>();
            Part<C1LinearGaugePointer>();

            Main<C1RadialGauge>();
            Part<C1RadialGaugePointer>();
            Part<C1RadialGaugePointerCap>();
            Part<C1Ellipse>();

            Main<C1RulerGauge>();

            Main<C1SpeedometerGauge>();
            // BrowsableAttribute.No keeps each of these pointer cap properties out of the
            // designer's property list.
            AddCustomAttributes<C1SpeedometerGauge>(x => x.PointerCapFill, System.ComponentModel.BrowsableAttribute.No);
            AddCustomAttributes<C1SpeedometerGauge>(x => x.PointerCapSize, System.ComponentModel.BrowsableAttribute.No);
            AddCustomAttributes<C1SpeedometerGauge>(x => x.PointerCapStroke, System.ComponentModel.BrowsableAttribute.No);
            AddCustomAttributes<C1SpeedometerGauge>(x => x.PointerCapStrokeThickness, System.ComponentModel.BrowsableAttribute.No);
            AddCustomAttributes<C1SpeedometerGauge>(x => x.PointerCapStyle, System.ComponentModel.BrowsableAttribute.No);

            Main<C1VolumeGauge>();
        }
    }
}
