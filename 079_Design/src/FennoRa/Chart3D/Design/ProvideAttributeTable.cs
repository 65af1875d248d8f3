using System.ComponentModel;
using FennoRa.Design;

namespace FennoRa.Chart3D.Design
{
	/// <summary>
	/// The design-time metadata of the 3D chart: the chart as the product's main control (with the
	/// licence nag and about box of the shared designer base), its view and legend as parts, and the
	/// data series' grid of values edited as text through this assembly's converter.
	/// </summary>
	public class ProvideAttributeTable : ProvideAttributeTableBase
	{
		protected override void AttributeTableHook()
		{
			this.Main<C1Chart3D>();
			this.Part<Chart3DView>();
			this.Part<C1Chart3DLegend>();
			this.AddCustomAttributes<GridDataSeries>(x => x.ZData,
				new TypeConverterAttribute(typeof(Array2DConverter)));
		}
	}
}
