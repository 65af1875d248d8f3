/*
 * A marker attribute with no data, allowed on classes, enums, structs and interfaces.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Interface)]
    internal sealed class DoNotSealTypeAttribute : Attribute { public DoNotSealTypeAttribute() { } }
}
