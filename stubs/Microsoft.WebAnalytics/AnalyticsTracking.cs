// Stand-in for the web-analytics framework's tracking, which is the host of the track handlers: it
// composes the handlers of the given assemblies, gives them the "Log" that keeps their events, and
// hands each event of an element to the handler exported for the element's type (the nearest base
// type when several match). The framework's services that send the events on are not rebuilt.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.WebAnalytics.Contracts;

namespace Microsoft.WebAnalytics
{
    public class AnalyticsTracking
    {
        readonly CompositionContainer _container;
        readonly List<AnalyticsEvent> _events = new List<AnalyticsEvent>();

        public AnalyticsTracking(params Assembly[] handlerAssemblies)
        {
            _container = new CompositionContainer(new AggregateCatalog(handlerAssemblies.Select(a => new AssemblyCatalog(a))));
            _container.ComposeExportedValue<Action<AnalyticsEvent>>("Log", _events.Add);
        }

        /// <summary>The events that the handlers logged.</summary>
        public IList<AnalyticsEvent> Events
        {
            get { return _events; }
        }

        /// <summary>Hands an event of the element to its type's handler; false when no handler takes the type.</summary>
        public bool Track(FrameworkElement element, string eventName, EventArgs eventArgs)
        {
            var handler = _container.GetExports<ITrackHandler, IDictionary<string, object>>()
                .Select(e => new { Export = e, Type = e.Metadata["TrackerType"] as Type })
                .Where(e => e.Type != null && e.Type.IsInstanceOfType(element))
                .OrderByDescending(e => Depth(e.Type))
                .FirstOrDefault();
            if (handler == null)
                return false;
            handler.Export.Value.Track(element, new AnalyticsEvent { Name = eventName }, eventArgs);
            return true;
        }

        static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
                depth++;
            return depth;
        }
    }
}
