/*
 * Holds fixed keys, including a registry path and a gallery namespace prefix, together with dialog
 * captions. Each caption is passed through ControlLocalizer.GetText once, when the class is first
 * used, and the static readonly field keeps that text afterwards. LoadFromTemplateText is a format
 * string that takes one argument.
 */
using C1.Util.Localization;

namespace C1.Shared.Design.C1Gauge
{
	internal class GaugeDesignStrings
	{
		internal const string TemplatesPathName = "TemplatesPath";
		internal const string RegistryKeyPath = "Software\\VelteNor\\C1Gauge";
		internal const string GalleryNamespacePrefix = "C1.Win.C1Gauge.Design.Shared.Gauge.Net.Gauges.";

		internal static readonly string CategorizedText = ControlLocalizer.GetText("&Categorized");
		internal static readonly string AlphabeticText = ControlLocalizer.GetText("&Alphabetic");
		internal static readonly string ResetText = ControlLocalizer.GetText("&Reset");
		internal static readonly string DescriptionText = ControlLocalizer.GetText("&Description");
		internal static readonly string LoadFromTemplateText = ControlLocalizer.GetText("Load {0} From Template");
		internal static readonly string BuiltInGalleryText = ControlLocalizer.GetText("The Built-in Gallery");
		internal static readonly string DefaultText = ControlLocalizer.GetText("(default)");
		internal static readonly string EmptyText = ControlLocalizer.GetText("(empty)");
	}
}
