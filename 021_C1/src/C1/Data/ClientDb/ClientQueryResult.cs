/*
 * Wraps another query result, reads its state, items, count and errors straight through, and
 * re-raises its events as its own. A nested Listener subscribes to the inner result on
 * construction and holds the wrapper only weakly, so the wrapper can be collected while the inner
 * result lives on. Cancel forwards at most once, Dispose cancels, and Finished calls a late
 * subscriber at once.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace C1.Data.ClientDb
{
    internal class ClientQueryResult<T> : IDisposable, IClientQueryResult<T>
    {
        private IClientQueryResult<T> _result;
        /// <summary>
        /// Ensures Cancel reaches the inner result only once.
        /// </summary>
        private bool _isCanceled;
        private Listener _listener;

        public ClientQueryResult(IClientQueryResult<T> result)
        {
            _result = result;
            _listener = new Listener(this);
        }

        public ClientQuery<T> Query { get { return _result.Query; } }
        public QueryResultState State { get { return _result.State; } }
        /// <summary>
        /// Any state other than Executing counts as finished, including Failed and Canceled.
        /// </summary>
        public bool IsFinished { get { return State != QueryResultState.Executing; } }
        public bool IsFailed { get { return State == QueryResultState.Failed; } }
        public bool IsSuccess { get { return State == QueryResultState.Success; } }
        public bool IsCanceled { get { return State == QueryResultState.Canceled; } }

        public System.Collections.ObjectModel.ReadOnlyCollection<T> Items { get { return _result.Items; } }
        /// <summary>
        /// Events start with an empty handler, so the Listener can invoke them without a null
        /// check.
        /// </summary>
        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler ItemsChanged = delegate { };

        public int TotalItemCount { get { return _result.TotalItemCount; } }
        public event Action TotalItemCountChanged = delegate { };

        public bool IsValid { get { return _result.IsValid; } }
        public event Action Invalidated = delegate { };

        public Exception Error { get { return _result.Error; } }
        public IEnumerable<ValidationResult> ValidationErrors { get { return _result.ValidationErrors; } }

        /// <summary>
        /// Backing list for Finished; the Listener raises it when the inner result finishes.
        /// </summary>
        public event Action _finished = delegate { };
        public event Action Finished
        {
            // A handler added after completion runs immediately and is not stored, so a late
            // subscriber still sees completion exactly once.
            add
            {
                if (IsFinished)
                {
                    value();
                }
                else
                {
                    _finished += value;
                }
            }
            remove
            {
                _finished -= value;
            }
        }

        public void Cancel()
        {
            // Calls after completion or after an earlier cancel do nothing.
            if (!_isCanceled && !IsFinished)
            {
                _isCanceled = true;
                _result.Cancel();
            }
        }

        /// <summary>
        /// Disposing an unfinished result cancels it.
        /// </summary>
        public void Dispose()
        {
            Cancel();
        }

        /// <summary>
        /// Only a weak reference to the wrapper is held, while the inner result keeps strong
        /// references to this listener's handlers, so those subscriptions do not keep the wrapper
        /// alive.
        /// </summary>
        private class Listener
        {
            private WeakReference _owner;
            private IClientQueryResult<T> _result;

            public Listener(ClientQueryResult<T> owner)
            {
                _owner = new WeakReference(owner);
                var enumResult = _result = owner._result;
                enumResult.Finished += OnFinished;
                enumResult.Invalidated += OnInvalidated;
                enumResult.ItemsChanged += OnItemsChanged;
                enumResult.TotalItemCountChanged += OnTotalItemCountChanged;
            }

            private void Raise(Action<ClientQueryResult<T>> invoke)
            {
                // Once the wrapper is collected, the next event from the inner result removes all
                // four handlers and that event is dropped.
                if (!_owner.IsAlive)
                {
                    var enumResult = _result;
                    enumResult.Finished -= OnFinished;
                    enumResult.Invalidated -= OnInvalidated;
                    enumResult.ItemsChanged -= OnItemsChanged;
                    enumResult.TotalItemCountChanged -= OnTotalItemCountChanged;
                }
                else
                {
                    var owner = _owner.Target as ClientQueryResult<T>;
                    invoke(owner);
                }
            }

            private void OnFinished()
            {
                Raise(qr => qr._finished());
            }

            private void OnInvalidated()
            {
                Raise(qr => qr.Invalidated());
            }

            private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // The wrapper, not the inner result, is passed as the sender.
                Raise(qr => qr.ItemsChanged(qr, e));
            }

            private void OnTotalItemCountChanged()
            {
                Raise(qr => qr.TotalItemCountChanged());
            }
        }
    }
}
