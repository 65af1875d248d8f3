/*
 * Holds toolbox category path constants, built by slash-joining under the root, so Layers is
 * "ESRI/Layers" and Symbols is "ESRI/Symbols".
 */
namespace ESRI.ArcGIS.Client.Design.Common
{
    internal static class ToolboxCategoryPaths
    {
        public const string ESRI = "ESRI";
        public const string Layers = ESRI + "/Layers";
        public const string Symbols = ESRI + "/Symbols";
    }
}
