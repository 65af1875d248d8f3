/*
 * A marker attribute with no members, allowed on assemblies, modules, classes, structs,
 * constructors and methods. Only its presence carries meaning.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
    internal sealed class DoNotEncodeStringsAttribute : Attribute { public DoNotEncodeStringsAttribute() { } }
}
