// Stand-in for the third-party map's dynamic map-service layer (ESRI.ArcGIS.Client.ArcGISDynamicMapServiceLayer),
// with the properties that part 049's design metadata names; it asks no service.
using System.Collections.Generic;
using System.Net;

namespace ESRI.ArcGIS.Client
{
	public class ArcGISDynamicMapServiceLayer : Layer
	{
		public string Url { get; set; }
		public string ProxyURL { get; set; }
		public string Token { get; set; }
		public ICredentials Credentials { get; set; }
		public bool DisableClientCaching { get; set; }
		public IList<string> LayerDefinitions { get; set; }
		public int[] VisibleLayers { get; set; }
		public string ImageFormat { get; set; }
		public string CopyrightText { get; set; }
		public string Description { get; set; }
		public string ServiceDescription { get; set; }
		public IList<string> Layers { get; set; }
	}
}
