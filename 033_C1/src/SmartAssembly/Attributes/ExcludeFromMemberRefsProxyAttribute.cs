/*
 * A marker attribute with no data, allowed on assemblies, modules, classes, structs, constructors
 * and methods.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
    internal sealed class ExcludeFromMemberRefsProxyAttribute : Attribute { public ExcludeFromMemberRefsProxyAttribute() { } }
}
