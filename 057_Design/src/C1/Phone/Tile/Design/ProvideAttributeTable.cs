/*
 * Registers design-time metadata for the tile controls. The shared tile base appears in the
 * toolbox only when the host process is not devenv.exe, while the three concrete tiles go into the
 * main toolbox category. Every tile also gets this project's default initializer and Click as its
 * default event, and selected properties get categories, string converters or are hidden.
 * AttributeTableHook is called by the base class's AttributeTable getter after Builder has been
 * created, so every call here writes into that builder.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;

using System.Windows;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;


namespace C1.Phone.Tile.Design
{
	public class ProvideAttributeTable : ProvideAttributeTableBase
	{
		protected override void AttributeTableHook()
		{
			// Under Visual Studio the abstract base is hidden from the toolbox; elsewhere it
			// appears under Basic Controls.
			BasicBlendOnly<C1TileBase>();
			Main<C1Tile>();
			Main<C1SlideTile>();
			Main<C1FlipTile>();

			AddDefaultInitializer<C1TileBase, C1TileInitializer>();
			AddCustomAttributes<C1TileBase>(new DefaultEventAttribute("Click"));
			// Created once and reused across several properties below.
			BrowsableAttribute notBrowsable = new BrowsableAttribute(false);
			CategoryAttribute commonProperties = new CategoryAttribute("Common Properties");
			EditorBrowsableAttribute editorBrowsableAdvanced = new EditorBrowsableAttribute(EditorBrowsableState.Advanced);

			AddCustomAttributes<C1TileBase>(x => x.IsFrozen, commonProperties);
			AddCustomAttributes<C1TileBase>(x => x.Header, commonProperties);
			// The string converter lets the property grid edit Header as plain text.
			AddCustomAttributes<C1TileBase>(x => x.Header, new TypeConverterAttribute(typeof(StringConverter)));
			AddCustomAttributes<C1TileBase>(x => x.HorizontalHeaderAlignment, CategoryAttribute.Layout);
			AddCustomAttributes<C1TileBase>(x => x.VerticalHeaderAlignment, CategoryAttribute.Layout);
			AddCustomAttributes<C1TileBase>(x => x.HeaderFontFamily, new CategoryAttribute("Text (Header)"));
			AddCustomAttributes<C1TileBase>(x => x.HeaderFontSize, new CategoryAttribute("Text (Header)"));
			// Of the header font members, only family and size stay visible; stretch, style and
			// weight are hidden from the property grid.
			AddCustomAttributes<C1TileBase>(x => x.HeaderFontStretch, notBrowsable);
			AddCustomAttributes<C1TileBase>(x => x.HeaderFontStyle, notBrowsable);
			AddCustomAttributes<C1TileBase>(x => x.HeaderFontWeight, notBrowsable);
			AddCustomAttributes<C1Tile>(x => x.BackContent, commonProperties);
			AddCustomAttributes<C1Tile>(x => x.BackContent, new TypeConverterAttribute(typeof(StringConverter)));
			AddCustomAttributes<C1Tile>(x => x.BackContentTemplate, commonProperties);
			AddCustomAttributes<C1Tile>(x => x.ContentSource, commonProperties);
			AddCustomAttributes<C1SlideTile>(x => x.SlideDirection, commonProperties);
		}
	}
}
