/*
 * Presents a listener for TSource as one for TResult by forwarding every member to the wrapped
 * listener and casting items to TSource when listening starts or stops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.LiveLinq.Listeners
{
  internal class CastPropertyChangeListener<TSource, TResult> : PropertyChangeListener<TResult>
  {
    PropertyChangeListener<TSource> _baseListener;
    public CastPropertyChangeListener(PropertyChangeListener<TSource> baseListener)
    {
      _baseListener = baseListener;
    }

    public override void Clear()
    {
      _baseListener.Clear();
    }

    /// <summary>
    /// Equality and hash code come from the wrapped listener, with obj passed on unchanged.
    /// </summary>
    public override bool Equals(object obj)
    {
      return _baseListener.Equals(obj);
    }

    public override int GetHashCode()
    {
      return _baseListener.GetHashCode();
    }

    public override IEnumerable<string> GetListeningProperties()
    {
      return _baseListener.GetListeningProperties();
    }

    /// <summary>
    /// Handlers join the wrapped listener's event, so they get its sender and arguments.
    /// </summary>
    public override event PropertyChangedEventHandler PropertyChanged
    {
      add { _baseListener.PropertyChanged += value; }
      remove { _baseListener.PropertyChanged -= value; }
    }

    public override void StartListening(TResult item)
    {
      // The cast goes through object because C# has no direct conversion between two type
      // parameters; an item that is not a TSource fails here at run time.
      _baseListener.StartListening((TSource)(object)item);
    }

    public override void StopListening(TResult item)
    {
      _baseListener.StopListening((TSource)(object)item);
    }

    public override string ToString()
    {
      return _baseListener.ToString();
    }
  }
}
