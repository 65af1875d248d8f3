/*
 * Reference-counts change subscriptions on XContainer nodes. The first StartListening for a node
 * hooks its XObject change event through an EventWeakListenerManager and reports each change as a
 * property change with a null name. Later starts for the same node only raise the count.
 * StopListening clears and drops the subscription once the count reaches zero, and Clear drops all
 * of them at once.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using C1.LiveLinq.Listeners.Weak;


namespace C1.LiveLinq.Listeners
{
  /// <summary>
  ///   Listener for changing the XElement and XDocument nodes (not an attribute nodes).
  /// </summary>
  internal class XContainerListener<TNode> : PropertyChangeListener<TNode>
    where TNode : XContainer
  {
    public override void StartListening(TNode item)
    {
      Entry entry;
      if (_listeners.TryGetValue(item, out entry))
      {
        entry.StartListeningCallCount++;
        return;
      }

      var ewl = new EventWeakListenerManager();
      // Created once per node and reused for every change it reports; a null property name
      // conventionally means all properties changed.
      var nodeChangedEA = new PropertyChangedEventArgs(null);
      ewl.OnXObjectChanged(item, (sender, e) => OnPropertyChanged(item, nodeChangedEA));

      _listeners.Add(item, new Entry { Listeners = ewl, StartListeningCallCount = 1 });
    }

    public override void StopListening(TNode item)
    {
      Entry entry;
      if (_listeners.TryGetValue(item, out entry))
      {
        if (--entry.StartListeningCallCount <= 0)
        {
          entry.Listeners.Clear();
          _listeners.Remove(item);
        }
      }
    }

    public override void Clear()
    {
      foreach (var entry in _listeners.Values)
      {
        entry.Listeners.Clear();
      }
      _listeners.Clear();
    }

    public override IEnumerable<string> GetListeningProperties()
    {
      // No named properties are reported, because every change is raised under the null name.
      return System.Linq.Enumerable.Empty<string>();
    }

    private class Entry
    {
      public EventWeakListenerManager Listeners;
      public int StartListeningCallCount;
    }

    Dictionary<TNode, Entry> _listeners = new Dictionary<TNode, Entry>();
  }
}
