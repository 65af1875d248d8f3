/*
 * Maps a C1LengthUnitType to short display text: Auto, px or %. Any other value, including the
 * unknown-unit sentinel int, shows a single space. Converting back is not supported and throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	public class C1LengthUnitConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is C1LengthUnitType)
			{
				var unit = (C1LengthUnitType)value;
				switch (unit)
				{
					case C1LengthUnitType.Auto:
						return "Auto";
					case C1LengthUnitType.Px:
						return "px";
					case C1LengthUnitType.Percent:
						return "%";
				}
			}
			return " ";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
