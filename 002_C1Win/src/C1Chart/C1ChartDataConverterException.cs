using System;
using System.Security.Permissions;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The exception that is thrown when C1Chart DataConverter fails to convert supplied value to a string.
	/// </summary>
	public class C1ChartDataConverterException : System.Exception
	{
		/// <summary>
		/// The value which failed to be converted to string.
		/// </summary>
		public object ExceptionValue;
		/// <summary>
		/// Initializes a new instance of the C1ChartDataConverterException class with a specified error message and exception value.
		/// </summary>
		/// <param name="msg">The message that describes the error.</param>
		/// <param name="val">The value that failed to be converted to string.</param>
		public C1ChartDataConverterException(string msg, object val) : base(msg)
		{
			// The value is kept as given, null included, so handlers can report which input
			// failed.
			ExceptionValue = val;
		}
	}
}
