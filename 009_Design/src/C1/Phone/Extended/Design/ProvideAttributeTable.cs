/*
 * Builds the design-time metadata for the cover-flow and reflector controls. The overridden hook
 * hides their background, border and content-alignment properties from the property browser. It
 * limits what the items editor can add, and it attaches a nested parent adapter whose
 * selected-item lookup is bounds-checked.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.PropertyEditing;

namespace C1.Phone.Extended.Design
{
    [CLSCompliant(false)]
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        protected override void AttributeTableHook()
        {
            Main<C1CoverFlow>();
            // Limits the items collection editor to adding C1CoverFlowItem instances.
            AddCustomAttributes((C1CoverFlow x) => x.Items, new NewItemTypesAttribute(typeof(C1CoverFlowItem)));
            // Attaches the nested adapter below to C1CoverFlow as a designer feature.
            AddCustomAttributes<C1CoverFlow>(new FeatureAttribute(typeof(CoverFlowParentAdapter)));
            AddCustomAttributes((C1CoverFlow x) => x.HorizontalContentAlignment, BrowsableAttribute.No);
            AddCustomAttributes((C1CoverFlow x) => x.VerticalContentAlignment, BrowsableAttribute.No);

            // The item type hides the same three border and background properties.
            AddCustomAttributes((C1CoverFlowItem x) => x.Background, BrowsableAttribute.No);
            AddCustomAttributes((C1CoverFlowItem x) => x.BorderThickness, BrowsableAttribute.No);
            AddCustomAttributes((C1CoverFlowItem x) => x.BorderBrush, BrowsableAttribute.No);

            Main<C1Reflector>();
            AddCustomAttributes((C1Reflector x) => x.Background, BrowsableAttribute.No);
            AddCustomAttributes((C1Reflector x) => x.BorderThickness, BrowsableAttribute.No);
            AddCustomAttributes((C1Reflector x) => x.BorderBrush, BrowsableAttribute.No);

            Part<C1CoverFlowItem>();
            NoBrowsable<C1VisualImageSource>();
        }

        private class CoverFlowParentAdapter : ItemsControlParentAdapter<C1CoverFlow, C1CoverFlowItem>
        {
            protected override object FindSelectedItem(C1CoverFlow itemControl)
            {
                // A negative index, such as -1 when nothing is selected, or one at or past
                // Items.Count yields null instead of making the indexer throw.
                if (itemControl.SelectedIndex < 0 || itemControl.SelectedIndex >= itemControl.Items.Count)
                {
                    return null;
                }
                return itemControl.Items[itemControl.SelectedIndex];
            }
        }
    }
}
