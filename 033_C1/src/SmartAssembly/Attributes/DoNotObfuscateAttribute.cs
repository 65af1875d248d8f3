using System;

namespace SmartAssembly.Attributes
{
    /// <summary>
    /// Member-less marker for classes, members, assemblies and modules. It carries DoNotPrune and
    /// itself, like the other marked markers.
    /// </summary>
    [DoNotPrune, DoNotObfuscate, AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class DoNotObfuscateAttribute : Attribute
    {
        public DoNotObfuscateAttribute() { }
    }
}
