// Stand-in for the third-party map's a marker symbol (drawn at a point, with an offset) (ESRI.ArcGIS.Client.Symbols.MarkerSymbol), with the properties
// that part 049's design metadata names.
namespace ESRI.ArcGIS.Client.Symbols
{
	public class MarkerSymbol : Symbol
	{
		public double OffsetX { get; set; }
		public double OffsetY { get; set; }
	}
}
