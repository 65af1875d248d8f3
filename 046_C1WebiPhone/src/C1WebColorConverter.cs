using System;
using System.Drawing;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Provides methods to deal color properties, this class provides more methods
	/// than <see cref="System.Web.UI.WebControls.WebColorConverter"/>, and will not
	/// throws exception when convert a string which does not stands for an actual color.
	/// </summary>
	public class C1WebColorConverter : WebColorConverter
	{
		public C1WebColorConverter(): base()
		{
		}

		/// <summary>
		/// Convert a string which stands for an actual color to a Color type value.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Any failure of the base conversion, including a string that names no color, yields
			// null instead of an exception, so callers must check for null before casting to
			// Color.
			try
			{
				return base.ConvertFrom(context, culture, value);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Converts the specified value object to the specified type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns>If successfully convert a color to string, return the string stands for the color, otherwise, return null</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			// Same tolerance as ConvertFrom: a failed conversion returns null rather than
			// throwing.
			try
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			catch (Exception)
			{
				return null;
			}
		}

        /// <summary>
        /// Converts a Color object to HTML color string, such as "#ee00ff", 
        /// "orange". This method will alter some color names to meet HTML Color, 
        /// e.g LightGray will alter to LightGrey.
        /// </summary>
        /// <param name="c">A Color object to convert</param>
        /// <returns>The HTML string stands for this color</returns>
        /// <seealso cref="ToColor"/>
		public static string ToStringHexColor(Color c)
        {
            if (c != System.Drawing.Color.Empty)
            {
                // System colors are written as hex because their names are not HTML color names;
                // this branch must stay ahead of IsNamedColor, which is also true for system
                // colors.
                if (c.IsSystemColor)
                    return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
                else if (c.IsNamedColor)
                {
                    string ret = c.Name;
                    // HTML spells this color LightGrey; ToColor performs the reverse replacement,
                    // so the two must be kept in step.
                    ret = ret.Replace("LightGray", "LightGrey");

                    return ret;
                }
                else
                {
                    try
                    {
                        // ToArgb packs alpha in the top byte, and Substring(2) drops those two hex
                        // digits, so the alpha is lost. Example: 0xFFEE00FF gives "ffee00ff",
                        // which becomes "#ee00ff". A leading zero in alpha would shorten the
                        // string and shift the digits.
                        return "#" + c.ToArgb().ToString("x").Substring(2);
                    }
                    catch (Exception)
                    {
                        return "";
                    }
                }
            }
            else
                return "";
        }

        /// <summary>
        /// Converts a color defines as string to the corresponding color type. 
        /// This method will alter some color defined string to meet Color's defined string, 
        /// e.g LightGrey will alter to LightGray.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Color ToColor(string s)
        {
            // Null is passed on to ConvertFromString unchanged; only non-null input gets the
            // HTML-to-.NET name mapping.
            if(s != null)
                s = s.Replace("LightGrey", "LightGray");
            // Unlike ConvertFrom, this uses the plain WebColorConverter, so an unrecognised string
            // throws here instead of returning null.
            return (Color)new System.Web.UI.WebControls.WebColorConverter().ConvertFromString(s);
        }

	}
}
