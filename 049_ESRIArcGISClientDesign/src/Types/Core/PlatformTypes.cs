/*
 * Keeps Type references to the map control's classes (map, layers, time extent, mosaic and
 * rendering rules, geometry and symbols) in static read-only fields, so metadata code can name
 * them from one place. Two factories build the values the designer creates: a layer collection
 * with one tiled map-service layer, and an envelope from its corners.
 */
using System;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client.Design.Types.Core
{
    /// <summary>
    /// The map control's types that the metadata describes, and the values that the designer
    /// creates for them.
    /// </summary>
    internal static class PlatformTypes
    {
        public static readonly Type MapType = typeof(Map);
        public static readonly Type LayerType = typeof(Layer);
        public static readonly Type ArcGISTiledMapServiceLayerType = typeof(ArcGISTiledMapServiceLayer);
        public static readonly Type ArcGISDynamicMapServiceLayerType = typeof(ArcGISDynamicMapServiceLayer);
        public static readonly Type ArcGISImageServiceLayerType = typeof(ArcGISImageServiceLayer);
        public static readonly Type FeatureLayerType = typeof(FeatureLayer);
        public static readonly Type GraphicsLayerType = typeof(GraphicsLayer);
        public static readonly Type ElementLayerType = typeof(ElementLayer);
        public static readonly Type TimeExtentType = typeof(TimeExtent);
        public static readonly Type MosaicRuleType = typeof(MosaicRule);
        public static readonly Type RenderingRuleType = typeof(RenderingRule);
        /// <summary>
        /// Geometry is qualified because a namespace of the same name is imported, so the class is
        /// named through that namespace.
        /// </summary>
        public static readonly Type GeometryType = typeof(Geometry.Geometry);
        public static readonly Type SymbolType = typeof(Symbol);
        public static readonly Type MarkerSymbolType = typeof(MarkerSymbol);
        public static readonly Type SimpleMarkerSymbolType = typeof(SimpleMarkerSymbol);

        /// <summary>A layer collection that holds one tiled map-service layer of the given address.</summary>
        public static LayerCollection LayerCollectionWithTiledService(string url)
        {
            // The address is set as given, without any check, on the only layer in the new
            // collection.
            return new LayerCollection { new ArcGISTiledMapServiceLayer { Url = url } };
        }

        /// <summary>An envelope from its corners.</summary>
        public static Envelope Envelope(double xmin, double ymin, double xmax, double ymax)
        {
            // Arguments keep their order, so Envelope(0, 0, 10, 5) has corners (0, 0) and (10, 5).
            return new Envelope(xmin, ymin, xmax, ymax);
        }
    }
}
