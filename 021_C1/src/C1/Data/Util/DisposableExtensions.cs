using System;

namespace C1.LiveLinq.Utils
{
    internal static class DisposableExtensions
    {
        /// <summary>
        /// One disposable for both; a null one is left out.
        /// </summary>
        public static IDisposable Concat(this IDisposable first, IDisposable second)
        {
            return Disposable.Concat(first, second);
        }
    }
}
