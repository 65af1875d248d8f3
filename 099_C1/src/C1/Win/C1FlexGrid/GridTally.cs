/*
 * Accumulates running counts, sums, sums of squares and extremes over cell values, one Tally call
 * each, then derives aggregates from them on request.
 */
using System;
using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
    internal struct GridTally
    {
        // accumulators
        double _sum;
        double _sum2;
        double _cnt;
        /// <summary>
        /// Counts every non-null value, including ones that coerce to NaN, while _cnt counts only
        /// numeric ones.
        /// </summary>
        double _cntAll;     // includes cnt of nulls
        double _max;
        double _min;

        public void Tally(object data)
        {
            // ignore nulls and missing data
            if (data == null || data == DBNull.Value)
                return;

            // tally 
            _cntAll++;
            double val = Types.CoerceDouble(data);
            // Non-numeric values add to Count only.
            if (double.IsNaN(val))
                return;

            // updated max and min
            if (_cnt == 0)
            {
                // Seeding from the first numeric value keeps the default zero from winning Max or
                // Min.
                _max = _min = val;
            }
            _cnt++;
            _sum += val;
            _sum2 += val * val;
            if (val < _min) _min = val;
            if (val > _max) _max = val;
        }
        /// <summary>
        /// With no numeric values tallied, every aggregate except Count returns 0.
        /// </summary>
        public double Value(AggregateEnum function)
        {
            switch (function)
            {
                case AggregateEnum.Sum:
                    return _sum;
                case AggregateEnum.Count:
                    return _cntAll;
                case AggregateEnum.Average:
                    return _cnt != 0 ? (_sum / _cnt) : 0;
                case AggregateEnum.Max:
                    return _max;
                case AggregateEnum.Min:
                    return _min;
                case AggregateEnum.VarPop:
                    if (_cnt <= 1) return 0;
                    double avg = _sum / _cnt;
                    // Mean of squares minus squared mean; for 1, 2, 3: 14/3 - 2*2 = 0.667.
                    avg = _sum2 / _cnt - avg * avg;
                    return avg;
                case AggregateEnum.StdPop:
                    if (_cnt <= 1) return 0;
                    return Math.Sqrt(Value(AggregateEnum.VarPop));
                case AggregateEnum.Var:
                    if (_cnt <= 1) return 0;
                    // Rescales population variance by n/(n-1); for 1, 2, 3: 0.667 * 3 / 2 = 1.
                    return Value(AggregateEnum.VarPop) * _cnt / (_cnt - 1);
                case AggregateEnum.Std:
                    if (_cnt <= 1) return 0;
                    return Math.Sqrt(Value(AggregateEnum.Var));
                default:
                    return 0;
            }
        }
    }
}
