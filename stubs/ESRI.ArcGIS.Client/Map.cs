// Stand-in for the third-party map control (ESRI.ArcGIS.Client.Map), with the properties that part
// 049's design metadata names. The map engine and its map services are outside code and are not
// rebuilt: the control holds its settings and layers and draws nothing.
using System;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.Client
{
	public class Map : Control
	{
		public Map()
		{
			Layers = new LayerCollection();
			ZoomFactor = 2;
			IsLogoVisible = true;
		}

		public LayerCollection Layers { get; set; }
		public Envelope Extent { get; set; }
		public TimeExtent TimeExtent { get; set; }
		public double MaximumResolution { get; set; }
		public double MinimumResolution { get; set; }
		public TimeSpan PanDuration { get; set; }
		public TimeSpan ZoomDuration { get; set; }
		public double ZoomFactor { get; set; }
		public bool IsLogoVisible { get; set; }
		public bool SnapToLevels { get; set; }
		public double Rotation { get; set; }
		public bool WrapAround { get; set; }
	}
}
