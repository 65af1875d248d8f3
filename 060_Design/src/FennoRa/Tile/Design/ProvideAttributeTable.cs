/*
 * Registers designer metadata for the tile controls. AttributeTableHook passes C1TileBase to
 * BasicBlendOnly and the three concrete tiles to Main. It then ties a default initializer and a
 * default event to C1TileBase and sets how single properties show in the property browser: their
 * category, a string type converter, or hidden.
 */
using System.ComponentModel;
using System.Windows.Controls;
using FennoRa.Design;

namespace FennoRa.Tile.Design
{
    public class ProvideAttributeTable : ProvideAttributeTableBase
    {
        protected override void AttributeTableHook()
        {
            BasicBlendOnly<C1TileBase>();
            Main<C1Tile>();
            Main<C1SlideTile>();
            Main<C1FlipTile>();

            // C1TileInitializer runs when a C1TileBase item is created in the designer, so
            // PointerDownAnimation starts as true.
            AddDefaultInitializer<C1TileBase, C1TileInitializer>();

            // Click becomes the event the designer picks when it generates a handler for the tile.
            AddCustomAttributes<C1TileBase>(new DefaultEventAttribute("Click"));

            var browsableFalseAttribute = new BrowsableAttribute(false);
            // This one instance groups the main tile properties under Common Properties.
            var categoryAttribute = new CategoryAttribute("Common Properties");
            var browsableAttribute = new EditorBrowsableAttribute(EditorBrowsableState.Advanced);


            AddCustomAttributes<C1TileBase>(x => x.IsFrozen, categoryAttribute);

            AddCustomAttributes<C1TileBase>(x => x.Header, categoryAttribute);
            // StringConverter lets the property browser edit Header as plain text.
            AddCustomAttributes<C1TileBase>(x => x.Header,
                new TypeConverterAttribute(typeof(StringConverter)));
            AddCustomAttributes<C1TileBase>(x => x.HorizontalHeaderAlignment, CategoryAttribute.Layout);
            AddCustomAttributes<C1TileBase>(x => x.VerticalHeaderAlignment, CategoryAttribute.Layout);
            // Header font family and size get their own Text (Header) category, while stretch,
            // style and weight are hidden from the browser.
            AddCustomAttributes<C1TileBase>(x => x.HeaderFontFamily,
                new CategoryAttribute("Text (Header)"));
            AddCustomAttributes<C1TileBase>(x => x.HeaderFontSize,
                new CategoryAttribute("Text (Header)"));
            AddCustomAttributes<C1TileBase>(x => x.HeaderFontStretch, browsableFalseAttribute);
            AddCustomAttributes<C1TileBase>(x => x.HeaderFontStyle, browsableFalseAttribute);
            AddCustomAttributes<C1TileBase>(x => x.HeaderFontWeight, browsableFalseAttribute);

            AddCustomAttributes<C1Tile>(x => x.BackContent, categoryAttribute);
            // BackContent, like Header, is edited as plain text in the property browser.
            AddCustomAttributes<C1Tile>(x => x.BackContent, new TypeConverterAttribute(typeof(StringConverter)));
            AddCustomAttributes<C1Tile>(x => x.BackContentTemplate, categoryAttribute);
            AddCustomAttributes<C1Tile>(x => x.ContentSource, categoryAttribute);

            AddCustomAttributes<C1SlideTile>(x => x.SlideDirection, categoryAttribute);

        }


    }
}
