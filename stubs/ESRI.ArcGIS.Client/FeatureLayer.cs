// Stand-in for the third-party map's feature layer (ESRI.ArcGIS.Client.FeatureLayer), with the
// properties that part 049's design metadata names; it asks no service.
using System.Collections.Generic;
using System.Net;
using System.Windows.Media;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
	public class FeatureLayer : GraphicsLayer
	{
		public FeatureLayer()
		{
			AutoSave = true;
			ValidateEdits = true;
		}

		public string Url { get; set; }
		public string ProxyUrl { get; set; }
		public string Token { get; set; }
		public ICredentials Credentials { get; set; }
		public Color Color { get; set; }
		public Color SelectionColor { get; set; }
		public bool DisableClientCaching { get; set; }
		public Symbol FeatureSymbol { get; set; }
		public Geometry.Geometry Geometry { get; set; }
		public IList<string> OutFields { get; set; }
		public string Text { get; set; }
		public string Where { get; set; }
		public bool AutoSave { get; set; }
		/// <summary>
		/// Mode is a plain string in this stub, whereas the library types it as the
		/// FeatureLayer.QueryMode enum.
		/// </summary>
		public string Mode { get; set; }
		public int[] ObjectIDs { get; set; }
		public int OnDemandCacheSize { get; set; }
		public bool ValidateEdits { get; set; }
		public double MaxAllowableOffset { get; set; }
	}
}
