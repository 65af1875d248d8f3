/*
 * Supplies the collection-to-adapter mapping for collections that raise INotifyCollectionChanged
 * by wrapping each one in an ObservableAdapter.
 */
using System.Collections.Specialized;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Collections.Adapters;

namespace C1.LiveLinq.Listeners.Collections
{
    internal class NotifyCollectionChangedContentListener<TCollectionView, TElement> : CollectionContentListenerBase<TCollectionView, TElement> where TCollectionView : class,  INotifyCollectionChanged
    {
        protected override TCollectionView GetBaseCollection(IObservableSource<TElement> source)
        {
            var adapter = (ObservableAdapter<TElement>)source;
            // The cast throws if the source is not an ObservableAdapter; the result is null when
            // the wrapped object is not a TCollectionView, so the base class falls back to the
            // adapter as sender.
            return adapter._source as TCollectionView;  
        }

        protected override IObservableSource<TElement> CreateObservableSource(TCollectionView collection)
        {
            return new ObservableAdapter<TElement>(collection, null);
        }
    }
}
