/*
 * Guard helpers that throw framework exceptions when an argument or object state is invalid, plus
 * a factory that returns exceptions for the caller to throw. Error messages come from EMCommon
 * resource strings formatted with the supplied name.
 */
using System;
using C1.LiveLinq;
using System.Linq.Expressions;

namespace C1
{
	internal class TypeArgument
	{
		[System.Diagnostics.DebuggerStepThrough]
		static public void ThrowIf(bool condition, string argName)
		{
			if (condition)
				throw new System.ArgumentException(argName);
		}

		[System.Diagnostics.DebuggerStepThrough]
		static public void ThrowIf(bool condition, string argName, string message)
		{
			if (condition)
				throw new System.ArgumentException(message, argName);
		}

		public static void IsDelegate<T>(string argName)
		{
			if (!typeof(T).IsDelegate())
				throw new System.ArgumentException(EMCommon.TypeArgument_NotDelegate, argName);
		}
	}

	internal static class InvalidOperation
	{
		[System.Diagnostics.DebuggerStepThrough]
		public static void NotNull<T>(T arg, string objectName)
		{
			// For a value-type T this comparison is always false, so only reference or nullable
			// types can trigger the throw.
			if (arg == null)
			{
				throw new InvalidOperationException(
					EMCommon.Errors_ObjIsNull.InvariantFormat(objectName));
			}
		}

		[System.Diagnostics.DebuggerStepThrough]
		public static void NotNullOrEmpty(string arg, string stringName)
		{
			if (String.IsNullOrEmpty(arg))
			{
				throw new InvalidOperationException(
					EMCommon.Errors_StringIsNull.InvariantFormat(stringName));
			}
		}

		[System.Diagnostics.DebuggerStepThrough]
		public static void ThrowIf(bool condition, string message)
		{
			if (condition)
				throw new InvalidOperationException(message);
		}
	}

	internal static class Error
	{
		public static UnexpectedEnumValueException<T> UnexpectedEnumValue<T>(T value)
			where T : struct, IComparable
		{
			return new UnexpectedEnumValueException<T>(value);
		}

		/// <summary>
		/// Returns rather than throws, so callers write "throw Error.NoImplementation(...)"; false
		/// gives NotSupportedException, true gives NotImplementedException.
		/// </summary>
		public static Exception NoImplementation(bool supported)
		{
			if (!supported)
				return new NotSupportedException();
			else
				return new NotImplementedException();
		}
	}
}
