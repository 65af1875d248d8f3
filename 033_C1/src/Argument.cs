using System;

namespace C1
{
    /// <summary>
    /// Checks of the arguments that public members receive; a failed check throws the argument
    /// exception that names the parameter.
    /// </summary>
    internal static class Argument
    {
        public static void NotNull<T>(T value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }

        /// <summary>
        /// The same check, returning the value so that it can be used inside an expression.
        /// </summary>
        public static T ArgNotNull<T>(T value, string paramName) where T : class
        {
            NotNull(value, paramName);
            return value;
        }

        public static void NotNullOrEmpty(string value, string paramName)
        {
            NotNull(value, paramName);
            if (value.Length == 0)
                throw new ArgumentException(paramName);
        }

        public static void NotLess<T>(T value, T minimum, string paramName) where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
                throw new ArgumentOutOfRangeException(paramName);
        }

        public static void NotGreater<T>(T value, T maximum, string paramName) where T : IComparable<T>
        {
            if (value.CompareTo(maximum) > 0)
                throw new ArgumentOutOfRangeException(paramName);
        }

        public static void ThrowIf(bool condition, string paramName)
        {
            if (condition)
                throw new ArgumentException(paramName);
        }

        public static void ThrowIf(bool condition, string paramName, string message)
        {
            if (condition)
                throw new ArgumentException(message, paramName);
        }
    }
}
