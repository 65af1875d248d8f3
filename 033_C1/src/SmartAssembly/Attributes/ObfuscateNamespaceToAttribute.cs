/*
 * An attribute for types that takes a string argument. The constructor discards it, but its value
 * is still recorded in the attribute's metadata.
 */
using System;

namespace SmartAssembly.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    internal sealed class ObfuscateNamespaceToAttribute : Attribute
    {
        internal ObfuscateNamespaceToAttribute(string newName) { }
    }
}
