using System.Collections.Generic;

namespace FennoRa.Gauge
{
    internal class DecoratorRepeaterManager
    {
        /// <summary>
        /// Maps each scale value to the decorators covering it, in Gauge.Decorators order. Only the
        /// decorator at index 0 has its visual shown for that value. Keys are exact doubles, so 0 +
        /// 3 * 0.1 (0.30000000000000004) and 0.3 are separate positions.
        /// </summary>
        private readonly Dictionary<double, List<C1GaugeDecorator>> _data = new Dictionary<double, List<C1GaugeDecorator>>();

        public void OnDecoratorChanged(GaugeDrawingContext context, C1GaugeDecorator source, UpdateLayoutReason reason)
        {
            if (reason == UpdateLayoutReason.DefinitionChanged)
            {
                // If anything changes in the decorator - we need to do a general update.
                Update(context, source, source.RepeaterValues);
            }
            else
            {
                // Find all values handling the decorator, and update the visual.
                foreach (var value in _data.Keys)
                {
                    var val = (double)value;
                    // Decorators behind the first one for a value stay hidden, so only values
                    // shown by the source are redrawn.
                    if (_data[val][0] == source)
                    {
                        UpdateVisual(context, source, val);
                    }
                }
            }
        }

        public void RemoveDecorator(GaugeDrawingContext context, C1GaugeDecorator dec)
        {
            // Updating to an empty value list hides every visual of the decorator and drops it
            // from all values.
            Update(context, dec, new List<double>());
        }

        private void Update(GaugeDrawingContext context, C1GaugeDecorator dec, IList<double> newValues)
        {
            // Get a list of values currently handling the decorator.
            var oldVals = new List<double>();
            // Iterates over a copy of the keys because entries are removed in the loop below.
            foreach (var val in new List<double>(_data.Keys))
            {
                if (_data[val].Contains(dec))
                {
                    oldVals.Add(val);
                }
            }

            // Now actually remove the decorator from outdated values.
            foreach (var oldVal in oldVals)
            {
                var val = (double)oldVal;
                if (!newValues.Contains(val))
                {
                    // Check if the visual is displayed by this decorator.
                    if (_data[val][0] == dec)
                    {
                        // If the other decorators exist - display them instead of this one.
                        if (_data[val].Count > 1)
                        {
                            // The next decorator in order takes over the value before this one is
                            // removed, so the position does not go blank.
                            var newDec = _data[val][1];
                            UpdateVisual(context, newDec, val);
                        }
                    }

                    // Remove the value from the list.
                    _data[val].Remove(dec);
                    // Hidden for every dropped value, whether or not this decorator was the one
                    // shown.
                    dec.HideVisual(context, val);

                    if (_data[val].Count == 0)
                    {
                        _data.Remove(val);
                    }
                }
            }

            // Add the decorator to values that don't have it.
            foreach (var newVal in newValues)
            {
                var val = (double)newVal;
                // Add a key if it doesn't exist.
                if (!_data.ContainsKey(val))
                {
                    // A new key already holds the decorator, so the insertion below is skipped for
                    // it.
                    _data.Add(val, new List<C1GaugeDecorator> { dec });
                }
                // Add a decorator to the key's decorator list.
                if (!_data[val].Contains(dec))
                {
                    // Since the decorator was previously added, we should insert instead of adding.
                    var i = 0;
                    // Inserts before the first decorator that comes later in Gauge.Decorators,
                    // which keeps each list in collection order.
                    for (i = 0; i < _data[val].Count; i++)
                    {
                        var dec2 = _data[val][i];
                        var decCont = context.Gauge.Decorators;
                        if (decCont.IndexOf(dec2) > decCont.IndexOf(dec))
                        {
                            break;
                        }
                    }
                    if (i == 0 && _data[val].Count > 0)
                    {
                        _data[val][0].HideVisual(context, val);
                    }
                    _data[val].Insert(i, dec);
                }
                // Update the visual.
                if (_data[val][0] == dec)
                {
                    UpdateVisual(context, dec, val);
                }
            }
        }

        private static void UpdateVisual(GaugeDrawingContext context, C1GaugeDecorator dec, double value)
        {
            if (dec.IsVisible(value))
            {
                dec.ShowVisual(context, value);
            }
            else
            {
                dec.HideVisual(context, value);
            }
        }
    }
}
