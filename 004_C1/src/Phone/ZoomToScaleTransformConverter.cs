using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Converts between zoom and scale transform.
	/// </summary>
	public class ZoomToScaleTransformConverter : IValueConverter
	{

		/// <summary>
		/// Convert a zoom to scale transform.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One zoom drives both axes, so 1.5 gives ScaleX = ScaleY = 1.5. Other values or
			// targets yield null.
			if (value is double && targetType.IsAssignableFrom(typeof(ScaleTransform)))
			{
				double zoom = (double)value;
				return new ScaleTransform() { ScaleX = zoom, ScaleY = zoom };
			}
			return null;
		}

		/// <summary>
		/// Convert a scale transform to zoom.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ScaleTransform scale = value as ScaleTransform;
			// Only ScaleX is read back, so a non-uniform ScaleY is lost.
			if (scale != null && targetType.IsAssignableFrom(typeof(double)))
				return scale.ScaleX;
			return null;
		}
	}
}
