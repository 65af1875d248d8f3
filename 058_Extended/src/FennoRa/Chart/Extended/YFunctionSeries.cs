/*
 * Plots y = f(x) by sampling x evenly between Min and Max at SampleCount points. Each point is
 * evaluated through CalculateValue, using the delegate or, when no delegate is set, the JavaScript
 * code. A validity flag stops evaluation after the first error message, filling later points with
 * NaN until the function or code is replaced.
 */
using System;
using System.Windows;

namespace FennoRa.Chart.Extended
{
    /// <summary>
    /// Function Y=f(X) type data series.
    /// </summary>
    public class YFunctionSeries : FunctionSeries
    {
        private Func<double, double> _func;
        private string _funcJS;

        #region Public properties

        /// <summary>
        /// Function. Y=func(x)
        /// </summary>
        public Func<double, double> Function
        {
            get { return _func; }
            set
            {
                if (_func != value)
                {
                    _func = value;
                    _validCode = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// JS code of the function.<para/>
        /// Must be valid javascript code.<para/>
        /// i.e. 2*val //y = 2*val<para/>
        /// or "return 2*val"<para/>
        /// Use val as parameter.
        /// </summary>
        public string FunctionCode
        {
            get { return _funcJS; }
            set
            {
                if (_funcJS != value)
                {
                    _funcJS = value;
                    _validCode = true;
                    // Probes the code once with val 0. UpdateData overwrites _codeError as soon as
                    // it samples, so this probe result remains only when UpdateData returns early.
                    _codeError = GetErrorString(_funcJS);
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Error in the function code, if any.
        /// </summary>
        public string FunctionCodeError
        {
            get { return _codeError; }
            private set
            {
                if (_codeError != value)
                {
                    _codeError = value;
                }
            }
        }
        #endregion Public properties

        private bool _validCode = true;
        private string _codeError = "";

        #region FunctionSeries overrides

        /// <summary>
        /// Updates Values and X-Values
        /// </summary>
        public override void UpdateData()
        {
            // Without either source, the previous ValuesSource and XValuesSource are left as they
            // were.
            if (_func == null && string.IsNullOrEmpty(_funcJS))
                return;

            int n = SampleCount;
            double[] xv = new double[n];
            double[] yv = new double[n];
            double delta = (Max - Min) / (n - 1);

            for (int i = 0; i < n; i++)
            {
                // x is Min plus i steps; for Min 0, Max 1 and SampleCount 3 the points are 0, 0.5,
                // 1.
                xv[i] = Min + delta * i;
                if (_validCode)
                {
                    string errmsg = "";
                    yv[i] = CalculateValue(_func, _funcJS, xv[i], out errmsg);
                    // Writes the field directly, so FunctionCodeError reports the latest
                    // evaluation's message.
                    _codeError = errmsg;
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        // Later points get NaN without calling CalculateValue again.
                        _validCode = false;
                    }
                }
                else
                {
                    yv[i] = double.NaN;
                }
            }

            ValuesSource = yv;
            XValuesSource = xv;
        }

        #endregion FunctionSeries overrides
    }
}
