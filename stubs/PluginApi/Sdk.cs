// Stand-in for the browser plug-in SDK's XAML namespace: markup that takes its tab controls from
// ".../presentation/sdk" gets WPF's (System.Windows.Controls) through this mapping.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/winfx/2006/xaml/presentation/sdk", "System.Windows.Controls", AssemblyName = "PresentationFramework")]
