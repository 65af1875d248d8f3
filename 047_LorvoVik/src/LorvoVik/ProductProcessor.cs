/*
 * Shared machinery for the background product workers. The base class owns one worker thread that
 * cycles round the global Products list, takes each product its subclass reports as pending,
 * clears that flag and processes it. Start creates the thread on first use and afterwards only
 * wakes it. Stop and Close only change State, which the loop polls between products, and Suspend
 * parks the thread on a ManualResetEvent until Resume sets it. State also acts as the cancellation
 * signal for web calls through IWebOperationCallback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LorvoVik.com.veltenor.prerelease;
using C1.C1Zip;
using System.Windows.Forms;

namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        public enum ActionEnum
        {
            GettingProductVersion,
            DownloadingProduct,
            UnzippingProduct,
            InstallingProduct,
            InstallingintoGAC
        }

        /// <summary>
        /// Progress is -1 when a stage has no measurable progress, otherwise a percentage;
        /// actionResult is null while a stage runs and carries its outcome when the stage ends.
        /// </summary>
        public delegate void ProductActionCallbackDelegate(
            ActionEnum action, double progress, Result actionResult, Product product);
        public delegate void ProductUpdateCallbackDelegate(ProductUpdateLogItem logItem);


        /// <summary>
        /// DoWebCall polls Cancelled while it waits for a reply; true makes it abort the request
        /// and return Aborted.
        /// </summary>
        public interface IWebOperationCallback
        {
            bool Cancelled { get; }
        }

        public abstract class ProductProcessor : IWebOperationCallback
        {
            /// <summary>
            /// Head of the Callback subscriber chain. Delegates are immutable, so the field is only
            /// ever replaced, and DoCallback can invoke a snapshot it read once.
            /// </summary>
            private ProductActionCallbackDelegate cd;

            private event ProductActionCallbackDelegate _callback
            {
                // Lock-free subscribe: the handler is combined with the chain just read, and the
                // result is published only if cd still holds that chain. If another thread changed
                // cd in between, CompareExchange returns the newer chain and the loop retries with
                // it, so no concurrent subscription is lost. Remove uses the same loop, and
                // removing a handler that is not subscribed leaves the chain as it was.
                add
                {
                    ProductActionCallbackDelegate p;
                    ProductActionCallbackDelegate p1;
                    p = cd;
                    do
                    {
                        p1 = p;
                        ProductActionCallbackDelegate p2 = (ProductActionCallbackDelegate)Delegate.Combine(p1, value);
                        p = Interlocked.CompareExchange<ProductActionCallbackDelegate>(ref cd, p2, p1);
                    }
                    while (p != p1);
                }
                remove
                {
                    ProductActionCallbackDelegate p;
                    ProductActionCallbackDelegate p1;
                    p = cd;
                    do
                    {
                        p1 = p;
                        ProductActionCallbackDelegate p2 = (ProductActionCallbackDelegate)Delegate.Remove(p1, value);
                        p = Interlocked.CompareExchange<ProductActionCallbackDelegate>(ref cd, p2, p1);
                    }
                    while (p != p1);
                }
            }
            private EventHandler ce;

            private event EventHandler _stateChanged
            {
                add
                {
                    EventHandler p;
                    EventHandler p1;
                    p = ce;
                    do
                    {
                        p1 = p;
                        EventHandler p2 = (EventHandler)Delegate.Combine(p1, value);
                        p = Interlocked.CompareExchange<EventHandler>(ref ce, p2, p1);
                    }
                    while (p != p1);
                }
                remove
                {
                    EventHandler p;
                    EventHandler p1;
                    p = ce;
                    do
                    {
                        p1 = p;
                        EventHandler p2 = (EventHandler)Delegate.Remove(p1, value);
                        p = Interlocked.CompareExchange<EventHandler>(ref ce, p2, p1);
                    }
                    while (p != p1);
                }
            }

            /// <summary>
            /// The event starts unsignalled, so a Suspend with no earlier Resume blocks.
            /// </summary>
            public ProductProcessor()
            {
                _sleepEvent = new ManualResetEvent(false);
            }

            ~ProductProcessor()
            {
                Dispose();
            }

            /// <summary>
            /// Round-robin search that starts just after index i, wraps to 0 and stops once it is
            /// back at i. i is left on the returned product, so the next search continues after it.
            /// For example, with three products and i = 0 it checks 1, then 2, then 0. An empty
            /// list returns null at once.
            /// </summary>
            private Product GetNextProduct(ref int i)
            {
                if (Products.Count == 0)
                {
                    return null;
                }

                int i0 = i;
                do
                {
                    i = i >= Products.Count - 1 ? 0 : i + 1;
                    if (GetProductPending(Products[i]))
                    {
                        return Products[i];
                    }
                }
                while (i != i0);

                return null;
            }

            /// <summary>
            /// Thread entry. Exceptions from the loop are swallowed and State is set to Closed in
            /// every case, which is what UpdateEngine.Finalized waits for. The inner try keeps a
            /// throwing StateChanged handler from escaping the thread.
            /// </summary>
            private void ThreadProc()
            {
                try
                {
                    InternalThreadProc();
                }
                catch
                { }
                finally
                {
                    try
                    {
                        State = StateEnum.Closed;
                    }
                    catch
                    {
                    }
                }
            }

            /// <summary>
            /// Subclass hooks. The loop clears the pending flag before it calls ProcessProduct, so
            /// a product flagged again while it is being processed is served again on a later pass.
            /// </summary>
            protected abstract bool GetProductPending(Product product);
            protected abstract void ResetProductPending(Product product);
            protected abstract void ProcessProduct(Product product);

            /// <summary>
            /// The chain is copied to a local before the null test, so a concurrent unsubscribe
            /// cannot empty it between the test and the call. Handlers run synchronously on the
            /// calling thread, which is the worker thread when the call comes from ProcessProduct.
            /// </summary>
            protected void DoCallback(ActionEnum action, double progress, Result actionResult, Product product)
            {
                ProductActionCallbackDelegate e = cd;
                if (e != null)
                {
                    e(action, progress, actionResult, product);
                }
            }

            protected void DoStateChanged()
            {
                EventHandler e = ce;
                if (e != null)
                {
                    e(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Looks up the latest build URL for the drop product's prefix. For products with a
            /// license Guid it also looks up the newest URL that the highest licensed year and
            /// version allow. The processor is passed as the cancellation callback, so leaving
            /// Working aborts the web calls.
            /// </summary>
            protected Result GetProductVersion(Product p, out String latestUrl, out String latestLicensedUrl)
            {
                DoCallback(ActionEnum.GettingProductVersion, -1, null, p);

                Product dp = p.DropProduct;
                Result res = GetLatestProductUrl(false, dp.Prefix, this, out latestUrl);

                if (res.Code == ResultCodeEnum.Success && p.Guid != Guid.Empty)
                {
                    LicenseInfo li = GetProductBaseLicenseInfo(p);
                    res = GetLatestQuarterProductUrl(false, dp.Prefix, li.Year, li.Version, this, out latestLicensedUrl);
                }
                else
                {
                    latestLicensedUrl = null;
                }

                // On failure Products.ResetPending is called, and the product's stored builds and
                // AvailableBuildChecked are left as they were.
                if (res.Code != ResultCodeEnum.Success)
                {
                    Products.ResetPending();
                }
                else
                {
                    p.AvailableBuildChecked = true;
                    // An empty URL means the server offers no build: both builds are cleared on
                    // the product and on its drop product, and res stays Success.
                    if (String.IsNullOrEmpty(latestUrl))
                    {
                        p.AvailableBuild = dp.AvailableBuild = null;
                        p.AvailableLicensedBuild = dp.AvailableLicensedBuild = null;
                    }
                    else
                    {
                        // Only the latest build decides the outcome: a URL that does not parse
                        // becomes an internal error, while a missing licensed build is allowed.
                        p.AvailableBuild = Build.Parse(latestUrl);
                        if (!String.IsNullOrEmpty(latestLicensedUrl))
                        {
                            p.AvailableLicensedBuild = Build.Parse(latestLicensedUrl);
                        }
                        else
                        {
                            p.AvailableLicensedBuild = null;
                        }
                        if (p.AvailableBuild == null)
                        {
                            res = new Result(Strings.UpdateEngine.Errors.InternalError);
                        }
                        else
                        {
                            res = Result.Success;
                        }
                    }
                }

                DoCallback(ActionEnum.GettingProductVersion, -1, res, p);

                return res;
            }

            /// <summary>
            /// Parks the worker until Resume. If Resume already fired since the last wait, the set
            /// event is consumed and the call returns without touching State, so a Start that raced
            /// with the idle loop is not lost. Otherwise State becomes Stopped, with StateChanged
            /// raised outside the lock, and the thread blocks. The reset after waking makes the
            /// next Suspend block again.
            /// </summary>
            protected void Suspend()
            {
                lock (_stateLock)
                {
                    if (_sleepEvent.WaitOne(0))
                    {
                        _sleepEvent.Reset();
                        return;
                    }
                    _state = StateEnum.Stopped;
                }
                DoStateChanged();
                _sleepEvent.WaitOne();
                _sleepEvent.Reset();
            }

            protected void Resume()
            {
                _sleepEvent.Set();
            }

            /// <summary>
            /// Closing ends the loop, and ThreadProc then sets Closed. Stopping parks the thread. A
            /// pass that finds nothing pending also parks it, so an idle worker sleeps instead of
            /// spinning.
            /// </summary>
            protected virtual void InternalThreadProc()
            {
                int i = 0;
                while (true)
                {
                    if (State == StateEnum.Closing)
                    {
                        return;
                    }

                    if (State == StateEnum.Stopping)
                    {
                        Suspend();
                        continue;
                    }

                    Product p = GetNextProduct(ref i);
                    if (p == null)
                    {
                        Suspend();
                        continue;
                    }
                    // The flag is read again because Stop, on another thread, may have cleared it
                    // after GetNextProduct returned.
                    if (!GetProductPending(p))
                    {
                        continue;
                    }
                    ResetProductPending(p);

                    ProcessProduct(p);
                }
            }

            #region void Dispose()
            public void Dispose()
            {
                if (_sleepEvent != null)
                {
                    ((IDisposable)_sleepEvent).Dispose();
                    _sleepEvent = null;
                }
            }
            #endregion

            #region enum StateEnum
            /// <summary>
            /// None before the first Start; Working while serving products; Stopping and Closing
            /// are requests that the loop acts on; Stopped while parked or when Stop found no
            /// thread; Closed once the thread has ended or Close found none.
            /// </summary>
            public enum StateEnum
            {
                None,
                Working,
                Stopping,
                Stopped,
                Closing,
                Closed
            }
            #endregion

            #region event Callback

            /// <summary>
            /// Raised when the progress of an action on a product changes.
            /// </summary>
            public event ProductActionCallbackDelegate Callback
            {
                add { _callback += value; }
                remove { _callback -= value; }
            }
            #endregion

            #region event StateChanged

            /// <summary>
            /// Raised when the processor state is changed.
            /// </summary>
            public event EventHandler StateChanged
            {
                add { _stateChanged += value; }
                remove { _stateChanged -= value; }
            }
            #endregion

            #region public void Start()

            /// <summary>
            /// Starts or resumes processing of pending products.
            /// </summary>
            public void Start()
            {
                // Under the lock, the first call creates and starts the thread and later calls
                // wake a parked one; in both cases State then becomes Working. A new thread that
                // reads State before this assignment sees None, which the loop treats like
                // Working.
                lock (_stateLock)
                {
                    if (_thread == null)
                    {
                        _thread = new Thread(ThreadProc);
                        _thread.Start();
                    }
                    else
                    {
                        Resume();
                    }
                    State = StateEnum.Working;
                }
            }
            #endregion

            #region public virtual void Close()

            /// <summary>
            /// Closes the processor.
            /// </summary>
            public virtual void Close()
            {
                // Without a thread, State goes straight to Closed. Otherwise State becomes Closing
                // and the thread is woken so a parked loop sees it and exits. Close does not wait
                // for the thread to end.
                if (_thread == null)
                {
                    State = StateEnum.Closed;
                    return;
                }

                lock (_stateLock)
                {
                    State = StateEnum.Closing;
                    Resume();
                }
            }
            #endregion

            #region public virtual void Stop()

            /// <summary>
            /// Stops the processor and clears pending products.
            /// </summary>
            public virtual void Stop()
            {
                // Clears every pending flag first so nothing more is taken, then requests
                // Stopping. The loop acts on it only between products; a running ProcessProduct
                // notices through its State checks or through Cancelled.
                if (_thread == null)
                {
                    State = StateEnum.Stopped;
                    return;
                }

                foreach (Product p in Products)
                {
                    ResetProductPending(p);
                }

                State = StateEnum.Stopping;
            }
            #endregion

            #region State { get; }

            public StateEnum State { get { return _state; }
                // Setting the current value raises nothing; a change raises StateChanged
                // synchronously on the caller's thread. The setter takes no lock itself, but Start
                // and Close call it while holding _stateLock.
                protected set
                {
                    if (_state == value)
                    {
                        return;
                    }

                    _state = value;
                    DoStateChanged();
                }
            }

            #endregion

            /// <summary>
            /// Every state other than Working counts as cancelled, so Stop or Close makes a running
            /// DoWebCall abort at its next poll.
            /// </summary>
            bool IWebOperationCallback.Cancelled
            {
                get { return _state != StateEnum.Working; }
            }

            private ManualResetEvent _sleepEvent;
            private readonly object _stateLock = new object();
            private StateEnum _state;
            /// <summary>
            /// Created once by Start and not cleared here, so its presence tells a first start from
            /// a resume.
            /// </summary>
            private Thread _thread;
        }
    }
}
