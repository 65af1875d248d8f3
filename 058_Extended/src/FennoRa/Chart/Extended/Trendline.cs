using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Linq;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Specifies a regression function used to calculate the trend line.<para/>
    /// For internal use only.
    /// </summary>
    public enum FitType
    {
        /// <summary>
        /// LS method for a polynomial series of order Order. Uses linear atom series.
        /// </summary>
        Polynom,
        /// <summary>
        /// LS method for an exponential series y = a*Exp[b*x]. This uses a linear regression of the transformed
        /// series Ln(y) = Ln(a) + b*x.
        /// </summary>
        Exponent,
        /// <summary>
        /// LS method for a logarithmic series y = a*Log[b*x]. This uses a linear regression of the transformed
        /// series y = a*[Ln(b) + Ln(x)].
        /// </summary>
        Logarithmic,
        /// <summary>
        /// LS method for a power series y = a*x^b. This uses a linear regression of the transformed
        /// series Ln(y) = Ln(a) + b*Ln(x).
        /// </summary>
        Power,
        /// <summary>
        /// LS method for a Fourier series (number of terms equals to Order)
        /// </summary>
        Fourier,
        /// <summary>
        /// Trend line equals to a minimal value of the X range.
        /// </summary>
        MinX,
        /// <summary>
        /// Trend line equals to a minimal value of the Y range.
        /// </summary>
        MinY,
        /// <summary>
        /// Trend line equals to a maximum value of the X range.
        /// </summary>
        MaxX,
        /// <summary>
        /// Trend line equals to a maximum value of the Y range.
        /// </summary>
        MaxY,
        /// <summary>
        /// Trend line equals to the average value of the X values.
        /// </summary>
        AverageX,
        /// <summary>
        /// Trend line equals to the average value of the Y values.
        /// </summary>
        AverageY,
    }

    /// <summary>
    /// Data series for building a trend in XY charts. Shows a curve which minimizes distance 
    /// from data points of the original data series.
    /// </summary>
    public class TrendLine : FunctionSeries
    {
        #region Fields
        private double[] _coeffs;
        #endregion

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the TrendLine class. 
        /// </summary>
        public TrendLine()
            : base()
        {
            // A NaN Min or Max means the trend line spans the x range of the source data.
            Min = double.NaN;
            Max = double.NaN;

            Symbol = null;
            Connection = Utils.CreatePETemplate(typeof(Lines));
            ConnectionStrokeThickness = 2;
        }

        #endregion

        #region Series properties

        #region FitType

        /// <summary>
        /// Gets or sets a type of fit which will be built for the source data series.
        /// </summary>
        public FitType FitType
        {
            get { return (FitType)GetValue(FitTypeProperty); }
            set { SetValue(FitTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the FitType dependency property.
        /// </summary>
        public static readonly DependencyProperty FitTypeProperty =
            DependencyProperty.Register("FitType", typeof(FitType), typeof(TrendLine), new PropertyMetadata(FitType.Polynom, new PropertyChangedCallback(OnDPChanged)));

        #endregion FitType

        #region Order

        /// <summary>
        /// Gets or sets the order to use for a polynomial or Fourier series fit.
        /// </summary>
        public int Order
        {
            get { return (int)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        /// <summary>
        /// Identifies the Order dependency property.
        /// </summary>
        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(int), typeof(TrendLine), new PropertyMetadata(2, new PropertyChangedCallback(OnOrderChanged)));

        #endregion Order

        #region Coefficients

        /// <summary>
        /// Gets array of calculated result series coefficients. 
        /// If result data series is non-linear (for instance polynomial), 
        /// it is impossible to get equation for building line 
        /// using all the points which belong to the series.
        /// </summary>
        public double[] Coefficients
        {
            get
            {
                // Coefficients are computed lazily; reading the values runs ProcessValues, which
                // fills _coeffs.
                if (_coeffs == null)
                    ((IDataSeriesInfo)this).GetValues();

                if (_coeffs == null)
                    return null;

                // A copy is returned so that callers cannot change the coefficients used for
                // drawing.
                return (double[])_coeffs.Clone();
            }
        }
        #endregion Coefficients

        #endregion Series properties

        #region Helper methods

        /// <summary>
        /// Updates the series representation when <see cref="Order"/> property is changed.
        /// </summary>
        /// <param name="obj">Object initiated the event</param>
        /// <param name="args">Event args</param>
        protected static void OnOrderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            int newVal = (int)args.NewValue;
            // Values below 1 throw inside the property-changed callback, after the value has
            // already been stored.
            if (newVal < 1)
            {
                throw new ArgumentOutOfRangeException("Order must be greater than 1.");
            }

            var series = (TrendLine)obj;
            series.UpdateData();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Update data values. Must be implemented in derived classes.
        /// </summary>
        public override void UpdateData()
        {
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
        /// <remarks>
        /// Sets <see cref="Coefficients"/> property of the <see cref="TrendLine"/> class.
        /// </remarks>
        protected override double[,] ProcessValues(double[,] values)
        {
            if (values != null)
            {
                if (FitType == FitType.AverageX || FitType == FitType.AverageY ||
                    FitType == FitType.MinX || FitType == FitType.MinY ||
                    FitType == FitType.MaxX || FitType == FitType.MaxY)
                {
                    return ProcessValuesSimple(values);
                }

                int n = values.GetLength(1);

                double[] x = new double[n];
                double[] y = new double[n];
                double xmin = double.MaxValue, xmax = double.MinValue;
                for (int i = 0; i < n; i++)
                {
                    x[i] = values[1, i];
                    if (x[i] < xmin)
                    {
                        xmin = x[i];
                    }
                    if (x[i] > xmax)
                    {
                        xmax = x[i];
                    }
                    y[i] = values[0, i];
                }

                // The order is capped at the number of points so the fit is never short of data;
                // for the exponential, logarithmic and power fits it is reset to 2 anyway.
                int m = Math.Min(Order, n);

                int sc = SampleCount;

                _coeffs = new double[m];
                if (!ThrowException)
                {
                    try
                    {
                        // When errors are suppressed, a failed fit leaves the coefficients as
                        // zeros or only partly written, and the line is still drawn from them.
                        LeastSquaresMethod.SolveLeastSquares(n, x, y, m, _coeffs, FitType, false);
                    }
                    catch (Exception) { }
                }
                else
                {
                    LeastSquaresMethod.SolveLeastSquares(n, x, y, m, _coeffs, FitType, false);
                }

                if (!double.IsNaN(Min))
                {
                    xmin = Min;
                }

                if (!double.IsNaN(Max))
                {
                    xmax = Max;
                }

                // Samples the fitted curve across the range, including both ends. SampleCount of 1
                // divides by zero here.
                double delta = (xmax - xmin) / (sc - 1);

                values = new double[2, sc];

                for (int i = 0; i < sc; i++)
                {
                    double xvalue = xmin + delta * i;
                    double yvalue = LeastSquaresMethod.Aproximate(FitType, _coeffs, xvalue);

                    values[1, i] = xvalue;
                    values[0, i] = yvalue;
                }
            }

            return values;
        }


        /// <summary>
        /// Each simple type is drawn as a two-point segment: a vertical line at an x value across
        /// the y range, or a horizontal line at a y value across the x range.
        /// </summary>
        private double[,] ProcessValuesSimple(double[,] values)
        {
            int n = values.GetLength(1);

            double xmin = double.MaxValue, xmax = double.MinValue, 
                   ymin = double.MaxValue, ymax = double.MinValue, 
                   sumX =0,    sumY = 0;

            for (int i = 0; i < n; i++ )
            {
                double x = values[1, i];
                if (x < xmin)
                {
                    xmin = x;
                }
                if (x > xmax)
                {
                    xmax = x;
                }
                sumX += x;
                double y = values[0, i];
                if (y < ymin)
                {
                    ymin = y;
                }
                if (y > ymax)
                {
                    ymax = y;
                }
                sumY += y;
            }
            // With no points, n is 0 and the averages become NaN.
            sumX /= n;
            sumY /= n;

            values = new double[2, 2];

            switch (FitType)
            {
                case FitType.MinX:
                    {
                        values[1, 0] = xmin;
                        values[1, 1] = xmin;
                        values[0, 0] = ymin;
                        values[0, 1] = ymax;
                        break;
                    }
                case FitType.MaxX:
                    {
                        values[1, 0] = xmax;
                        values[1, 1] = xmax;
                        values[0, 0] = ymin;
                        values[0, 1] = ymax;
                        break;
                    }
                case FitType.MinY:
                    {
                        values[1, 0] = xmin;
                        values[1, 1] = xmax;
                        values[0, 0] = ymin;
                        values[0, 1] = ymin;
                        break;
                    }
                case FitType.MaxY:
                    {
                        values[1, 0] = xmin;
                        values[1, 1] = xmax;
                        values[0, 0] = ymax;
                        values[0, 1] = ymax;
                        break;
                    }
                case FitType.AverageX:
                    {
                        values[1, 0] = sumX;
                        values[1, 1] = sumX;
                        values[0, 0] = ymin;
                        values[0, 1] = ymax;
                        break;
                    }
                case FitType.AverageY:
                    {
                        values[1, 0] = xmin;
                        values[1, 1] = xmax;
                        values[0, 0] = sumY;
                        values[0, 1] = sumY;
                        break;
                    }
            }

            return values;
        }

        #endregion Processing

        public double Aproximate(double value)
        {
            if (_coeffs == null)
            {
                // When exceptions are turned off this returns NaN instead of throwing.
                FireException("Regression coefficients are not calculated.");
                return double.NaN;
            }

            return LeastSquaresMethod.Aproximate(FitType, _coeffs, value);
        }
    }
}
