using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Aggregation;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// A <see cref="LiveLinq.View"/> that calculates an aggregate value, e.g. SUM or COUNT.
    /// </summary>
    /// <typeparam name="TSource">The type of elements in the source view.</typeparam>
    /// <typeparam name="TResult">Result type of aggregation.</typeparam>
    public class AggregationView<TSource, TResult> : View<TResult>, IAggregationView, INotifyPropertyChanged
    {
        /// <summary>
        /// This field keeps the handler reference alive, because the change event holds its
        /// handlers weakly. Without the field, Value notifications would stop once the handler is
        /// collected.
        /// </summary>
        private ChangeHandlerRef<RowChange<TResult>> _changeHandlers;

        internal AggregationView(AggregationViewImpl<TSource, TResult> impl)
            : base(impl) 
        {
            {
                // One args instance is reused for every notification. Any change to the root view
                // is reported as a change to Value.
                var valueChanged = new PropertyChangedEventArgs("Value");
                _changeHandlers = new ChangeHandlerRef<RowChange<TResult>> {
                    Changed = (s, e) => _propertyChanged(this, valueChanged),
                };
            }
            RootOp.ChangeEvents.Add(_changeHandlers);
        }

        /// <summary>
        /// Gets the value in the final aggregate view.
        /// </summary>
        /// <returns>The aggregate value of the final view.</returns>
        public TResult Value 
        { 
            get
            {
                return ((AggregationViewImpl<TSource, TResult>)RootOp).Value;
            }
        }

        object IAggregationView.Value
        {
            get { return Value; }
        }

        /// <summary>
        /// Obtains the value without having to rebuild the underlying view before.
        /// </summary>
        [SmartAssembly.Attributes.DoNotPrune]
        [SmartAssembly.Attributes.DoNotObfuscate]
        internal TResult GetValueSafe()
        {
            // Passing false reads the current value without forcing a rebuild first.
            return ((AggregationViewImpl<TSource, TResult>)RootOp).GetValue(false);
        }
    }
}
