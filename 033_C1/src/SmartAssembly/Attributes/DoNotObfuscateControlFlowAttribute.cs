/*
 * A marker attribute with no data, allowed on classes, structs, constructors and methods.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
    internal sealed class DoNotObfuscateControlFlowAttribute : Attribute { public DoNotObfuscateControlFlowAttribute() { } }
}
