/*
 * Provides assertion checks that throw when a condition about arguments or state is false, plus a
 * debug-only breakpoint helper. Every check reduces to That or Not, which call Fail only when the
 * check fails. Fail flushes the LiveLinq trace buffer and then throws AssertionException, so
 * buffered trace output is emitted before the exception propagates. Formatted messages go through
 * InvariantFormat only after a check has failed. The comparison overloads without a message are
 * the exception: they concatenate their message before comparing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using C1.LiveLinq;
using SmartAssembly.Attributes;

namespace C1
{
    internal static class IfDebugging
    {
        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only into
        /// callers built with DEBUG defined. Even then it breaks only when a debugger is attached.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Break()
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        [Conditional("DEBUG")]
        public static void BreakIf(bool condition)
        {
        }
    }

    [DoNotObfuscate]
    internal class Ensure
    {
        // (x != null)
        [DebuggerStepThrough]
        public static void NotNull<T>(T value)
        {
            // For a non-nullable value type, value == null is always false, so the check always
            // passes; for Nullable<T> it fails when there is no value.
            Not(value == null);
        }

        // (x == null)
        [DebuggerStepThrough]
        public static void IsNull<T>(T value)
        {
            That(value == null);
        }

        /// <summary>
        /// A null array passes without checking anything; otherwise each element must be null. The
        /// inner call binds to the generic IsNull&lt;T&gt;, not back to this params overload,
        /// because an exact single-argument match is preferred over the expanded params form.
        /// </summary>
        [DebuggerStepThrough]
        public static void IsNull(params object[] values)
        {
            if (values != null)
            {
                foreach (var value in values)
                {
                    IsNull(value);
                }
            }
        }

        // (x != null && x.Length > 0)
        [DebuggerStepThrough]
        public static void NotNullOrEmpty(string value)
        {
            Not(string.IsNullOrEmpty(value));
        }

        // (x != null && x.Length > 0)
        [DebuggerStepThrough]
        public static void NotNullOrEmpty(Array value)
        {
            // Null is rejected first so that reading Length below cannot throw a
            // NullReferenceException in place of an AssertionException.
            NotNull(value);
            That(value.Length > 0);
        }

        // (variables != null && all variables != null)
        [DebuggerStepThrough]
        public static void NotNull(params object[] values)
        {
            // Unlike IsNull(params), a null array fails here, and so does any null element; an
            // empty array passes.
            That(values != null);
            foreach (var value in values)
            {
                That(value != null);
            }
        }

        // Variation of NotNull that specifies
        // a message to the exception.
        [DebuggerStepThrough]
        public static void NotNull(object value, string message)
        {
            That(value != null, message);
        }

        [DebuggerStepThrough]
        public static void Fail()
        {
            LiveLinq.Trace.FlushBuffer();
            throw new AssertionException();
        }

        [DebuggerStepThrough]
        public static void Fail(string message)
        {
            LiveLinq.Trace.FlushBuffer();
            throw new AssertionException(message);
        }

        [DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1)
        {
            // The format overloads only build the message and delegate to Fail(string), so every
            // failure path ends in the same flush and throw.
            Fail(messageFormat.InvariantFormat(arg1));
        }

        [DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1, object arg2)
        {
            Fail(messageFormat.InvariantFormat(arg1, arg2));
        }

        [DebuggerStepThrough]
        public static void Fail(string messageFormat, object arg1, object arg2, object arg3)
        {
            Fail(messageFormat.InvariantFormat(arg1, arg2, arg3));
        }

        [DebuggerStepThrough]
        public static void Fail(string messageFormat, params object[] args)
        {
            Fail(messageFormat.InvariantFormat(args));
        }

        // (!x)
        [DebuggerStepThrough]
        public static void Not(bool condition)
        {
            // Not is the inverse of That: it fails when the condition is true.
            if (condition)
            {
                Fail();
            }
        }

        // (!x)
        [DebuggerStepThrough]
        public static void Not(bool condition, string message)
        {
            if (condition)
            {
                Fail(message);
            }
        }

        // (!x)
        [DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object arg1)
        {
            if (condition)
            {
                Fail(messageFormat, arg1);
            }
        }

        // (!x)
        [DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object arg1, object arg2)
        {
            if (condition)
            {
                Fail(messageFormat, arg1, arg2);
            }
        }

        // (!x)
        [DebuggerStepThrough]
        public static void Not(bool condition, string messageFormat, object[] args)
        {
            if (condition)
            {
                Fail(messageFormat, args);
            }
        }

        // (item == variants[n])
        [DebuggerStepThrough]
        public static void IsOneOf<T>(T item, params T[] variants)
        {
            // Only the variants array itself must be non-null. An empty array always fails, and
            // EqualityComparer<T>.Default lets a null item match a null variant.
            NotNull(variants);
            That(variants.Any(v => EqualityComparer<T>.Default.Equals(item, v)));
        }

        // (item != variants[n])
        [DebuggerStepThrough]
        public static void IsNoneOf<T>(T item, params T[] variants)
        {
            NotNull(variants);
            // Unlike IsOneOf, an empty variants array passes, because All is true over an empty
            // sequence.
            That(variants.All(v => !EqualityComparer<T>.Default.Equals(item, v)));
        }

        // (x)
        [DebuggerStepThrough]
        public static void That(bool condition)
        {
            if (!condition)
            {
                Fail();
            }
        }

        // (x)
        [DebuggerStepThrough]
        public static void That(bool condition, string message)
        {
            if (!condition)
            {
                Fail(message);
            }
        }

        // (x)
        [DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object arg1)
        {
            if (!condition)
            {
                Fail(messageFormat, arg1);
            }
        }

        // (x)
        [DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object arg1, object arg2)
        {
            if (!condition)
            {
                Fail(messageFormat, arg1, arg2);
            }
        }

        // (x)
        [DebuggerStepThrough]
        public static void That(bool condition, string messageFormat, object[] args)
        {
            if (!condition)
            {
                Fail(messageFormat, args);
            }
        }

        // (expected == actual)
        [DebuggerStepThrough]
        public static void AreEqual<T>(T expected, T actual)
        {
            // expected and actual are passed as format arguments for the EMCommon message and are
            // formatted only if they differ.
            That(EqualityComparer<T>.Default.Equals(expected, actual),
                EMCommon.Assert_ValuesNotEqual, expected, actual);
        }

        // (expected = *every* actual value)
        [DebuggerStepThrough]
        public static void AreEqual<T>(T expected, params T[] actualValues)
        {
            // A null array fails, while an empty one passes because the loop never runs. Each
            // element goes through the two-argument overload, so the first mismatch throws and
            // later elements are not examined.
            NotNull(actualValues);
            for (int i = 0; i < actualValues.Length; i++)
            {
                AreEqual(expected, actualValues[i]);
            }
        }

        // (expected != actual)
        [DebuggerStepThrough]
        public static void AreNotEqual<T>(T expected, T actual)
        {
            Not(EqualityComparer<T>.Default.Equals(expected, actual),
                EMCommon.Assert_ValuesEqual, expected, actual);
        }

        // (value > than)
        [DebuggerStepThrough]
        public static void IsGreater<T>(T value, T than, string message) where T : IComparable<T>
        {
            That(value.CompareTo(than) > 0, message);
        }

        // (value > than)
        [DebuggerStepThrough]
        public static void IsGreater<T>(T value, T than) where T : IComparable<T>
        {
            // The default message states the failing relation and is built by concatenation before
            // the comparison runs; for IsGreater(3, 5) it is "3<=5".
            IsGreater(value, than, value + "<=" + than);
        }

        // (value >= than)
        [DebuggerStepThrough]
        public static void IsGreaterOrEqual<T>(T value, T than, string message) where T : IComparable<T>
        {
            That(value.CompareTo(than) >= 0, message);
        }

        // (value >= than)
        [DebuggerStepThrough]
        public static void IsGreaterOrEqual<T>(T value, T than) where T : IComparable<T>
        {
            // For IsGreaterOrEqual(2, 4) the message is "2<4".
            IsGreaterOrEqual(value, than, value + "<" + than);
        }

        // (value < than)
        [DebuggerStepThrough]
        public static void IsLess<T>(T value, T than, string message) where T : IComparable<T>
        {
            That(value.CompareTo(than) < 0, message);
        }

        // (value < than)
        [DebuggerStepThrough]
        public static void IsLess<T>(T value, T than) where T : IComparable<T>
        {
            IsLess(value, than, value + ">=" + than);
        }

        // (value <= than)
        [DebuggerStepThrough]
        public static void IsLessOrEqual<T>(T value, T than, string message) where T : IComparable<T>
        {
            That(value.CompareTo(than) <= 0, message);
        }

        // (value <= than)
        [DebuggerStepThrough]
        public static void IsLessOrEqual<T>(T value, T than) where T : IComparable<T>
        {
            IsLessOrEqual(value, than, value + ">" + than);
        }

        // (value >= min && value <= max)
        [DebuggerStepThrough]
        public static void Between<T>(T value, T min, T max) where T : IComparable<T>
        {
            // The range is checked first, so an inverted range such as Between(5, 9, 0) fails on
            // min <= max before value is compared. Both ends are inclusive: Between(9, 0, 9)
            // passes.
            IsLessOrEqual(min, max);
            IsGreaterOrEqual(value, min);
            IsLessOrEqual(value, max);
        }

        // (0 <= index < list.Count)
        [DebuggerStepThrough]
        public static void IsValidIndex(int index, IList list)
        {
            // Count - 1 is the last valid index. For a three-item list, index 2 passes and 3 fails
            // with "3>2". For an empty list the bounds become 0 and -1, so the min <= max check
            // fails for every index.
            Between(index, 0, list.Count - 1);
        }

        // (0 <= index < list.Count)
        [DebuggerStepThrough]
        public static void IsValidIndex<T>(int index, IList<T> list)
        {
            Between(index, 0, list.Count - 1);
        }

        // Logical implication.
        [DebuggerStepThrough]
        public static void Implies(bool condition, bool consequence)
        {
        }

        // (object.ReferenceEquals(expected, actual))
        [DebuggerStepThrough]
        public static void AreSame(object expected, object actual)
        {
            // Two null references count as the same, so AreSame(null, null) passes.
            That(object.ReferenceEquals(expected, actual));
        }

        // (no collection item is null)
        [DebuggerStepThrough]
        public static void DoesNotContainNulls<T>(IEnumerable<T> seq)
        {
            // For a non-nullable value type T the comparison is never true, so such sequences
            // always pass. A null sequence makes Any throw ArgumentNullException rather than an
            // assertion failure.
            Not(seq.Any(x => x == null));
        }

        public static void IsEmpty<T>(ICollection<T> list)
        {
            // On failure the values-not-equal message receives 0 as expected and the actual count.
            AreEqual(0, list.Count);
        }
    }
}
