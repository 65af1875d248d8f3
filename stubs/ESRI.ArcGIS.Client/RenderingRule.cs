// Stand-in for the third-party map's rendering rule of an image service (ESRI.ArcGIS.Client.RenderingRule).
using System.Collections.Generic;

namespace ESRI.ArcGIS.Client
{
	public class RenderingRule
	{
		public IDictionary<string, object> RasterFunctionArguments { get; set; }
	}
}
