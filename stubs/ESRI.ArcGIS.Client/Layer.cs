// Stand-in for the third-party map's layer base (ESRI.ArcGIS.Client.Layer), with the properties
// that part 049's design metadata names.
using System.Windows;
using System.Windows.Media.Effects;

namespace ESRI.ArcGIS.Client
{
	public abstract class Layer : DependencyObject
	{
		protected Layer()
		{
			Opacity = 1;
			Visible = true;
		}

		public string ID { get; set; }
		public double MaximumResolution { get; set; }
		public double MinimumResolution { get; set; }
		public double Opacity { get; set; }
		public bool Visible { get; set; }
		public Effect Effect { get; set; }
	}
}
