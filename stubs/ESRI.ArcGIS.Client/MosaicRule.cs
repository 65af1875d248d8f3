// Stand-in for the third-party map's mosaic rule of an image service (ESRI.ArcGIS.Client.MosaicRule),
// with the properties that part 049's design metadata names.
namespace ESRI.ArcGIS.Client
{
	public class MosaicRule
	{
		public string SortValue { get; set; }
		public object Viewpoint { get; set; }
		public string MosaicMethod { get; set; }
		public string MosaicOperation { get; set; }
	}
}
