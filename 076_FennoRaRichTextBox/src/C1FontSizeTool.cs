using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using System.Windows.Data;
using System.Globalization;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to select a font size for document Text.
	/// </summary>
	public class C1FontSizeTool : C1ComboTool<double?>
	{
		/// <summary>
		/// Factor between pixel sizes stored on the range and point sizes shown in the list, e.g.
		/// 16 px * 0.75 = 12 pt.
		/// </summary>
		private const double pixelsToPoints = 0.75;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1FontSizeTool"/> class.
		/// </summary>
		public C1FontSizeTool()
			: base()
		{
			DefaultStyleKey = typeof(C1FontSizeTool);
			// Items come from a FontSizes property on the DataContext, so the list is empty until
			// that context supplies it.
			SetBinding(ItemsSourceProperty, new System.Windows.Data.Binding("FontSizes"));
			ItemConverter = new SizeConverter();
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_FontSize);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="value">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, double? value)
		{
			// The picked value is in points and the range stores pixels, so 12 pt is written as 12
			// / 0.75 = 16 px. A null value stays null.
			range.FontSize = value / pixelsToPoints;
		}

		/// <summary>
		/// When overridden gets the value of attribute associated with specified text.
		/// </summary>
		/// <param name="range">The range which to take attribute from.</param>
		/// <returns>Value of attribute.</returns>
		protected override double? GetValue(C1TextRange range)
		{
			return range.FontSize;
		}

		/// <summary>
		/// When overridden in a derived class, activates the corresponding item in the list.
		/// </summary>
		/// <remarks>
		/// If no item in the attribute list corresponds to specified value or the value is <see langword="null"/>
		/// the item is deactivated. 
		/// </remarks>
		/// <param name="value">Attribute value.</param>
		protected override void SelectValue(double? value)
		{
			// Converts the range's pixel size back to points for matching list items, e.g. 16 px
			// shows as 12. A null size gives null, which clears the selection.
			double? v = value * pixelsToPoints;
			// Assigns only on a real change, so that the selection does not get set again when it
			// already matches.
			if (!object.Equals(v, SelectedItem))
				this.SelectedItem = v;
		}

		private class SizeConverter : TypeConverter
		{
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				double size;
				// Keeps digits and the decimal separator only, so "12pt" parses as 12 and "10.5" as 10.5.
				string valueAsString = new string(value.ToString().ToCharArray().Where<char>(c => char.IsDigit(c) || CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Contains(c)).ToArray());

				// When no number can be read, falls back to the font size of a fresh run.
				if (double.TryParse(valueAsString, System.Globalization.NumberStyles.Any, CultureInfo.CurrentCulture, out size))
					return size;
				else
					return new C1Run().FontSize;
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					// Sizes are shown rounded to whole numbers, and anything not a double shows as
					// empty text.
					if (value != null && value is double)
						return Math.Round((double)value).ToString(CultureInfo.CurrentCulture);
					else
						return "";
				}
				else
				{
					// Only conversion to string is supported.
					throw new NotSupportedException();
				}
			}
		}
	}
}
