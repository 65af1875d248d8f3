using System;
using System.Text;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Permissions;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Timers;

using System.Globalization;

using C1.Win.C1Chart.Designer;
#if NET35
using C1.Util;
#endif
namespace C1.Win.C1ChartBase
{
	/// <summary>
	/// the Machine class performs operations that seem foreign/cumbersome
	/// to .Net, but mirror operations in VB. These routines are kept here
	/// instead of in the ChartUtil class
	/// </summary>
	internal class Machine
	{
		#region Machine.Shift class
		internal class Shift
		{
			/// <summary>
			/// Divides the number by two cnt times, by way of a loop.
			/// </summary>
			/// <returns></returns>
			public static int Right(int num, int cnt)
			{
				for (; cnt > 0; cnt--)
					num /= 2;

				return num;
			}

			/// <summary>
			/// Multiplies the number by two cnt times, by way of a loop.
			/// </summary>
			/// <returns></returns>
			public static int Left(int num, int cnt)
			{
				for (; cnt > 0; cnt--)
					num *= 2;

				return num;
			}
		}
		#endregion
	} // End class Machine

	/// <summary>
	/// This class provides some "mathematical" utility functions widely use by calculation
	/// algorithms of chart components.
	/// </summary>
	internal class baseChartUtils 
	{
		///<summary>
		///  General 
		///</summary>

		/// <summary>
		/// Integer division
		/// </summary>
		/// <param name="num">Dividend</param>
		/// <param name="dvr">Divisor</param>
		/// <returns>Result</returns>
		public static int IntDiv(int num,int dvr)
		{
			return num / dvr;
		}
		
		public static int Half(int num)
		{
			return num >> 1;
		}

		/// <summary>
		/// Converts a float to an integer
		/// </summary>
		/// <param name="fval">float value for conversion</param>
		/// <returns>The int value of the argument after conversion</returns>
		public static int AsInt(float fval)
		{
			return (int)fval; // this conversion truncates towards zero
		}

		/// <summary>
		/// Puts back a clip saved before a temporary one; no saved clip clears the clip.
		/// </summary>
		public static void CFGraphicsResetClip(Graphics g, Region oldClip)
		{
			if (oldClip == null)
				g.ResetClip();
			else
				g.Clip = oldClip;
		}

		/// <summary>
		/// Converts a double value to an integer
		/// </summary>
		/// <param name="fval">double value for conversion</param>
		/// <returns>The int value of the argument after conversion</returns>
		public static int AsInt(double fval)
		{
			return (int)fval; // this conversion truncates towards zero
		}
		
		/// <summary>
		/// Performs a bitwise logical AND of two int arguments
		/// </summary>
		/// <param name="i1">First int argument</param>
		/// <param name="i2">Second int argument</param>
		/// <returns>The logical AND of two args</returns>
		public static int LogAnd(int i1, int i2)
		{
			return i1 & i2;	
		}
		
		/// <summary>
		/// Performs a bitwise logical OR of two int arguments
		/// </summary>
		/// <param name="i1">First int argument</param>
		/// <param name="i2">Second int argument</param>
		/// <returns>The logical OR of two args</returns>
		public static int LogOr(int i1, int i2)
		{
			return i1 | i2;
		}

		/// <summary>
		/// Performs Math.Floor on absolute val, thus emulating floor towards 0
		/// </summary>
		/// <param name="val">A value to be floored</param>
		/// <returns>The floor result</returns>
		public static double SignedFloor(double val)
		{
			if( val < 0)
				return Math.Ceiling(val); // This is the right value, not a bug!
			return Math.Floor(val);
		}
		
		/// <summary>
		/// Performs Math.Ceiling on absolute val, thus emulating ceiling apart from 0
		/// </summary>
		/// <param name="val">A value to be ceiled</param>
		/// <returns>The ceiling result</returns>
		public static double SignedCeiling(double val)
		{
			if( val < 0)
				return Math.Floor(val); // This is the right value, not a bug!
			return Math.Ceiling(val);
		}

		///<summary>
		///  Number rounding, normalizing
		///</summary>

		/// <summary>
		/// Computes the precision to use for a specified numeric range
		/// </summary>
		/// <param name="range">The range for which the precision is computed</param>
		/// <returns>The order of magnitude of specified value</returns>
		public static int NicePrecision(float range)
		{
			return NicePrecision((double)range);
		}

		/// <summary>
		/// Computes the precision to use for a specified numeric range.
		/// This routine computes the precision for the fractional part of a number.
		/// Any integral part of a number is in addition to this precision.
		/// </summary>
		/// <param name="range">The range for which the precision is computed</param>
		/// <returns>The order of magnitude of specified value</returns>
		public static int NicePrecision(double range)
		{
			if(range <= 0d)
				return 0;

			// Compute the exponent (power of ten) nearest the current axis range;
			// use range as the axis range in order to get enough decimal digits for ticks
			double val = Math.Log10(range);
			int expon = (int)SignedFloor(val);

			// Now compute the fractional part by removing the exponent from the numeric range.
			double frac = range / Math.Pow(10, expon);

			// If the "fraction" is less than 3, then we need another decimal 
			// place; otherwise, 0 decimal places is sufficient.
			if(frac < 3)
				expon = -expon + 1;
			return expon;
		}

		/// <summary>
		/// Returns the ceiling value for a given number.
		/// </summary>
		/// <param name="prec">How much decimal digits have about integral part.
		/// If prec is defined by 10 pow (n) (tickunits) then for
		/// 123.334 we have 2 digits about point, decimal digit will be 2.
		/// For 123.567 we have also 2 digits about point, it will be 1,
		/// because we need round off 123.567 in Ceiling(VB) manner up to 
		/// 200; Math.Ceiling(VC#) up to 130. 
		/// 
		/// For thousands it will return 1000 etc.
		/// </param>
		/// <param name="value">Operand to compute CeilingValue</param>
		/// <returns>CeilingValue</returns>
		public static float PrecCeil(int prec, float value)
		{
			return (float)PrecCeil(prec, (double)value);
		}
		
		/// <summary>
		/// Returns the ceiling value for a given number.
		/// </summary>
		/// <param name="prec">How much decimal digits have about integral part.
		/// If prec is defined by 10 pow (n) (tickunits) then for
		/// 123.334 we have 2 digits about point, decimal digit will be 2.
		/// For 123.567 we have also 2 digits about point, it will be 1,
		/// because we need round off 123.567 in Ceiling(VB) manner up to 
		/// 200; Math.Ceiling(VC#) up to 130. 
		/// 
		/// For thousands it will return 1000 etc.
		/// </param>
		/// <param name="value">Operand to compute CeilingValue</param>
		/// <returns>CeilingValue</returns>
		public static double PrecCeil(int prec, double value)
		{
			double pow = Math.Pow(10, prec);
			double dval = value / pow;
			dval = Math.Ceiling(dval);
			return dval * pow;
		}

		/// <summary>
		/// Returns the floor value for a given number.
		/// </summary>
		/// <param name="prec">How much decimal digits have about integral part.
		/// If prec is defined by 10 pow (n) (tickunits) then for
		/// 123.334 we have 2 digits about point, decimal digit will be 2.
		/// For 123.567 we have also 2 digits about point, it will be 1,
		/// because we need round off 123.567 in Floor(VB) manner up to 
		/// 100; Math.Floor(VC#) down to 100. 
		/// 
		/// For thousands it will return 1000 etc.
		/// </param>
		/// <param name="value">Operand to compute FloorValue</param>
		/// <returns>FloorValue</returns>
		public static float PrecFloor(int prec, float value)
		{
			return (float)PrecFloor(prec, (double)value);
		}
		
		/// <summary>
		/// Returns the floor value for a given number.
		/// </summary>
		/// <param name="prec">How much decimal digits have about integral part.
		/// If prec is defined by 10 pow (n) (tickunits) then for
		/// 123.334 we have 2 digits about point, decimal digit will be 2.
		/// For 123.567 we have also 2 digits about point, it will be 1,
		/// because we need round off 123.567 in Floor(VB) manner up to 
		/// 100; Math.Floor(VC#) down to 100. 
		/// 
		/// For thousands it will return 1000 etc.
		/// </param>
		/// <param name="value">Operand to compute FloorValue</param>
		/// <returns>FloorValue</returns>
		public static double PrecFloor(int prec, double value)
		{
			double pow = Math.Pow(10, prec);
			double dval = value / pow;
			dval = Math.Floor(dval);
			return dval * pow;
		}

		/// <summary>
		/// Rounds a number to a "nice" increment. The original development of
		/// this function depended on a different "nice" function than the one
		/// that is available in this module (NiceTickNumber). In cases where
		/// variables are involved, this function will use the module function.
		/// Testing didn't reveal any major difference in the treatment of
		/// their results, but these facts about their algorithms should be noted:
		/// 
		/// The module function rounds the mathematical log of the number up to
		/// an integer, then uses that value in raising 10 to the resulting power,
		/// rather than just working with the decimal portion of the number's log.
		/// </summary>
		/// <param name="x">Value to be rounded using the NiceNumber algorithm</param>
		/// <param name="round">True = rounding, False = ceiling</param>
		/// <returns>"Nice" value of x</returns>
		public static float NiceNumber(float x, int exp, bool round)
		{
			return (float)NiceNumber((double)x, exp, round);
		}
		
		/// <summary>
		/// Rounds a number to a "nice" increment. The original development of
		/// this function depended on a different "nice" function than the one
		/// that is available in this module (NiceTickNumber). In cases where
		/// variables are involved, this function will use the module function.
		/// Testing didn't reveal any major difference in the treatment of
		/// their results, but these facts about their algorithms should be noted:
		/// 
		/// The module function rounds the mathematical log of the number up to
		/// an integer, then uses that value in raising 10 to the resulting power,
		/// rather than just working with the decimal portion of the number's log.
		/// </summary>
		/// <param name="x">Value to be rounded using the NiceNumber algorithm</param>
		/// <param name="round">True = rounding, False = ceiling</param>
		/// <returns>"Nice" value of x</returns>
		public static double NiceNumber(double x, int exp, bool round)
		{
			if (x == 0)
				return x;
			if (x < 0)
				x = -x;

			double fraction = x / Math.Pow(10, exp);

			double nice = 10; 
			if (round)
			{
				if (fraction < 1.5)
					nice = 1;
				else if (fraction < 3)
					nice = 2;
				else if (fraction < 7)
					nice = 5;
			}
			else if (fraction <= 1)
				nice = 1;
			else if (fraction <= 2)
				nice = 2;
			else if (fraction <= 5)
				nice = 5;

			return nice * Math.Pow(10, exp);
		}
		
		/// <summary>
		/// Rounds a number to a "nice" increment. The original development of
		/// this function depended on a different "nice" function than the one
		/// that is available in this module (NiceWordNumber). In cases where
		/// variables are involved, this function will use the other function.
		/// Testing didn't reveal any major difference in the treatment of
		/// their results, but these facts about their algorithms should be noted:
		/// 
		/// This module function rounds the mathematical log of the number up to
		/// an integer, then uses that value in raising 10 to the resulting power,
		/// rather than just working with the decimal portion of the number's log.
		/// </summary>
		/// <param name="x">Number to round using "nice" value</param>
		/// <returns>Nice rounding value</returns>
		public static float NiceTickNumber(float x)
		{
			return (float)NiceTickNumber((double)x);
		}
		
		/// <summary>
		/// Rounds a number to a "nice" increment. The original development of
		/// this function depended on a different "nice" function than the one
		/// that is available in this module (NiceWordNumber). In cases where
		/// variables are involved, this function will use the other function.
		/// Testing didn't reveal any major difference in the treatment of
		/// their results, but these facts about their algorithms should be noted:
		/// 
		/// This module function rounds the mathematical log of the number up to
		/// an integer, then uses that value in raising 10 to the resulting power,
		/// rather than just working with the decimal portion of the number's log.
		/// </summary>
		/// <param name="x">Number to round using "nice" value</param>
		/// <returns>Nice rounding value</returns>
		public static double NiceTickNumber(double x)
		{
			if (x == 0)
				return x;
			if (x < 0)
				x = -x;

			double val = Math.Log10(x);
			int expon = (int)SignedFloor(val);
			
			double fraction =  x / Math.Pow(10, expon);
			double nice = 10;

			// The original development of this module used different lower bounds
			// for their nice values (depending on number of ticks available on the
			// axis they served). Smaller values gave more ticks, while larger boundary
			// numbers gave fewer, following this pattern:
			// Lower Bound       Number of Ticks
			//   0.0      1           10
			//   2.0      2           5
			//   4.0      5           2

			// This value is hardcoded in these numbers. Moving them into variables
			// will enable a character-customizable procedure.
			if (fraction <= 1)
				nice = 1;
			else if (fraction <= 2)
				nice = 2;
			else if (fraction <= 5)
				nice = 5;

			return nice * Math.Pow(10, expon);
		}

		/// <summary>
		/// Get an array of values
		/// </summary>
		/// <param name="smax">Maximum</param>
		/// <param name="smin">Minimum</param>
		/// <param name="unit">Tick distance</param>
		/// <param name="tickprec">Rounding of values</param>
		/// <returns>Array of values</returns>
		/// <sizeSynchronized>getTickValues</sizeSynchronized>
		/// <remarks>Should correctly work with negative smax and smin</remarks>
		public static float[] getTickValues(float smax, float smin, float unit, int tickprec)
		{
			double[] result = getTickValues((double)smax, (double)smin, (double)unit, tickprec);
			float[] output = (float[])Array.CreateInstance(typeof(float), result.Length);
			for (int i = 0; i < result.Length; i++)
			{
				output[i] = (float)result[i];
			}
			return output;
		}

		/// <summary>
		/// Get an array of values
		/// </summary>
		/// <param name="smax">Maximum</param>
		/// <param name="smin">Minimum</param>
		/// <param name="unit">Tick distance</param>
		/// <param name="tickprec">Rounding of values</param>
		/// <returns>Array of values</returns>
		/// <sizeSynchronized>getTickValues</sizeSynchronized>
		/// <remarks>Should correctly work with negative smax and smin</remarks>
		public static double[] getTickValues(double smax, double smin, double unit, int tickprec)
		{
			return getTickValues(smax, smin, unit, tickprec, true, smin);
		}

		/// <summary>
		/// Get an array of values
		/// </summary>
		/// <param name="smax">Maximum</param>
		/// <param name="smin">Minimum</param>
		/// <param name="unit">Tick distance</param>
		/// <param name="tickprec">Rounding of values</param>
		/// <returns>Array of values</returns>
		/// <sizeSynchronized>getTickValues</sizeSynchronized>
		/// <remarks>Should correctly work with negative smax and smin</remarks>
		public static double[] getTickValues(double smax, double smin, double unit, int tickprec, bool round, double axmin)
		{
			double[] result = null;
			try
			{
				if(unit == 0)
				{
					result = new double[]{smax, smin};
				}
				else
				{
					double newsmin = SignedCeiling(smin / unit) * unit;
					if( newsmin < axmin)
						newsmin += unit; // newsmin became less than Axismin that is wrong

					if(newsmin < smax)
						smin = newsmin;
					long maxt = (long)Math.Round(smax / unit, 5); // Rounding errors should be corrected, then the result is truncated.
					long mint = (long)Math.Round(smin / unit, 5);
					int cnt = (int)(maxt - mint + 1);
					if(cnt > 1)
					{
						double val;
						val = mint * unit;
						if(val < smin)// undernumerated
						{
							cnt--;
							smin += unit;
						}
						val = smin + (cnt - 1) * unit;
						if(val > smax)// undernumerated
						{
							cnt--;
						}
					}
					if(cnt < 1)
					{
						// something wrong, single value?
						cnt = 2;
						unit = smax - smin;
					}
					if(tickprec + 1 < 0)
						tickprec = -1;
					result = (double[])Array.CreateInstance(typeof(double), cnt);
					for (int i = 0; i < cnt; i++)
					{
						if(round && tickprec < 14) // round off floating point prec. Just 14 is the double prec.
							result[i] = Math.Round(smin + i * unit, tickprec + 1);
						else
							result[i] = smin + i * unit;
					}
				}
			}
			// General purpose catch to avoid error flood
			catch{}
			return result;
		}
		
		/// <summary>
		/// GetTickValuesLog returns a tick list with explicit distances between values.
		/// This version aims to define a scale with powers of 10.
		/// </summary>
		/// <param name="smax">Maximum value in the scale.</param>
		/// <param name="smin">Minimum value in the scale.</param>
		/// <returns>Array of arguments on logarithmic axis, values are logarithmapparent here</returns>
		public static double[] getTickValuesLog(double smax, double smin)
		{
			double[] result = new double[]{smax, smin}; // the proper value if exception would follow
			try
			{
				int minTick = (int)Math.Ceiling( Math.Log10( smin ));
				int maxTick = (int)Math.Floor( Math.Log10( smax ));
				int cnt = maxTick - minTick + 1;
				result = (double[])Array.CreateInstance(typeof(double), cnt);
				for (int i = minTick; i <= maxTick; i++)
				{
					result[i - minTick] = Math.Pow(10, i);
				}
			}
			catch{}
			return result;
		}

		/// <summary>
		/// GetTickValues returns a tick list with explicit distances between values.
		/// This version aims to split the axis up in logarithmic fashion.
		/// </summary>
		/// <param name="smax">Maximum value in the scale.</param>
		/// <param name="smin">Minimum value in the scale.</param>
		/// <param name="space">Scale interval which size is constant in a log-axis screen presentation</param>
		/// <returns>Array of arguments on logarithmic axis, values are logarithmapparent here</returns>
		public static double[] getTickValuesLog(double smax, double smin, double space)
		{
			double[] result = null; // the proper value if exception would follow
			try
			{
				if(space > 10)
					space = 10;
				if(space <= 0)
					return null; // error or absence of points or something
				int startTick = AsInt( Math.Floor( Math.Log10( smin )));
				int endTick = AsInt( Math.Ceiling( Math.Log10( smax )));
				int size = AsInt((endTick - startTick + 2) * 20 / space);
				double[] vals = (double[])Array.CreateInstance(typeof(double), size);
				int index = 0;
				for (int i = startTick; i <= endTick; i++)
				{
					double dipow = Math.Pow(10, i);
					int j = 0;
					for (j = 0; j * space < 9; j++)
					{
						if(index >= vals.Length)
							break;
						double val = dipow * (1 + j * space);
						if(val < smin || val > smax)
							continue;
						vals[index] = val;
						index++;
					}
				}
				// Creating an array of proper size
 				result = (double[])Array.CreateInstance(typeof(double), index);
				// Fill the proper array
				Array.Copy(vals, 0, result, 0, index);
			}
			catch{}
			return result;
		}

		/// <summary>
		/// Maximizes the valued of two rectangles by including either the left upper corner
		/// or the bottom right corner.
		/// 
		/// Rectangles with negative width or height are not handled.
		/// </summary>
		/// <param name="r1">First rectangle -changed-.</param>
		/// <param name="r2">Second rectangle.</param>
		public static void MaximizeExtentsF(ref RectangleF r1, ref RectangleF r2)
		{
			// Left
			if(r2.X < r1.X)
			{
				r1.Width += r1.X - r2.X;
				r1.X = r2.X;
			}

			// Right
			if(r2.Right > r1.Right)
				r1.Width += r2.Right - r1.Right;

			// Top
			if(r2.Y < r1.Y)
			{
				r1.Height += r1.Y - r2.Y;
				r1.Y = r2.Y;
			}

			// Bottom
			if(r2.Bottom > r1.Bottom)
				r1.Height += r2.Bottom - r1.Bottom;
		}

		/// <summary>
		/// Maximizes the valued of two rectangles by including either the left upper corner
		/// or the bottom right corner.
		/// 
		/// Rectangles with negative width or height are not handled.
		/// </summary>
		/// <param name="r1">First rectangle -changed-.</param>
		/// <param name="r2">Second rectangle.</param>
		public static void MaximizeExtents(ref Rectangle r1, ref Rectangle r2)
		{
			// Left
			if(r2.X < r1.X)
			{
				r1.Width += r1.X - r2.X;
				r1.X = r2.X;
			}

			// Right
			if(r2.Right > r1.Right)
				r1.Width += r2.Right - r1.Right;

			// Top
			if(r2.Y < r1.Y)
			{
				r1.Height += r1.Y - r2.Y;
				r1.Y = r2.Y;
			}

			// Bottom
			if(r2.Bottom > r1.Bottom)
				r1.Height += r2.Bottom - r1.Bottom;
		}

		///<summary>
		///  Converters
		///</summary>

		/// <summary>
		/// Converts an array of floats to a string, using the specified
		/// separator of array elements.
		/// </summary>
		/// <param name="fArray">Array of floats, should contain elements</param>
		/// <param name="delim">Delimiter char</param>
		/// <returns>Result string</returns>
		/// <remarks>Returns an empty string if there are no elements in the array</remarks>
		public static string FloatArrayToString(float[] fArray, char delim)
		{
			return FloatArrayToString(fArray, delim, "r");
		}
		
		/// <summary>
		/// Converts an array of floats to a string, using the specified
		/// separator of array elements.
		/// </summary>
		/// <param name="fArray">Array of floats, should contain elements</param>
		/// <param name="delim">Delimiter char</param>
		/// <returns>Result string</returns>
		/// <remarks>Returns an empty string if there are no elements in the array</remarks>
		public static string FloatArrayToString(float[] fArray, char delim, string fmt)
		{
			StringBuilder sb = new StringBuilder();
			if(fArray != null && fArray.Length > 0)
			{
				int num = fArray.Length;
				sb.Append(fArray[0].ToString(fmt, CultureInfo.InvariantCulture));
				for(int i = 1; i < num; i++)
				{
					sb.Append(delim);
					sb.Append(fArray[i].ToString(fmt, CultureInfo.InvariantCulture));
				}
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Converts a string into an array of floats using the specifed
		/// separator character; the opposite of method above
		/// </summary>
		/// <param name="dataString">String of separated values</param>
		/// <param name="delim">Delimiter character</param>
		/// <returns>Result array of floats</returns>
		public static float[] StringToFloatArray(string dataString, char delim)
		{
			// The size of the returned array is not known ahead of time,
			// so it is taken from the number of parts in the string.
			
			float[] result = null;
			if(dataString != null && dataString.Length > 0)
			{
				string[] parts = dataString.Split(delim);
				int vals = parts.Length;
				result = (float[])Array.CreateInstance(typeof(float), vals);
				for(int i = 0; i < vals; ++i)
				{
					try{ result[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);}
					catch{}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Converts an array of doubles to a string, using the specified
		/// separator of array elements.
		/// </summary>
		/// <param name="dArray">Array of doubles, should contain elements</param>
		/// <param name="delim">Delimiter char</param>
		/// <returns>Result string</returns>
		/// <remarks>Returns an empty string if there are no elements in the array</remarks>
		public static string DoubleArrayToString(double[] dArray, char delim)
		{
			return DoubleArrayToString(dArray, delim, "r");
		}
		
		/// <summary>
		/// Converts an array of doubles to a string, using the specified
		/// separator of array elements.
		/// </summary>
		/// <param name="dArray">Array of doubles, should contain elements</param>
		/// <param name="delim">Delimiter char</param>
		/// <returns>Result string</returns>
		/// <remarks>Returns an empty string if there are no elements in the array</remarks>
		public static string DoubleArrayToString(double[] dArray, char delim, string fmt)
		{
			StringBuilder sb = new StringBuilder();
			if(dArray != null && dArray.Length > 0)
			{
				int num = dArray.Length;
				sb.Append(dArray[0].ToString(fmt, CultureInfo.InvariantCulture));
				for(int i = 1; i < num; i++)
				{
					sb.Append(delim);
					sb.Append(dArray[i].ToString(fmt, CultureInfo.InvariantCulture));
				}
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Converts a string into an array of doubles using the specifed
		/// separator character; the opposite of method above
		/// </summary>
		/// <param name="dataString">String of separated values</param>
		/// <param name="delim">Delimiter character</param>
		/// <returns>Result array of doubles</returns>
		public static double[] StringToDoubleArray(string dataString, char delim)
		{
			double[] result = null;
			if(dataString != null && dataString.Length > 0)
			{
				string[] parts = dataString.Split(delim);
				int count = parts.Length;
				result = (double[])Array.CreateInstance(typeof(double), count);
				for(int i = 0; i < count; ++i)
				{
					try{ result[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);}
					catch{}
				}
			}
			return result;
		}

		/// <summary>
		/// Calculates whether the point (x, y) is inside or on the border of the polygon
		/// Point must be included in ruleset (includes lines also)
		/// <br/>
		/// <br/>Sign assignment:
		/// <br/>two-dot line (A, B) test point (m)
		/// <br/>Value = (m.X*A.Y + m.Y*B.X + A.X*B.Y - A.X*m.Y - m.X*B.Y - A.Y*B.X)
		/// <br/>
		/// <br/>If point is included in the line, Value = 0
		/// <br/>If Value &gt; 0 → point colocated below
		/// <br/>If Value &lt; 0 → point colocated beyond the border.
		/// </summary>
		/// <param name="n">number of points in polygon</param>
		/// <param name="points">input polygon</param>
		/// <param name="x">x-coordinate of the point to be tested</param>
		/// <param name="y">y-coordinate of the point to be tested</param>
		/// <returns>True if point is found inside</returns>
		public static bool IsOnPolygon(int n, PointF[] points, float x, float y)
		{
			int sign = 0;
			for (int i = 0; i < n - 1; i++) 
			{
				float curTest = 
					points[i].X * y 
					+ x * points[i+1].Y
					+ points[i+1].X * points[i].Y 
					- points[i+1].X * y 
					- x * points[i].Y 
					- points[i].X * points[i+1].Y;

				if (i == 0) 
				{
					// Evaluate sign from the first check run
					sign = Math.Sign(curTest);
				} 
				else 
				{
					if(sign != Math.Sign(curTest))
						return false;
				}
			}
			return true; // end of calcs
		}

		/// <summary>
		/// Returns the minimum distance between the specified segment and the point
		/// </summary>
		/// <param name="x1">X-coordinate of left end of the segment.</param>
		/// <param name="y1">Y-coordinate of left end of the segment.</param>
		/// <param name="x2">X-coordinate of right end of the segment.</param>
		/// <param name="y2">Y-coordinate of right end of the segment.</param>
		/// <param name="xp">X-coordinate of the point.</param>
		/// <param name="yp">Y-coordinate of the point.</param>
		/// <returns>The minimum distance between the specified segment and the point.</returns>
		public static double MinDistanceToSegment(double x1, double y1, double x2, double y2, double xp, double yp)
		{
			double dist = double.MaxValue;
			double dx = 0, dy = 0;

			if(Math.Abs(x2 - x1) < 1e-323) {	// segment is parallel to the 2nd axis
				if(Math.Abs(y2 - y1) < 1e-323) {	// zero length segment
					dx = x1 - xp;
					dy = y1 - yp;
				} else {
					dx = Math.Abs(x1 - xp);//x1
					if(y1 <= yp && yp <= y2 || y1 >= yp && yp >= y2)
						return dx;
					dy = Math.Abs(y1 - yp);
					double tdy = Math.Abs(y2 - yp);
					if(tdy < dy)
						dy = tdy;
				}
			} else if(Math.Abs(y2 - y1) < 1e-323) {	// segment is parallel to the 1st axis
				dy = Math.Abs(y1 - yp);
				if(x1 <= xp && xp <= x2 || x1 >= xp && xp >= x2)
					return dy;
				dx = Math.Abs(x1 - xp);
				double tdx = Math.Abs(x2 - xp);
				if(tdx < dx)
					dx = tdx;
			} else {	// segment is common
				double k = (y2 - y1) / (x2 - x1);
				double sh = y1 - k * x1;
				double kn = -1 / k;
				double shn = yp - kn * xp;
				double xd = (shn - sh) / (k - kn);
				double yd = kn * xd + shn;
				if(x1 <= xd && xd <= x2 || x1 >= xd && xd >= x2) {	// lies inside
					dx = xd - xp;
					dy = yd - yp;
				} else {	// lies outside
					dx = x1 - xp;
					dy = y1 - yp;
					double d1 = Math.Sqrt(dx*dx + dy*dy);
					dx = x2 - xp;
					dy = y2 - yp;
					double d2 = Math.Sqrt(dx*dx + dy*dy);
					return (d1 < d2) ? d1 : d2;
				}
			}

			dist = Math.Sqrt(dx*dx + dy*dy);

			return dist;
		}
		
		///<summary>
		///  Figure to polygon conversion
		///</summary>
		
		/// <summary>
		/// PieToPolygon Converts a pie or ellipsis sector to polygon. Usually this function used for convenient 
		/// invalidate operation in the methods of Chart Elements, particularly LineMarker. 
		/// </summary>
		/// <param name="center">The central point of a pie</param>
		/// <param name="angle1">Initial polar angle</param>
		/// <param name="angle2">Final polar angle</param>
		/// <param name="radius">Radius of a circle of pie</param>
		/// <returns>Array of Points</returns>
		public static Point[] PieToPolygon(Point center, double angle1, double angle2, int radius)
		{
			return PieToPolygon(center, angle1, angle2, radius, radius, 15);
		}
		
		/// <summary>
		/// Converts a pie or ellipsis sector to polygon. Usually this function used for convenient 
		/// invalidate operation in the methods of Chart Elements, particularly LineMarker. 
		/// </summary>
		/// <param name="center">The central point of a pie</param>
		/// <param name="angle1">Initial polar angle</param>
		/// <param name="angle2">Final polar angle</param>
		/// <param name="radius">Radius of a circle of pie</param>
		/// <param name="radiusy">Vertical radius in ellipsis case</param>
		/// <returns>Array of Points</returns>
		public static Point[] PieToPolygon(Point center, double angle1, double angle2, int radius, int radiusy)
		{
			return PieToPolygon(center, angle1, angle2, radius, radiusy, 15);
		}

		/// <summary>
		/// Converts a pie or ellipsis sector to polygon. Usually this function used for convenient 
		/// invalidate operation in the methods of Chart Elements, particularly LineMarker. 
		/// </summary>
		/// <param name="center">The central point of a pie</param>
		/// <param name="angle1">Initial polar angle</param>
		/// <param name="angle2">Final polar angle</param>
		/// <param name="radius">Radius of a circle of pie</param>
		/// <param name="radiusy">Vertical radius in ellipsis case</param>
		/// <param name="minAngle">Minimum angle interval between points</param>
		/// <returns>Array of Points</returns>
		/// <example>
		/// <code>
		/// 	Point[] pie = baseChartUtils.PieToPolygon(center, from, to, radius, 15);
		/// 	invalidateRegion(pie);
		/// </code>	
		/// </example>
		public static Point[] PieToPolygon(Point center, double angle1, double angle2, int radius, int radiusy, int minAngle)
		{
			if (minAngle <= 0)
			{
				throw new ArgumentException("Minimal angle should be positive");
			}

			bool is360 = false;
			int num = 2;

			// angle with values 370-360-350-n these correspond to the same value 10

			if((angle2 - angle1)%360 == 0)
			{
				angle1 = 0;
				angle2 = 360;
				is360 = true;
				num = 1;
			}
			else 
				if (angle2 < angle1)
			{
				// angle order changed
				double tb;
				tb = angle2;
				angle2 = angle1;
				angle1 = tb;
			}
			if(is360 == false)
			{
				// angular shift
				angle2 = angle1 + (angle2 - angle1) % 360;
			}

			int c = AsInt((angle2 - angle1) / minAngle + 1); // 1/n

			if(c == 0)
				c = 1;
			Point[] points = (Point[])Array.CreateInstance(typeof(Point), c + num);
			double ad = (angle2 - angle1) / c;

			int count = 0;

			if(is360 == false)
			{
				points[0] = center;
				count = 1;
			}
			
			if(radius != radiusy)
			{
				// coordinate modification, dividing by zero cases
				double k = (double)radius / (double)radiusy;
				angle1 = convertAngle(angle1 * toRadian, k) * toDegree;
				angle2 = convertAngle(angle2 * toRadian, k) * toDegree;
				if(angle2 < angle1)
					angle2 += 360;
				ad = (angle2 - angle1) / c;
			}
			for (double i = angle1; i <= angle2 ; i += ad)
			{
				if(count >= points.Length)
					break;
				points[count].X = center.X + CFTools.Round(radius * Math.Cos(i * toRadian));
				points[count].Y = center.Y + CFTools.Round(radiusy * Math.Sin(i * toRadian));
				count ++;
			}
			if(count == points.Length - 1)
			{
				// total balance. should be done at the calcs area
				points[count].X = center.X + CFTools.Round(radius * Math.Cos(angle2 * toRadian));
				points[count].Y = center.Y + CFTools.Round(radiusy * Math.Sin(angle2 * toRadian));
			}
			return points;
		}

		/// <summary>
		/// Recalculate angle that was filed with radius being different 
		/// in horizontal and vertical plane because of 
		/// resizing from circle to ellipsis.
		/// </summary>
		/// <param name="angle">Original angle in ellipsis</param>
		/// <param name="k">Ratio of horizontal radius / vertical radius</param>
		/// <returns>New angle</returns>
		private static double convertAngle(double angle, double k)
		{
			// Well first of all we have to bring src angle to [0, 2pi] interval
			for(; angle < 0; angle += 2 * Math.PI);
			for(; angle > 2*Math.PI; angle -= 2*Math.PI);

			double output = Math.Atan(k * Math.Tan(angle));
			if(angle > Math.PI/2 && angle <= Math.PI*3/2)
				output += Math.PI;
			if(output < 0)
				output += 2 * Math.PI;
			return output;
		}

		///<summary>
		///  Adjusting values to the specified limits
		///</summary>

		/// <summary>
		/// Adjust value between min and maximum
		/// </summary>
		/// <param name="val">Value to be checked</param>
		/// <param name="minv">Minimum</param>
		/// <param name="maxv">Maximum</param>
		/// <returns>Adjusted value</returns>
		public static double AdjustToLimits(double val, double minv, double maxv)
		{
			if(val < minv)
				return minv;
			if(val > maxv)
				return maxv;
			return val;
		}
		
		/// <summary>
		/// Adjust value between min and maximum
		/// </summary>
		/// <param name="val">Value to be checked</param>
		/// <param name="minv">Minimum</param>
		/// <param name="maxv">Maximum</param>
		/// <returns>Adjusted value</returns>
		public static float AdjustToLimits(float val, float minv, float maxv)
		{
			if(val < minv)
				return minv;
			if(val > maxv)
				return maxv;
			return val;
		}

		///<summary>
		///  Work with font sizes
		///</summary>
		 
		/// <summary>
		/// Will scale the font down if it's over a certain point size.
		/// </summary>
		/// <returns>A font resize to a valid size</returns>
		public static Font ClampFont(Font font)
		{
			if(font != null)
			{
				if(font.Size > 10000)
				{
					Font newFont = new Font(font.Name, 10000, font.Style);
					font.Dispose();
					font = newFont;
				}
			}
			return font;
		}

		#region Constructor
		public baseChartUtils() {}
		#endregion
		
		/// <summary>
		/// some constants, variables that we use for conversion
		/// </summary>
		public static double toRadian = 17.453292519943295e-3;
		public static double toDegree = 57.29577951308232;
	};
}
