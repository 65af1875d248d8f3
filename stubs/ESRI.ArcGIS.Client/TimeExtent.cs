// Stand-in for the third-party map's time extent (ESRI.ArcGIS.Client.TimeExtent).
using System;

namespace ESRI.ArcGIS.Client
{
	public class TimeExtent
	{
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
	}
}
