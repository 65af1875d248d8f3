using System;

namespace C1.LiveLinq.Listeners.Weak
{
  /// <summary>
  /// Listen for change notification, independently of the item itself having a lifetime,
  /// i.e. this class has no strong references to the object and no reference to this class
  /// will be held within the observed object, resulting in both entities being able to be garbage collected.
  /// 
  /// It is crucial, that WeakListener implementations declare weak references on the remaining referenced
  /// entities such that they themselve should not stand in the reference chain.
  /// 
  /// However, the class itself can not be disposal-free, as staying attached to notifying events,
  /// is not a weak reference in most of the C# framework entities, so explicit detachment is inevitable.
  /// </summary>
  internal abstract class WeakListener<T> : IListener<T>
  {
    #region Disposable pattern

    /// <summary>
    /// Runs only if Dispose was never called, because Dispose suppresses finalization.
    /// </summary>
    ~WeakListener()
    {
      Dispose(false);
    }

    public bool IsDisposed { get; private set; }

    internal void CheckDisposed()
    {
      if (IsDisposed)
        throw new ObjectDisposedException("WeakListener");
    }

    /// <summary>
    /// Dispose the <see cref="WeakListener{T}"/>. Stop listening process on any underlying resource.
    /// </summary>
    public void Dispose()
    {
      // Repeated calls do nothing, so Dispose(true) runs at most once.
      if (IsDisposed)
        return;
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Overrides must call this base method, otherwise IsDisposed stays false and CheckDisposed
    /// never throws.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      IsDisposed = true;
    }

    #endregion

    /// <summary>
    /// Attach
    /// </summary>
    public abstract void StartListening(T source);

    public abstract void StopListening(T source);

    public abstract void Clear();
  }
}
