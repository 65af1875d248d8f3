using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection.Emit;
using C1.Win.C1Chart;

namespace C1.Win.C1ChartBase
{
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	/// The c1ChartTypeConverter class is a type converter which converts chart types, which are canonical fill descriptions.
	/// </summary>
	public class c1ChartTypeConverter : TypeConverter
	{
		/// <summary>
		/// Parameterless so that it can be created by type name.
		/// </summary>
		public c1ChartTypeConverter() : base()
		{
		}
	}
}
