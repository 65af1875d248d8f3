/*
 * Wraps a non-generic IEnumerator so it can be consumed as IEnumerator<T>, forwarding MoveNext,
 * Reset and Current to the wrapped enumerator and casting each element to T only on the typed
 * Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.Collections
{
    class EnumeratorAdapter<T> : IEnumerator<T>
    {
        private readonly IEnumerator _enumerator;

        internal EnumeratorAdapter(IEnumerator enumerator)
        {
            _enumerator = enumerator;
        }

        object IEnumerator.Current
        {
            get { return _enumerator.Current; }
        }

        T IEnumerator<T>.Current
        {
            // An element that is not a T makes this cast throw.
            get { return (T)_enumerator.Current; }
        }

        bool IEnumerator.MoveNext()
        {
            return _enumerator.MoveNext();
        }

        void IEnumerator.Reset()
        {
            _enumerator.Reset();
        }

        void IDisposable.Dispose()
        {
            // A non-generic enumerator need not be disposable, so disposal is forwarded only when
            // the wrapped one implements IDisposable.
            var disposable = _enumerator as IDisposable;
            if (disposable != null) disposable.Dispose();
        }
    }
}
