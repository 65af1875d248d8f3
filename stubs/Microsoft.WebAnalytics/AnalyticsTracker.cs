// Stand-in for the web-analytics framework's tracking: composes the track handlers of the loaded
// assemblies (exports marked with TrackerAttribute, given the framework's "Log" action), and for an
// element's event runs the handlers of the element's type, which log the event. The framework's
// behaviours that attach to controls in XAML are not rebuilt: a caller names the element and event.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using Microsoft.WebAnalytics.Contracts;

namespace Microsoft.WebAnalytics
{
	public static class AnalyticsTracker
	{
		private static CompositionContainer _container;

		/// <summary>Raised for each event that is logged.</summary>
		public static event Action<AnalyticsEvent> Logged;

		/// <summary>Tracks an event of an element; without a handler for its type the event is logged as it is.</summary>
		public static void Track(FrameworkElement element, string eventName, EventArgs eventArgs)
		{
			var analyticsEvent = new AnalyticsEvent { Name = eventName, ObjectName = element.Name };
			var handlers = Container.GetExports<ITrackHandler, ITrackerMetadata>()
				.Where(h => h.Metadata.ControlType.IsInstanceOfType(element)).ToList();
			if (handlers.Count == 0)
				Log(analyticsEvent);
			foreach (var handler in handlers)
				handler.Value.Track(element, analyticsEvent, eventArgs);
		}

		private static void Log(AnalyticsEvent analyticsEvent)
		{
			var logged = Logged;
			if (logged != null)
				logged(analyticsEvent);
		}

		private static CompositionContainer Container
		{
			get
			{
				if (_container == null)
				{
					var name = typeof(ITrackHandler).Assembly.GetName().Name;
					var catalog = new AggregateCatalog(AppDomain.CurrentDomain.GetAssemblies()
						.Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == name))
						.Select(a => new AssemblyCatalog(a)));
					_container = new CompositionContainer(catalog);
					_container.ComposeExportedValue<Action<AnalyticsEvent>>("Log", Log);
				}
				return _container;
			}
		}
	}
}
