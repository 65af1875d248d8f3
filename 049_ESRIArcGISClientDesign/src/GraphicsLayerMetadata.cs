/*
 * Registers design-time property-grid metadata for the graphics layer type through a deferred
 * callback. Clusterer, MapTip, Renderer and Graphics are placed in the common category. Renderer
 * is made expandable, and IsHitTestVisible is additionally marked as an advanced property.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using ESRI.ArcGIS.Client.Design.Properties;

namespace ESRI.ArcGIS.Client.Design
{
    internal class GraphicsLayerMetadata : AttributeTableBuilder
    {
        public GraphicsLayerMetadata()
            : base()
        {
            AddCallback(ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.GraphicsLayerType,
                b =>
                {
                    // General
                    b.AddCustomAttributes("Clusterer",
                        new CategoryAttribute(Resources.CommonProperties));
                    // EditorBrowsableState.Advanced flags IsHitTestVisible as advanced, so
                    // designers that honour it can tuck it into the advanced part of its category.
                    b.AddCustomAttributes("IsHitTestVisible",
                        new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                        new CategoryAttribute(Resources.CommonProperties));
                    b.AddCustomAttributes("MapTip",
                        new CategoryAttribute(Resources.CommonProperties));
                    // The renderer object gets ExpandableObjectConverter so its settings can be
                    // edited as nested rows in the grid.
                    b.AddCustomAttributes("Renderer",
                        new CategoryAttribute(Resources.CommonProperties),
                        new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
                    b.AddCustomAttributes("Graphics",
                        new CategoryAttribute(Resources.CommonProperties));
                });
        }
    }
}
