using System.Collections.Specialized;

namespace C1.Data.ClientDb
{
    internal static partial class ClientQueryResult
    {
        private partial class NotifyCollectionChangedAdapter<T>
        {
            /// <summary>
            /// The items of the result, with its item changes raised as collection changes.
            /// </summary>
            public NotifyCollectionChangedAdapter(IClientQueryResult<T> result)
                : base(result.Items)
            {
                result.ItemsChanged += OnItemsChanged;
            }
        }
    }
}
