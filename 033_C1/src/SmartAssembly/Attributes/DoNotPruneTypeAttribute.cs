using System;

namespace SmartAssembly.Attributes
{
    /// <summary>
    /// Type-level variant of DoNotPruneAttribute, limited to classes, enums, structs and
    /// interfaces.
    /// </summary>
    [DoNotPrune, DoNotObfuscate, AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Interface)]
    internal sealed class DoNotPruneTypeAttribute : Attribute { public DoNotPruneTypeAttribute() { } }
}
