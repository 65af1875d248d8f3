// Stand-in for the third-party map's graphics layer (ESRI.ArcGIS.Client.GraphicsLayer), with the
// properties that part 049's design metadata names.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;

namespace ESRI.ArcGIS.Client
{
	public class GraphicsLayer : Layer
	{
		public GraphicsLayer()
		{
			Graphics = new ObservableCollection<object>();
			IsHitTestVisible = true;
		}

		public object Clusterer { get; set; }
		public bool IsHitTestVisible { get; set; }
		public FrameworkElement MapTip { get; set; }
		public object Renderer { get; set; }
		public ObservableCollection<object> Graphics { get; set; }
		public IEnumerable GraphicsSource { get; set; }
	}
}
