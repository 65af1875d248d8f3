/*
 * Tracks changes on objects that implement INotifyPropertyChanged. Each instance creates one weak
 * event listener, attaches it to every watched item and routes the raised events to
 * OnPropertyChanged. The properties it reports as watched are the public properties of T that can
 * be both read and written, found once per closed type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace C1.LiveLinq.Listeners
{
  internal class NotifyPropertyChangeListener<T> : PropertyChangeListener<T>
    where T : class,INotifyPropertyChanged
  {
    private readonly Weak.EventWeakListener<INotifyPropertyChanged> _changed;
    private static readonly string[] _properties;

    static NotifyPropertyChangeListener()
    {
      _properties = typeof(T).GetProperties().Where(p => p.CanWrite && p.CanRead).Select(p => p.Name).ToArray();
    }

    public override IEnumerable<string> GetListeningProperties()
    {
      foreach (var name in _properties)
        yield return name;
    }

    public NotifyPropertyChangeListener()
    {
      // The wrapped listener is the only link to items, so StartListening must be paired with
      // StopListening or Clear to detach the handler.
      _changed = Weak.EventWeakListener.NotifyPropertyChanged.Invoke(OnPropertyChanged);
    }

    public override void StartListening(T item)
    {
      _changed.StartListening(item);
    }

    public override void StopListening(T item)
    {
      _changed.StopListening(item);
    }

    public override void Clear()
    {
      _changed.Clear();
    }
  }
}
