// Stand-in for the third-party map's symbol base (ESRI.ArcGIS.Client.Symbols.Symbol), with the properties
// that part 049's design metadata names.
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.Client.Symbols
{
	public abstract class Symbol : DependencyObject
	{
		public ControlTemplate ControlTemplate { get; set; }
	}
}
