// Stand-in for the third-party map's image-service layer (ESRI.ArcGIS.Client.ArcGISImageServiceLayer),
// with the properties that part 049's design metadata names; it asks no service.
using System.Collections.Generic;
using System.Net;

namespace ESRI.ArcGIS.Client
{
	public class ArcGISImageServiceLayer : Layer
	{
		public string Url { get; set; }
		public string ProxyURL { get; set; }
		public string Token { get; set; }
		public ICredentials Credentials { get; set; }
		public int[] BandIds { get; set; }
		public int CompressionQuality { get; set; }
		public string ImageFormat { get; set; }
		public string Interpolation { get; set; }
		public double NoData { get; set; }
		public IList<string> Fields { get; set; }
		public MosaicRule MosaicRule { get; set; }
		public RenderingRule RenderingRule { get; set; }
		public string CopyrightText { get; set; }
		public string Description { get; set; }
		public string ServiceDescription { get; set; }
		public TimeExtent TimeExtent { get; set; }
	}
}
