using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa
#elif WPF || METRO
namespace System.Windows.Data
#else
namespace C1.Phone
#endif
{
	#region C1ProjectThicknessConverter

	/// <summary>
	/// Reads a <see cref="System.Windows.Thickness"/> (the source object) and a parameter with one or
	/// two strings and returns a <see cref="double"/> value. Similar to the <see cref="C1SideThicknessConverter"/>.
	/// </summary>
	/// <remarks>
	/// <para>In contrast to the <see cref="C1SideThicknessConverter"/>, this class is less restricted
	/// in terms of chaining its output with other converters. For example, the
	/// <b>negate</b> string set as the parameter will do the job in XAML and therefore turning it
	/// as future proof as it could be with WPF.</para>
	/// </remarks>
	public class C1ProjectThicknessConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Thickness thickness = (Thickness)value;
			List<string> strings = new List<string>(((string)parameter).ToLower().Split('-'));

			double ratio = 1.0;
			foreach (string s in strings)
			{
				if (s.StartsWith("ratio:"))
				{
					ratio = Double.Parse(s.Substring(6), CultureInfo.InvariantCulture);
				}
			}

			if (strings.Contains("negate"))
				ratio = -ratio;

			if (strings.Contains("left"))
				return thickness.Left * ratio;
			if (strings.Contains("top"))
				return thickness.Top * ratio;
			if (strings.Contains("right"))
				return thickness.Right * ratio;
			if (strings.Contains("bottom"))
				return thickness.Bottom * ratio;
			throw new ArgumentException();
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
	#endregion

	#region C1SideRadiusConverter
	/// <summary>
	/// See <see cref="C1ProjectThicknessConverter"/>.
	/// </summary>
	public class C1SideRadiusConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			CornerRadius radius = new CornerRadius();

			if (value is CornerRadius)
			{
				radius = (CornerRadius)value;
			}
			else if (value is double)
			{
				radius = new CornerRadius((double)value);
			}

			List<string> strings = new List<string>(((string)parameter).ToLower().Split('-', ' '));

			double ratio = 1.0;
			foreach (string s in strings)
			{
				if (s.StartsWith("ratio:"))
				{
					ratio = Double.Parse(s.Substring(6), CultureInfo.InvariantCulture);
				}
			}

			return new CornerRadius(
				strings.Contains("topleft") ? radius.TopLeft * ratio : 0,
				strings.Contains("topright") ? radius.TopRight * ratio : 0,
				strings.Contains("bottomright") ? radius.BottomRight * ratio : 0,
				strings.Contains("bottomleft") ? radius.BottomLeft * ratio : 0);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
	#endregion

	#region C1SideThicknessConverter
	/// <summary>
	/// See <see cref="C1ProjectThicknessConverter"/>. Instead of using two parameters (say "negate" and "left")
	/// the converter accepts concatenated strings: "negateleft". Strings which are allowed are:
	/// "left", "top", "right", "bottom", "all", "ratio", "negate". Example:  "negateleft-ratio:0.5".
	/// </summary>
	public class C1SideThicknessConverter : IValueConverter
	{
		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Thickness thickness = (Thickness)value;
			List<string> strings = new List<string>(((string)parameter).ToLower().Split('-'));

			double ratio = 1.0;
			foreach (string s in strings)
			{
				if (s.StartsWith("ratio:"))
				{
					ratio = Double.Parse(s.Substring(6), CultureInfo.InvariantCulture);
				}
			}

			if (strings.Contains("negate"))
				ratio = -ratio;

			return new Thickness(
				strings.ContainsAny("left", "all") ? thickness.Left * ratio : 0,
				strings.ContainsAny("top", "all") ? thickness.Top * ratio : 0,
				strings.ContainsAny("right", "all") ? thickness.Right * ratio : 0,
				strings.ContainsAny("bottom", "all") ? thickness.Bottom * ratio : 0);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
	#endregion

	#region CustomConverter
	/// <summary>
	/// Provides an easy-to-use alternative to the <see cref="IValueConverter"/> interface by accepting
	/// functions instead of a separate class that has to be written first.
	/// </summary>
	/// <remarks>
	/// <para>This class basically extends the <see cref="IValueConverter"/> interface with the method
	/// <see cref="CustomConverter.Create"/> which returns an instance of <see cref="IValueConverter"/>.
	/// This instance translates its interface methods into the 'real' functions as passed as arguments.
	/// So basically this class serves as a static constructor which is not limited exclusively to constructor
	/// method semantics.</para>
	/// <para>For further information about the parameters see <see cref="IValueConverter.Convert"/> and
	/// <see cref="IValueConverter.ConvertBack"/>.</para>
	/// </remarks>
	public class CustomConverter : IValueConverter
	{
		Func<object, Type, object, CultureInfo, object> _converterFunction;
		Func<object, Type, object, CultureInfo, object> _converterBackFunction;

		private CustomConverter(Func<object, Type, object, CultureInfo, object> converterFunction, Func<object, Type, object, CultureInfo, object> converterBackFunction)
		{
			_converterFunction = converterFunction;
			_converterBackFunction = converterBackFunction;
		}

		/// <summary>
		/// A static constructor which uses a single function for both
		/// <see cref="IValueConverter.Convert"/> and <see cref="IValueConverter.ConvertBack"/>.
		/// </summary>
		/// <param name="converterFunction">The function accessed by
		/// <see cref="IValueConverter.Convert"/> and <see cref="IValueConverter.ConvertBack"/>.</param>
		/// <returns>Returns a custom value converter.</returns>
		public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction)
		{
			return new CustomConverter(converterFunction, converterFunction);
		}

		/// <summary>
		/// A static constructor which sets both
		/// <see cref="IValueConverter.Convert"/> and <see cref="IValueConverter.ConvertBack"/>
		/// with the specified functions.
		/// </summary>
		/// <param name="converterFunction">The function accessed by
		/// <see cref="IValueConverter.Convert"/>.</param>
		/// <param name="converterBackFunction">The function accessed by
		/// <see cref="IValueConverter.ConvertBack"/>.</param>
		/// <returns>Returns a custom value converter.</returns>
		public static IValueConverter Create(Func<object, Type, object, CultureInfo, object> converterFunction, Func<object, Type, object, CultureInfo, object> converterBackFunction)
		{
			return new CustomConverter(converterFunction, converterBackFunction);
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (_converterFunction != null)
				return _converterFunction(value, targetType, parameter, culture);
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (_converterBackFunction != null)
				return _converterBackFunction(value, targetType, parameter, culture);
			return null;
		}
	}
	#endregion

	#region VisibilityConverter
	/// <summary>
	/// Converts a visibility to a bool when target type is bool and converts a bool to visibility when target type is visibility.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Notes in WPF:
	/// </para>
	/// <para>
	/// Note that BooleanToVisibilityConverter is incorrectly defined in the System.Windows.Data namespace, rather than in System.Windows.
	///</para>
	///</remarks>
	public class VisibilityConverter : IValueConverter
	{
		// Methods
		public VisibilityConverter()
		{
			Opposite = false;
		}

		/// <summary>
		/// Gets or sets whether or not the converter does opposite convertion.
		/// </summary>
		///<value>
		///This property is set to false by default. If it is set to true,
		/// then bool true will be converted to visibility collapsed,
		/// bool false will be converted to visibility visible,
		/// visibility visible will be converted to bool false, and
		/// visibility collapsed will be converted to bool true.
		/// </value>
		public bool Opposite { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			bool opposite = object.Equals(parameter, "not") || Opposite;

			if (value is bool && targetType == typeof(Visibility))
			{
				return ((bool)value) != opposite ? Visibility.Visible : Visibility.Collapsed;
			}
			else if (value is Visibility && targetType.GetNonNullableType() == typeof(bool))
			{
				return ((Visibility)value == Visibility.Visible) != opposite;
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Convert(value, targetType, parameter, culture);
		}
	}
	#endregion
}
