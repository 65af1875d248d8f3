/*
 * Tracks which elements use which command, with commands and elements both held through weak
 * references, plus command strings that could not yet be resolved, each with the elements waiting
 * for them. CommandExtensions adds and removes entries when an element's command changes, walks
 * them to refresh button enablement, and asks for deferred strings to be retried. Every lookup by
 * command first queues a prune on the application dispatcher, which drops collected commands,
 * collected elements and emptied deferred lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System;

namespace C1.Phone
{
  
    /// <summary>
    /// Class to help resolve commands required by the command extensions. Lives outside of the CommandExtensions
    /// so that the CommandExtensions class doesn't need to expose public methods associated with supporting this
    /// behaviors and also without having to use nested types.
    /// </summary>
    internal class CommandToElementsMap
    {
        /// <summary>
        /// Maps weak references to commands onto weak references to the FrameworkElements that use them.
        /// </summary>
        private readonly Dictionary<WeakReference, List<WeakReference>> _map = new Dictionary<WeakReference, List<WeakReference>>();
        /// <summary>
        /// Keyed by the exact string given to SetCommand, with the waiting elements held weakly.
        /// </summary>
        private readonly Dictionary<string, List<WeakReference>> _deferredCommands = new Dictionary<string, List<WeakReference>>();

        /// <summary>
        /// Taken from Application.Current the first time one exists; until then Prune queues
        /// nothing.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// Set before each queued prune; the first callback to run clears it and does the work, so
        /// callbacks queued before it ran return at once. For example, three lookups before the
        /// dispatcher runs queue three callbacks, but only one prunes.
        /// </summary>
        private bool _needPrunning = true;

        internal void AddElementToMap(FrameworkElement element, ICommand cmd) 
        {
            // A new key is created only when no live key refers to this same command instance.
            var eventHandlers = GetElementsFromCommand(cmd);
            if (eventHandlers == null)
            {
                eventHandlers = new List<WeakReference>();
                _map.Add(new WeakReference(cmd), eventHandlers);
            }

            // Nothing checks for duplicates, so an element added twice is listed twice and needs
            // two removals.
            eventHandlers.Add(new WeakReference(element));
        }

        internal void AddDeferredCommand(FrameworkElement element, string cmd)
        {
            if (!_deferredCommands.ContainsKey(cmd)) _deferredCommands.Add(cmd, new List<WeakReference>());
            _deferredCommands[cmd].Add(new WeakReference(element));
        }

        /// <summary>
        /// Each string is retried through TryResolveCommand. On success every still-living element
        /// gets the command through SetCommand, which registers it in the map via the property
        /// change, and the string is dropped. Strings that still fail stay for a later call.
        /// </summary>
        internal void ResolveDeferredCommands()
        {
            if (_deferredCommands.Count == 0) return;
            // Iterating a copied key list lets Remove run inside the loop.
            var keys = _deferredCommands.Keys.ToList();
            for (var i = keys.Count() - 1; i > -1; --i)
            {
                var key = keys[i];
                var cmd = CommandExtensions.TryResolveCommand(key);
                if (cmd != null)
                {
                    var r = _deferredCommands[key];
                    for (var j = r.Count - 1; j > -1; --j)
                    {
                        var element = r[j].Target as FrameworkElement;
                        if (element != null) CommandExtensions.SetCommand(element, cmd);
                    }
                    _deferredCommands.Remove(key);
                }
            }
        }

        internal void ForEachElement(ICommand cmd, Action<FrameworkElement> callback)
        {
            var handlers = GetElementsFromCommand(cmd);
            // Elements already collected are skipped here but left in the list; removing them is
            // left to Prune.
            for (var i = handlers.Count - 1; i > -1; --i)
            {
                var handler = handlers[i].Target as FrameworkElement; // will become null when the element is held weakly and has been collected.
                if (handler != null) callback(handler);
            }
        }

        /// <summary>
        /// Gets the command objects referenced in the map.
        /// </summary>
        internal List<ICommand> Commands
        {
            get
            {
                // Builds a snapshot of the live commands, so it can be shorter than the map while
                // dead keys await pruning.
                var list = new List<ICommand>();
                var keys = _map.Keys.ToList();
                for (var i = keys.Count - 1; i > -1; --i)
                {
                    var cmd = keys[i].Target as ICommand;
                    if (cmd != null) list.Add(cmd);
                }

                return list;
            }
        }

        internal void RemoveElementFromMap(FrameworkElement element, ICommand cmd)
        {
            var eventHandlers = GetElementsFromCommand(cmd);
            if (eventHandlers == null) return;

            // Only the last matching entry is removed. An unknown command or element leaves the
            // map unchanged.
            for (var i = eventHandlers.Count() - 1; i > -1; --i)
            {
                if (eventHandlers[i].Target == element)
                {
                    eventHandlers.RemoveAt(i);
                    return;
                }
            }
        }

        private List<WeakReference> GetElementsFromCommand(ICommand cmd)
        {
            Prune();
            // Matches by reference on each key's target, scanning every entry. The prune queued
            // just before has not run yet, so this sees the unpruned map.
            return _map.FirstOrDefault(entry => entry.Key.Target == cmd).Value;
        }

        private void Prune()
        {
            if (_dispatcher == null && Application.Current != null) _dispatcher = Application.Current.Dispatcher;

            if (_dispatcher != null)
            {
                _needPrunning = true;
                _dispatcher.BeginInvoke(() =>
                {
                    if (!_needPrunning) return;
                    _needPrunning = false;

                    var keys = _map.Keys.ToList();
                    for (var i = keys.Count - 1; i > -1; --i)
                    {
                        var weakRef = keys[i];
                        // A collected command takes its whole element list with it.
                        if (!weakRef.IsAlive)
                        {
                            _map.Remove(weakRef);
                            continue;
                        }

                        var eventHandlers = _map[weakRef];
                        for (var j = eventHandlers.Count - 1; j > -1; --j)
                        {
                            var eventHandler = eventHandlers[j];
                            if (!eventHandler.IsAlive) eventHandlers.RemoveAt(j);
                        }
                    }

                    if (_deferredCommands.Count > 0)
                    {
                        var commands = _deferredCommands.Keys.ToList();
                        for (var i = commands.Count - 1; i > -1; --i)
                        {
                            var cmd = commands[i];
                            var elements = _deferredCommands[cmd];
                            for (var j = elements.Count - 1; j > -1; --j)
                            {
                                if (!elements[j].IsAlive) elements.RemoveAt(j);
                            }
                            // A string with no living elements left is forgotten, so it is never
                            // retried.
                            if (elements.Count == 0) _deferredCommands.Remove(cmd);
                        }
                    }
                });
            }
        }
    }
}
