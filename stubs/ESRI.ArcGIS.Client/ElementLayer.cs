// Stand-in for the third-party map's element layer (ESRI.ArcGIS.Client.ElementLayer): elements
// shown on the map.
using System.Collections.ObjectModel;
using System.Windows;

namespace ESRI.ArcGIS.Client
{
	public class ElementLayer : Layer
	{
		public ElementLayer()
		{
			Children = new ObservableCollection<UIElement>();
		}

		public ObservableCollection<UIElement> Children { get; private set; }
	}
}
