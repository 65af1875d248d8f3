using System;

namespace SmartAssembly.Attributes
{
    [DoNotPrune, DoNotObfuscate, AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Interface)]
    internal sealed class DoNotObfuscateTypeAttribute : Attribute { public DoNotObfuscateTypeAttribute() { } }
}
