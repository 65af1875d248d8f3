using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace FennoRa.Chart3D
{
	/// <summary>
	/// Converts a two-dimensional array of double values (double[,]) to and from a string.
	/// Array is represented by "1 2 3 4,4 3 2 1" sequence, where lines are separated with comma.
	/// </summary>
	/// <remarks>
	/// This converter is used by the loaders that serialize components to and from a markup language.
	/// </remarks>
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class Array2DConverter : TypeConverter
	{
		/// <summary>
		/// Rows of the first dimension are joined by commas and values by spaces, each value
		/// followed by a space, so {{1,2},{3,4}} gives "1 2 ,3 4 ". Invariant culture keeps a
		/// decimal comma out of the row separator. Null gives an empty string.
		/// </summary>
		internal static string ToString(double[,] arr)
		{
			if ( arr != null )
			{
				StringBuilder builder = new StringBuilder();

				for ( int i = 0; i < arr.GetLength( 0 ); ++i )
				{
					if ( i > 0 )
						builder.Append( ',' );

					for ( int j = 0; j < arr.GetLength( 1 ); ++j )
					{
						builder.Append( arr[i,j].ToString( CultureInfo.InvariantCulture ) );
						builder.Append( ' ' );
					}
				}

				return builder.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// Inverse of ToString: each comma group becomes one row of the first dimension. Null or
		/// empty input, or input containing no tokens at all, gives null.
		/// </summary>
		internal static double[,] ToArray(string s)
		{
			if ( !string.IsNullOrEmpty( s ) )
			{
				string[] lines = s.Split( ',' );
				int n = lines.Length;
				if ( n > 0 )
				{
					List<double>[] data = new List<double>[n];

					for ( int k = 0; k < n; k++ )
					{
						// An empty group, as in "1 2,,3", stays null here and becomes an all-zero
						// row.
						if ( !string.IsNullOrEmpty( lines[k] ) )
						{
							// An empty separator array splits on whitespace, and the trailing
							// space written by ToString leaves no empty token.
							string[] nums = lines[k].Split( new char[] {}, StringSplitOptions.RemoveEmptyEntries );
							data[k] = new List<double>();
							for ( int j = 0; j < nums.Length; j++ )
							{
								double x = 0;
								// Float style accepts sign, decimal point and exponent but not
								// thousands separators. A token that fails to parse still takes
								// its slot as 0, so later columns keep their positions.
								if ( Double.TryParse( nums[j], NumberStyles.Float, CultureInfo.InvariantCulture, out x ) )
								{
									data[k].Add( x );
								}
								else
								{
									data[k].Add( 0.0 );
								}
							}
						}
					}

					// calc max length
					int maxLength = 0;
					for ( int k = 0; k < n; k++ )
					{
						if ( data[k] != null && data[k].Count > maxLength )
						{
							maxLength = data[k].Count;
						}
					}

					if ( n > 0 && maxLength > 0 )
					{
						// Short rows are padded with zeros, so "1 2 3,4" gives {{1,2,3},{4,0,0}}.
						double[,] arr = new double[n,maxLength];
						for ( int i = 0; i < n; i++ )
						{
							// fill array with actual data
							if ( data[i] != null )
							{
								for ( int j = 0; j < data[i].Count; j++ )
								{
									arr[i, j] = data[i][j];
								}
							}
						}
						return arr;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter
		/// using the context.
		/// </summary>
		/// <param name="context">
		/// An <see cref="ITypeDescriptorContext"/> that provides a format context.
		///</param>
		/// <param name="sourceType">
		/// A <see cref="Type"/> that represents the type you want to convert from.
		///</param>
		/// <returns>
		/// True if the converter can be created, otherwise false.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if ( sourceType == typeof( string ) )
			{
				return true;
			}

			return base.CanConvertFrom ( context, sourceType );
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified
		/// context.
		/// </summary>
		/// <param name="context">
		/// An <see cref="ITypeDescriptorContext"/> that provides a format context.
		/// </param>
		/// <param name="destinationType">
		/// A <see cref="Type"/> that represents the type you want to convert to.
		/// </param>
		/// <returns>
		/// True if the conversion can be made, otherwise false.
		/// </returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if ( destinationType == typeof( string ) )
			{
				return true;
			}

			return base.CanConvertTo( context, destinationType );
		}

		/// <summary>
		/// Converts the given value to a two-dimensional array, using the specified context.
		/// </summary>
		/// <param name="context">
		/// An <see cref="ITypeDescriptorContext"/> that provides a format context.
		/// </param>
		/// <param name="culture">
		/// A <see cref="CultureInfo"/> specifying the culture to represent the Array2D.
		/// </param>
		/// <param name="value">
		/// The object to convert.
		/// </param>
		/// <returns>
		/// An Array2D that represents the converted value.
		/// </returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string s = value as string;
			// Empty strings go to the base converter rather than producing null.
			if ( !string.IsNullOrEmpty( s ) )
			{
				return ToArray( s );
			}

			return base.ConvertFrom( context, culture, value );
		}

		/// <summary>
		/// Converts the given value to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">
		/// An <see cref="ITypeDescriptorContext"/> that provides a format context.
		/// </param>
		/// <param name="culture">
		/// A CultureInfo. If null is passed, the current culture is assumed.
		/// </param>
		/// <param name="value">
		/// The value to convert.
		/// </param>
		/// <param name="destinationType">
		/// A <see cref="Type"/> that represents the type you want to convert to.
		/// </param>
		/// <returns>
		/// An <see cref="Object"/> that represents the converted value.
		/// </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if ( destinationType == typeof( string ) )
			{
				// Values that are not double[,], including null, go to the base converter.
				double[,] arr = value as double[,];
				if (arr != null)
				{
					return ToString( arr );
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
