/*
 * Creates change listeners for types known only at run time, and watches objects that report
 * changes through separate per-property events named after the property plus "Changed". The
 * factory reaches the generic PropertyChangeListener<T>.CreateDefault through reflection by
 * closing CreateDefaultLateBound over a runtime Type. It wraps the typed result so callers always
 * get PropertyChangeListener<object>. The named-events listener scans T once in its static
 * constructor. Each instance then binds one weak listener per matched event and turns every firing
 * into a PropertyChanged call that carries that property's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners
{
  // factory for listener implementations
  [DoNotObfuscateType]
  [DoNotPruneType]
  internal static class PropertyChangeListener
  {
    #region Members

    /// <summary>
    /// Found by name through _createDefault, so its name and its non-public static form must stay
    /// as they are for CreateDefault(Type, bool) to work.
    /// </summary>
    [DoNotPrune, DoNotObfuscate]
    internal static PropertyChangeListener<object> CreateDefaultLateBound<T>(bool allowDynamic)
    {
      return new CastPropertyChangeListener<T, object>(PropertyChangeListener<T>.CreateDefault(allowDynamic));
    }

    internal static PropertyChangeListener<object> CreateDefault(Type type, bool allowDynamic)
    {
      // For example, typeof(Order) produces CreateDefaultLateBound<Order>; Invoke gets a null
      // target because the method is static.
      var generic = _createDefault.MakeGenericMethod(type);
      return (PropertyChangeListener<object>)generic.Invoke(null, new object[] { allowDynamic });
    }

    public static PropertyChangeListener<object> CreateDefault(Type type)
    {
      return CreateDefault(type, true);
    }
    #endregion

    private static MethodInfo _createDefault = typeof(PropertyChangeListener)
      .GetMethod("CreateDefaultLateBound", BindingFlags.NonPublic | BindingFlags.Static);
  }

  internal class NamedPropertyChangeEventsListener<T> : PropertyChangeListener<T>
  {
    private const string ChangedEventSuffix = "Changed";

    /// <summary>
    /// Stays null when T declares no events at all, and every instance member treats that as
    /// nothing to watch.
    /// </summary>
    private static readonly Dictionary<PropertyInfo, PropertyChangedEvent> _events;

    private readonly Weak.EventWeakListener<T>[] _changedListeners;

    static NamedPropertyChangeEventsListener()
    {
      // inspect T for applicable type
      var events = typeof (T).GetEvents();
      // abort early for non-mutable
      if (events.Length == 0)
        return;

      // When two public properties share a name, only the first one is kept.
      var properties = typeof (T).GetProperties().GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First());
      _events = new Dictionary<PropertyInfo, PropertyChangedEvent>();
      foreach (var ei in events)
      {
        // only applicable for EventHandler delegates
        if (ei.EventHandlerType == typeof (EventHandler) || ei.EventHandlerType == typeof (EventHandler<EventArgs>))
        {
          // properties we are looking for have the event suffix
          if (ei.Name.EndsWith(ChangedEventSuffix))
          {
            // and we anticipate an equally named property to exist with the same name prefix
            var pname = ei.Name.Substring(0, ei.Name.Length - ChangedEventSuffix.Length);
            PropertyInfo p;
            if (properties.TryGetValue(pname, out p))
            {
              // The PropertyChangedEventArgs is created once per property here and reused for
              // every later notification of that property.
              _events[p] = new PropertyChangedEvent
              {
                CreateListener = Weak.EventWeakListener.Prepare<T, EventArgs>(ei),
                ChangedArg = new PropertyChangedEventArgs(p.Name)
              };
            }
          }
        }
      }
    }

    public NamedPropertyChangeEventsListener()
    {
      // If T has events but none match, _events is empty rather than null, so _changedListeners
      // becomes an empty array and the loops below simply run zero times.
      if (_events == null)
        return;

      _changedListeners = new Weak.EventWeakListener<T>[_events.Count];
      int i = 0;
      foreach (var kv in _events)
      {
        // build handler
        var ve = kv.Value;
        // Each handler captures its own entry, so firing NameChanged reports "Name" and passes the
        // original sender through unchanged.
        EventHandler<EventArgs> changed = (s, ea) => OnPropertyChanged(s, ve.ChangedArg);
        // bind with listener
        _changedListeners[i] = kv.Value.CreateListener(changed);
        i++;
      }
    }

    public override void StartListening(T item)
    {
      if (_changedListeners == null)
        return;

      // Attaches every per-property listener to the item; detaching needs StopListening with the
      // same item, or Clear.
      for (int i = 0; i < _changedListeners.Length; i++)
        _changedListeners[i].StartListening(item);
    }

    public override void StopListening(T item)
    {
      if (_changedListeners == null)
        return;

      for (int i = 0; i < _changedListeners.Length; i++)
        _changedListeners[i].StopListening(item);
    }

    public override void Clear()
    {
      if (_changedListeners == null)
        return;

      for (int i = 0; i < _changedListeners.Length; i++)
        _changedListeners[i].Clear();
    }

    public override IEnumerable<string> GetListeningProperties()
    {
      if (_events == null)
        yield break;

      foreach (var p in _events.Keys)
        yield return p.Name;
    }

    /// <summary>
    /// When T has no events, subscriptions are dropped silently because nothing could ever raise
    /// the event.
    /// </summary>
    public override event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        if (_changedListeners == null)
          return;

        base.PropertyChanged += value;
      }
      remove
      {
        if (_changedListeners == null)
          return;

        base.PropertyChanged -= value;
      }
    }

    /// <summary>
    /// Built once per T for each matched property: a factory that binds a handler to that event
    /// weakly, plus the shared event arguments.
    /// </summary>
    private class PropertyChangedEvent
    {
      public Weak.EventWeakListener.Factory<T, EventArgs> CreateListener;
      public PropertyChangedEventArgs ChangedArg;
    }
  }
}
