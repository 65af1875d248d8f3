/*
 * Builds the client metadata for RIA entity classes. RiaEntityType chooses which CLR properties
 * become client properties and wraps each one in a RiaEntityProperty. RiaEntityProperty reads the
 * data annotations to find keys, to tell collection properties from single ones, and to resolve
 * the key behind an association. GetModifiedProperties uses those same properties to compare an
 * entity with its original copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel.DomainServices.Client;
using C1.Data.ClientDb;
using C1.Data.ClientDb.Metadata;
using System.Diagnostics.CodeAnalysis;
using C1.Data.ClientDb.Providers;
using C1.Data.ClientDb.Sql;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;
using C1;

namespace FennoRa.Data.RiaServices
{
    /// <summary>
    /// Only exposes writable properties of predefined or supported complex types, plus association properties.
    /// </summary>
    internal class RiaEntityType : ClientEntityType
    {
        public RiaEntityType(Type clrType, IClientMetadataWorkspace meta)
            : base(clrType, meta)
        {
        }

        protected override IEnumerable<ClientEntityProperty> CreateProperties()
        {
            // `&&` binds tighter than `||`, so the filter reads as CanRead && ((CanWrite &&
            // predefined-or-complex type) || association). Read-only association properties are
            // therefore kept, while read-only scalar properties are dropped.
            return ClrType
                .GetProperties()
                .Where(p =>
                    p.DeclaringType != typeof(Entity) &&
                    !p.GetIndexParameters().Any() &&
                    p.CanRead &&
                    (p.CanWrite &&
                        (TypeUtility.IsPredefinedType(p.PropertyType) || TypeUtility.IsSupportedComplexType(p.PropertyType)) ||
                    p.IsDefined(typeof(AssociationAttribute), inherit: true)))
                .Select(p => (ClientEntityProperty)new RiaEntityProperty(this, p));
        }

        // All changed properties will be passed the projections since we cannot detect it... RIA does not provide an event
        public override IEnumerable<string> GetModifiedProperties(object rawEntity)
        {
            var entity = (Entity)rawEntity;
            var original = entity.GetOriginal();
            // If the entity has no original copy, the method yields no names.
            if (original == null)
                yield break;
            // The comparison uses object.Equals. Reference types without value equality, such as
            // association properties, match only when they hold the same instance.
            foreach (var prop in Properties)
                if (!Equals(prop.GetValue(original), prop.GetValue(entity)))
                    yield return prop.Name;
        }
    }

    internal class RiaEntityProperty : ClientEntityProperty
    {
        public RiaEntityProperty(RiaEntityType type, PropertyInfo property)
            : base(type, property)
        {

        }

        public override bool IsKey
        {
            get
            {
                // Only a KeyAttribute declared directly on this property counts, because inherit
                // is false.
                return ClrProperty.IsDefined(typeof(KeyAttribute), false);
            }
        }

        protected override ClientEntityProperty GetNavigationPropertyKey()
        {
            var att = ClrProperty.GetCustomAttribute<AssociationAttribute>();
            if (att == null)
                return null;

            ClientEntityType otherType;
            string keyName;

            // A foreign-key association keeps its key on this entity's own type (ThisKey).
            // Otherwise the key lives on the related type (OtherKey), which is found from the
            // property's element type.
            if (att.IsForeignKey)
            {
                otherType = DeclaringType;
                keyName = att.ThisKey;
            }
            else
            {
                var clrType = ClrElementType;
                if (clrType == null)
                    return null;

                otherType = DeclaringType._workspace.GetEntityType(clrType);
                keyName = att.OtherKey;
            }
            return otherType.Properties[keyName];
        }


        public override bool IsCollection
        {
            // True only for EntityCollection<> properties, so other enumerable properties are
            // treated as single values.
            get { return ClrPropertyType.IsOfGenericType(typeof(EntityCollection<>)); }
        }
    }
}
