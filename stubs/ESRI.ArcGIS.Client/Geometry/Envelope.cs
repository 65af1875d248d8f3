// Stand-in for the third-party map's envelope (ESRI.ArcGIS.Client.Geometry.Envelope): a rectangle
// in map units, which the design's converter makes from "XMin,YMin,XMax,YMax".
namespace ESRI.ArcGIS.Client.Geometry
{
	public class Envelope : Geometry
	{
		public Envelope()
		{
		}

		public Envelope(double xmin, double ymin, double xmax, double ymax)
		{
			XMin = xmin;
			YMin = ymin;
			XMax = xmax;
			YMax = ymax;
		}

		public double XMin { get; set; }
		public double YMin { get; set; }
		public double XMax { get; set; }
		public double YMax { get; set; }
	}
}
