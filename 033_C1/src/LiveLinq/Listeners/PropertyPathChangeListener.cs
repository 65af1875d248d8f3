using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq.Listeners
{
  /// <summary>
  /// Follows a property path such as A.B.C on each item and raises PropertyChanged with the path's
  /// name when a value along it changes. Listener i watches the value at level i-1. An extra last
  /// listener watches the final value when contents changes are requested.
  /// </summary>
  internal class PropertyPathChangeListener : PropertyChangeListener<object>
  {
    IPropertyChangeListener<object>[] _listeners;
    PropertyPath _path;
    int _skipFirstPropChanges;
    bool _listenContentsChanges;

    public PropertyPathChangeListener(PropertyPath path)
      : this(path, 0)
    {
    }

    /// <summary>
    /// A data structure that for each listened object stores the most recent values of all propepties in a path.
    /// Index -1 means the object itself, 0 means value of the first property, etc.
    /// </summary>
    class PropertyValues
    {
      object[] _values;
      object _item;

      public object this[int level]
      {
        get
        {
          if (level == -1)
            return _item;
          else
            return _values[level];
        }
        set { _values[level] = value; }
      }

      public PropertyValues(object item, int count)
      {
        _item = item;
        _values = new object[count];
      }
    }

    /// <summary>
    /// Keys are weak so that items never passed to StopListening can still be collected.
    /// </summary>
    WeakDictionary<object, PropertyValues> _propertyValues = new WeakDictionary<object, PropertyValues>();

    /// <summary>
    /// Initializes internal data structures, building PropertyChangeListeners for each level of the path.
    /// </summary>
    /// <param name="path">Path to listen.</param>
    /// <param name="skipFirstPropChanges">Indicates how may first property changes notifications should be skipped from the notificaitons.
    /// For example, if we listen to "A.B.C.D", we will listen to A.B.C only for changes of B (skipping C and D). This allows
    /// to listen to C only when view listens to a row property change, but not others."</param>
    /// <param name="listenContentsChanges"></param>
    public PropertyPathChangeListener(PropertyPath path, int skipFirstPropChanges, bool listenContentsChanges = false)
    {
      _skipFirstPropChanges = skipFirstPropChanges;
      _listenContentsChanges = listenContentsChanges;
      _path = path;

      var listenersList = _path
        .Select(p => p.CreateListener())
        .ToList();

      if (listenContentsChanges)
        listenersList.Add(PropertyChangeListener.CreateDefault(path.PropertyType));

      _listeners = listenersList.ToArray();

      for (int i = 0; i < _listeners.Length; i++)
      {
        var _i = i;
        var listener = _listeners[i];
        listener.PropertyChanged += (s, e) =>
        {
          var pn = e == null ? null : e.PropertyName;

          // A change of another property of the watched object is ignored. A null or empty name
          // means all properties changed, so it passes. The extra contents listener is never
          // filtered.
          if (_i < _path.Length &&
            !string.IsNullOrEmpty(pn) &&
            _path[_i].Name != pn)
            return;

          if (_i == 0)
          {
            // First listener is different.
            OnItemPropertyChanged(s, _i, pn);
          }
          else
          {
            // We work with a snapshot to avoid concurrent modifications.
            foreach (var pair in _propertyValues.ToList())
            {
              if (_propertyValues.ContainsKey(pair.Key) && // This object is still alive.
                  Equals(pair.Value[_i - 1], s)) // The changed object is still in the path.
                OnItemPropertyChanged(pair.Key, _i, pn);
            }
          }
        };
      }
    }

    /// <summary>
    /// Starts listening to all properties in a given object.
    /// </summary>
    /// <param name="item">Object to start listening</param>
    public override void StartListening(object item)
    {
      // Each item can be listened to only once until StopListening is called. A second start
      // throws.
      if (_propertyValues.ContainsKey(item))
        throw new InvalidOperationException();

      var pv = _propertyValues[item] = new PropertyValues(item, _path.Length);
      _listeners[0].StartListening(item);
      for (int i = 0; i < _path.Length; i++)
      {
        // pv[-1] is the item, so for A.B on x, pv[0] is x.A and pv[1] is x.A.B. A null value or
        // DBNull ends the walk, so deeper values stay null and deeper listeners are not started.
        var val = pv[i] = _path[i].GetValue(pv[i - 1]);

        // Stop listening if there is no value. Otherwise, continue listening.
        // Special work for DBNull is needed on StopListening too.
        if (val == null)
          break;
        else if (val is System.DBNull)
          return;
        else if (i + 1 < _listeners.Length)
          _listeners[i + 1].StartListening(val);
      }
    }

    /// <summary>
    /// Determines if the path has changed for a given object, and starts/stops listenings as necessary.
    /// </summary>
    /// <param name="item">Item whos property value changed.</param>
    /// <param name="level">Level of the property in the path</param>
    void OnItemPropertyChanged(object item, int level, string propertyName)
    {
      var pv = _propertyValues[item];

      bool valueIsEqual = false;
      // Recomputes from the changed level down. Once any level is found unchanged, no change is
      // reported, though the remaining levels are still updated.
      for (var i = level; i < _listeners.Length; i++)
      {
        if (i < _path.Length )
        {
          var prevVal = pv[i];

          var newVal = pv[i - 1] == null ? null : _path[i].GetValue(pv[i - 1]);

          if (Object.Equals(prevVal, newVal))
          {
            valueIsEqual = true;
            continue;
          }

          pv[i] = newVal;

          if (i + 1 < _listeners.Length)
          {
            // Stop previous.
            if (prevVal != null && !(prevVal is DBNull))
              _listeners[i + 1].StopListening(prevVal);

            // Start new.
            if (newVal != null && !(newVal is DBNull))
              _listeners[i + 1].StartListening(newVal);
          }
        }

        // Reported once, at the last level, and only when the change starts at or beyond
        // skipFirstPropChanges. For example, with skip 1 a change of A (level 0) only moves
        // listeners, while a change of B (level 1) is reported.
        if (i == _listeners.Length - 1 && !valueIsEqual && level >= _skipFirstPropChanges)
        {
          // Report a change to the whole path.
          var prop = _path.AsProperty().Name;
          // Here level equals i only for a change raised by the contents listener, which reports
          // "Path.Property". Other changes report a null name, meaning all properties.
          if (_listenContentsChanges)
            prop = level == i && propertyName != null ? prop + "." + propertyName : null;
            
          OnPropertyChanged(item, new PropertyChangedEventArgs(prop));
        }
      }
    }

    /// <summary>
    /// Stops listening to all properties in a given object.
    /// </summary>
    /// <param name="item">Object to stop liststening.</param>
    public override void StopListening(object item)
    {
      PropertyValues pv; // Last know path values for this object.
      if (!_propertyValues.TryGetValue(item, out pv))
        return;


      // Listener i+1 was started on pv[i]. ElementAtOrDefault covers the last value, which has a
      // listener only when contents changes are listened to.
      for (int i = 0; i < _path.Length; i++)
      {
        var listener = _listeners.ElementAtOrDefault(i + 1);

        if (pv[i] != null && !(pv[i] is DBNull) && listener != null)
          listener.StopListening(pv[i]);
      }

      _listeners[0].StopListening(item);
      _propertyValues.Remove(item);
    }

    /// <summary>
    /// Removes (unhooks) all listeners.
    /// </summary>
    public override void Clear()
    {
      // Drops every item at once without calling StopListening for each one.
      foreach (var listener in _listeners)
        listener.Clear();
      _propertyValues.Clear();
    }

    /// <summary>
    /// Gets a list of a property names in the property path that we are listening now.
    /// </summary>
    /// <returns>List of properties we are listening to.</returns>
    public override IEnumerable<string> GetListeningProperties()
    {
      return Sequence.Once(_path.AsProperty().Name);
    }
  }
}
