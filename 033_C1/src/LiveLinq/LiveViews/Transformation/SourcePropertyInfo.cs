/*
 * Pairs an UpdaterProperty path with the ordinal of the lambda parameter it comes from, plus a
 * mutable IsUpdateTarget flag. The collection type adds the lambda's parameter expressions to the
 * list. Collection<T> built on an existing list wraps that list instead of copying it.
 */
using System.Collections.ObjectModel;

using C1.LiveLinq;
using SysExpr = System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
    internal class SourcePropertyInfo
    {
        public readonly UpdaterProperty Property;

        public bool IsUpdateTarget;

        public readonly int ParameterOrdinal;

        public PropertyPath Path => Property.Path;

        /// <summary>
        /// Convenience overload that wraps the path in a new UpdaterProperty.
        /// </summary>
        public SourcePropertyInfo(PropertyPath path, int parameterOrdinal) : this(new UpdaterProperty(path), parameterOrdinal) { }

        public SourcePropertyInfo(UpdaterProperty property, int parameterOrdinal)
        {
            Property = property;
            ParameterOrdinal = parameterOrdinal;
        }

        public override string ToString()
        {
            return Path.ToString();
        }
    }

    internal class SourcePropertyInfoCollection : Collection<SourcePropertyInfo>
    {
        public readonly SysExpr.ParameterExpression[] Parameters;

        public SourcePropertyInfoCollection(System.Collections.Generic.IList<SourcePropertyInfo> list, SysExpr.ParameterExpression[] parameters) : base(list)
        {
            Parameters = parameters;
        }
    }
}
