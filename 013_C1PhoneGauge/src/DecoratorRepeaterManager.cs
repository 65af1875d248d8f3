/*
 * Decides which repeating decorator shows the visual at a gauge value when several decorators
 * produce that value. For each value it keeps a list ordered by the decorators' positions in the
 * gauge's Decorators collection. Only the first entry is shown, and the others stay hidden until
 * it leaves. OnDecoratorChanged either resynchronises a decorator's values or just redraws the
 * values it currently shows, and RemoveDecorator withdraws a decorator from every value.
 */
using System.Collections.Generic;

namespace C1.Phone.Gauge
{
    internal class DecoratorRepeaterManager
    {
        #region Object model
        /// <summary>
        /// Keys are double values, so two decorators share an entry only when their generated
        /// values compare equal. A key is removed once its list is empty, so index 0 is valid for
        /// every key present.
        /// </summary>
        private Dictionary<double, List<C1GaugeDecorator>> _data = new Dictionary<double, List<C1GaugeDecorator>>();
        #endregion

        #region ** methods
        public void OnDecoratorChanged(GaugeDrawingContext context, C1GaugeDecorator source, UpdateLayoutReason reason)
        {
            // re-measure
            if (reason == UpdateLayoutReason.DefinitionChanged)
            {
                // Only a definition change can alter the set of values, so only then is
                // RepeaterValues regenerated and compared.
                Update(context, source, source.RepeaterValues);
                return;
            }
            
            // update visuals
            foreach (double value in _data.Keys)
            {
                // For other reasons, only the values where the source is the shown decorator are
                // redrawn.
                if (_data[value][0] == source)
                {
                    UpdateVisual(context, source, value);
                }
            }
        }
        public void RemoveDecorator(GaugeDrawingContext context, C1GaugeDecorator dec)
        {
            Update(context, dec, new List<double>());
        }
        #endregion

        #region ** implementation
        /// <summary>
        /// Brings dec's entries in line with newValues: first it drops the values dec no longer
        /// produces, then it adds the new ones in layer order.
        /// </summary>
        private void Update(GaugeDrawingContext context, C1GaugeDecorator dec, IList<double> newValues)
        {
            // get values for given decorator
            List<double> oldValues = new List<double>();
            foreach (double value in new List<double>(_data.Keys))
            {
                if (_data[value].Contains(dec))
                {
                    oldValues.Add(value);
                }
            }

            // 1. remove no longer used (delete visual for previous values and add for new value)
            foreach (double value in oldValues)
            {
                if (!newValues.Contains(value))
                {
                    // was on top, show next (or indeed delete)
                    if (_data[value][0] == dec && _data[value].Count > 1)
                    {
                        // Before the shown decorator is removed, the next one in order is drawn so
                        // the value keeps a visual.
                        C1GaugeDecorator next = _data[value][1];
                        UpdateVisual(context, next, value);
                    }
                    
                    // delete old
                    _data[value].Remove(dec);
                    dec.HideVisual(context, value);

                    if (_data[value].Count == 0)
                    {
                        _data.Remove(value);
                    }
                }
            }

            // 2. add not used yet
            foreach (double value in newValues)
            {
                // validate new value
                if (!_data.ContainsKey(value))
                {
                    _data.Add(value, new List<C1GaugeDecorator>(new C1GaugeDecorator[] { dec }));
                }

                if (!_data[value].Contains(dec))
                {
                    // look for existing item on the same level and
                    // insert along Decorators collection item order
                    int insertPos = 0;
                    
                    // initialize
                    insertPos = 0;
                    
                    // check where to insert to maintain order of "layers"
                    for (; insertPos < _data[value].Count; insertPos++)
                    {
                        var existing = _data[value][insertPos];
                        IList<C1GaugeDecorator> decs = context.Gauge.Decorators;
                        // The new decorator is inserted before the first entry that comes later in
                        // Decorators. With Decorators [A, B, C] and a value held by [C], adding B
                        // gives [B, C], and B becomes the shown one.
                        if (decs.IndexOf(existing) > decs.IndexOf(dec))
                        {
                            break;
                        }
                    }
                    
                    // A decorator inserted at the front displaces the current top entry, whose
                    // visual is hidden first.
                    if (insertPos == 0 && _data[value].Count > 0)
                    {
                        _data[value][0].HideVisual(context, value);
                    }
                    _data[value].Insert(insertPos, dec);
                }

                // draw new if it's on top
                if (_data[value][0] == dec)
                {
                    UpdateVisual(context, dec, value);
                }
            }
        }

        /// <summary>
        /// The visual is shown only when IsVisible accepts the value; otherwise it is hidden.
        /// </summary>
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
        #endregion
    }
}
