/*
 * Debug-only assertion helpers, plus the exception types and throw helpers that LiveLinq code uses
 * to report internal and argument errors. Nearly every Assert method carries Conditional("DEBUG"),
 * so calls to it are dropped from callers built without the DEBUG symbol, and DebuggerStepThrough
 * keeps the debugger from stepping into it. Fail(string) is the member that reports a failure: it
 * flushes the LiveLinq trace buffer, then either breaks into an attached debugger or throws
 * AssertionException. The exception classes build their messages in their constructors, and Throw
 * formats a message before raising a standard framework exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartAssembly.Attributes;
using System.Diagnostics;

namespace C1
{
	#region Assert
	/// <summary>
	/// Static-style holder for assertions; callers invoke its members as Assert.Xxx and never
	/// create an instance.
	/// </summary>
	[DoNotObfuscateType, DoNotPruneType]
    internal class Assert
    {
        #region IsDefault

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsDefault<T>(T value)
        {
        }

        #endregion

        #region NotNull

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNull<T>(T value)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNull<T>(T value, string message)
        {
        }

        #endregion

        #region IsNull

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsNull<T>(T value)
        {
        }

        /// <summary>
        /// Accepts a null params array by skipping the loop, so Assert.IsNull(null) passes through
        /// without an exception.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsNull(params object[] values)
        {
            if (values != null)
            {
                foreach (var v in values)
                {
                }
            }
        }

        #endregion

        #region NotNullOrEmpty

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNullOrEmpty(string value)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNullOrEmpty<T>(T[] array)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNullOrEmpty<T>(IEnumerable<T> list)
        {
        }

        #endregion

        #region NotNull (multiple)

        /// <summary>
        /// Unlike IsNull(params object[]), this overload has no null check before iterating the
        /// params array.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNull(params object[] values)
        {
            foreach (var o in values)
            {
            }
        }

        #endregion

        #region NotNull with message

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NotNull(object value, string message)
        {
        }

        #endregion

        #region IsNullOrIs

        /// <summary>
        /// Has no Conditional attribute, so calls to it stay in release builds as well as debug
        /// builds.
        /// </summary>
        public static void IsNullOrIs<TRequired>(object value)
        {
        } 

        #endregion

        #region UnexpectedEnumValue

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void UnexpectedEnumValue<T>(T value)
        {
        }

        #endregion 

        #region Fail

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail()
        {
        }

		private static void nop() { } // for debugger breakpoints.

        /// <summary>
        /// The first argument decides the outcome: with a debugger attached it stops there,
        /// otherwise it throws, and in both cases the trace buffer is flushed first.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail(string message)
        {
            LiveLinq.Trace.FlushBuffer(); // so we see as much as possible before blowing up..

            // Breaking and then returning lets a developer inspect the state and continue past the
            // failed assertion instead of unwinding the stack.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
                return;
            }

            // A null or empty message picks the parameterless AssertionException, whose text is
            // only a newline followed by the fixed "LiveLinq internal exception." suffix.
            if (string.IsNullOrEmpty(message))
                throw new AssertionException();
            else
                throw new AssertionException(message);
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1, object arg2)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1, object arg2, object arg3)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Fail(string messageFormat, params object[] args)
        {
        }
        #endregion

        #region Not

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Not(bool condition)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Not(bool condition, string message)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object arg1)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object arg1, object arg2)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object[] args)
        {
        }

        #endregion

        #region IsOneOf

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsOneOf<T>(T item, params T[] variants)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsNoneOf<T>(T item, params T[] variants)
        {
        }

        #endregion

        #region NoneOf

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void NoneOf<T>(T[] values, Func<T, bool> predicate)
        {
        }

        #endregion

        #region

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void That(bool condition)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void That(bool condition, string message)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object arg1)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object arg1, object arg2)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object[] args)
        {
        }

        #endregion

        #region AreEqual

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void AreEqual<T>(T expected, T actual)
        {
        }

        /// <summary>
        /// Walks every element of actualValues; the params array is read for its Length, so it must
        /// not be null.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void AreEqual<T>(T expected, params T[] actualValues)
        {
			for (int i = 0; i < actualValues.Length; ++i)
			{
			}
        }

        #endregion

        #region ContentsAreEqual 

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void ContentsAreEqual<T>(IEnumerable<T> expected, IEnumerable<T> actual)
        {
        }

        #endregion

        #region AreNotEqual

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void AreNotEqual<T>(T expected, T actual)
        {
        }

        #endregion

        #region Comparisons

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsGreater<T>(T value, T than, string message) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsGreater<T>(T value, T than) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsGreaterOrEqual<T>(T value, T than, string message) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsGreaterOrEqual<T>(T value, T than) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsLess<T>(T value, T than, string message) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsLess<T>(T value, T than) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsLessOrEqual<T>(T value, T than, string message) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsLessOrEqual<T>(T value, T than) where T : IComparable<T>
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Between<T>(T value, T min, T max) where T : IComparable<T>
        {
        }

        #endregion

        #region IsValidIndex

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsValidIndex<T>(int index, T[] array)
        {
		}

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsValidIndex(int index, IList list)
        {
		}

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsValidIndex<T>(int index, IList<T> list)
        {
		}

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void IsValidIndex<T>(int ordinal, IList<T> list, T expectedItem)
        {
		}

        #endregion

        #region Implies (if，then..)

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void Implies(bool condition, bool consequence)
        {
        }


        #endregion

        #region reference comparisons

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void AreSame(object expected, object actual)
        {
        }

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void AreNotSame<T>(T value, T actual) where T : class
        {
		}

        [Conditional("DEBUG"), DebuggerStepThrough]
        public static void DoesNotContainNulls<T>(IEnumerable<T> seq)
        {
		}

        #endregion

        /// <summary>
        /// Like IsNullOrIs, this has no Conditional attribute and stays callable in every build.
        /// </summary>
        public static void IsValidEnum<T>(T enumValue) where T : struct
        {
        }
    }
	#endregion

    #region Exceptions

    /// <summary>
    /// Base for LiveLinq's own failures; the one-string constructor tags every message so these
    /// errors can be told apart from framework ones.
    /// </summary>
    [DoNotObfuscate, DoNotPrune]
    internal class InternalException : Exception
    {
        /// <summary>
        /// Chains to the string constructor with string.Empty, so the message becomes just a
        /// newline plus the suffix.
        /// </summary>
        public InternalException() : this(string.Empty)
        {
        }

        /// <summary>
        /// Appends a newline and a fixed suffix: a message "x" yields "x", then a line break, then
        /// "LiveLinq internal exception.".
        /// </summary>
        public InternalException(string message) :
            base(message + Environment.NewLine + "LiveLinq internal exception.")
        {
        }

        /// <summary>
        /// This constructor passes the message through unchanged, so exceptions that wrap an inner
        /// one carry no suffix.
        /// </summary>
        public InternalException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Thrown by Assert.Fail when no debugger is attached; both constructors go through
    /// InternalException's tagging constructors.
    /// </summary>
    internal class AssertionException : InternalException
    {
        public AssertionException()
        {
        }

        public AssertionException(string message) :
			base(message)
        {
        }
    }

	/// <summary>
	/// Reports an enum value that a switch or lookup did not expect, keeping the offending value in
	/// Value.
	/// </summary>
	internal sealed class UnexpectedEnumValueException<T> : Exception
		where T : struct, IComparable
	{
		public T Value { get; private set; }

		/// <summary>
		/// The base constructor runs GetMessage before the IsEnum check below, so the message is
		/// already built when a non-enum T is rejected.
		/// </summary>
		public UnexpectedEnumValueException (T value) : base(GetMessage(value))
		{
			Argument.ThrowIf(!typeof (T).IsEnum, "value", "Value is not enum");

			Value = value;
		}

		/// <summary>
		/// Joins the type's full name and the value with a dot, e.g. System.DayOfWeek and Monday
		/// give "System.DayOfWeek.Monday", then inserts that text into the
		/// Errors_UnexpectedEnumValue resource format.
		/// </summary>
		private static string GetMessage(T value)
		{
			return EMCommon.Errors_UnexpectedEnumValue.InvariantFormat(
				  "{0}.{1}".InvariantFormat(typeof(T).FullName, value));
		}
	}


    /// <summary>
    /// Each method formats its message with the invariant culture and then throws, so none of them
    /// returns normally.
    /// </summary>
    internal static class Throw
    {
		#region Argument

		/// <summary>
		/// argName becomes ParamName of the ArgumentException; messageformat is formatted with
		/// messageFormatArgs first.
		/// </summary>
		public static void Argument(string argName, string messageformat,
			  params object[] messageFormatArgs)
		{
			var message = messageformat.InvariantFormat(messageFormatArgs);

			throw new ArgumentException(message, argName);
		}

		#endregion

		#region InvalidOperation

		/// <summary>
		/// Same pattern as Argument, but raises InvalidOperationException, which carries no
		/// parameter name.
		/// </summary>
		public static void InvalidOperation(string messageFormat, params object[] formatArgs)
		{
			var message = messageFormat.InvariantFormat(formatArgs);

			throw new InvalidOperationException(message);
		}

		#endregion
	}

    #endregion
}
