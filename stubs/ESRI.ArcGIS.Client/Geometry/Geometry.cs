// Stand-in for the third-party map's geometry base (ESRI.ArcGIS.Client.Geometry.Geometry).
namespace ESRI.ArcGIS.Client.Geometry
{
	public abstract class Geometry
	{
		public object SpatialReference { get; set; }
	}
}
