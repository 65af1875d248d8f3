/*
 * A marker attribute with no data, allowed only on methods.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ReportExceptionAttribute : Attribute { public ReportExceptionAttribute() { } }
}
