/*
 * Stateless helpers that turn WPF grid styling into spreadsheet terms. They classify binding
 * paths, reduce brushes to one color and blend translucent colors, map fonts, convert pixels to
 * points and twips, and gather style and control property values into dictionaries keyed by
 * DependencyProperty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Collections;

namespace FennoRa.DataGrid.Excel
{
	internal static class ExportUtils
	{
		#region ** binding path analysis

		public enum BindingPathComplexity { Empty, SingleProperty, PropertyChain, Complex }

		/// <summary>
		/// Null or empty paths are Empty. Any '/' or '[' makes a path Complex at once; otherwise a
		/// dot makes it a PropertyChain. Examples: "Name" is SingleProperty, "Address.City" is
		/// PropertyChain, and "Items[0].Name" is Complex.
		/// </summary>
		public static BindingPathComplexity GetBindingPathComplexity(string path)
		{
			if (String.IsNullOrEmpty(path ?? ""))
			{
				return BindingPathComplexity.Empty;
			}

			var hasDot = false;
			for (var i = 0; i < path.Length; i++)
			{
				switch (path[i])
				{
					case '.':
						hasDot = true;
						break;
					case '/':
					case '[':
						return BindingPathComplexity.Complex;
				}
			}
			return hasDot ? BindingPathComplexity.PropertyChain : BindingPathComplexity.SingleProperty;
		}

		#endregion

		#region ** other services

		public static bool IsAnyNull(object value)
		{
			return value == null || value == DBNull.Value;
		}

		#endregion

		#region ** colors and brushes

		/// <summary>
		/// A solid brush gives its color, and a gradient brush gives the per-channel integer
		/// average of its stops. For example, opaque red and opaque blue give ARGB (255, 127, 0,
		/// 127). Other brushes, and gradients without stops, give null.
		/// </summary>
		public static Color? BrushToColor(Brush brush)
		{
			if (brush == null) return null;

			var scb = brush as SolidColorBrush;
			if (scb != null)
				return scb.Color;

			var gb = brush as GradientBrush;
			if (gb != null && gb.GradientStops.Count > 0)
			{
				var stops = gb.GradientStops;
				int[] totals = new int[4];
				foreach (var gradientStop in stops)
				{
					var color = gradientStop.Color;
					totals[0] += color.A;
					totals[1] += color.R;
					totals[2] += color.G;
					totals[3] += color.B;
				}
				for (var i = 0; i < totals.Length; i++)
				{
					totals[i] /= stops.Count;
				}
				return Color.FromArgb((byte)totals[0], (byte)totals[1], (byte)totals[2], (byte)totals[3]);
			}
			return null;
		}

		/// <summary>
		/// Composites the foreground over the background per RGB channel using integer division,
		/// and the result is always opaque. The background's alpha is not read. Example: (A128,
		/// R255, G0, B0) over white gives R = (255*128 + 255*127)/255 = 255 and G = (0*128 +
		/// 255*127)/255 = 127.
		/// </summary>
		public static Color BlendColors(Color backgroundColor, Color foregroundColor)
		{
			if (foregroundColor.A == 0) return backgroundColor;
			var backgroundColors = GetColorComponentArray(backgroundColor);
			var foregroundColors = GetColorComponentArray(foregroundColor);
			var resultingColors = new int[4];
			resultingColors[0] = 255;
			var alpha = foregroundColors[0];
			var alpha2 = 255 - alpha;
			for (var resultI = 1; resultI < resultingColors.Length; resultI++)
			{
				resultingColors[resultI] = (foregroundColors[resultI] * alpha + backgroundColors[resultI] * alpha2) / 255;
			}
			return GetColorFromComponents(resultingColors);
		}

		private static int[] GetColorComponentArray(Color color)
		{
			int[] resultingValues = new int[4];
			resultingValues[0] = color.A;
			resultingValues[1] = color.R;
			resultingValues[2] = color.G;
			resultingValues[3] = color.B;
			return resultingValues;
		}

		private static Color GetColorFromComponents(params int[] components)
		{
			if (components.Length != 4) throw new ArgumentException();
			return Color.FromArgb((byte)components[0], (byte)components[1], (byte)components[2], (byte)components[3]);
		}

		#endregion

		#region ** font manipulations

		static readonly Dictionary<string, int> _fontWeightValues = new Dictionary<string, int>{
			{"Thin", 100},
			{"ExtraLight", 200},
			{"Light", 300},
			{"Normal", 400},
			{"Medium", 500},
			{"SemiBold", 600},
			{"Bold", 700},
			{"ExtraBold", 800},
			{"Black", 900},
			{"ExtraBlack", 950}
		};

		/// <summary>
		/// Weights at or above Medium count as bold: SemiBold compares as 600 - 500 = 100, so it is
		/// bold, while Normal gives -100. Any style other than Normal counts as italic, and the
		/// size is converted from pixels to points.
		/// </summary>
		public static global::FennoRa.Excel.XLFont GetExcelFont(FontFamily family, double size, FontStretch? stretch, FontStyle? style, FontWeight? weight, Color color)
		{
			var italic = style != null && style.Value != FontStyles.Normal;
			var bold = weight != null && CompareFontWeights(weight.Value, FontWeights.Medium) >= 0;
			return new global::FennoRa.Excel.XLFont(family.Source, (float)PixelsToPoints(size), bold, italic, color);
		}

		/// <summary>
		/// 96 pixels make one inch, which is 1440 twips or 72 points. For example, 20 px gives 300
		/// twips and 16 px gives 12 points.
		/// </summary>
		public static double PixelsToTwips(double pixels)
		{
			return pixels * 1440.0 / 96.0;
		}

		public static double TwipsToPixels(double twips)
		{
			return twips * 96.0 / 1440.0;
		}

		public static double PixelsToPoints(double pixels)
		{
			return pixels * 72.0 / 96.0;
		}

		#endregion

		#region ** integration live (with styles, properties)

		public static Dictionary<DependencyProperty, object> GetStyleProperties(IList<DependencyProperty> propertyNames, Style style)
		{
			var result = new Dictionary<DependencyProperty, object>();
			if (style == null)
			{
				return result;
			}
			// Only Setter entries in this style's own Setters collection are read. A later setter
			// for the same property overwrites an earlier one.
			foreach (var sb in style.Setters)
			{
				var setter = sb as Setter;
				if (setter != null && propertyNames.Contains(setter.Property))
				{
					result[setter.Property] = setter.Value;
				}
			}
			return result;
		}

		/// <summary>
		/// Later bags win on duplicate keys. With exactly one bag, that same dictionary is returned
		/// rather than a copy, so changing the result changes the input.
		/// </summary>
		public static Dictionary<DependencyProperty, object> MergePropertyBags(params Dictionary<DependencyProperty, object>[] propertyBags)
		{
			var result = new Dictionary<DependencyProperty, object>();
			if (propertyBags.Length == 0)
			{
				return result;
			}
			if (propertyBags.Length == 1)
			{
				return propertyBags[0];
			}
			foreach (var propertyBag in propertyBags)
			{
				foreach (var property in propertyBag)
				{
					result[property.Key] = property.Value;
				}
			}
			return result;
		}

		public static bool TryGetStyleValue<TValue>(DependencyProperty property, Style style, out TValue value)
		{
			value = default(TValue);
			if (style == null) return false;
			// Scans backwards so the last matching setter wins, as in GetStyleProperties. A setter
			// whose value is not a TValue is passed over.
			for (var i = style.Setters.Count - 1; i >= 0; i--)
			{
				var s = style.Setters[i] as Setter;
				if (s != null && s.Property == property && s.Value is TValue)
				{
					value = (TValue)s.Value;
					return true;
				}
			}
			return false;
		}

		public static void AddFontPropertiesToBag(Control control, Dictionary<DependencyProperty, object> propertyBag)
		{
			if (control == null || propertyBag  == null)
			{
				return;
			}
			propertyBag[ExcelExporter.PropControl_FontFamily] = control.FontFamily;
			propertyBag[ExcelExporter.PropControl_FontSize] = control.FontSize;
			propertyBag[ExcelExporter.PropControl_FontStretch] = control.FontStretch;
			propertyBag[ExcelExporter.PropControl_FontStyle] = control.FontStyle;
			propertyBag[ExcelExporter.PropControl_FontWeight] = control.FontWeight;
		}

		#endregion

		#region ** miscellaneous

		/// <summary>
		/// Returns a value only when it is boxed as T. No numeric conversion is done, so a boxed
		/// int requested as double gives null.
		/// </summary>
		public static T? ToNullable<T>(object value) where T : struct
		{
			if (value is T)
				return (T)value;
			return null;
		}

		/// <summary>
		/// Looks both weights up by name in the table above. If either name is missing, the weights
		/// count as equal and 0 is returned.
		/// </summary>
		public static int CompareFontWeights(FontWeight fw1, FontWeight fw2)
		{
			int v1, v2;
			if (!_fontWeightValues.TryGetValue(fw1.ToString(), out v1)) return 0;
			if (!_fontWeightValues.TryGetValue(fw2.ToString(), out v2)) return 0;
			return v1 - v2;
		}

		#endregion

	}
}
