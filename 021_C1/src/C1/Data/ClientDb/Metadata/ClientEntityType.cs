/*
 * Describes one client-side entity type: its CLR type, its metadata workspace and a property list
 * built on first use, from which navigation and key subsets are derived and cached. Subclasses
 * supply the properties through CreateProperties and report changed members through
 * GetModifiedProperties. The other members read Properties. The display property is chosen by
 * matching the CLR type's own choice against this property list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using SmartAssembly.Attributes;

namespace C1.Data.ClientDb.Metadata
{
    internal abstract class ClientEntityType
    {
        internal readonly IClientMetadataWorkspace _workspace;

        public Type ClrType { get; private set; }

        private ClientEntityPropertyCollection _properties;

        /// <summary>
        /// Built once, on first access, from CreateProperties, and reused afterwards, so
        /// CreateProperties must be able to run by the time Properties is first read.
        /// </summary>
        public ClientEntityPropertyCollection Properties { get { if (_properties == null) { _properties = new ClientEntityPropertyCollection(CreateProperties()); } return _properties; } }

        // Cached subsets of Properties
        private ClientEntityPropertyCollection _navigationProperties;
        private ClientEntityPropertyCollection _keyProperties;

        public ClientEntityPropertyCollection NavigationProperties { get { if (_navigationProperties == null) { _navigationProperties = new ClientEntityPropertyCollection(Properties.Where(p => p.IsNavigationProperty)); } return _navigationProperties; } }
        public ClientEntityPropertyCollection KeyProperties { get { if (_keyProperties == null) { _keyProperties = new ClientEntityPropertyCollection(Properties.Where(p => p.IsKey)); } return _keyProperties; } }

        protected abstract IEnumerable<ClientEntityProperty> CreateProperties();
        public abstract IEnumerable<string> GetModifiedProperties(object entity);

        public ClientEntityType(Type clrType, IClientMetadataWorkspace workspace)
        {
            ClrType = clrType;
            _workspace = workspace;
        }

        /// <summary>
        /// Yields the current values of navigation properties, read lazily each time the sequence
        /// is enumerated; null references are skipped rather than returned.
        /// </summary>
        public virtual IEnumerable<object> ExtractRelationships(object entity)
        {
            return Properties.Where(p => p.IsNavigationProperty).Select(p => new { prop = p, value = p.GetValue(entity) })
                .Where(a => a.value != null).Select(a => a.value);
        }

        public bool IsDataMember(string memberName)
        {
            // A name counts as a data member when the collection's indexer returns a non-null
            // property for it.
            return Properties[memberName] != null;
        }

        /// <summary>
        /// Returns true with a null property when the CLR type reports success without naming a
        /// property. Returns false when it fails, or when it names a CLR property that has no
        /// matching entry in Properties.
        /// </summary>
        public virtual bool TryChooseDisplayProperty(out ClientEntityProperty displayProperty)
        {
            displayProperty = null;
            PropertyInfo clrProp;
            if (!ClrType.TryChooseDisplayProperty(out clrProp, false))
            {
                return false;
            }
            if (clrProp != null)
            {
                displayProperty = Properties.FirstOrDefault(p => p.ClrProperty == clrProp);
                if (displayProperty == null)
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return ClrType.Name;
        }
    }
}
