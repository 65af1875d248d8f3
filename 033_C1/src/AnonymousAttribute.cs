/*
 * Declares an empty marker attribute that carries no data.
 */
using System;

namespace C1
{
    /// <summary>
    /// Without AttributeUsage, the defaults apply: any target, at most once per element.
    /// </summary>
    internal class AnonymousAttribute : Attribute
    {
    }
}
