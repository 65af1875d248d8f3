using System;
using System.Windows;
using FennoRa.Imaging;
using System.Windows.Controls;
using System.Windows.Browser;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Data series that calculates a <b>moving average</b> of an ItemsSource data series.
    /// </summary>
    public class MovingAverage : FunctionSeries
    {
        /// <summary>
        /// Creates a new <see cref="MovingAverage"/>.
        /// </summary>
        public MovingAverage()
        {
            // NaN is used as the default range; Min and Max are not read in the moving-average
            // processing.
            Min = double.NaN;
            Max = double.NaN;

            Symbol = null;
            Connection = new Lines();
            ConnectionStrokeThickness = 2;
        }

        #region Series properties

        #region Period

        /// <summary>
        /// Gets or sets period of the moving average. By default it is 2.
        /// </summary>
        public int Period
        {
            get
            {
                return (int)base.GetValue(PeriodProperty);
            }
            set
            {
                base.SetValue(PeriodProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="Period"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodProperty = DependencyProperty.Register(
            "Period", typeof(int), typeof(MovingAverage), 
            new PropertyMetadata(2, new PropertyChangedCallback(OnPeriodChanged)));


        protected static void OnPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            int newVal = (int)args.NewValue;
            // Values below 1 throw inside the property-changed callback, after the value has
            // already been stored.
            if (newVal < 1)
            {
                throw new ArgumentOutOfRangeException("Period must be greater than 1.");
            }

            var series = (MovingAverage)obj;
            series.UpdateData();
        }

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Update data values. Must be implemented in derived classes.
        /// </summary>
        public override void UpdateData()
        {
            // Recomputed during chart processing through ProcessValues rather than by sampling a
            // function.
            Invalidate();
        }

        #endregion

        #region Processing

        /// <summary>
        /// Implements logic of processing data values.
        /// </summary>
        /// <param name="values">
        /// Array of values that satisfy <see cref="XYDataSeries.Display"/> property.
        /// </param>
        /// <returns>
        /// Processed values that satisfy <see cref="XYDataSeries.Display"/> property.
        /// </returns>
        protected override double[,] ProcessValues(double[,] values)
        {
            if (values != null)
            {
                int n = values.GetLength(1);
                int period = Period;

                // Needs more points than the period, otherwise the series shows nothing; with
                // exactly as many points as the period it is also empty even though one average
                // could be formed.
                if (n <= period)
                    return null;

                // A trailing average: output i is the mean of inputs i to i+period-1, placed at
                // the x of the last one. 10 points with period 3 give 8 averages.
                int newN = n - period + 1;
                var newVals = new double[2, newN];

                for (int i = 0; i < newN; i++)
                {
                    int index = i + period - 1;
                    double x = values[1, index];
                    double y = values[0, index];

                    for (int j = 1; j < period; j++)
                    {
                        y += values[0, index - j];
                    }

                    y /= period;

                    newVals[1, i] = x;
                    newVals[0, i] = y;
                }

                return newVals;
            }

            return values;
        }

        #endregion
    }
}
