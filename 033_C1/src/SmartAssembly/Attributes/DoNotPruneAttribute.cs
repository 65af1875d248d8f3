using System;

namespace SmartAssembly.Attributes
{
    /// <summary>
    /// Marker usable on almost any target, including parameters and constructors. It carries no
    /// data.
    /// </summary>
    [DoNotPrune, DoNotObfuscate, AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor | AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    internal sealed class DoNotPruneAttribute : Attribute
    {
        public DoNotPruneAttribute() { }
    }
}
