// Stand-in for the third-party map's layer collection (ESRI.ArcGIS.Client.LayerCollection).
using System.Collections.ObjectModel;

namespace ESRI.ArcGIS.Client
{
	public class LayerCollection : ObservableCollection<Layer>
	{
	}
}
