/*
 * Tests the extended chart series by building each one from plain arrays or delegates and reading
 * back the two-row value table that the chart draws from. Trend lines are checked for their
 * polynomial, mean, exponential and two-point fits, and for how they fail when they have no
 * coefficients. Moving averages are checked for trailing windows and for an empty result. Function
 * and parametric series are checked for even sampling between Min and Max, with infinities and
 * errors turned into gaps.
 */
using System;
using FennoRa.Chart;
using FennoRa.Chart.Extended;
using Xunit;

namespace FennoRaExtended.Tests
{
    public class ChartExtensionsTests
    {
        /// <summary>
        /// GetValues is reached through the explicit interface; row 0 holds the values and row 1
        /// the x values, one column per point, and the result can be null, as the moving average
        /// test shows.
        /// </summary>
        private static double[,] Values(DataSeries series)
        {
            return ((IDataSeriesInfo)series).GetValues();
        }

        [Fact]
        public void PolynomialTrendLineFitsTheDataAndSamplesItsXRange()
        {
            // The data is y = 1 + 2x + 3x², so Order 3 is expected to give three coefficients,
            // with order 1 giving a constant in the next test.
            var x = new double[] { -2, -1, 0, 1, 2, 3 };
            var y = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
                y[i] = 1 + 2 * x[i] + 3 * x[i] * x[i];
            var trend = new TrendLine { Order = 3, SampleCount = 6, XValuesSource = x, ValuesSource = y };

            var c = trend.Coefficients;
            // Rounded to six places because a least-squares solve leaves small floating-point
            // error.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { Math.Round(c[0], 6), Math.Round(c[1], 6), Math.Round(c[2], 6) });
            var v = Values(trend);
            Assert.Equal(6, v.GetLength(1));
            // Six samples spread evenly from the smallest x (-2) to the largest (3), a step of 1,
            // so the last sample is y = 1 + 6 + 27 = 34.
            Assert.Equal(-2, v[1, 0], 9);
            Assert.Equal(3, v[1, 5], 9);
            Assert.Equal(1 + 2 * 3 + 3 * 9, v[0, 5], 6);
        }

        [Fact]
        public void FirstOrderTrendLineIsTheMeanOfTheValues()
        {
            // A constant fit is the mean: (2 + 4 + 5 + 9) / 4 = 5. ThrowException makes a failed
            // fit surface as an exception instead of NaN.
            var trend = new TrendLine { Order = 1, ThrowException = true, XValuesSource = new double[] { 1, 2, 3, 4 }, ValuesSource = new double[] { 2, 4, 5, 9 } };

            Values(trend);
            Assert.Equal(5, trend.Coefficients[0], 9);
        }

        [Fact]
        public void ExponentTrendLineFitsThroughTheLogTransform()
        {
            var x = new double[] { 0, 1, 2, 3, 4 };
            var y = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
                y[i] = 2 * Math.Exp(0.5 * x[i]);
            var trend = new TrendLine { FitType = FitType.Exponent, XValuesSource = x, ValuesSource = y };

            // the coefficients are made when the chart reads the series' values
            Values(trend);
            // y = 2e^(0.5x) gives ln y = ln 2 + 0.5x, which is exactly linear, so the fit must
            // reproduce the curve between the samples, here at 2.5.
            Assert.Equal(2 * Math.Exp(0.5 * 2.5), trend.Aproximate(2.5), 6);
        }

        [Fact]
        public void SimpleFitTypesGiveATwoPointLine()
        {
            // AverageY is the mean of 3, 6 and 9, which is 6, drawn as a flat line between the
            // smallest x (1) and the largest x (4).
            var trend = new TrendLine { FitType = FitType.AverageY, XValuesSource = new double[] { 1, 2, 4 }, ValuesSource = new double[] { 3, 6, 9 } };

            var v = Values(trend);
            Assert.Equal(new[] { 1.0, 4.0 }, new[] { v[1, 0], v[1, 1] });
            Assert.Equal(new[] { 6.0, 6.0 }, new[] { v[0, 0], v[0, 1] });
        }

        [Fact]
        public void TrendLineWithoutCoefficientsFailsOnlyWhenAskedTo()
        {
            // A fresh trend line has no data and so no coefficients: Aproximate gives NaN unless
            // ThrowException is set, and an order below 1 is rejected.
            var trend = new TrendLine();
            Assert.True(double.IsNaN(trend.Aproximate(1)));
            trend.ThrowException = true;
            Assert.Throws<Exception>(() => trend.Aproximate(1));
            Assert.Throws<ArgumentOutOfRangeException>(() => trend.Order = 0);
        }

        [Fact]
        public void MovingAverageIsTrailingAndPlacedAtTheLastPoint()
        {
            // With no x source, the index is the x value, so the window over indices 0 to 2 gives
            // (1 + 2 + 3) / 3 = 2 at x = 2, and the last window gives (4 + 5 + 9) / 3 = 6 at x =
            // 5.
            var average = new MovingAverage { Period = 3, ValuesSource = new double[] { 1, 2, 3, 4, 5, 9 } };

            var v = Values(average);
            Assert.Equal(4, v.GetLength(1));
            Assert.Equal(new[] { 2.0, 3.0, 4.0, 6.0 }, new[] { v[0, 0], v[0, 1], v[0, 2], v[0, 3] });
            Assert.Equal(new[] { 2.0, 3.0, 4.0, 5.0 }, new[] { v[1, 0], v[1, 1], v[1, 2], v[1, 3] });
        }

        [Fact]
        public void MovingAverageOfNoMorePointsThanThePeriodIsEmpty()
        {
            // Three values would make exactly one window, yet the series has no values: it needs
            // more points than its period.
            var average = new MovingAverage { Period = 3, ValuesSource = new double[] { 1, 2, 3 } };

            Assert.Null(Values(average));
        }

        [Fact]
        public void FunctionSeriesSamplesTheFunctionFromMinToMax()
        {
            // Eleven samples from 0 to 1 is a step of 0.1, so sample 3 lies at x = 0.3 with y =
            // 0.09.
            var series = new YFunctionSeries { Min = 0, Max = 1, SampleCount = 11 };
            series.Function = x => x * x;

            var v = Values(series);
            Assert.Equal(11, v.GetLength(1));
            Assert.Equal(0.3, v[1, 3], 9);
            Assert.Equal(0.09, v[0, 3], 9);
            Assert.Equal(1, v[0, 10], 9);
        }

        [Fact]
        public void FunctionSeriesTurnsInfinitiesAndErrorsIntoGaps()
        {
            // The samples fall at -1, 0 and 1, and 1/0 is infinite, so the middle value becomes
            // NaN and the display switches to skipping NaN.
            var series = new YFunctionSeries { Min = -1, Max = 1, SampleCount = 3 };
            series.Function = x => 1 / x;
            var v = Values(series);
            Assert.Equal(new[] { -1.0, double.NaN, 1.0 }, new[] { v[0, 0], v[0, 1], v[0, 2] });
            Assert.Equal(SeriesDisplay.SkipNaN, series.Display);

            // script code needs the page's script engine; without it every sample is a gap and
            // the error is kept
            var code = new YFunctionSeries { Min = 0, Max = 1, SampleCount = 3 };
            code.FunctionCode = "val * 2";
            v = Values(code);
            Assert.True(double.IsNaN(v[0, 0]) && double.IsNaN(v[0, 2]));
            Assert.False(string.IsNullOrEmpty(code.FunctionCodeError));
        }

        [Fact]
        public void ParametricSeriesSamplesBothFunctionsOverTheParameter()
        {
            // The parameter takes 0, π/2 and π. The x values are rounded because cos(π/2) is not
            // exactly 0 in floating point.
            var series = new ParametricFunctionSeries { Min = 0, Max = Math.PI, SampleCount = 3 };
            series.XFunction = Math.Cos;
            series.YFunction = Math.Sin;

            var v = Values(series);
            Assert.Equal(new[] { 1.0, 0.0, -1.0 }, new[] { Math.Round(v[1, 0], 9), Math.Round(v[1, 1], 9), Math.Round(v[1, 2], 9) });
            Assert.Equal(1.0, v[0, 1], 9);
        }
    }
}
