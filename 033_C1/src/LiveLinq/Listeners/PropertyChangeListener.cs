/*
 * Picks and builds the default change listener for a type T. Once per closed type, a factory is
 * derived from T's shape: value types get the shared do-nothing Null listener, while observable
 * sources, collection-change notifiers, XML containers and property-change notifiers get a
 * matching listener type built by reflection through CreateInstance; any other type gets a factory
 * that returns null. CreateDefault calls that factory and, on null, falls back to a dynamic
 * listener or a named-event listener, wrapping all results but the dynamic one in
 * SafePropertyChangeListener. Subclasses implement start, stop and clear and raise PropertyChanged
 * through OnPropertyChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Xml.Linq;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners
{
    /// <summary>
    /// Abstract class of a property change listener for an object of type T. The listener reports any properties of the object have changed into INotifyPropertyChanged.PropertyChanged event.
    /// </summary>
    /// <typeparam name="T">A type of the property change listener handles.</typeparam>
    [DoNotObfuscateType]
    [DoNotPruneType]
    internal abstract class PropertyChangeListener<T> : IPropertyChangeListener<T>, IListener<T>, IListener, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared listener that ignores every call; the factory hands it out for value types.
        /// </summary>
        internal static readonly PropertyChangeListener<T> Null = new NullSpecialCase();
        /// <summary>
        /// Initialized once per closed type T, so the reflection below runs only on first use of
        /// that type.
        /// </summary>
        private static readonly Func<PropertyChangeListener<T>> _defaultListenerFactory = CreateDefaultListenerFactory();
        private static Func<PropertyChangeListener<T>> CreateDefaultListenerFactory()
        {
            if (typeof(T).IsValueType)
            {
                return () => PropertyChangeListener<T>.Null;
            }

            var listenerTypeCandidates = new List<Type>();

            // The checks run in this order and the first match wins, so a type that is both an
            // observable source and a collection-change notifier gets only the observable-source
            // listener.
            if (typeof(T).ImplementsInterface(typeof(IObservableSource<>)))
            {
                // Already closed over T and its sequence element type, so the generic-definition
                // step below uses it as it is.
                listenerTypeCandidates.Add(typeof(C1.LiveLinq.Listeners.Collections.ObservableSourceContentListener<,>).MakeGenericType(typeof(T), typeof(T).GetSequenceElementType()));
            }
            else
            if (typeof(T).ImplementsInterface(typeof(INotifyCollectionChanged)))
            {
                listenerTypeCandidates.Add(typeof(C1.LiveLinq.Listeners.Collections.NotifyCollectionChangedContentListener<,>));
            }
            else
            if (typeof(XContainer).IsAssignableFrom(typeof(T)))
            {
                listenerTypeCandidates.Add(typeof(XContainerListener<>));
            }
            else
            if (typeof(INotifyPropertyChanged).IsAssignableFrom(typeof(T)))
            {
                listenerTypeCandidates.Add(typeof(NotifyPropertyChangeListener<>));
            }

            if (!listenerTypeCandidates.Any())
            {
                // A null listener tells CreateDefault to use its fallback listeners.
                return () => null;
            }

            var factories = listenerTypeCandidates
                .Select(listenerType =>
                    {
                        if (listenerType.IsGenericTypeDefinition)
                        {
                            // One-parameter definitions are closed over T alone; two-parameter
                            // ones also take T's sequence element type, or object when none is
                            // found. For example, if the element type found is string,
                            // NotifyCollectionChangedContentListener<,> becomes closed over (T,
                            // string).
                            Type[] typeParams = listenerType.GetGenericArguments().Length == 1
                                ? new[] { typeof(T) }
                                : new[] { typeof(T), typeof(T).GetSequenceElementType() ?? typeof(object) };

                            listenerType = listenerType.MakeGenericType(typeParams);
                        }

                        // CreateInstance is looked up by name, so that string must match the
                        // method; closing it over the listener type gives a parameterless factory.
                        var method = typeof(PropertyChangeListener<T>).GetMethod("CreateInstance", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(listenerType);

                        return method.CreateDelegate<Func<PropertyChangeListener<T>>>();
                    })
                    .ToArray();

            if (factories.Length == 1)
            {
                return factories.Single();
            }

            // With several factories, each call builds one listener per factory and combines them.
            return () => new CompositePropertyChangeListener<T>(factories.Select(f => f()).ToArray());
        }

        [DoNotPrune]
        [DoNotObfuscate]
        internal static T2 CreateInstance<T2>() where T2 : new()
        {
            // default(T2) is non-null only for value types, so those return their default value
            // and only reference types are constructed.
            if (default(T2) != null)
            {
                // value type: return its default value
                return default(T2);
            }
            else
            {
                return new T2();
            }
        }

        [DoNotPrune]
        [DoNotObfuscate]
        internal static PropertyChangeListener<T2> CreateFallbackListener<T2>()
        {
            var fallbackListener = new NamedPropertyChangeEventsListener<T2>();
            return fallbackListener;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyChangeListener generic class.
        /// </summary>
        protected PropertyChangeListener()
        {
        }

        /// <summary>
        /// Subscribe to sender's changes detection.
        /// </summary>
        /// <param name="item">Target object.</param>
        public abstract void StartListening(T item);
        /// <summary>
        /// Unsubscribe from sender's changes detection.
        /// </summary>
        /// <param name="item">Target object.</param>
        public abstract void StopListening(T item);
        /// <summary>
        /// Unsubscribe from all senders' (subscribed with StartListening) changes detection.
        /// </summary>
        public abstract void Clear();

        public abstract IEnumerable<string> GetListeningProperties();

        /// <summary>
        /// Occurs when the value of a property is changed.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        internal virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private class NullSpecialCase : PropertyChangeListener<T>
        {
            private static readonly string[] _emptyStringArray = new string[0];

            public override void StartListening(T item) { }
            public override void StopListening(T item) { }
            public override void Clear() { }

            public override string ToString() { return string.Format("PropertyChangeListener<{0}>.Null", typeof(T).Name); }

            public override IEnumerable<string> GetListeningProperties()
            {
                return _emptyStringArray;
            }

            /// <summary>
            /// Handlers are thrown away, so subscribing to Null never keeps a reference to the
            /// subscriber and nothing is ever raised.
            /// </summary>
            public override event PropertyChangedEventHandler PropertyChanged
            {
                add { }
                remove { }
            }
        }

        public static PropertyChangeListener<T> CreateDefault()
        {
            return CreateDefault(allowDynamic: true);
        }

        internal static PropertyChangeListener<T> CreateDefault(bool allowDynamic)
        {
            var listener = _defaultListenerFactory();
            if (listener == null)
            {
                // With allowDynamic true, the dynamic listener is returned unwrapped; with false,
                // the named-event fallback is used and then wrapped like the other listeners.
                if (allowDynamic)
                {
                    return new DynamicPropertyChangeListener<T>();
                }
                else
                {
                    listener = CreateFallbackListener<T>();
                }
            }

            // Value types also reach this line, carrying the Null listener, which is wrapped as
            // well.
            return new SafePropertyChangeListener<T>(listener);
        }
    }
}
