/*
 * An attribute for types, methods and fields that takes a string argument. The constructor
 * discards it, so only the metadata records the given value.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Interface)]
    internal sealed class ObfuscateToAttribute : Attribute
    {
        internal ObfuscateToAttribute(string newName) { }
    }
}
