/*
 * Pairs the value accessor that reads one level's group name from an item with the equality
 * comparer used to match names at that level; both are set once in the constructor.
 */
using System.Collections;

namespace FennoRa.CollectionView
{
    internal class GroupDataAccessInfo
    {
        private readonly ValueAccessorBase _valueAccessor;
        private readonly IEqualityComparer _equalityComparer;

        public GroupDataAccessInfo(ValueAccessorBase valueAccessor, IEqualityComparer equalityComparer)
        {
            _valueAccessor = valueAccessor;
            _equalityComparer = equalityComparer;
        }

        public ValueAccessorBase ValueAccessor
        {
            get
            {
                return _valueAccessor;
            }
        }

        public IEqualityComparer EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }
    }
}
