/*
 * Supplies all design-time metadata for the map type through one named callback. Navigation limits
 * and animation timings are placed under map settings and flagged as advanced. Extent and
 * TimeExtent get expandable converters, and the Layers collection is restricted to six offered
 * layer types. At the class level, FeatureAttribute attaches MapDefaultInitializer as a designer
 * feature for new map instances, and ToolboxCategoryAttribute places the map in the "ESRI" toolbox
 * category. That category string is written literally rather than taken from
 * ToolboxCategoryPaths.ESRI, so the two must be kept in step by hand.
 */
using ESRI.ArcGIS.Client.Design.DefaultInitializers;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.ComponentModel;
using ESRI.ArcGIS.Client.Design.Properties;

namespace ESRI.ArcGIS.Client.Design
{
    internal class MapMetadata : AttributeTableBuilder
    {
        public MapMetadata()
            : base()
        {
            // The callback is the static Map method instead of a lambda, because this type
            // registers far more attributes than the other builders.
            AddCallback(PlatformTypes.MapType, Map);
        }

        /// <summary>
        /// Runs when the designer requests map metadata. Calls that pass a property name attach
        /// attributes to that property, and calls without a name attach them to the map type
        /// itself.
        /// </summary>
        private static void Map(AttributeCallbackBuilder b)
        {
            //Advanced
            b.AddCustomAttributes("MaximumResolution",
                    new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                    new CategoryAttribute(Resources.MapSettings));
            // MinimumResolution, like MaximumResolution above it, is both advanced and in the map
            // settings category.
            b.AddCustomAttributes("MinimumResolution",
                    new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                    new CategoryAttribute(Resources.MapSettings));
            // PanDuration is grouped with the other animation and zoom tuning values as advanced.
            b.AddCustomAttributes("PanDuration",
                    new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                    new CategoryAttribute(Resources.MapSettings));
            // ZoomDuration is also advanced under map settings.
            b.AddCustomAttributes("ZoomDuration",
                    new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                    new CategoryAttribute(Resources.MapSettings));
            // ZoomFactor ends the advanced group.
            b.AddCustomAttributes("ZoomFactor",
                    new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                    new CategoryAttribute(Resources.MapSettings));

            //MapSettings
            b.AddCustomAttributes("Extent",
                    new CategoryAttribute(Resources.MapSettings),
                    new TypeConverterAttribute(typeof(ExpandableEnvelopeConverter)));
            // TimeExtent uses the general ExpandableObjectConverter, while Extent above it uses
            // the dedicated ExpandableEnvelopeConverter.
            b.AddCustomAttributes("TimeExtent",
                    new CategoryAttribute(Resources.MapSettings),
                    new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
            // IsLogoVisible gets only a category, so it stays a normal, non-advanced entry.
            b.AddCustomAttributes("IsLogoVisible",
                new CategoryAttribute(Resources.MapSettings));
            // SnapToLevels is likewise a plain map-settings entry.
            b.AddCustomAttributes("SnapToLevels",
                new CategoryAttribute(Resources.MapSettings));
            // NewItemTypesAttribute limits the types the collection editor offers when adding a
            // layer to these six, and the array order is the order they are listed in.
            // AlternateContentPropertyAttribute is also applied to the collection.
            b.AddCustomAttributes("Layers",
                new CategoryAttribute(Resources.MapSettings),
                new NewItemTypesAttribute(new[]
                {
                    PlatformTypes.ArcGISTiledMapServiceLayerType,
                    PlatformTypes.ArcGISDynamicMapServiceLayerType,
                    PlatformTypes.ArcGISImageServiceLayerType,
                    PlatformTypes.FeatureLayerType,
                    PlatformTypes.GraphicsLayerType,
                    PlatformTypes.ElementLayerType,
                }),
                new AlternateContentPropertyAttribute());

            // Rotation sits apart from the first advanced group but is flagged advanced the same
            // way.
            b.AddCustomAttributes("Rotation",
                new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                new CategoryAttribute(Resources.MapSettings));
            // WrapAround is the last per-property entry; the two calls after it attach type-level
            // attributes.
            b.AddCustomAttributes("WrapAround",
                new CategoryAttribute(Resources.MapSettings));

            //Default Initializer
            b.AddCustomAttributes(new FeatureAttribute(typeof(MapDefaultInitializer)));

            //ESRI Toolbox
            b.AddCustomAttributes(new ToolboxCategoryAttribute("ESRI", false));
        }
    }
}
