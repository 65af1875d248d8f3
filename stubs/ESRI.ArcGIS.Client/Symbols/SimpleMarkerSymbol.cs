// Stand-in for the third-party map's simple marker symbol (ESRI.ArcGIS.Client.Symbols.SimpleMarkerSymbol), a shape of a colour and size, with the properties
// that part 049's design metadata names.
using System.Windows.Media;

namespace ESRI.ArcGIS.Client.Symbols
{
	public class SimpleMarkerSymbol : MarkerSymbol
	{
		public SimpleMarkerSymbol()
		{
			Size = 10;
		}

		public string Style { get; set; }
		public Brush Color { get; set; }
		public double Size { get; set; }
	}
}
