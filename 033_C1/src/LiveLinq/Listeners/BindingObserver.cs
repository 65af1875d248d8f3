/*
 * Turns a WPF data binding into a change callback. The observer is the binding's target, so each
 * time the bound source value changes, WPF writes the new value into Value and the property's
 * callback raises Changed. The Subscribe helpers build the binding, create the observer and attach
 * the caller's handler. The caller keeps the returned observer and calls Dispose to drop the
 * binding and stop further callbacks.
 */
using System;
using System.Windows;
using System.Windows.Data;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners
{
    [DoNotObfuscate]
    [DoNotPrune]
    internal class BindingObserver : DependencyObject, IDisposable
    {
        /// <summary>
        /// Set by Dispose; once true, OnChanged no longer raises Changed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Registered with OnChanged as its property-changed callback, so each new value the
        /// binding writes is reported.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register(
                "Value",
                typeof(object),
                typeof(BindingObserver),
                new PropertyMetadata(OnChanged));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public BindingObserver(Binding binding)
        {
            // Bind to target
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        public void Dispose()
        {
            // Set before ClearValue so that the value change caused by removing the binding is not
            // reported.
            _disposed = true;

            // Remove binding
            ClearValue(ValueProperty);
        }

        #region Observable

        /// <summary>
        /// Starts as an empty handler so OnChanged can invoke it without a null check, even when
        /// nothing is subscribed.
        /// </summary>
        EventHandler _changed = (sender, e) => { };

        public event EventHandler Changed
        {
            add { _changed += value; }
            remove { _changed -= value; }
        }

        private static void OnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var observer = sender as BindingObserver;
            if (observer != null && !observer._disposed)
            {
                observer._changed(observer, EventArgs.Empty);
            }
        }

        #endregion

        public static BindingObserver Subscribe<T>(DependencyObject source, string propertyPath, Action<T> onNext)
        {
            return Subscribe(
                new Binding(propertyPath) { Source = source },
                onNext);
        }

        public static BindingObserver Subscribe<T>(Binding binding, Action<T> onNext)
        {
            // Create observer
            var observer = new BindingObserver(binding);

            // on notify
            observer.Changed += (sender, e) => onNext((T)observer.Value);

            return observer;
        }

        [DoNotPrune]
        [DoNotObfuscate]
        public static BindingObserver Subscribe(DependencyObject source, string propertyPath, Action onChanged)
        {
            return Subscribe(
                new Binding(propertyPath) { Source = source },
                onChanged);
        }

        public static BindingObserver Subscribe(Binding binding, Action onChanged)
        {
            // Create observer
            var observer = new BindingObserver(binding);

            // on notify
            observer.Changed += (sender, e) => onChanged();

            return observer;
        }
    }
}
