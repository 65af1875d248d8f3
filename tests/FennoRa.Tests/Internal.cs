using System;
using System.Reflection;

namespace FennoRa.Tests
{
    /// <summary>
    /// Calls the core's internal logic by reflection: under Mono the presentation framework is
    /// missing, and a friend assembly's compiled access makes Mono read the core's assembly
    /// attributes (one of them is the framework's ThemeInfo), which it cannot.
    /// </summary>
    internal static class Internal
    {
        private static readonly Assembly Core = typeof(C1OrderedSet).Assembly;

        public static object Call(string type, string method, params object[] args)
        {
            return Invoke(Core.GetType("FennoRa." + type, true), null, method, args);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return Invoke(target.GetType(), target, method, args);
        }

        public static object Constant(string type, string name)
        {
            return Core.GetType("FennoRa." + type, true).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static object Enum(string type, string value)
        {
            return System.Enum.Parse(Core.GetType("FennoRa." + type, true), value);
        }

        private static object Invoke(Type type, object target, string method, object[] args)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            try
            {
                return type.GetMethod(method, flags).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
