/*
 * Registers design-time metadata for the library's controls, one control family at a time, inside
 * the single overridden AttributeTableHook. The calls to Main, Part and NoBrowsable come from the
 * base class, so their effects are defined there. AddCustomAttributes attaches standard designer
 * attributes either to a control type or to a single member, which a lambda selects. The nested
 * CoverFlowParentAdapter is wired in through a FeatureAttribute, so the designer can ask which
 * C1CoverFlow item is currently selected.
 */
using System.Windows.Controls;

using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.PropertyEditing;

using FennoRa.Extended;
using System.Windows;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using FennoRa.Extended.PropertyGrid;
using FennoRa.Design;
using System.Diagnostics.CodeAnalysis;


namespace FennoRa.Extended.Design
{
    // the designer's attribute, not the property grid's FennoRa.Extended.BrowsableAttribute
    using BrowsableAttribute = System.ComponentModel.BrowsableAttribute;

    /// <summary>
    /// Provides design-time metadata with respect to the library
    /// </summary>
    /// <remarks>
    /// This class provides the following design-time metadata elements:
    /// <list type="bullet">
    /// <item><description>Specification of adapter service for specific component</description></item>
    /// <item><description>Default property name for specific component</description></item>
    /// <item><description>Visibility of components in toolbox</description></item>
    /// <item><description>Specification of collection editor for specific component</description></item>
    /// </list>
    /// </remarks>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        /// <summary>
        /// Each call names its target control as the generic argument. Where a lambda is passed,
        /// the attribute applies to the selected property rather than to the whole type.
        /// </summary>
        protected override void AttributeTableHook()
        {
            // CoverFlow
            Main<C1CoverFlow>();
            NoBrowsable<C1Reflector>();
            // NewItemTypesAttribute on Items tells the designer's collection editing that
            // C1CoverFlowItem is the type to create when adding entries.
            AddCustomAttributes<C1CoverFlow>(x => x.Items, new NewItemTypesAttribute(typeof(C1CoverFlowItem)));
            // FeatureAttribute associates the nested CoverFlowParentAdapter with C1CoverFlow, so
            // the designer's parenting logic uses it for this control.
            AddCustomAttributes<C1CoverFlow>(new FeatureAttribute(typeof(CoverFlowParentAdapter)));
            // Value-typed properties (these alignment enums, and BorderThickness below) are cast
            // to object so the lambda returns object, as the reference-typed selectors such as
            // Background already do.
            AddCustomAttributes<C1CoverFlow>(x => (object)x.HorizontalContentAlignment, BrowsableAttribute.No);
            AddCustomAttributes<C1CoverFlow>(x => (object)x.VerticalContentAlignment, BrowsableAttribute.No);
            // BrowsableAttribute.No hides these appearance properties from the designer's property
            // listing, for the items here and for C1Reflector below.
            AddCustomAttributes<C1CoverFlowItem>(x => x.Background, BrowsableAttribute.No);
            AddCustomAttributes<C1CoverFlowItem>(x => (object)x.BorderThickness, BrowsableAttribute.No);
            AddCustomAttributes<C1CoverFlowItem>(x => x.BorderBrush, BrowsableAttribute.No);
            AddCustomAttributes<C1Reflector>(x => x.Background, BrowsableAttribute.No);
            AddCustomAttributes<C1Reflector>(x => (object)x.BorderThickness, BrowsableAttribute.No);
            AddCustomAttributes<C1Reflector>(x => x.BorderBrush, BrowsableAttribute.No);
            Part<C1CoverFlowItem>();
            NoBrowsable<C1VisualImageSource>();
            NoBrowsable<FennoRa.Extended.PropertyGrid.BoolEditor>();
            NoBrowsable<FennoRa.Extended.PropertyGrid.BrushEditor>();

            // Accordion
            Main<C1Accordion>(true);
            Part<C1AccordionItem>();
            NoBrowsable<C1AccordionPanel>();

            AddCustomAttributes<C1Accordion>(x => x.Items, new NewItemTypesAttribute(typeof(C1AccordionItem)));
            AddCustomAttributes<C1Accordion>(x => x.DisplayMemberPath, BrowsableAttribute.No);

            // Book
            Main<C1Book>();
            AddCustomAttributes<C1Book>(x => x.Items, new NewItemTypesAttribute(typeof(C1BookItem)));
            Part<C1BookHalfSpan>();
            Part<C1BookItem>();

            // ColorPicker

            Part<C1ColorButton>();

            // Make hex-input panel in color-picker the main control.
            // Otherwise color won't be proply converted from XAML
            // to work with this control properly.
            Main<C1HexColorBox>();
            // GetMemberName turns the lambda into the property name, so renaming Color breaks
            // compilation instead of leaving a stale string in the attribute.
            AddCustomAttributes<C1HexColorBox>(new DefaultBindingPropertyAttribute(GetMemberName<C1HexColorBox>(hc => hc.Color)));

            Main<C1SpectrumColorPicker>();
            NoBrowsable<C1SpectrumPad>();

            AddCustomAttributes<C1SpectrumColorPicker>(new DefaultBindingPropertyAttribute(GetMemberName<C1SpectrumColorPicker>(scp => scp.Color)));

            Main<C1ColorPicker>();
            AddCustomAttributes<C1ColorPicker>(new DefaultBindingPropertyAttribute(GetMemberName<C1ColorPicker>(cp => cp.SelectedColor)));

            Part<C1BasicColorPickerPart>();

            Part<C1AdvancedColorPickerPart>();

            // Expander
            Main<C1Expander>();

            Part<C1ExpanderButton>();

            // HtmlHost
            Main<C1HtmlHost>();
            // StringConverter makes the designer convert SourceHtml and SourceUri values as plain
            // strings.
            AddCustomAttributes<C1HtmlHost>(x => x.SourceHtml, new TypeConverterAttribute(typeof(StringConverter)));
            AddCustomAttributes<C1HtmlHost>(x => x.SourceUri, new TypeConverterAttribute(typeof(StringConverter)));

            // PropertyGrid

            Main<C1PropertyGrid>();
            AddCustomAttributes<C1PropertyGrid>(new DefaultBindingPropertyAttribute(GetMemberName<C1PropertyGrid>(pg => pg.SelectedObject)));

            #region CheckeredBorder

            Part<C1CheckeredBorder>();
            // The default binding property for C1CheckeredBorder is its Background, named through
            // the same lambda-based lookup.
            AddCustomAttributes<C1CheckeredBorder>(new DefaultBindingPropertyAttribute(GetMemberName<C1CheckeredBorder>(cb => cb.Background)));

            #endregion

            #region PropertyGrid

            // PropertyGrid include only main control
            NoBrowsable<ColorEditor>();
            NoBrowsable<ColorPaletteEditor>();
            NoBrowsable<EnumEditor>();
            NoBrowsable<ImageSourceEditor>();
            Part<MethodBox>();
            NoBrowsable<NumericEditor>();
            Part<PropertyBox>();
            NoBrowsable<StringEditor>();
            NoBrowsable<UriEditor>();
            NoBrowsable<AdvancedEditor>();
            NoBrowsable<CollectionEditor>();
            NoBrowsable<CollectionEditorControl>();
            Part<C1ColorSlider>();

            #endregion
        }


        /// <summary>
        /// Specializes the generic items-control adapter for C1CoverFlow and its item type,
        /// overriding only how the selected item is found.
        /// </summary>
        private class CoverFlowParentAdapter : ItemsControlParentAdapter<C1CoverFlow, C1CoverFlowItem>
        {
            protected override object FindSelectedItem(C1CoverFlow itemControl)
            {
                // The range check keeps the indexer from being reached with an invalid index. With
                // 3 items, SelectedIndex -1 or 3 yields null, while SelectedIndex 1 yields
                // Items[1].
                return itemControl.SelectedIndex < 0 || itemControl.SelectedIndex >= itemControl.Items.Count ? null : itemControl.Items[itemControl.SelectedIndex];
            }
        }
    }
}
