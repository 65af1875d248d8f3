/*
 * Holds designer type and property identifiers that other design-time code uses to reach ModelItem
 * properties by identity instead of by CLR reference. Each nested class pairs one TypeId with
 * PropertyIdentifiers bound to it. The map and tiled-layer entries name types by full CLR type
 * name. The control, framework element, text block, content control and panel entries name types
 * by the WPF presentation XAML namespace plus an element name, so the designer resolves them
 * through XAML mapping.
 */
using Microsoft.Windows.Design.Metadata;

namespace ESRI.ArcGIS.Client.Design.Common
{
    internal static class MyPlatformTypes
    {
        /// <summary>
        /// Map identifiers that the default initializer uses to fill in the layer collection and
        /// turn on wrap-around.
        /// </summary>
        public static class Map
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("ESRI.ArcGIS.Client.Map");

            public static readonly PropertyIdentifier LayersProperty = new PropertyIdentifier(TypeId, "Layers");
            public static readonly PropertyIdentifier WrapAroundProperty = new PropertyIdentifier(TypeId, "WrapAround");
        }

        /// <summary>
        /// Tiled layer identifiers used to clear the proxy, token and credentials values on a newly
        /// created base layer.
        /// </summary>
        public static class ArcGISTiledMapServiceLayer
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("ESRI.ArcGIS.Client.ArcGISTiledMapServiceLayer");

            public static readonly PropertyIdentifier ProxyURLProperty = new PropertyIdentifier(TypeId, "ProxyURL");
            public static readonly PropertyIdentifier TokenProperty = new PropertyIdentifier(TypeId, "Token");
            public static readonly PropertyIdentifier CredentialsProperty = new PropertyIdentifier(TypeId, "Credentials");
        }

        public static class Control
        {
            /// <summary>
            /// The two-argument form takes an XML namespace and a type name, not a CLR namespace.
            /// </summary>
            public static readonly TypeIdentifier TypeId = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Control");

            /// <summary>
            /// The default initializer sets this Background identifier on a new map.
            /// </summary>
            public static readonly PropertyIdentifier BackgroundProperty = new PropertyIdentifier(TypeId, "Background");

            public static readonly PropertyIdentifier BorderBrushProperty = new PropertyIdentifier(TypeId, "BorderBrush");

            public static readonly PropertyIdentifier BorderThicknessProperty = new PropertyIdentifier(TypeId,
                                                                                                       "BorderThickness");
        }

        /// <summary>
        /// Layout identifiers are bound to FrameworkElement, the type that declares them, not to a
        /// derived control.
        /// </summary>
        public static class FrameworkElement
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
                "http://schemas.microsoft.com/winfx/2006/xaml/presentation", "FrameworkElement");

            public static readonly PropertyIdentifier MarginProperty = new PropertyIdentifier(TypeId, "Margin");
            public static readonly PropertyIdentifier HorizontalAlignmentProperty = new PropertyIdentifier(TypeId, "HorizontalAlignment");
            public static readonly PropertyIdentifier VerticalAlignmentProperty = new PropertyIdentifier(TypeId, "VerticalAlignment");
            public static readonly PropertyIdentifier HeightProperty = new PropertyIdentifier(TypeId, "Height");
            public static readonly PropertyIdentifier WidthProperty = new PropertyIdentifier(TypeId, "Width");
        }

        public static class TextBlock
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
                "http://schemas.microsoft.com/winfx/2006/xaml/presentation", "TextBlock");

            public static readonly PropertyIdentifier TextProperty = new PropertyIdentifier(TypeId, "Text");
        }

        public static class ContentControl
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
                "http://schemas.microsoft.com/winfx/2006/xaml/presentation", "ContentControl");

            public static readonly PropertyIdentifier ContentProperty = new PropertyIdentifier(TypeId, "Content");
        }

        /// <summary>
        /// Only the type is named here, with no property identifiers.
        /// </summary>
        public static class Panel
        {
            public static readonly TypeIdentifier TypeId = new TypeIdentifier(
                "http://schemas.microsoft.com/winfx/2006/xaml/presentation", "Panel");
        }
    }
}
