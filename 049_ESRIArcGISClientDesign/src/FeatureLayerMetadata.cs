/*
 * Attaches design-time attributes to the feature layer type's properties so a XAML designer's
 * property grid does several things: it groups them under one shared category, moves several into
 * its advanced section, hides two graphics collections and uses a custom editor for Url and a
 * converter for Geometry. AddCallback defers the work, so the lambda runs only when the designer
 * asks for this type's attributes and nothing here touches a live layer.
 */
using System.ComponentModel;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Design.Types.Core;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace ESRI.ArcGIS.Client.Design
{
    internal class FeatureLayerMetadata : AttributeTableBuilder
    {
        public FeatureLayerMetadata()
        {
            // Properties are matched by their string names, so renaming a property on the feature
            // layer type means updating the matching string here as well.
            AddCallback(
            PlatformTypes.FeatureLayerType,
            builder =>
            {
                // The advanced editor-browsable state keeps Color inside the shared category but
                // puts it behind the grid's expander for less common settings. The same pairing
                // repeats for SelectionColor, FeatureSymbol, ObjectIDs, OnDemandCacheSize,
                // ValidateEdits and MaxAllowableOffset.
                builder.AddCustomAttributes("Color", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("SelectionColor", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                // Properties given only a category, like DisableClientCaching, show in the main,
                // non-advanced part of that category.
                builder.AddCustomAttributes("DisableClientCaching",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("FeatureSymbol", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                // The expandable envelope converter lets the grid open Geometry into its
                // sub-properties and takes an extent typed as "XMin,YMin,XMax,YMax".
                builder.AddCustomAttributes("Geometry",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties),
                     new TypeConverterAttribute(typeof(ExpandableEnvelopeConverter)));
                builder.AddCustomAttributes("OutFields",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Text",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Where",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                // CreateEditorAttribute binds Url to the service browser editor, so the grid shows
                // that custom editor in place of the default value entry for Url.
                builder.AddCustomAttributes("Url", new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties),
                     PropertyValueEditor.CreateEditorAttribute(typeof(Editors.ServiceBrowserEditorFeatureLayer)));
                builder.AddCustomAttributes("AutoSave",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Mode",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("ObjectIDs", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("OnDemandCacheSize", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("ProxyUrl",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Token",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("ValidateEdits", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("MaxAllowableOffset", new EditorBrowsableAttribute(EditorBrowsableState.Advanced),
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                builder.AddCustomAttributes("Credentials",
                     new CategoryAttribute(ESRI.ArcGIS.Client.Design.Properties.Resources.CommonProperties));
                // Graphics and GraphicsSource are hidden outright with Browsable(false), so they
                // do not appear in the grid at all, though markup can still set them.
                builder.AddCustomAttributes("Graphics", new BrowsableAttribute(false));
                builder.AddCustomAttributes("GraphicsSource", new BrowsableAttribute(false));
            }
            );
        }
    }
}
