// Stand-in for the third-party map's marker symbol (ESRI.ArcGIS.Client.Symbols.MarkerSymbol), drawn at a point with an offset, with the properties
// that part 049's design metadata names.
namespace ESRI.ArcGIS.Client.Symbols
{
	public class MarkerSymbol : Symbol
	{
		public double OffsetX { get; set; }
		public double OffsetY { get; set; }
	}
}
