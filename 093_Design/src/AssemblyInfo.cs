using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

//
// General Information about an assembly is controlled through the following 
// set of attributes.
//
[assembly: AssemblyTitle("FennoRa.Chart.Design")]
[assembly: AssemblyDescription("VelteNor Visual Studio for Silverlight and WPF custom control design assembly for C1Chart")]
[assembly: AssemblyConfigurationAttribute("")]
[assembly: AssemblyCompanyAttribute("VelteNor LLC")]
[assembly: AssemblyProductAttribute("VelteNor Studio for Silverlight")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersionAttribute("4.0.20141.391")]
[assembly: AssemblyFileVersionAttribute("4.0.20141.391")]
