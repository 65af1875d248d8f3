/*
 * An attribute that stores a provider type, given at construction and required to be non-null, for
 * code that reads the attribute.
 */
using System;
using System.Diagnostics.Contracts;

namespace C1.LiveLinq.Metadata
{
    class PropertyDescriptorProviderAttribute : Attribute
    {
        public Type ProviderType { get; private set; }

        public PropertyDescriptorProviderAttribute(Type providerType)
        {
            Contract.Requires(providerType != null);
            ProviderType = providerType;
        }
    }
}
