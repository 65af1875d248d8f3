/*
 * Samples a plane curve given by separate x(t) and y(t) functions. UpdateData steps t from Min to
 * Max over SampleCount points and evaluates each axis through CalculateValue, which uses the
 * delegate when one is set and the JavaScript code otherwise. Each axis keeps its own validity
 * flag: after that axis's first error message, the rest of the axis becomes NaN, and the flag is
 * reset only when that axis's delegate or code is replaced. Setting either function re-samples
 * immediately, and Min, Max and SampleCount changes do the same through the base callback.
 */
using System;
using System.Windows;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Parametric function series. x = xfunc(t), y = yfunc(t)
    /// </summary>
    public class ParametricFunctionSeries : FunctionSeries
    {
        #region X-function
        #region Public properties
        private Func<double, double> _xfunc;

        /// <summary>
        /// X function. x = func(t)
        /// </summary>
        public Func<double, double> XFunction
        {
            get { return _xfunc; }
            set
            {

                if (_xfunc != value)
                {
                    _xfunc = value;
                    // Re-arms evaluation after an earlier error, so the new delegate is tried on
                    // every sample of the next UpdateData.
                    _xvalidCode = true;
                    UpdateData();
                }
            }
        }

        private string _xfuncJS;

        /// <summary>
        /// JS code of X axis function.<para/>
        /// Must be valid javascript code.<para/>
        /// </summary>
        public string XFunctionCode
        {
            get { return _xfuncJS; }
            set
            {
                if (_xfuncJS != value)
                {
                    _xfuncJS = value;
                    // Same re-arming as XFunction; if a delegate is also set, the delegate is
                    // still the one evaluated.
                    _xvalidCode = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Error in the function code, if any.
        /// </summary>
        public string XFunctionCodeError
        {
            get { return _xcodeError; }
            private set
            {
                if (_xcodeError != value)
                {
                    _xcodeError = value;
                }
            }
        }
        #endregion Public properties

        /// <summary>
        /// Cleared at the first error message during UpdateData. While false, every x value is NaN
        /// and XFunctionCodeError keeps the message that caused it.
        /// </summary>
        private bool _xvalidCode = true;
        private string _xcodeError = "";

        #endregion

        #region Y-function
        #region Public properties
        private Func<double, double> _yfunc;

        /// <summary>
        /// Y function. y = func(t)
        /// </summary>
        public Func<double, double> YFunction
        {
            get { return _yfunc; }
            set
            {

                if (_yfunc != value)
                {
                    _yfunc = value;
                    _yvalidCode = true;
                    UpdateData();
                }
            }
        }

        private string _yfuncJS;

        /// <summary>
        /// JS code of Y axis function.<para/>
        /// Must be valid javascript code.<para/>
        /// </summary>
        public string YFunctionCode
        {
            get { return _yfuncJS; }
            set
            {
                if (_yfuncJS != value)
                {
                    _yfuncJS = value;
                    _yvalidCode = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Error in the function code, if any.
        /// </summary>
        public string YFunctionCodeError
        {
            get { return _ycodeError; }
            private set
            {
                if (_ycodeError != value)
                {
                    _ycodeError = value;
                }
            }
        }
        #endregion Public properties

        /// <summary>
        /// Same role for the y axis; an error in one axis leaves the other axis evaluating
        /// normally.
        /// </summary>
        private bool _yvalidCode = true;
        private string _ycodeError = "";
        #endregion

        #region FunctionSeries overrides

        /// <summary>
        /// Updates Values and X-Values
        /// </summary>
        public override void UpdateData()
        {
            int n = SampleCount;
            double[] xv = new double[n];
            double[] yv = new double[n];
            // Step between parameter values. For Min 0, Max 1 and 5 samples it is 0.25, giving t =
            // 0, 0.25, 0.5, 0.75, 1.
            double delta = (Max - Min) / (n - 1);

            for (int i = 0; i < n; i++)
            {
                // The last sample is set to Max exactly rather than accumulated, so rounding in
                // delta cannot leave the curve short of the range end; with a single sample this
                // yields just Max.
                double val = (i == n - 1 ? Max : Min + delta * i);
                if (_xvalidCode)
                {
                    string errmsg = "";
                    // With neither a delegate nor code for this axis, the call returns NaN and an
                    // empty message, so the axis is all NaN without being marked invalid.
                    xv[i] = CalculateValue(_xfunc, _xfuncJS, val, out errmsg);
                    // Written on every evaluated sample, so the property holds the message of the
                    // latest evaluation.
                    XFunctionCodeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        _xvalidCode = false;
                    }
                }
                else
                {
                    xv[i] = double.NaN;
                }

                if (_yvalidCode)
                {
                    string errmsg = "";
                    yv[i] = CalculateValue(_yfunc, _yfuncJS, val, out errmsg);
                    YFunctionCodeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        _yvalidCode = false;
                    }
                }
                else
                {
                    yv[i] = double.NaN;
                }
            }

            // Y values go to ValuesSource and x values to XValuesSource, each replaced as a whole
            // array on every update.
            ValuesSource = yv;
            XValuesSource = xv;
        }
        #endregion FunctionSeries overrides
    }
}
