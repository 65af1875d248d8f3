// Stand-in for the third-party map's tiled map-service layer (ESRI.ArcGIS.Client.ArcGISTiledMapServiceLayer),
// with the properties that part 049's design metadata names; it asks no service.
using System.Net;

namespace ESRI.ArcGIS.Client
{
	public class ArcGISTiledMapServiceLayer : Layer
	{
		public string Url { get; set; }
		public string ProxyURL { get; set; }
		public string Token { get; set; }
		public ICredentials Credentials { get; set; }
		public string CopyrightText { get; set; }
		public string Description { get; set; }
		public string ServiceDescription { get; set; }
	}
}
