using System;
using System.Windows;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Base class for FunctionSeries. Implements common behavior.
    /// </summary>
    public abstract class FunctionSeries : XYDataSeries
    {
        #region Dependency properties

        /// <summary>
        ///  A DependencyProperty as the backing store for Min.
        ///  This enables animation, styling, binding, etc.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(FunctionSeries), new PropertyMetadata((double)0, new PropertyChangedCallback(OnDPChanged)));

        /// <summary>
        ///  A DependencyProperty as the backing store for Max.
        ///  This enables animation, styling, binding, etc.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
           DependencyProperty.Register("Max", typeof(double), typeof(FunctionSeries), new PropertyMetadata((double)1, new PropertyChangedCallback(OnDPChanged)));

        /// <summary>
        ///  A DependencyProperty as the backing store for SampleCount.
        ///  This enables animation, styling, binding, etc.
        /// </summary>
        public static readonly DependencyProperty SampleCountProperty =
          DependencyProperty.Register("SampleCount", typeof(int), typeof(FunctionSeries), new PropertyMetadata(100, new PropertyChangedCallback(OnDPChanged)));

        #endregion Dependency properties

        #region Constructor
        /// <summary>
        /// Create new instance of the FunctionSeries
        /// </summary>
        public FunctionSeries()
        {
            // Infinite results are mapped to NaN by ValidateValue, so this display mode leaves
            // gaps in the curve instead of drawing points that cannot be plotted.
            Display = SeriesDisplay.SkipNaN;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Update data values. Must be implemented in derived classes.
        /// </summary>
        public abstract void UpdateData();
        #endregion

        #region Public properties

        /// <summary>
        /// Min X axis value.
        /// </summary>
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Max X axis value.
        /// </summary>
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// Количество вычисленных значений.
        /// </summary>
        public int SampleCount
        {
            get { return (int)GetValue(SampleCountProperty); }
            set { SetValue(SampleCountProperty, value); }
        }

        /// <summary>
        /// Enables or disables raise an exception when there is an error in the function 
        /// calculation.
        /// </summary>
        public bool ThrowException
        {
            get;
            set;
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Updates the series data.
        /// </summary>
        /// <param name="obj">Object initiated the event</param>
        /// <param name="args">Event args</param>
        protected static void OnDPChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Every Min, Max or SampleCount change recomputes the whole series at once, so setting
            // several of them in a row evaluates the function once per change.
            FunctionSeries series = (FunctionSeries)obj;
            series.UpdateData();
        }

        /// <summary>
        /// Method to raise and exception if ThrowException property is true
        /// </summary>
        /// <param name="message">Message to show in exception</param>
        protected void FireException(string message)
        {
            // When ThrowException is false this does nothing and the caller goes on, so callers
            // must still return a fallback value after the call.
            if (ThrowException)
            {
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Validates the function result.
        /// </summary>
        /// <param name="value">Value to validate.</param>
        /// <returns>NaN if value is infinity and value otherwise.</returns>
        protected static double ValidateValue(double value)
        {
            if (double.IsInfinity(value))
            {
                value = double.NaN;
            }

            return value;
        }

        /// <summary>
        /// Evalutate the value of the function.
        /// </summary>
        /// <param name="func">Function to evaluate.</param>
        /// <param name="funcJS">JS-code of the function to evaluate.</param>
        /// <param name="parameter">Parameter of the function.</param>
        /// <param name="errmsg">Error message if any. Error is caused by invalid JS-code.</param>
        /// <returns></returns>
        protected double CalculateValue(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            double result = double.NaN;
            errmsg = "";
            // With ThrowException set, errors from the delegate or the script call propagate to
            // the caller; otherwise they become NaN and the message goes to errmsg.
            if (ThrowException)
            {
                result = CalculateValueInternal(func, funcJS, parameter, out errmsg);
            }
            else
            {
                try
                {
                    result = CalculateValueInternal(func, funcJS, parameter, out errmsg);
                }
                catch (Exception e)
                {
                    result = double.NaN;
                    errmsg = e.Message;
                }
            }

            // Infinity becomes NaN here for both paths, for example 1/val at val = 0.
            return ValidateValue(result);
        }

        private double CalculateValueInternal(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            errmsg = "";
            // A delegate takes precedence: when both a delegate and script text are set, the
            // script text is ignored.
            if (func != null)
            {
                return func(parameter);
            }
            else if (!string.IsNullOrEmpty(funcJS))
            {
                string funcString = CreateJS(funcJS, parameter);
                object eval = Utils.EvalJS(funcString);

                // The wrapper script returns e.message on a script error, so a string result means
                // a failure and any other non-double result gives NaN with a null message.
                if (eval is double)
                {
                    return (double)eval;
                }
                else
                {
                    errmsg = eval as string;
                    return double.NaN;
                }
            }

            return double.NaN;
        }

        private static string CreateJS(string funcJS, double parameter)
        {
            // Text with no "return" is treated as a bare expression, so "2*val" becomes "return
            // 2*val"; text that contains "return" anywhere is used as it stands.
            if (!funcJS.Contains("return"))
                funcJS = "return " + funcJS;

            // Invariant culture keeps the decimal point as "." so that, for example, 0.5 is not
            // written as "0,5", which the script would not read as one number.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, js_proto, funcJS, parameter);
        }

        protected string GetErrorString(string funcJS)
        {
            if (!string.IsNullOrEmpty(funcJS))
            {
                try
                {
                    // Evaluates the code once at parameter 0 only to obtain a script error
                    // message; a numeric result yields null here.
                    object eval = Utils.EvalJS(CreateJS(funcJS, 0));
                    return eval as string;
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
            return "";
        }
        #endregion

        /// <summary>
        /// Braces are doubled because this is a string.Format pattern; {0} is the function body and
        /// {1} the parameter value, passed as val.
        /// </summary>
        private static string js_proto = "function f(val){{  try{{ {0};}}  catch(e) {{ return e.message;}}}}f({1});";
    }
}
